/*
 * Keeps one external server process running. check looks for processes by name and starts the
 * executable in the "Server" folder under the update path when none exists. startListener checks
 * once on the calling thread, then a background STA thread repeats the check every 200 ms until
 * stopListener clears the flag and aborts it. The server path is also copied to the client's
 * toolbar.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Controls;
using SearchBar;
using System.Xml.Serialization;

namespace WeldeTor
{
    public class ServerListener
    {
        Client _client;
        private Thread listener;
        private bool isRunning;
        /// <summary>
        /// While false, the server starts hidden with no window and without shell execute.
        /// </summary>
        private static bool isServerVisible = false;
        private string serverPath = "";

        public ServerListener()
        {
        }

        public ServerListener(Client client)
        {
            this._client = client;
            serverPath = Browser.GetInstance().getUpdateFilePath() + "Server" + @"\";
            this._client._toolbar.serverPath = serverPath;
        }

        public void launchServer()
        {
            try
            {
                this._client._toolbar.serverPath = serverPath;
                Process serverProcess = new Process();
                serverProcess.StartInfo.FileName = serverPath + "ValdaRa.exe";
                if (!isServerVisible)
                {
                    serverProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    serverProcess.StartInfo.UseShellExecute = false;
                    serverProcess.StartInfo.CreateNoWindow = true;
                }
                serverProcess.Start();
            }
            catch (Exception ex)
            {
                ToolsCsharp.Log.logException("ServerListener::launchServer", ex);
            }
        }

        public void startListener()
        {
            isRunning = true;

            // The first check runs before the thread starts, so a missing server is launched right
            // away.
            check();
            listener = new Thread(new ThreadStart(this.run));
            listener.SetApartmentState(ApartmentState.STA);
            listener.IsBackground = true;
            listener.Start();

        }

        public void stopListener()
        {
            isRunning = false;
            // Clearing the flag first also ends the loop if the abort lands after the sleep.
            listener.Abort();
        }

        private void run()
        {
            try
            {
                // Any exception leaves the loop silently, and polling stops until startListener is
                // called again.
                while (isRunning)
                {
                    check();
                    Thread.Sleep(200);
                }
            }
            catch (Exception e)
            {
            }
        }

        private bool check()
        {
            bool bFlag = false;
            // Only the count is used, so each handle is disposed at once; a result of zero
            // launches a new server.
            Process[] proc = System.Diagnostics.Process.GetProcessesByName("ValdaRa");
            foreach (Process p in proc)
            {
                p.Dispose();
            }
            if (proc.Length < 1)
            {
                bFlag = false;
                this.launchServer();
            }
            else
            {
                bFlag = true;
            }
            return bFlag;
        }
    }
}
