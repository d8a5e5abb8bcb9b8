using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Threading;
using knownObject;
using ControllersWrapper;
using WeldeTor;

namespace SearchBar
{
    /// <summary>
    /// The view's side of the synchronisation server: the server calls these members from its
    /// remoting threads, and each change is carried out on the toolbar's thread.
    /// </summary>
    public class Client : MarshalByRefObject, IClient
    {
        public Toolbar _toolbar;
        public bool isSynclockded = false;
        public bool isSync = false;

        private List<CMenuItemWrapper> _menuItemControllers = new List<CMenuItemWrapper>();
        private int _selectedItem;
        private List<int> _serviceList = new List<int>();

        private delegate void _update(int value);

        public Client(Toolbar toolbar)
        {
            _toolbar = toolbar;
        }

        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Keeps the controller of an edit box engine; its index is what the server passes around.
        /// </summary>
        public int addMenuItemController(CMenuItemWrapper controller)
        {
            _menuItemControllers.Add(controller);
            return _menuItemControllers.Count - 1;
        }

        /// <summary>
        /// Checks the server every second; once it answers from another instance (restarted by
        /// ServerListener), the client attaches to it again. It stops once its window is closed.
        /// </summary>
        public void startConnectionListener()
        {
            Thread listener = new Thread(new ThreadStart(runConnectionListener));
            listener.IsBackground = true;
            listener.Start();
        }

        private void runConnectionListener()
        {
            string serverUri = null;
            while (!_toolbar.IsDisposed)
            {
                try
                {
                    _toolbar.remoteServer.checkConnection();
                    ServerProperties props = null;
                    _toolbar.remoteServer.getServerProperties(ref props);
                    // An object's URI starts with the id of its server process, which a restart
                    // changes; the rest changes whenever the object is marshalled again.
                    string uri = RemotingServices.GetObjectUri(props);
                    uri = uri.Substring(0, uri.LastIndexOf('/'));
                    if (serverUri != null && uri != serverUri)
                    {
                        ToolsCsharp.Log.logMessage("INOUT", "Client::runConnectionListener: server restarted, attaching view " + getViewID());
                        _toolbar.initRemoteServer();
                        _toolbar.remoteServer.AttachClient(this);
                    }
                    serverUri = uri;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(1000);
            }
        }

        #region IClient

        public object ReceiveMessage(string message)
        {
            _toolbar.showMessageBox(message);
            return null;
        }

        public bool IsAlive()
        {
            // A closed window's view is gone: the server's ping then drops it.
            if (_toolbar.IsDisposed)
                throw new ObjectDisposedException("Toolbar");
            return true;
        }

        public int getViewID()
        {
            return _toolbar.viewID;
        }

        public void updtateSearchSplitterPosition(int searchSplitterLocation)
        {
            // BeginInvoke: the server may call while this process's thread waits on the server.
            if (_toolbar.needInvoke())
            {
                _toolbar.BeginInvoke(new _update(this.updtateSearchSplitterPosition), new object[] { searchSplitterLocation });
            }
            else if (_toolbar.orangeSearchPanel.Width != searchSplitterLocation)
            {
                _toolbar.orangeSplitterSearch_SplitterDragStart(null, null);
                _toolbar.orangeSearchPanel.Width = searchSplitterLocation;
                _toolbar.orangeSplitterSearch_SplitterDragCompleted(null, null);
            }
        }

        public void updtateServiceSplitterPosition(int serviceSplitterLocation)
        {
            if (_toolbar.needInvoke())
            {
                _toolbar.BeginInvoke(new _update(this.updtateServiceSplitterPosition), new object[] { serviceSplitterLocation });
            }
            else
            {
                _toolbar.orangeServicesPanel.Width = serviceSplitterLocation;
            }
        }

        public int getSearchPanelWidth()
        {
            return _toolbar.orangeSearchPanel.Width;
        }

        public int getServicePanelWidth()
        {
            return _toolbar.orangeServicesPanel.Width;
        }

        /// <summary>
        /// Checks the engine of that index as a click on its menu item would, without sending it
        /// back to the server.
        /// </summary>
        public void updateEditBoxSelectedItem(int selectedItemIndex)
        {
            if (_toolbar.needInvoke())
            {
                _toolbar.BeginInvoke(new _update(this.updateEditBoxSelectedItem), new object[] { selectedItemIndex });
            }
            else if (selectedItemIndex >= 0 && selectedItemIndex < _menuItemControllers.Count)
            {
                _selectedItem = selectedItemIndex;
                _menuItemControllers[selectedItemIndex].onClick();
            }
        }

        public int getEditBoxSelectedItem()
        {
            return _selectedItem;
        }

        public void updateHistorySearch(string history)
        {
            _toolbar.updateHistorySearch(history);
        }

        public string getHistorySearch()
        {
            return _toolbar.editBox == null ? "" : _toolbar.editBox.historyString;
        }

        public void updateServicesList(List<int> serviceList)
        {
            _serviceList = serviceList;
        }

        public List<int> getServiceList()
        {
            return _serviceList;
        }

        public void lockAllProcessClient()
        {
            _toolbar.lockSync();
        }

        public void unlockAllProcessClient()
        {
            _toolbar.unLockSync();
        }

        public int getProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        public string getEditBoxDefaultText()
        {
            return _toolbar.editBox == null ? "" : _toolbar.editBox.getDefaultText();
        }

        #endregion
    }
}
