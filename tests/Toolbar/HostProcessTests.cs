using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Tests.Server;
using Xunit;

namespace Tests.Toolbar
{
    /// <summary>
    /// The example host as the README starts it. It runs with the server's own tests, before any
    /// toolbar of this process keeps a server running.
    /// </summary>
    [Collection("1 server")]
    public class HostProcessTests
    {
        static readonly string hostDir = Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "example", "bin", "Debug", "net48"));

        /// <summary>
        /// Ids of the processes named ValdaRa as the server's single-instance check counts them: one that
        /// has ended but that its parent has not reaped yet among them.
        /// </summary>
        internal static int[] servers()
        {
            return Process.GetProcessesByName("ValdaRa").Select(p => p.Id).ToArray();
        }

        static bool running(int pid)
        {
            try { return File.ReadAllText("/proc/" + pid + "/stat").Split(')').Last().Trim()[0] != 'Z'; }
            catch (IOException) { return false; }
        }

        // Not HostedToolbar's: its browser process would keep the server alive.
        internal static void waitFor(System.Func<bool> condition, int ms = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < ms) Thread.Sleep(50);
        }

        [Fact]
        public void the_host_starts_one_server_which_ends_after_it()
        {
            waitFor(() => servers().Length == 0);
            Assert.Empty(servers());
            XServer.Hold();
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(hostDir, "iexplore"), "iexplore.exe");
            info.WorkingDirectory = hostDir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process host = Process.Start(info);
            new Thread(() => host.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            HashSet<int> seen = new HashSet<int>();
            try
            {
                waitFor(() => { try { return ServerProcess.Connect().getClientCount() == 1; } catch (System.Exception) { return false; } }, 20000);
                Assert.Equal(1, ServerProcess.Connect().getClientCount());
                for (int i = 0; i < 30; i++, Thread.Sleep(50))
                    seen.UnionWith(servers());
                Assert.Single(seen);

                host.Kill();
                host.WaitForExit(5000);
                Stopwatch ending = Stopwatch.StartNew();
                waitFor(() => !running(seen.First()));
                Assert.False(running(seen.First()));
                Assert.InRange(ending.ElapsedMilliseconds, 0, 2500);
            }
            finally
            {
                ServerProcess.Stop(host);
                foreach (int pid in seen.Where(running)) ServerProcess.Stop(Process.GetProcessById(pid));
                // The ended server, orphaned by the host, is listed until init reaps it: the next test starts with none.
                waitFor(() => servers().Length == 0);
            }
        }
    }
}
