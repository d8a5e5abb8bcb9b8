using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.ByName", "Tests")]

namespace Tests
{
    /// <summary>
    /// The server's own tests start and end servers; the toolbar's come after, since a toolbar's
    /// ServerListener keeps one running for the rest of the process.
    /// </summary>
    public class ByName : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName);
        }
    }

    [CollectionDefinition("1 server")]
    public class ServerCollection { }

    [CollectionDefinition("2 toolbar")]
    public class ToolbarCollection { }
}
