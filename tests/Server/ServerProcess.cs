/*
 * Launches the server executable from update/Server under the test base directory, and a shell
 * copy named iexplore whose life keeps that server running. StartActivated reads stdout until the
 * activation line, then drains the rest on a background thread so the server never blocks on a
 * full pipe. Connect registers one IPC channel per test process before handing out the first
 * proxy, so the server can call FakeClient objects back through it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using knownObject;

namespace Tests.Server
{
    /// <summary>
    /// Starts the server as ServerListener does (update/Server/ValdaRa.exe beside the toolbar) and a
    /// process named iexplore that keeps it alive.
    /// </summary>
    public static class ServerProcess
    {
        static bool channelRegistered;

        public static string Launcher
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "Server", "ValdaRa.exe"); }
        }

        public static Process StartBrowser()
        {
            string dir = Path.Combine(Path.GetTempPath(), "browser" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "iexplore");
            // The copy is made once per directory; chmod runs each time so the file is executable
            // whatever mode the copy left.
            if (!File.Exists(exe)) File.Copy("/bin/sh", exe);
            Process.Start("chmod", "+x " + exe).WaitForExit();
            // It waits on its input, so it ends with this process, however this one ends.
            ProcessStartInfo info = new ProcessStartInfo(exe, "-c \"read x\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            return Process.Start(info);
        }

        public static Process Start()
        {
            ProcessStartInfo info = new ProcessStartInfo(Launcher);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            return Process.Start(info);
        }

        /// <summary>Starts the server and waits for its activation line.</summary>
        public static Process StartActivated()
        {
            Process server = Start();
            string line;
            // A null line means stdout closed, so the server ended before printing the activation
            // line.
            while ((line = server.StandardOutput.ReadLine()) != null && line != "Server Activated") { }
            Assert(line != null, "the server ended before activation");
            new Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            return server;
        }

        public static void Stop(Process p)
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // exception is ignored.
            try { if (!p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (InvalidOperationException) { }
        }

        /// <summary>The remote server, through a channel that lets it call this process back.</summary>
        public static IRemoteOperation Connect()
        {
            if (!channelRegistered)
            {
                BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
                // Full level lets the server's messages carry object references, which calling a
                // FakeClient back needs; the default Low level rejects them.
                serverProv.TypeFilterLevel = TypeFilterLevel.Full;
                IDictionary props = new Hashtable();
                // The port name carries this process id, so two concurrent test runs don't share
                // an IPC port.
                props["portName"] = "ServerTests" + Process.GetCurrentProcess().Id;
                ChannelServices.RegisterChannel(new IpcChannel(props, new BinaryClientFormatterSinkProvider(), serverProv), false);
                channelRegistered = true;
            }
            return (IRemoteOperation)Activator.GetObject(typeof(IRemoteOperation), "ipc://Server/RemotingServer");
        }

        static void Assert(bool ok, string message)
        {
            if (!ok) throw new Exception(message);
        }
    }
}
