/*
 * Runs a RemotingSample.Server inside the test process, with FakeClients marshalled before they
 * attach, and checks its sync rules: how often a failing update is retried, and that a client
 * attaching mid-sync is left out of that sync. The shared collection keeps these tests from
 * running beside the other server tests.
 */
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using RemotingSample;
using Xunit;

namespace Tests.Server
{
    [Collection("1 server")]
    public class ServerRulesTests
    {
        [Fact]
        public void a_failing_sync_pings_then_retries_at_most_MaxTry_times()
        {
            global::RemotingSample.Server server = new global::RemotingSample.Server();
            FakeClient failing = new FakeClient(2, 20) { failUpdates = true };
            foreach (FakeClient c in new[] { new FakeClient(1, 10), failing })
            {
                RemotingServices.Marshal(c);
                server.AttachClient(c);
            }

            server.synchronizeServiceSplitter(1, 250);

            // Four "service 250" lines mean four attempts at the failing client, each recorded
            // before it throws, and the client is still counted afterwards.
            Assert.Equal(4, failing.calls.Count(c => c == "service 250"));
            Assert.Equal(2, server.getClientCount());
        }

        [Fact]
        public void a_client_attaching_during_a_sync_waits_for_its_end()
        {
            global::RemotingSample.Server server = new global::RemotingSample.Server();
            FakeClient sender = new FakeClient(1, 10), slow = new FakeClient(2, 20) { delay = 500 }, late = new FakeClient(3, 30);
            foreach (FakeClient c in new[] { sender, slow, late }) RemotingServices.Marshal(c);
            server.AttachClient(sender);
            server.AttachClient(slow);

            Thread sync = new Thread(() => server.synchronizeSearchSplitter(1, 300));
            sync.Start();
            // Slow sleeps 500 ms in its update, so after 200 ms the sync is still running when
            // late attaches.
            Thread.Sleep(200);
            server.AttachClient(late);
            sync.Join();

            Assert.Equal(new[] { "search 300" }, slow.calls);
            Assert.Empty(late.calls);
        }
    }
}
