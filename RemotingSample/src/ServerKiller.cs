/*
 * Ends the hosting process once a watched process has gone: constructing a ServerKiller starts a
 * repeating one-second timer whose handler looks up processes by name and kills the current
 * process when none is found.
 */
using System;
using System.Timers;

namespace RemotingSample
{
    public class ServerKiller
    {
        public ServerKiller()
        {
            try
            {
                System.Timers.Timer aTimer = new System.Timers.Timer();
                // AutoReset defaults to true, so Elapsed fires every interval on a thread-pool
                // thread.
                aTimer.Elapsed += new ElapsedEventHandler(killMeTimeEvent);

                // Set the Interval to 1 second (1000 milliseconds).
                aTimer.Interval = 1000;
                aTimer.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine("exception au lancement du ServerKiller");
                Console.WriteLine(e.Message);
                Console.WriteLine();
                Console.WriteLine(e.StackTrace);
                Console.WriteLine();
                Console.WriteLine(e.Source);
                Console.WriteLine();

            }
        }

        #region Evenements du timer
        public static void killMeTimeEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            System.Diagnostics.Process currentprocess = System.Diagnostics.Process.GetCurrentProcess();
            // GetProcessesByName returns an empty array when nothing matches, so Length can be
            // tested directly; one match is enough to keep running.
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("iexplore");
            if(p.Length < 1){
                currentprocess.Kill();
            }
        }
        #endregion
        
    }
}
