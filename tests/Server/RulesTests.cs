using System.Linq;
using System.Runtime.Remoting;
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

            Assert.Equal(4, failing.calls.Count(c => c == "service 250"));
            Assert.Equal(2, server.getClientCount());
        }
    }
}
