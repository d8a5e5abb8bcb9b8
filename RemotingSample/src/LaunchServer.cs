using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Diagnostics;
using System.Security.Principal;
using System.Collections;
using knownObject;

namespace RemotingSample
{
    class LaunchServer
    {
        private static Boolean autokillActivate = true;
        /// <summary>
        /// Starts the application by hosting the synchronization server.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                if (checkProcessRunning())
                {
                    //Create a channel Sinks that support remote objects
                    BinaryClientFormatterSinkProvider clientProv = null;
                    BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();

                    // TypeFilter activated
                    serverProv.TypeFilterLevel = TypeFilterLevel.Full;

                    // Create dictionary for own-registering of your channel
                    IDictionary props = new Hashtable();
                    props["name"] = "Server";
                    props["portName"] = "Server";
                    props["typeFilterLevel"] = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
                    props["exclusiveAddressUse"] = false;
                    // only the user's own processes may connect
                    props["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;

                    new IpcChannel();
                    // Create IpcChannel with arguments
                    IpcChannel _ServerChannel = new IpcChannel(props, clientProv, serverProv);

                    // Register as an available service with the name RemotingServer
                    RemotingServices.Marshal(new Server(), "RemotingServer");

                    // Register Channel
                    ChannelServices.RegisterChannel(_ServerChannel, false);

                    // Finished...
                    Console.WriteLine("Server Activated");

                    //autokill quand les IE sont fermés
                    if (autokillActivate == true)
                    {
                        new ServerKiller();
                    }

                    Console.ReadLine();

                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("exception au lancement du server");
                Console.WriteLine(e.Message);
                Console.WriteLine();
                Console.WriteLine(e.StackTrace);
                Console.WriteLine();
                Console.WriteLine(e.Source);
                Console.WriteLine();
                Console.ReadLine();
                return 1;
            }
        }

        /// <summary>
        /// VERIFIE SI UNE INSTANCE N'EST DEJA PAS EN COURS DE FONCTIONNEMENT
        /// </summary>
        /// <returns></returns>
        public static bool checkProcessRunning()
        {
            Process currentprocess = Process.GetCurrentProcess();

            Process[] processes = Process.GetProcessesByName(currentprocess.ProcessName);
            foreach (Process p in processes)
            {
                if (currentprocess.Id != p.Id)
                {
                    if (currentprocess.ProcessName == p.ProcessName)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
