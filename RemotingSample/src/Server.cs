/*
 * Hosts the shared state of several client views over .NET Remoting and keeps their layouts in
 * step. AttachClient registers each IClient in three maps keyed by a server-assigned number or by
 * view ID, and in a static table keyed by remoting URI that SendMessage uses for asynchronous
 * broadcasts. Each synchronize* method stores the new value on the server, pushes it to every
 * registered client except the sender's view, and on any exception calls pingClients to drop
 * unreachable clients before retrying through the shared nbTry counter. Most traversals hold the
 * lock on _clients, so broadcasts, pings, registration and pushes never interleave.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using knownObject;

namespace RemotingSample
{
    /// <summary>
    /// the methods in this class can be invoked from client processes
    /// </summary>
    public class Server : MarshalByRefObject, IRemoteOperation
    {
        /// <summary>
        /// Holds clientDictionary (client number to IClient) and ViewIDDictionary (client number to
        /// view ID); both are keyed by the clientNo value handed out in AttachClient, and every
        /// push loop walks these keys.
        /// </summary>
        public ServerProperties _serverProperties;

        /// <summary>
        /// Reverse of ViewIDDictionary, mapping a view ID to its client number so getClientID can
        /// find a client from the ID a caller knows; pingClients removes entries here together with
        /// the other two maps.
        /// </summary>
        private Dictionary<int, int> ClientID_By_ViewID;

        /// <summary>
        /// Next key for a newly attached client; starts at 0, only ever increments, so numbers of
        /// removed clients are not reused.
        /// </summary>
        private int clientNo;
        private string history = "";
        /// <summary>
        /// Retry count shared by every synchronize method and unlockSync: each failure increments
        /// it, each success resets it to 0.
        /// </summary>
        private int nbTry = 0;
        /// <summary>
        /// With nbTry starting at 0, a failing call retries while nbTry is 1, 2 or 3 and stops when
        /// it reaches 4, so one original attempt plus three retries.
        /// </summary>
        private static int MaxTry = 3;
        /// <summary>
        /// Seeded from the first client to attach and afterwards changed only through
        /// setCurrentViewID.
        /// </summary>
        private int currentViewID;
        private int searchPanelWidth;
        private int servicePanelWidth;
        // Index de l'item de l'editBox
        private int searchItemIndex;
        // List des services
        private List<int> serviceList;
        
        /// <summary>
        /// Static, so it is shared by every Server instance in the application domain; the table
        /// also serves as the lock object guarding the other client maps.
        /// </summary>
        private static Hashtable _clients = new Hashtable(); // Used to store which clients are connected.

        /// <summary>
        /// Matches the signature of IClient.ReceiveMessage so that method can be bound to a
        /// delegate and started with BeginInvoke in SendMessage.
        /// </summary>
        public delegate object ReceiveMessageEventHandler(string message);

        public Server()
        {
            // The client maps live inside this object, so setServerProperties replaces them as a
            // whole.
            _serverProperties = new ServerProperties();
            ClientID_By_ViewID = new Dictionary<int, int>();
        }

        /// <summary>
        /// We override InitializeLifetimeService so that the lease never expires.  Be careful 
        /// as this means that using this class may cause objects to be created that will live
        /// for the duration of the application domain.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }
        #region Implémentation de l'interface

        public void getServerProperties(ref ServerProperties _props)
        {
            // Hands the current properties object back through the ref parameter instead of a
            // return value.
            _props = _serverProperties;
        }

        public void setServerProperties(ServerProperties _props)
        {
            _serverProperties = _props;
        }

        /// <summary>
        /// Returning normally is the whole answer: a caller that gets no exception has reached the
        /// server.
        /// </summary>
        public void checkConnection()
        {
            // ping pour connexion
        }

        public int getClientID(int viewID)
        {
            // The Dictionary indexer throws KeyNotFoundException for a view ID that never attached
            // or was removed by pingClients.
            return ClientID_By_ViewID[viewID];
        }
        #endregion

        #region Broadcast interest
        /// <summary>
        /// Broadcast a message to all clients
        /// </summary>
        /// <param name="message"></param>
        public void SendMessage(string message, int viewID)
        {
            // Held for the whole loop so AttachClient and the callback handler cannot change
            // _clients while it is being enumerated.
            lock (_clients)
            {
                Console.WriteLine("\"{0}\" va etre envoyé a tous les clients.", message);

                // Define the callback so we can know wha happend when the remote call is finished.
                AsyncCallback RemoteCallback = new AsyncCallback(OurAsyncCallbackHandler);

                IClient client;
                List<object> deadClients = new List<object>();
                // we make an async call to all clients (registered in our HashTable)
                foreach (DictionaryEntry item in _clients)
                {
                    // getViewID is a remote call; an unreachable client throws here and is
                    // recorded rather than stopping the broadcast.
                    client = (IClient)item.Value;
                    int clientViewID;
                    try
                    {
                        clientViewID = client.getViewID();
                    }
                    catch (Exception)
                    {
                        // client mort : on l'oublie après la diffusion
                        deadClients.Add(item.Key);
                        // Keys are collected and removed after the loop, because removing from a
                        // Hashtable during foreach invalidates its enumerator.
                        continue;
                    }
                    // The view that sent the message does not receive its own broadcast.
                    if (clientViewID != viewID)
                    {
                        // Make the remote async call.
                        ReceiveMessageEventHandler RemoteDelegate = client.ReceiveMessage;
                        AsyncCallBackData MetaData = new AsyncCallBackData();
                        MetaData.RemoteAsyncDelegate = RemoteDelegate;
                        // Kept so the callback handler can look up this client's URI and remove it
                        // from _clients if EndInvoke fails.
                        MetaData.MbrBeingCalled = (MarshalByRefObject)client;
                        
                        // Returns at once; OurAsyncCallbackHandler runs when the client call
                        // completes, usually after this lock has been released.
                        RemoteDelegate.BeginInvoke(message, RemoteCallback, MetaData);
                    }
                }
                foreach (object key in deadClients)
                {
                    _clients.Remove(key);
                }
            }
        }

        public void pingClients()
        {
            try
            {
                lock (_clients)
                {
                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Envoie d'un ping à tous les clients.");
                    Console.WriteLine("");
                    // on la tous les clients pour voir si il sont encore vivant et on oublie les morts
    
                    List<int> deadClientList = new List<int>();

                    // Only a call that throws marks a client dead; a client whose IsAlive returns
                    // false is left registered.
                    foreach (int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        if (_serverProperties.clientDictionary[cleClient] != null)
                        {
                            
                            try
                            {
                                if (_serverProperties.clientDictionary[cleClient].IsAlive())
                                {
                                    Console.WriteLine("Client : " + _serverProperties.ViewIDDictionary[cleClient] + " vivant");
                                }
                                
                            }
                            catch (Exception)
                            {
                                Console.WriteLine("------------");
                                Console.WriteLine("Client : " + _serverProperties.ViewIDDictionary[cleClient] + " mort");
                                lock (_serverProperties.clientDictionary)
                                {
                                    Console.WriteLine(" marqué pour destruction");
                                    Console.WriteLine("------------");
                                    // The key is only queued here; removing from clientDictionary
                                    // while enumerating its Keys would throw
                                    // InvalidOperationException.
                                    deadClientList.Add(cleClient);  
                                }
                            }
                        }
                    }
                    // on oublie les clients morts
                    Console.WriteLine("*******************");
                    foreach (int cleClient in deadClientList)
                    {
                        Console.WriteLine("Destruction du Client " + _serverProperties.ViewIDDictionary[cleClient]);
                        // Must run before the ViewIDDictionary entry is removed, since that entry
                        // supplies the view ID used as the key here.
                        ClientID_By_ViewID.Remove(_serverProperties.ViewIDDictionary[cleClient]);
                        _serverProperties.clientDictionary.Remove(cleClient);
                        _serverProperties.ViewIDDictionary.Remove(cleClient);
                    }
                    deadClientList.Clear();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }   

        public void AttachClient(IClient iClient)
        {
            // A null client is ignored and nothing is registered.
            if (iClient == null)
            {
                return;
            }
            int clientViewId; 
            lock (_clients)
            {
                clientViewId = iClient.getViewID();
                Console.WriteLine("Ajout d'un Client. ID : "+ clientViewId);
                // Dictionary.Add throws ArgumentException for a key already present, so a view ID
                // that is already registered makes ClientID_By_ViewID.Add fail.
                _serverProperties.clientDictionary.Add(clientNo, iClient);
                _serverProperties.ViewIDDictionary.Add(clientNo, clientViewId);
                ClientID_By_ViewID.Add(clientViewId, clientNo);
                clientNo++;

                // True only when the client just added is the sole entry: the first client's view
                // ID, panel widths and edit box item seed the server state, for example a first
                // client with a search panel 250 wide sets searchPanelWidth to 250, while a second
                // client, making the count 2, changes nothing.
                if (_serverProperties.clientDictionary.Count <= 1)
                {
                    currentViewID = clientViewId;
                    searchPanelWidth = iClient.getSearchPanelWidth();
                    servicePanelWidth = iClient.getServicePanelWidth();
                    searchItemIndex = iClient.getEditBoxSelectedItem();
                }
            }

            lock (_clients)
            {
                // Keyed by the object's remoting URI; the indexer overwrites an existing entry for
                // the same URI instead of throwing.
                _clients[RemotingServices.GetObjectUri((MarshalByRefObject)iClient)] = iClient;
            }

        }

        /// <summary>
        /// Brings a newly attached view in line with the stored splitter positions; getClientID
        /// throws for an unknown view ID.
        /// </summary>
        public void synchronizeClient(int clientViewID)
        {
            Console.WriteLine("synchronisation du client avec le server");
            int clientID = getClientID(clientViewID);
            _serverProperties.clientDictionary[clientID].updtateSearchSplitterPosition(searchPanelWidth);
            _serverProperties.clientDictionary[clientID].updtateServiceSplitterPosition(servicePanelWidth);
        }

        public void setCurrentViewID(int viewId)
        {
            currentViewID = viewId;
        }

        public int getCurrentViewID() {
            return currentViewID;
        }

        public string getCurrentHistoryString() {
            return history;
        }

        public void modifyMyString(String newString) {
            Console.WriteLine("-----------------------------------------------------");
        }

        public int getSearchPanelWidth()
        {
            return searchPanelWidth;
        } 

        public int getServicePanelWidth()
        {
            return servicePanelWidth;
        }

        public int getClientCount()
        {
            return _serverProperties.clientDictionary.Count;
        }

        public void setServicePanelWidth(int servicePanelWidth)
        {
            this.servicePanelWidth = servicePanelWidth;
        }

        public void setSearchPanelWidth(int searchPanelWidth)
        {
            this.searchPanelWidth = searchPanelWidth;
        }

        /// <summary>
        /// Only reads the client count; the ping-and-retry path runs only if that read throws.
        /// </summary>
        public void synchronize()
        {
            try
            {
                int count = _serverProperties.clientDictionary.Count;
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                if (nbTry <= MaxTry) { synchronize(); } else { nbTry = 0; }
                    
            }   

        }

        public void synchronizeServiceSplitter(int senderViewId, int serviceSplitterLocation)
        {
            try
            {
                // Stored before the push so a client attaching later can fetch it through
                // getServicePanelWidth or synchronizeClient.
                servicePanelWidth = serviceSplitterLocation;
                lock (_clients)
                {
                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Synchronisation de la position du splitter Services");
                    Console.WriteLine("");
                    foreach(int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        // Null entries and the sender's own view are skipped, so the client that
                        // moved the splitter is not updated back.
                        if (_serverProperties.clientDictionary[cleClient] != null && _serverProperties.ViewIDDictionary[cleClient] != senderViewId)
                        {
                            Console.WriteLine("Tentative d'update sur le client " + _serverProperties.clientDictionary[cleClient].getViewID());
                            // A remote call; a client that throws aborts the whole loop, and the
                            // retry in the catch pushes again to every client once pingClients has
                            // removed dead ones.
                            _serverProperties.clientDictionary[cleClient].updtateServiceSplitterPosition(serviceSplitterLocation);
                            Console.WriteLine("Update achevé");
                            Console.WriteLine("-");
                        }
                    }

                }

                Console.WriteLine("Synchronisation terminé");
                Console.WriteLine("------------------------------------");
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                // Recursion with the same arguments; nbTry bounds the depth to three retries.
                if (nbTry <= MaxTry) { synchronizeServiceSplitter(senderViewId, serviceSplitterLocation); } else { nbTry = 0; }
            }
        }

        public void synchronizeSearchSplitter(int senderViewId, int searchSplitterLocation)
        {
            try
            {
                // Kept for clients attaching later, as with servicePanelWidth.
                searchPanelWidth = searchSplitterLocation;
                lock (_clients)
                {

                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Synchronisation de la position du splitter Search");
                    Console.WriteLine("");
                    foreach (int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        if (_serverProperties.clientDictionary[cleClient] != null && _serverProperties.ViewIDDictionary[cleClient] != senderViewId)
                        {
                            Console.WriteLine("Tentative d'update sur le client " + _serverProperties.clientDictionary[cleClient].getViewID());
                            _serverProperties.clientDictionary[cleClient].updtateSearchSplitterPosition(searchSplitterLocation);
                            Console.WriteLine("Update achevé");
                            Console.WriteLine("-");
                        }
                    }
                }

                Console.WriteLine("Synchronisation terminé");
                Console.WriteLine("------------------------------------");
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                if (nbTry <= MaxTry) { synchronizeSearchSplitter(senderViewId, searchSplitterLocation); } else { nbTry = 0; }
            }
        }

        /// <summary>
        /// The parameter history shadows the field; this.history stores it for
        /// getCurrentHistoryString.
        /// </summary>
        public void synchronizeHistorySearch(int senderViewId, int senderProcessID,string history) {
            try
            {
                this.history = history;
                List<int> processList = new List<int>();
                // Seeding the list with the sender's process ID means no other view in that
                // process is updated, and each other process is updated only once. Example: sender
                // in process 100, clients A (100), B (200), C (200): A is skipped, B is updated
                // and 200 added, C is skipped.
                processList.Add(senderProcessID);
                lock (_clients)
                {

                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Synchronisation de l'historique de recherche");
                    Console.WriteLine("");
                    foreach (int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        // A client whose edit box default text already equals the new history is
                        // skipped without any further remote calls.
                        if (_serverProperties.clientDictionary[cleClient] != null && _serverProperties.ViewIDDictionary[cleClient] != senderViewId
                            && _serverProperties.clientDictionary[cleClient].getEditBoxDefaultText() != history)
                        {
                            Console.WriteLine("Tentative d'update sur le client " + _serverProperties.clientDictionary[cleClient].getViewID());
                            Console.WriteLine("ID Process du client :  " + _serverProperties.clientDictionary[cleClient].getProcessId());
                            if (!(processList.Contains(_serverProperties.clientDictionary[cleClient].getProcessId())))
                            {
                                _serverProperties.clientDictionary[cleClient].updateHistorySearch(history);
                                processList.Add(_serverProperties.clientDictionary[cleClient].getProcessId());
                            }
                            else
                            {
                                Console.WriteLine("Process deja synchronisé");
                            }
                            Console.WriteLine("Update achevé");
                            Console.WriteLine("-");
                        }
                    }
                }

                Console.WriteLine("Synchronisation terminé");
                Console.WriteLine("------------------------------------");
                // Called after the lock is released; unlockSync takes the lock again and unlocks
                // every client, including the sender.
                unlockSync();
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                if (nbTry <= MaxTry) { synchronizeHistorySearch(senderViewId, senderProcessID, history); } else { nbTry = 0; }
            }
        }

        public void unlockSync() {
            try
            {
                lock (_clients)
                {

                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Déblocage de la Synchronisation des client");
                    Console.WriteLine("");
                    // Unlike the push loops, there is no view filter: every non-null client, the
                    // sender included, gets unlockAllProcessClient.
                    foreach (int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        if (_serverProperties.clientDictionary[cleClient] != null)
                        {
                            Console.WriteLine("Tentative d'unlock sur le client " + _serverProperties.clientDictionary[cleClient].getViewID());
                            _serverProperties.clientDictionary[cleClient].unlockAllProcessClient();
                            Console.WriteLine("Unlock achevé");
                        }
                    }
                }

                Console.WriteLine("Déblocage terminé");
                Console.WriteLine("------------------------------------");
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                if (nbTry <= MaxTry)
                {
                    unlockSync();
                }
                else
                {
                    nbTry = 0;
                }
            }
        
        }

        public void synchronizeSearchItem(int senderViewId, int senderProcessID, int index) {
            try
            {
                // Stored so it can be seeded again; the push below uses the same per-process
                // deduplication as synchronizeHistorySearch but does not compare against any
                // client text.
                searchItemIndex = index;
                List<int> processList = new List<int>();
                processList.Add(senderProcessID);
                lock (_clients)
                {

                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Synchronisation de l'item de l' editBox");
                    Console.WriteLine("");
                    foreach (int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        if (_serverProperties.clientDictionary[cleClient] != null && _serverProperties.ViewIDDictionary[cleClient] != senderViewId)
                        {
                            Console.WriteLine("Tentative d'update sur le client " + _serverProperties.clientDictionary[cleClient].getViewID());
                            Console.WriteLine("ID Process du client :  " + _serverProperties.clientDictionary[cleClient].getProcessId());
                            // Process IDs come from each client's getProcessId, so views sharing a
                            // process receive the index once.
                            if (!(processList.Contains(_serverProperties.clientDictionary[cleClient].getProcessId())))
                            {
                                _serverProperties.clientDictionary[cleClient].updateEditBoxSelectedItem(index);
                                processList.Add(_serverProperties.clientDictionary[cleClient].getProcessId());
                            }
                            else
                            {
                                Console.WriteLine("Process deja synchronisé");
                            }
                            Console.WriteLine("Update achevé");
                            Console.WriteLine("-");
                        }
                    }
                }

                Console.WriteLine("Synchronisation terminé");
                Console.WriteLine("------------------------------------");
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                if (nbTry <= MaxTry) { synchronizeSearchItem(senderViewId, senderProcessID, index); } else { nbTry = 0; }
            }

        }

        public void synchronizeService(int senderViewId,List<int> serviceList) {
           
            try
            {
                // Stores the caller's list reference as it is, without copying.
                this.serviceList = serviceList;
                
                lock (_clients)
                {

                    Console.WriteLine("/////////////////////////////////////");
                    Console.WriteLine("Synchronisation de la liste des services");
                    Console.WriteLine("");
                    foreach (int cleClient in _serverProperties.clientDictionary.Keys)
                    {
                        if (_serverProperties.clientDictionary[cleClient] != null && _serverProperties.ViewIDDictionary[cleClient] != senderViewId)
                        {
                            Console.WriteLine("Tentative d'update sur le client " + _serverProperties.clientDictionary[cleClient].getViewID());
                            // The same list object is passed to every other client.
                            _serverProperties.clientDictionary[cleClient].updateServicesList(serviceList);
                            Console.WriteLine("Update achevé");
                        }
                    }
                }

                Console.WriteLine("Synchronisation terminé");
                Console.WriteLine("------------------------------------");
                nbTry = 0;
            }
            catch (Exception)
            {
                Console.WriteLine("Erreur de synchro, Mise a jour de la liste des client");
                nbTry++;
                pingClients();
                if (nbTry <= MaxTry) { synchronizeService(senderViewId,serviceList); } else { nbTry = 0; }
            }
 
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Handle the remote asynch callback that was initiated by our broadcasts
        /// </summary>
        public static void OurAsyncCallbackHandler(IAsyncResult ar)
        {
            // This is our delegate info that we 'tucked away' in the AsyncState property.
            AsyncCallBackData DelObj = (AsyncCallBackData)ar.AsyncState;
            // EndInvoke completes the asynchronous call and rethrows any exception the remote
            // ReceiveMessage raised.
            try
            {
                // Call the delegates EndInvoke method to tell the remote method 
                // that our callback has returned.
                DelObj.RemoteAsyncDelegate.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                // The failed client is removed by URI only from _clients; its entries in the three
                // numbered maps remain until pingClients finds it dead.
                Console.WriteLine("Client call failed: {0}.", ex.Message);
                // let's remove the client to avoid this exception next time
                // this is consumming
                lock (_clients)
                    _clients.Remove(RemotingServices.GetObjectUri(DelObj.MbrBeingCalled));
            }
        }

        #endregion

        /// <summary>
        /// Used to store delegate data for client async callbacks.
        /// </summary>
        private class AsyncCallBackData
        {
            /// <summary>
            /// Needed because EndInvoke must be called on the same delegate instance that started
            /// the call.
            /// </summary>
            public ReceiveMessageEventHandler RemoteAsyncDelegate; // The delegate used to invoke the client call.  
            public MarshalByRefObject MbrBeingCalled; // Just here so we can pull the URI on an error.
        }

        /// <summary>
        /// Toolbar controller pointer exported using the pontApi
        /// </summary>
        /// <param name="_toolbarController"></param>
        public void getToolbarController(ref ToolbarControllerWrapper.CToolbarWrapper _toolbarController)
        {
            // Hands back whatever CToolbarWrapper.instance() returns through the ref parameter.
            _toolbarController = ToolbarControllerWrapper.CToolbarWrapper.instance();
        }

    }
}
