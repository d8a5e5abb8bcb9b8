/*
 * Declares the contract between a remoting server and its clients: a state holder shared by
 * reference, a callback interface that each client exposes, and an operation interface that the
 * server exposes. The synchronize methods take the sender's view ID, and in some cases a process
 * ID, along with the value to pass on. The client interface offers update and get pairs for
 * splitter positions, selected item, search history and service list.
 */
using System;
using System.Collections.Generic;

namespace knownObject
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes remote callers work through a proxy to one instance
    /// rather than a serialized copy.
    /// </summary>
    public class ServerProperties : MarshalByRefObject
    {
        public Dictionary<int, IClient> clientDictionary = new Dictionary<int, IClient>();
        public Dictionary<int, int> ViewIDDictionary = new Dictionary<int, int>();
    }

    public interface IClient
    {
        object ReceiveMessage(string message);
        bool IsAlive();
        int getViewID();

        void updtateSearchSplitterPosition(int searchSplitterLocation);
        void updtateServiceSplitterPosition(int serviceSplitterLocation);
        int getSearchPanelWidth();
        int getServicePanelWidth();

        void updateEditBoxSelectedItem(int selectedItemIndex);
        int getEditBoxSelectedItem();

        void updateHistorySearch(String history);
        String getHistorySearch();
        void updateServicesList(List<int> serviceList);
        List<int> getServiceList();

        void lockAllProcessClient();
        void unlockAllProcessClient();
        int getProcessId();

        String getEditBoxDefaultText();
    }

    public interface IRemoteOperation
    {
        void SendMessage(string message, int viewID);
        void AttachClient(IClient iClient);
        /// <summary>
        /// The ref parameter lets an implementation replace the caller's reference itself, not only
        /// its contents.
        /// </summary>
        void getServerProperties(ref ServerProperties _props);
        void setServerProperties(ServerProperties _props);
        void checkConnection();
        void pingClients();
        void synchronizeSearchSplitter(int senderViewId,int searchSplitterLocation);
        void synchronizeServiceSplitter(int senderViewId, int serviceSplitterLocation);
        void synchronizeSearchItem(int senderViewId,int senderProcessID,int index);
        void synchronizeHistorySearch(int senderViewId, int senderProcessID, String history);
        void synchronizeService(int senderViewId, List<int> serviceList);
        void synchronize();
        void synchronizeClient(int clientViewID);
        void setCurrentViewID(int viewId);
        int getCurrentViewID();
        String getCurrentHistoryString();
        int getSearchPanelWidth();
        int getServicePanelWidth();
        int getClientCount();

        void setServicePanelWidth(int servicePanelWidth);
        void setSearchPanelWidth(int searchPanelWidth);
    }
}
