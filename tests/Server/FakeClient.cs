/*
 * Stands in for a toolbar's IClient callback object. Every update the server pushes is appended to
 * calls as a short text line, and the getters answer fixed values, so tests can check which
 * updates arrived and in what order. Setting delay makes each recorded update sleep that many
 * milliseconds, and failUpdates makes it throw after recording, which gives slow and failing
 * clients.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using knownObject;

namespace Tests.Server
{
    /// <summary>
    /// A toolbar's end of the server link as the server sees it: records what reaches it.
    /// </summary>
    public class FakeClient : MarshalByRefObject, IClient
    {
        public readonly List<string> calls = new List<string>();
        public int viewId;
        public int processId;
        public bool failUpdates;
        public int delay;

        public FakeClient(int viewId, int processId)
        {
            this.viewId = viewId;
            this.processId = processId;
        }

        /// <summary>
        /// A null lease keeps the remoting lifetime service from ever collecting this object while
        /// the server holds it.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        void record(string call)
        {
            lock (calls) { calls.Add(call); }
            Thread.Sleep(delay);
            if (failUpdates) throw new InvalidOperationException(call);
        }

        public object ReceiveMessage(string message) { record("message " + message); return null; }
        public bool IsAlive() { return true; }
        public int getViewID() { return viewId; }
        public void updtateSearchSplitterPosition(int p) { record("search " + p); }
        public void updtateServiceSplitterPosition(int p) { record("service " + p); }
        /// <summary>
        /// Widths derive from viewId so a test can tell which client answered: view 1 gives 101
        /// here and 201 below.
        /// </summary>
        public int getSearchPanelWidth() { return 100 + viewId; }
        public int getServicePanelWidth() { return 200 + viewId; }
        public void updateEditBoxSelectedItem(int i) { record("item " + i); }
        public int getEditBoxSelectedItem() { return 0; }
        public void updateHistorySearch(string h) { record("history " + h); }
        public string getHistorySearch() { return ""; }
        public void updateServicesList(List<int> l) { record("services " + l.Count); }
        public List<int> getServiceList() { return new List<int>(); }
        public void lockAllProcessClient() { record("lock"); }
        /// <summary>
        /// Bypasses record, so unlock is logged at once and never sleeps or throws.
        /// </summary>
        public void unlockAllProcessClient() { lock (calls) { calls.Add("unlock"); } }
        public int getProcessId() { return processId; }
        public string getEditBoxDefaultText() { return "rechercher"; }
    }
}
