/*
 * Tests the launched server process. The constructor waits for leftover servers to end, then
 * starts a fake browser and an activated server, and Dispose kills both, so every test, which
 * xunit runs on a new instance, starts from an empty server. The tests check that a second start
 * ends at once, that updates fan out to views and processes, that unreachable clients are dropped,
 * and that the server's lifetime is tied to the browser.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using Xunit;

namespace Tests.Server
{
    [Collection("1 server")]
    public class ServerTests : IDisposable
    {
        readonly Process browser;
        readonly Process server;

        public ServerTests()
        {
            // A server left by an earlier run ends by itself once no iexplore is left.
            Toolbar.HostProcessTests.waitFor(() => Toolbar.HostProcessTests.servers().Length == 0, 10000);
            browser = ServerProcess.StartBrowser();
            try { server = ServerProcess.StartActivated(); }
            catch { ServerProcess.Stop(browser); throw; }
        }

        public void Dispose()
        {
            ServerProcess.Stop(server);
            ServerProcess.Stop(browser);
        }

        [Fact]
        public void S1_second_start_ends_at_once()
        {
            Process second = ServerProcess.Start();
            Assert.True(second.WaitForExit(10000));
            // A second start prints nothing, and the first server still has no clients.
            Assert.Equal("", second.StandardOutput.ReadToEnd());
            Assert.False(server.HasExited);
            Assert.Equal(0, ServerProcess.Connect().getClientCount());
        }

        [Fact]
        public void S2_updates_reach_the_other_views_and_history_each_other_process_once()
        {
            var remote = ServerProcess.Connect();
            FakeClient first = new FakeClient(1, 10), second = new FakeClient(2, 20), sameProcess = new FakeClient(3, 20);
            foreach (FakeClient c in new[] { first, second, sameProcess }) remote.AttachClient(c);

            // The first attached client (view 1) answers the width getters: 100 + 1 and 200 + 1.
            Assert.Equal(3, remote.getClientCount());
            Assert.Equal(101, remote.getSearchPanelWidth());
            Assert.Equal(201, remote.getServicePanelWidth());
            Assert.Equal(1, remote.getCurrentViewID());
            remote.setCurrentViewID(2);
            Assert.Equal(2, remote.getCurrentViewID());

            remote.synchronizeSearchSplitter(1, 300);
            remote.synchronizeServiceSplitter(2, 400);
            remote.synchronizeHistorySearch(1, 10, "meteo");
            remote.SendMessage("bonjour", 1);
            // Leaves time for asynchronous deliveries to reach the clients before their logs are
            // read.
            Thread.Sleep(500);

            // The sender of each update is skipped: view 1's search width reaches views 2 and 3,
            // and view 2's service width reaches views 1 and 3. The history from process 10
            // reaches process 20 once, at view 2 and not again at view 3, and the message from
            // view 1 skips view 1.
            Assert.Equal(new[] { "service 400", "unlock" }, first.calls);
            Assert.Equal(new[] { "search 300", "history meteo", "unlock", "message bonjour" }, second.calls);
            Assert.Equal(new[] { "search 300", "service 400", "unlock", "message bonjour" }, sameProcess.calls);
            Assert.Equal(300, remote.getSearchPanelWidth());
            Assert.Equal("meteo", remote.getCurrentHistoryString());
        }

        [Fact]
        public void S3_ping_drops_a_client_whose_process_is_gone()
        {
            var remote = ServerProcess.Connect();
            FakeClient alive = new FakeClient(1, 10), gone = new FakeClient(2, 20);
            remote.AttachClient(alive);
            remote.AttachClient(gone);
            // Calls to a disconnected object fail, so the server's next update finds it
            // unreachable.
            RemotingServices.Disconnect(gone);

            remote.SendMessage("bonjour", 3);
            remote.synchronizeSearchItem(1, 10, 1);

            Assert.Equal(1, remote.getClientCount());
            Assert.Empty(gone.calls);
            // the same view comes back, and later views still attach
            remote.AttachClient(new FakeClient(2, 20));
            remote.AttachClient(new FakeClient(3, 30));
            Assert.Equal(3, remote.getClientCount());
            // The message sent with id 3, a view not attached at that time, still reached view 1.
            Assert.Contains("message bonjour", alive.calls);
        }

        [Fact]
        public void S4_the_server_lives_while_a_browser_runs_and_ends_after()
        {
            // For 2.5 s the server must run beside the browser; once the browser is killed, the
            // server must end within another 2.5 s.
            Thread.Sleep(2500);
            Assert.False(server.HasExited);
            ServerProcess.Stop(browser);
            Assert.True(server.WaitForExit(2500));
        }
    }
}
