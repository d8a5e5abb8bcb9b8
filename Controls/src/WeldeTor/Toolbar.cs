/*
 * Hosts a browser toolbar band split into search, services and settings areas divided by two
 * splitters, and keeps several such toolbars in step through .NET Remoting over an IPC channel.
 * The constructor starts a listener for the client, builds the controls and sets up the two
 * chevrons and the tooltips. The Load handler then builds the view through the toolbar controller,
 * registers an IPC channel, gets the remote server proxy and starts background threads that attach
 * the client and copy panel widths from the server. Controls added from other threads go through
 * Invoke so they land on the UI thread. The resize handlers share isLoaded, isDropCompleted,
 * splitterOldPosition, oldBrowserWidth, searchWidth and maxSettingsWidth: the first layout sizes
 * each panel from its contents, and later resizes hand the width change to one panel. Widths and
 * splitter moves reach the server only once client.isSync is set, and navigation acts only in the
 * toolbar whose viewID matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using knownObject;

using Infragistics.Win.Misc;

using BandObjectLib;
using WeldeTor.Properties;
using System.Threading;
using Microsoft.Win32;
using Controls;
using System.Security;
using ToolsCsharp;
namespace WeldeTor
{
    /// <summary>
    /// Registers the control as an explorer toolbar band under this GUID. The same GUID is
    /// hard-coded in the registry paths written by startToolbarThread and ShowDW, so the two must
    /// change together.
    /// </summary>
    [BandObject("barre d'outils Portail", BandObjectStyle.ExplorerToolbar, HelpText = "Portail Toolbar V4"),
    Guid("C9A6357B-25CC-4bcf-96C1-78736985D412"),
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true)]
    
    public class Toolbar : BandObject
    {
        #region variables

        /// <summary>
        /// Obtained from CToolbarWrapper.instance() in startToolbar. It is initialised with the
        /// browser singleton and then builds this toolbar's view through widgetFactory.
        /// </summary>
        private ToolbarControllerWrapper.CToolbarWrapper toolbarController;
        #region const

        /// <summary>
        /// Static, so it is shared by every toolbar in the process: the first toolbar to start
        /// loads the style library and the rest skip it. It stays false if the load throws, which
        /// lets the next toolbar try again.
        /// </summary>
        private static bool styleLoaded = false;

        /// <summary>
        /// Explorer_NavigateComplete keeps the selected button's style only when the completed URL
        /// contains this text. Any other URL switches the style off.
        /// </summary>
        private const string WASSUP_URL = "http://id.portail.example/";

        /// <summary>
        /// Passed to WaitForSingleObject so the watcher thread blocks until the registry event
        /// fires, with no timeout.
        /// </summary>
        private const int INFINITE = -1;

        public static int DNS_ERROR_STAUS_CODE = -2146697211;

        #endregion

        /// <summary>
        /// Created in startToolbar and handed to the controller to build the view.
        /// orangeSettingPannel_SizeChanged also uses it to map each settings control back to its
        /// widget.
        /// </summary>
        public Controls.WidgetFactory widgetFactory;

        /// <summary>
        /// Random identifier for this toolbar, set in the constructor. It keys this toolbar in the
        /// browser's toolbarsDictionary, feeds the IPC port name, and decides which toolbar acts on
        /// navigation requests.
        /// </summary>
        public int viewID;
        public Controls.Button lastAssociatedButton;
        public long btnReleasedTimestamp;
        /// <summary>
        /// Button whose style Explorer_NavigateComplete switches off when the browser lands outside
        /// WASSUP_URL.
        /// </summary>
        public Controls.Button selectedButton;
        /// <summary>
        /// Chevrons for the services area and the settings area. Both are built in the constructor,
        /// and their visibility is re-checked whenever the settings panel or the whole toolbar
        /// resizes.
        /// </summary>
        public Controls.ChevronService serviceChevron;
        public ChevronGlobal globalChevron;

        public  UltraDropDownButton servicesChevronButton;
        public System.Windows.Forms.Panel OrangeEmptySettingPanel;
        public System.Windows.Forms.Panel orangeSettingCenterPanel;
        public System.Windows.Forms.FlowLayoutPanel orangeChevronPanel;
        public Infragistics.Win.Misc.UltraDropDownButton globalChevronButton;

        // Chevron tooltip
        private Infragistics.Win.ToolTip _serviceChevronTooltip;

        // Splitter Tooltip
        private Infragistics.Win.ToolTip _toolTipSplitterService;
        private Infragistics.Win.ToolTip _toolTipSplitterSearch;

        /// <summary>
        /// Text for the three tooltips attached in the constructor. The splitter tooltips are shown
        /// on hover and hidden on mouse leave by the handlers at the end of the class.
        /// </summary>
        private string CHEVRON_TOOLTIP = "afficher les services";
        private string SETTINGSPLITTER_TOOLTIP = "redimensionner la zone des services";
        private string SEARCHSPLITTER_TOOLTIP = "redimensionner la zone de recherche";

        // bool pour eviter les effets de bords dans les resize
        protected bool isLoaded;
        /// <summary>
        /// Set when a search-splitter drag ends. The next orangeServicesPanel_SizeChanged resizes
        /// the services panel from splitterOldPosition and then clears the flag.
        /// </summary>
        private bool isDropCompleted;
        /// <summary>
        /// X of the services splitter, captured when a search-splitter drag starts, so the services
        /// panel can be resized to keep its right edge where it was.
        /// </summary>
        private int splitterOldPosition;
        /// <summary>
        /// Toolbar width at the last resize. The difference between it and the new width is the
        /// amount OrangeToolbarWinform_SizeChanged hands to a single panel.
        /// </summary>
        private int oldBrowserWidth;
        /// <summary>
        /// Preferred search width. It is set from the contents on the first layout and then follows
        /// the panel; widening the toolbar gives width back to the search panel while it is
        /// narrower than this.
        /// </summary>
        private int searchWidth;
        /// <summary>
        /// Summed width of the visible settings widgets at the first layout. While the settings
        /// panel is narrower than this plus 10, toolbar width changes go to the settings panel.
        /// </summary>
        private int maxSettingsWidth;

        private System.ComponentModel.Container components;

        /// <summary>
        /// Lets ShowDW start the registry watcher thread only once per toolbar, on the first show
        /// or hide call.
        /// </summary>
        private bool firstShowDWDone = false;

        /// <summary>
        /// Created in the constructor around this toolbar. It carries the isSync and isSynclockded
        /// flags, is handed to the ServerListener and is attached to the remote server.
        /// </summary>
        public SearchBar.Client client;
        
        public string serverPath = "";

        //variables pour la gestion IPC distance.
        public knownObject.IRemoteOperation remoteServer;
        /// <summary>
        /// Set once ConnectToserver has attached the client and started its connection listener.
        /// After that, ConnectToserver returns true without attaching again.
        /// </summary>
        public bool isClientAttached = false;

        /// <summary>
        /// Becomes true only after the IPC channel registers. InitRemoting's retry loop keeps
        /// running while it is false.
        /// </summary>
        bool isIPCAdressUnique = false;
        /// <summary>
        /// Cap on InitRemoting attempts, counted in nbTryConect. The retry loop stops once the
        /// count goes past 10.
        /// </summary>
        private static int nbMaxTryConnect = 10;

        int nbTryConect = 0;

        /// <summary>
        /// Set by initRemoteServer once it has a proxy. runServerConenctionListener calls
        /// InitRemoting again only while this is false.
        /// </summary>
        public bool isServerInit = false;

        /// <summary>
        /// Search box that updateHistorySearch uses to replay a search received from another
        /// toolbar.
        /// </summary>
        public Controls.EditBox editBox;

        #endregion

        #region types

        /// <summary>
        /// Flag values passed to Explorer.Navigate as its flags argument. NavigateUrl uses
        /// navOpenInNewWindow for "_blank" and navOpenInNewTab for "_tab". Each value is a distinct
        /// bit, so values can be combined.
        /// </summary>
        public enum BrowserNavConstants
        {
            navOpenInNewWindow = 0x0001,
            navNoHistory = 0x0002,
            navNoReadFromCache = 0x0004,
            navNoWriteToCache = 0x0008,
            navAllowAutosearch = 0x0010,
            navBrowserBar = 0x0020,
            navHyperlink = 0x0040,
            navEnforceRestricted = 0x0080,
            navNewWindowsManaged = 0x0100,
            navUntrustedForDownload = 0x0200,
            navTrustedForActiveX = 0x0400,
            navOpenInNewTab = 0x0800,
            navOpenInBackgroundTab = 0x1000,
            navKeepWordWheelText = 0x2000
        }
        #endregion

        public FlowLayoutPanel orangeFlowLayoutPanelSearch;
        public System.Windows.Forms.FlowLayoutPanel OrangeFlowLayoutPanelServices;
        public System.Windows.Forms.FlowLayoutPanel orangeFlowLayoutPanelSettings;
        public Infragistics.Win.Misc.UltraPanel orangeSearchPanel;
        public Infragistics.Win.Misc.UltraSplitter orangeSplitterSearch;
        public Infragistics.Win.Misc.UltraPanel orangeServicesPanel;
        public Infragistics.Win.Misc.UltraSplitter orangeSplitterServices;
        public Infragistics.Win.Misc.UltraPanel orangeSettingPannel;
        private Infragistics.Win.Misc.UltraPanel orangeServicesPanelLeftSide;
        public Infragistics.Win.Misc.UltraPanel orangeServicesPanelRightSide;
        public Infragistics.Win.Misc.UltraPanel orangeServicesPanelCenter;

        #region Delegate declarations
        /// <summary>
        /// Signature shared by the four Add... methods so that each can re-invoke itself on the UI
        /// thread.
        /// </summary>
        private delegate void _AddOrangeFlowLayoutPanel(Control control);
        public delegate void _showMessageBox(string message);
        #endregion

        #region constructors

        /// <summary>
        /// Order matters: viewID must exist before the client is built, and InitializeComponent
        /// must run before the chevron and tooltip stage, which uses the buttons and splitters it
        /// creates. Each stage has its own catch, so a layout failure still lets the chevron stage
        /// run, and every failure is only logged.
        /// </summary>
        public Toolbar()
        {
            try
            {
                //Random aléatoire pour le viewID
                //maxint = 2 147 483 647
                System.Random rd = new System.Random();
                // Two values from 0 to 99998 combine into up to ten digits: 12345 and 678 give
                // 1234500678. Larger first values overflow int, since 99998 * 100000 exceeds
                // int.MaxValue and wraps in the default unchecked arithmetic; Math.Abs then turns
                // a wrapped negative result positive.
                viewID = Math.Abs((rd.Next(99999) * 100000) + rd.Next(99999));

                // ****** Création du Client **********
                client = new SearchBar.Client(this);

                // ******** START IPC SERVER LISTENER ********
                startServer();

                try
                {
                    InitializeComponent();

                }
                
                catch (Exception e)
                {
                    Log.logException("Toolbar::StyleManager.Load", e);
                }
                
                // ***** Création d'un chevron dans le panel de service.*******
                try
                {
                    // ChevronService receives this toolbar and works on servicesChevronButton, so
                    // it is created only after InitializeComponent has built that button.
                    this.serviceChevron = new ChevronService(this);
                    servicesChevronButton.StyleSetName = "Chevron";
                    this.serviceChevron.initChevron();

                    // The tooltip appears after a 500 ms hover. All three tooltips use
                    // AutoPopDelay 0 and InitialDelay 500.
                    this._serviceChevronTooltip = new Infragistics.Win.ToolTip(this.servicesChevronButton);
                    this._serviceChevronTooltip.AutoPopDelay = 0;
                    this._serviceChevronTooltip.InitialDelay = 500;
                    this._serviceChevronTooltip.ToolTipText = this.CHEVRON_TOOLTIP;



                    // The settings-area chevron, which startToolbar hides once the view exists.
                    // Right after it, isLoaded becomes true, which makes the first pass of each
                    // resize handler size its panel from the contents.
                    this.globalChevron = new ChevronGlobal(this);
                    globalChevronButton.StyleSetName = "Chevron";
                    this.globalChevron.initChevron();

                    // Toolbar is now created
                    this.isLoaded = true;

                    // Expand Tooltip

                    this._toolTipSplitterSearch = new Infragistics.Win.ToolTip(this.orangeSplitterSearch);
                    this._toolTipSplitterSearch.AutoPopDelay = 0;
                    this._toolTipSplitterSearch.InitialDelay = 500;
                    this._toolTipSplitterSearch.ToolTipText = this.SEARCHSPLITTER_TOOLTIP;


                    this._toolTipSplitterService = new Infragistics.Win.ToolTip(this.orangeSplitterServices);
                    this._toolTipSplitterService.AutoPopDelay = 0;
                    this._toolTipSplitterService.InitialDelay = 500;
                    this._toolTipSplitterService.ToolTipText = this.SETTINGSPLITTER_TOOLTIP;
                }

                catch (Exception e)
                {
                    Log.logException("Toolbar::StyleManager.Load", e);
                }

            }
            catch (Exception e)
            {
                Log.logException("Toolbar::Toolbar", e);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Marshals to the thread that owns orangeServicesPanel through getInvoker and shows the
        /// message there. Control.Invoke is synchronous, so a caller on another thread waits until
        /// the box is closed.
        /// </summary>
        public void showMessageBox(string message)
        {
            if (this.needInvoke())
            {
                this.getInvoker().Invoke(new _showMessageBox(this.showMessageBox), new object[] { message });
            }
            else
            {
                MessageBox.Show(message);
            }
        }


        /// <summary>
        /// Starts a ServerListener built around the client, not this toolbar. It runs in the
        /// constructor before any controls exist.
        /// </summary>
        void startServer() {
            ToolsCsharp.Log.logMessage("INOUT", "Lancement du ServerListener");
            ServerListener listener = new ServerListener(this.client);
            listener.startListener();
        }

        /// <summary>
        /// Registers an IPC channel for this toolbar, then gets the remote server proxy. The
        /// channel name uses the client's view ID and the port name uses a random value derived
        /// from viewID; exclusiveAddressUse makes registration throw if that port name is taken. On
        /// any exception the attempt is counted and the method calls itself again, drawing a new
        /// port name each time, until a registration succeeds or more than nbMaxTryConnect attempts
        /// have been made.
        /// </summary>
        void InitRemoting()
        {
            try
            {

                isIPCAdressUnique = false;

                Random rd = new Random();
                // Scales viewID by the ratio of two random numbers: viewID 1000 with 300 and 150
                // gives 1000 * 300 / 150 = 2000. The product can wrap in int arithmetic, and a
                // zero divisor throws, which sends control to the retry path.
                int uniqueRd = ((viewID) * Math.Abs(rd.Next(99999))) / Math.Abs(rd.Next(99999));
                BinaryClientFormatterSinkProvider clientSinkProvider2 = new BinaryClientFormatterSinkProvider();
                BinaryServerFormatterSinkProvider serverSinkProvider = new BinaryServerFormatterSinkProvider();
                serverSinkProvider.TypeFilterLevel =
                System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
                
                IDictionary props = new Hashtable();
                props["name"] = "OrangeIpcClient" + client.getViewID();
                props["typeFilterLevel"] = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
                props["portName"] = "OrangeIpcClient" + uniqueRd;
                // Only the current Windows account is granted access to this channel's port.
                props["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
                props["exclusiveAddressUse"] = true;

                IpcChannel ipcClientChannel = new IpcChannel(props, clientSinkProvider2, serverSinkProvider);
                ChannelServices.RegisterChannel(ipcClientChannel, false);
                // Reached only if registration did not throw. The catch's retry loop tests this
                // flag.
                isIPCAdressUnique = true;

                initRemoteServer();
            }

            catch (Exception)
            {
                nbTryConect++;
                while (!isIPCAdressUnique && nbTryConect <= nbMaxTryConnect)
                {
                    InitRemoting();

                }

            }


        }

        /// <summary>
        /// Builds a proxy for the server object published at a fixed IPC URI. Activator.GetObject
        /// makes no call to the server, so isServerInit becomes true even if no server is
        /// listening. Errors show up later, when a proxy method is called, and each remote call in
        /// this class has its own try/catch.
        /// </summary>
        public void initRemoteServer()
        {
            try {
                Log.logMessage("INOUT", "Récupération de l'Objet RemoteServer");
                remoteServer = (IRemoteOperation)System.Activator.GetObject(typeof(IRemoteOperation), "ipc://Server/RemotingServer");
                isServerInit = true;
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Builds this toolbar's view. It gets the controller and creates the widget factory, marks
        /// viewID as current in the browser singleton, and initialises the controller with that
        /// browser. It then loads the style library once per process, registers this toolbar under
        /// viewID, and asks the controller to create the widgets. Any exception is logged, and the
        /// rest of Toolbar_Load still runs.
        /// </summary>
        private void startToolbar()
        {
            try
            {
                // View creation
                toolbarController = ToolbarControllerWrapper.CToolbarWrapper.instance();
                widgetFactory = new Controls.WidgetFactory(this);
                global::Controls.Browser.GetInstance().setCurrentViewID(viewID);

                ToolsCsharp.Log.logMessage("DBG", "**** STARTING NEW VXT TOOLBAR WITH VIEW: " + viewID + " ****");

                toolbarController.initialize(global::Controls.Browser.GetInstance());


                try
                {
                    // Guarded by the static flag so the style file is read once for all toolbars.
                    // A load failure is swallowed and leaves the flag false.
                    if (!styleLoaded)
                    {
                        Infragistics.Win.AppStyling.StyleManager.Load(global::Controls.Browser.GetInstance().getStylesPath() + "OrangeToolbar.isl");
                        styleLoaded = true;
                    }
                }
                catch {
                }

                // Registering in toolbarsDictionary is what makes this toolbar visible to lockSync
                // and unLockSync.
                global::Controls.Browser.GetInstance().addToolbar(this, viewID);

                toolbarController.createView(widgetFactory, viewID);

                // Seeds the width baseline. If it stayed 0, the first
                // OrangeToolbarWinform_SizeChanged would see a change equal to the whole width and
                // skip its panel adjustment.
                oldBrowserWidth = this.Width;
                globalChevron.hide();
                ToolsCsharp.Log.logMessage("INOUT", "Toolbar::End Constructor");
            }
            catch (Exception e)
            {
                Log.logError("Toolbar::" + e.Message + "\n" + e.Source + "\n" + e.StackTrace);
            }
        }
#endregion

        #region Overrides
        ~Toolbar()
        {
        }


        /// <summary>
        /// Logs the host window handle, then lets the base class finish attaching to the browser.
        /// </summary>
        protected override void OnExplorerAttached(EventArgs ea)
        {
            Log.logMessage("DBG", "Toolbar::OnExplorerAttached: hWnd[" + Explorer.HWND + "]");
            base.OnExplorerAttached(ea);
        }

        /// <summary>
        /// Runs forever on a background thread. It writes the same four-byte value to LoadTimeArray
        /// and NavTimeArray under this band's GUID, then loops: register for a change notification
        /// on that key and its subkeys, block until a value is set, close both handles, and write
        /// the two values again. An exception is logged and the loop carries on. As a background
        /// thread, it ends with the process.
        /// </summary>
        public void startToolbarThread()
        {
            byte[] arrayCloseIE = new byte[] { 0x07, 0x00, 0x00, 0x00 };
            // Reset load time for event registering
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore", "LoadTimeArray", arrayCloseIE, Microsoft.Win32.RegistryValueKind.Binary);
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore", "NavTimeArray", arrayCloseIE, Microsoft.Win32.RegistryValueKind.Binary);
            while (true)
            {
                IntPtr m_regKeyEvent;
                IntPtr hKey;
                string sKeyPath;
                try
                {
                    //Create event
                    m_regKeyEvent = CreateEvent(IntPtr.Zero, false, false, null);
                    //Get handle to key you want to watch
                    sKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore";
                    // HKEY_CURRENT_USER is a long constant. The unchecked cast to int keeps its
                    // bit pattern as a negative int, so the IntPtr holds the predefined root key
                    // handle.
                    RegOpenKey(new IntPtr(unchecked((int)HKEY_CURRENT_USER)), sKeyPath, out hKey);
                    // watchSubTree true with the LAST_SET filter signals the event when any value
                    // under the key or its subkeys is written. async true makes the call return at
                    // once and signal the event later.
                    RegNotifyChangeKeyValue(hKey, true, (int)REG_NOTIFY_CHANGE_LAST_SET, m_regKeyEvent, true);
                    // Blocks until the key changes. The event and key handles are then closed, so
                    // each pass starts with fresh ones.
                    WaitForSingleObject(m_regKeyEvent, INFINITE);
                    CloseHandle(m_regKeyEvent);
                    RegCloseKey(hKey);
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore", "LoadTimeArray", arrayCloseIE, Microsoft.Win32.RegistryValueKind.Binary);
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore", "NavTimeArray", arrayCloseIE, Microsoft.Win32.RegistryValueKind.Binary);
                }
                catch (Exception e)
                {
                    Log.logError("StartToolbarThread : Problème lors de l'écriture de la clef de temps : " + e.ToString());
                }
            }
        }
        /// <summary>
        /// The base class handles show and hide. On the first call only, the two registry values
        /// are written once and the watcher is started as a background thread. firstShowDWDone is
        /// set even if the write or the thread start fails, so neither is retried.
        /// </summary>
        public override void ShowDW(bool fShow)
        {
            base.ShowDW(fShow);
            if (!firstShowDWDone)
            {
                // Création du thread qui sera lancé et bloqué tant qu'1 onglet sera ouvert
                try
                {
                    byte[] arrayCloseIE = new byte[] { 0x07, 0x00, 0x00, 0x00 };
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore", "LoadTimeArray", arrayCloseIE, Microsoft.Win32.RegistryValueKind.Binary);
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore", "NavTimeArray", arrayCloseIE, Microsoft.Win32.RegistryValueKind.Binary);
                    Thread startTbThread = new Thread(new ThreadStart(startToolbarThread));
                    startTbThread.IsBackground = true;
                    startTbThread.Start();
                }
                catch (Exception e)
                {
                    Log.logError("StartToolbarThread : Problème lors de l'écriture de la clef de temps : " + e.ToString());
                }
                firstShowDWDone = true;
            }
        }
        #endregion
        #region code pour un add qui fonctionne aussi dans un thread utilisateur.
        // --------------------Code pour le add avec les thread User---------

        // add dans les flow layout.
        public void AddOrangeFlowLayoutPanelServices(Control control)
        {
            // Off the UI thread, the method re-enters itself through Invoke, which blocks until
            // the control has been added on the owning thread. The three methods below follow the
            // same pattern, each on its own target panel.
            if (this.OrangeFlowLayoutPanelServices.InvokeRequired)
            {
                this.OrangeFlowLayoutPanelServices.Invoke(new _AddOrangeFlowLayoutPanel(this.AddOrangeFlowLayoutPanelServices), new object[] { control });
            }
            else
            {
                Log.logMessage("DBG", "Toolbar::AddOrangeFlowLayoutPanelServices: Invoke Not Required");
                Log.logMessage("DBG", "Toolbar::AddOrangeFlowLayoutPanelServices: VXT Adding control with name " + control.Name);
                this.OrangeFlowLayoutPanelServices.Controls.Add(control);
            }
        }

        public void AddOrangeFlowLayoutPanelSearch(Control control)
        {
            if (this.orangeFlowLayoutPanelSearch.InvokeRequired)
            {
                Log.logMessage("DBG", "Toolbar::AddOrangeFlowLayoutPanelSearch: InvokeRequired");
                this.orangeFlowLayoutPanelSearch.Invoke(new _AddOrangeFlowLayoutPanel(this.AddOrangeFlowLayoutPanelSearch), new object[] { control });
            }
            else
            {
                this.orangeFlowLayoutPanelSearch.Controls.Add(control);
            }
        }

        public void AddOrangeFlowLayoutPanelSettings(Control control)
        {
            if (this.orangeFlowLayoutPanelSettings.InvokeRequired)
            {
                Log.logMessage("DBG", "Toolbar::AddOrangeFlowLayoutPanelSettings: InvokeRequired");
                this.orangeFlowLayoutPanelSettings.Invoke(new _AddOrangeFlowLayoutPanel(this.AddOrangeFlowLayoutPanelSettings), new object[] { control });
            }
            else
            {
                this.orangeFlowLayoutPanelSettings.Controls.Add(control);
            }
        }

        public void AddOrangeFlowLayoutPanelStatisticServices(Control control)
        {
            // Checks and invokes on the right-side panel's client area, which also holds the
            // services chevron button, so controls added here sit next to that button.
            if (this.orangeServicesPanelRightSide.ClientArea.InvokeRequired)
            {
                Log.logMessage("DBG", "Toolbar::AddOrangeFlowLayoutPanelStatisticServices: InvokeRequired");
                this.orangeServicesPanelRightSide.ClientArea.Invoke(new _AddOrangeFlowLayoutPanel(this.AddOrangeFlowLayoutPanelStatisticServices), new object[] { control });
            }
            else
            {
                this.orangeServicesPanelRightSide.ClientArea.Controls.Add(control);
            }
        }

        /// <summary>
        /// Uses orangeServicesPanel's InvokeRequired for the whole toolbar, because
        /// InitializeComponent creates every control on one thread. getInvoker returns the same
        /// panel, so Invoke runs on the thread this check refers to.
        /// </summary>
        public bool needInvoke()
        {
            return this.orangeServicesPanel.InvokeRequired;
        }

        public Control getInvoker()
        {
            return this.orangeServicesPanel;
        }

        public delegate bool _connectToServer();

        /// <summary>
        /// Replays a search received from another toolbar, unless this client is sync-locked. Off
        /// the UI thread it re-invokes itself through the panel invoker. After submitting, it calls
        /// lockSync, which locks every registered client when there is more than one toolbar.
        /// </summary>
        public void updateHistorySearch(string history)
        {

            if (this.needInvoke()) // need invoke
            {
                this.getInvoker().Invoke(new _updateHistorySearch(this.updateHistorySearch), new object[] { history });
            }
            else
            {
                if (!this.client.isSynclockded)
                {
                    // Saves the current text so that only the submission sees the history value;
                    // the user's text is put back right after _submit.
                    String _tmp = this.editBox.editBox.Text;
                    this.editBox.editBox.Text = history;
                    this.editBox._submit();
                    this.editBox.editBox.Text = _tmp;
                    lockSync();
                }
            }
        }

        /**
         *@name  : lockSync()
         *@param : none
         *@return: none
         *@desc  : This function need to be private and have to be called when one of the toolbar received
         *         an updateHistorySearch order. 
         * 
        */
        public void lockSync()
        {
            // With a single toolbar the flag is left unchanged. With two or more, every registered
            // client, this one included, is locked.
            if (global::Controls.Browser.GetInstance().toolbarsDictionary.Count > 1)
            {
                foreach (Toolbar obj in global::Controls.Browser.GetInstance().toolbarsDictionary.Values)
                {
                    obj.client.isSynclockded = true;
                }
            }
        }
        /**
         *@name  : unLockSync()
         *@param : none
         *@return: none
         *@desc  : This function need to be private and have to be called when one of the toolbar received
         *         an updateHistorySearch order. 
         * 
        */
        public void unLockSync()
        {
                // Clears isSynclockded on every registered client, but only when more than one
                // toolbar is registered.
                if (global::Controls.Browser.GetInstance().toolbarsDictionary.Count > 1)
                {
                    foreach (Toolbar obj in global::Controls.Browser.GetInstance().toolbarsDictionary.Values)
                    {
                        obj.client.isSynclockded = false;
                    }
                }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Toolbar));
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            this.orangeServicesPanel = new Infragistics.Win.Misc.UltraPanel();
            this.orangeServicesPanelRightSide = new Infragistics.Win.Misc.UltraPanel();
            this.servicesChevronButton = new Infragistics.Win.Misc.UltraDropDownButton();
            this.orangeServicesPanelCenter = new Infragistics.Win.Misc.UltraPanel();
            this.OrangeFlowLayoutPanelServices = new System.Windows.Forms.FlowLayoutPanel();
            this.orangeServicesPanelLeftSide = new Infragistics.Win.Misc.UltraPanel();
            this.orangeFlowLayoutPanelSettings = new System.Windows.Forms.FlowLayoutPanel();
            this.orangeFlowLayoutPanelSearch = new System.Windows.Forms.FlowLayoutPanel();
            this.orangeSearchPanel = new Infragistics.Win.Misc.UltraPanel();
            this.orangeSplitterSearch = new Infragistics.Win.Misc.UltraSplitter();
            this.orangeSplitterServices = new Infragistics.Win.Misc.UltraSplitter();
            this.orangeSettingPannel = new Infragistics.Win.Misc.UltraPanel();
            this.orangeChevronPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.globalChevronButton = new Infragistics.Win.Misc.UltraDropDownButton();
            this.orangeSettingCenterPanel = new System.Windows.Forms.Panel();
            this.OrangeEmptySettingPanel = new System.Windows.Forms.Panel();
            this.orangeServicesPanel.ClientArea.SuspendLayout();
            this.orangeServicesPanel.SuspendLayout();
            this.orangeServicesPanelRightSide.ClientArea.SuspendLayout();
            this.orangeServicesPanelRightSide.SuspendLayout();
            this.orangeServicesPanelCenter.ClientArea.SuspendLayout();
            this.orangeServicesPanelCenter.SuspendLayout();
            this.orangeServicesPanelLeftSide.SuspendLayout();
            this.orangeSearchPanel.ClientArea.SuspendLayout();
            this.orangeSearchPanel.SuspendLayout();
            this.orangeSettingPannel.ClientArea.SuspendLayout();
            this.orangeSettingPannel.SuspendLayout();
            this.orangeChevronPanel.SuspendLayout();
            this.orangeSettingCenterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // orangeServicesPanel
            // 
            appearance1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            appearance1.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Stretched;
            this.orangeServicesPanel.Appearance = appearance1;
            // 
            // orangeServicesPanel.ClientArea
            // 
            this.orangeServicesPanel.ClientArea.Controls.Add(this.orangeServicesPanelRightSide);
            this.orangeServicesPanel.ClientArea.Controls.Add(this.orangeServicesPanelCenter);
            this.orangeServicesPanel.ClientArea.Controls.Add(this.orangeServicesPanelLeftSide);
            this.orangeServicesPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.orangeServicesPanel.Location = new System.Drawing.Point(215, 0);
            this.orangeServicesPanel.MinimumSize = new System.Drawing.Size(75, 0);
            this.orangeServicesPanel.Name = "orangeServicesPanel";
            this.orangeServicesPanel.Size = new System.Drawing.Size(400, 62);
            this.orangeServicesPanel.TabIndex = 3;
            this.orangeServicesPanel.SizeChanged += new System.EventHandler(this.orangeServicesPanel_SizeChanged);
            // 
            // orangeServicesPanelRightSide
            // 
            appearance2.BackColor = System.Drawing.Color.Transparent;
            appearance2.ImageBackground = ((System.Drawing.Image)(resources.GetObject("appearance2.ImageBackground")));
            appearance2.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Tiled;
            this.orangeServicesPanelRightSide.Appearance = appearance2;
            // 
            // orangeServicesPanelRightSide.ClientArea
            // 
            this.orangeServicesPanelRightSide.ClientArea.Controls.Add(this.servicesChevronButton);
            this.orangeServicesPanelRightSide.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orangeServicesPanelRightSide.Location = new System.Drawing.Point(331, 0);
            this.orangeServicesPanelRightSide.Margin = new System.Windows.Forms.Padding(0);
            this.orangeServicesPanelRightSide.MaximumSize = new System.Drawing.Size(60, 0);
            this.orangeServicesPanelRightSide.MinimumSize = new System.Drawing.Size(65, 0);
            this.orangeServicesPanelRightSide.Name = "orangeServicesPanelRightSide";
            this.orangeServicesPanelRightSide.Size = new System.Drawing.Size(65, 62);
            this.orangeServicesPanelRightSide.TabIndex = 2;
            // 
            // servicesChevronButton
            // 
            this.servicesChevronButton.Location = new System.Drawing.Point(0, 2);
            this.servicesChevronButton.Name = "servicesChevronButton";
            this.servicesChevronButton.ShowFocusRect = false;
            this.servicesChevronButton.Size = new System.Drawing.Size(31, 29);
            this.servicesChevronButton.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
            this.servicesChevronButton.TabIndex = 1;
            this.servicesChevronButton.WrapText = false;
            this.servicesChevronButton.MouseEnterElement += new Infragistics.Win.UIElementEventHandler(this.servicesChevronButton_MouseEnterElement);
            // 
            // orangeServicesPanelCenter
            // 
            appearance3.BackColor = System.Drawing.Color.Gainsboro;
            appearance3.ImageBackground = global::WeldeTor.Properties.Resources.ServicePanel_Center;
            appearance3.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Tiled;
            this.orangeServicesPanelCenter.Appearance = appearance3;
            // 
            // orangeServicesPanelCenter.ClientArea
            // 
            this.orangeServicesPanelCenter.ClientArea.Controls.Add(this.OrangeFlowLayoutPanelServices);
            this.orangeServicesPanelCenter.Dock = System.Windows.Forms.DockStyle.Left;
            this.orangeServicesPanelCenter.Location = new System.Drawing.Point(6, 0);
            this.orangeServicesPanelCenter.Name = "orangeServicesPanelCenter";
            this.orangeServicesPanelCenter.Size = new System.Drawing.Size(325, 62);
            this.orangeServicesPanelCenter.TabIndex = 1;
            // 
            // OrangeFlowLayoutPanelServices
            // 
            this.OrangeFlowLayoutPanelServices.BackColor = System.Drawing.Color.Transparent;
            this.OrangeFlowLayoutPanelServices.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.OrangeFlowLayoutPanelServices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OrangeFlowLayoutPanelServices.Location = new System.Drawing.Point(0, 0);
            this.OrangeFlowLayoutPanelServices.Margin = new System.Windows.Forms.Padding(0);
            this.OrangeFlowLayoutPanelServices.Name = "OrangeFlowLayoutPanelServices";
            this.OrangeFlowLayoutPanelServices.Size = new System.Drawing.Size(325, 62);
            this.OrangeFlowLayoutPanelServices.TabIndex = 0;
            this.OrangeFlowLayoutPanelServices.WrapContents = false;
            // 
            // orangeServicesPanelLeftSide
            // 
            appearance4.ImageBackground = global::WeldeTor.Properties.Resources.ServicePanel_Left;
            appearance4.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Tiled;
            this.orangeServicesPanelLeftSide.Appearance = appearance4;
            this.orangeServicesPanelLeftSide.Dock = System.Windows.Forms.DockStyle.Left;
            this.orangeServicesPanelLeftSide.Location = new System.Drawing.Point(0, 0);
            this.orangeServicesPanelLeftSide.Margin = new System.Windows.Forms.Padding(0);
            this.orangeServicesPanelLeftSide.Name = "orangeServicesPanelLeftSide";
            this.orangeServicesPanelLeftSide.Size = new System.Drawing.Size(6, 62);
            this.orangeServicesPanelLeftSide.TabIndex = 0;
            // 
            // orangeFlowLayoutPanelSettings
            // 
            this.orangeFlowLayoutPanelSettings.BackColor = System.Drawing.Color.Transparent;
            this.orangeFlowLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orangeFlowLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
            this.orangeFlowLayoutPanelSettings.Margin = new System.Windows.Forms.Padding(0);
            this.orangeFlowLayoutPanelSettings.MinimumSize = new System.Drawing.Size(1, 0);
            this.orangeFlowLayoutPanelSettings.Name = "orangeFlowLayoutPanelSettings";
            this.orangeFlowLayoutPanelSettings.Size = new System.Drawing.Size(210, 62);
            this.orangeFlowLayoutPanelSettings.TabIndex = 0;
            this.orangeFlowLayoutPanelSettings.WrapContents = false;
            // 
            // orangeFlowLayoutPanelSearch
            // 
            this.orangeFlowLayoutPanelSearch.BackColor = System.Drawing.Color.Transparent;
            this.orangeFlowLayoutPanelSearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orangeFlowLayoutPanelSearch.Location = new System.Drawing.Point(0, 0);
            this.orangeFlowLayoutPanelSearch.Margin = new System.Windows.Forms.Padding(0);
            this.orangeFlowLayoutPanelSearch.Name = "orangeFlowLayoutPanelSearch";
            this.orangeFlowLayoutPanelSearch.Size = new System.Drawing.Size(200, 62);
            this.orangeFlowLayoutPanelSearch.TabIndex = 0;
            this.orangeFlowLayoutPanelSearch.WrapContents = false;
            this.orangeFlowLayoutPanelSearch.Resize += new System.EventHandler(this.orangeFlowLayoutPanelSearch_Resize);
            // 
            // orangeSearchPanel
            // 
            appearance5.BackColor = System.Drawing.Color.Transparent;
            this.orangeSearchPanel.Appearance = appearance5;
            // 
            // orangeSearchPanel.ClientArea
            // 
            this.orangeSearchPanel.ClientArea.Controls.Add(this.orangeFlowLayoutPanelSearch);
            this.orangeSearchPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.orangeSearchPanel.Location = new System.Drawing.Point(0, 0);
            this.orangeSearchPanel.Name = "orangeSearchPanel";
            this.orangeSearchPanel.Size = new System.Drawing.Size(200, 62);
            this.orangeSearchPanel.TabIndex = 1;
            this.orangeSearchPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.orangeSearchPanel_SizeChanged);
            // 
            // orangeSplitterSearch
            // 
            appearance6.BackColor = System.Drawing.Color.Transparent;
            appearance6.BackGradientStyle = Infragistics.Win.GradientStyle.None;
            appearance6.ImageBackground = global::WeldeTor.Properties.Resources.splitter;
            appearance6.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Stretched;
            this.orangeSplitterSearch.Appearance = appearance6;
            this.orangeSplitterSearch.BackColor = System.Drawing.Color.Transparent;
            this.orangeSplitterSearch.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.orangeSplitterSearch.CollapseUIType = Infragistics.Win.Misc.CollapseUIType.None;
            this.orangeSplitterSearch.Location = new System.Drawing.Point(200, 0);
            this.orangeSplitterSearch.Margin = new System.Windows.Forms.Padding(5);
            this.orangeSplitterSearch.Name = "orangeSplitterSearch";
            this.orangeSplitterSearch.RestoreExtent = 243;
            this.orangeSplitterSearch.Size = new System.Drawing.Size(15, 62);
            this.orangeSplitterSearch.TabIndex = 2;
            this.orangeSplitterSearch.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.orangeSplitterSearch.MouseLeave += new System.EventHandler(this.orangeSplitterSearch_MouseLeave);
            this.orangeSplitterSearch.SplitterDragCompleted += new Infragistics.Win.Misc.SplitterDragCompletedEventHandler(this.orangeSplitterSearch_SplitterDragCompleted);
            this.orangeSplitterSearch.SplitterDragStart += new Infragistics.Win.Misc.SplitterDragStartEventHandler(this.orangeSplitterSearch_SplitterDragStart);
            this.orangeSplitterSearch.MouseHover += new System.EventHandler(this.orangeSplitterSearch_MouseHover);
            // 
            // orangeSplitterServices
            // 
            appearance7.BackColor = System.Drawing.Color.Transparent;
            appearance7.BackGradientStyle = Infragistics.Win.GradientStyle.None;
            appearance7.BackHatchStyle = Infragistics.Win.BackHatchStyle.None;
            appearance7.ImageBackground = global::WeldeTor.Properties.Resources.splitter;
            appearance7.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Stretched;
            this.orangeSplitterServices.Appearance = appearance7;
            this.orangeSplitterServices.BackColor = System.Drawing.Color.Transparent;
            this.orangeSplitterServices.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.orangeSplitterServices.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
            this.orangeSplitterServices.CollapseUIType = Infragistics.Win.Misc.CollapseUIType.None;
            this.orangeSplitterServices.Location = new System.Drawing.Point(615, 0);
            this.orangeSplitterServices.Name = "orangeSplitterServices";
            this.orangeSplitterServices.RestoreExtent = 0;
            this.orangeSplitterServices.Size = new System.Drawing.Size(15, 62);
            this.orangeSplitterServices.TabIndex = 4;
            this.orangeSplitterServices.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.orangeSplitterServices.MouseLeave += new System.EventHandler(this.orangeSplitterServices_MouseLeave);
            this.orangeSplitterServices.SplitterDragCompleted += new Infragistics.Win.Misc.SplitterDragCompletedEventHandler(this.orangeSplitterServices_SplitterDragCompleted);
            this.orangeSplitterServices.MouseHover += new System.EventHandler(this.orangeSplitterServices_MouseHover);
            // 
            // orangeSettingPannel
            // 
            appearance8.BackColor = System.Drawing.Color.Transparent;
            this.orangeSettingPannel.Appearance = appearance8;
            // 
            // orangeSettingPannel.ClientArea
            // 
            this.orangeSettingPannel.ClientArea.Controls.Add(this.orangeChevronPanel);
            this.orangeSettingPannel.ClientArea.Controls.Add(this.orangeSettingCenterPanel);
            this.orangeSettingPannel.ClientArea.Controls.Add(this.OrangeEmptySettingPanel);
            this.orangeSettingPannel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orangeSettingPannel.Location = new System.Drawing.Point(630, 0);
            this.orangeSettingPannel.MinimumSize = new System.Drawing.Size(40, 0);
            this.orangeSettingPannel.Name = "orangeSettingPannel";
            this.orangeSettingPannel.Size = new System.Drawing.Size(268, 62);
            this.orangeSettingPannel.TabIndex = 5;
            this.orangeSettingPannel.SizeChanged += new System.EventHandler(this.orangeSettingPannel_SizeChanged);
            // 
            // orangeChevronPanel
            // 
            this.orangeChevronPanel.BackColor = System.Drawing.Color.Transparent;
            this.orangeChevronPanel.Controls.Add(this.globalChevronButton);
            this.orangeChevronPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.orangeChevronPanel.Location = new System.Drawing.Point(231, 0);
            this.orangeChevronPanel.Margin = new System.Windows.Forms.Padding(0);
            this.orangeChevronPanel.Name = "orangeChevronPanel";
            this.orangeChevronPanel.Size = new System.Drawing.Size(37, 62);
            this.orangeChevronPanel.TabIndex = 4;
            this.orangeChevronPanel.Visible = false;
            // 
            // globalChevronButton
            // 
            this.globalChevronButton.Location = new System.Drawing.Point(3, 3);
            this.globalChevronButton.Name = "globalChevronButton";
            this.globalChevronButton.Size = new System.Drawing.Size(31, 29);
            this.globalChevronButton.Style = Infragistics.Win.Misc.SplitButtonDisplayStyle.DropDownButtonOnly;
            this.globalChevronButton.TabIndex = 2;
            this.globalChevronButton.Visible = false;
            this.globalChevronButton.WrapText = false;
            // 
            // orangeSettingCenterPanel
            // 
            this.orangeSettingCenterPanel.BackColor = System.Drawing.Color.Transparent;
            this.orangeSettingCenterPanel.Controls.Add(this.orangeFlowLayoutPanelSettings);
            this.orangeSettingCenterPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.orangeSettingCenterPanel.Location = new System.Drawing.Point(31, 0);
            this.orangeSettingCenterPanel.Margin = new System.Windows.Forms.Padding(0);
            this.orangeSettingCenterPanel.Name = "orangeSettingCenterPanel";
            this.orangeSettingCenterPanel.Size = new System.Drawing.Size(210, 62);
            this.orangeSettingCenterPanel.TabIndex = 3;
            // 
            // OrangeEmptySettingPanel
            // 
            this.OrangeEmptySettingPanel.BackColor = System.Drawing.Color.Transparent;
            this.OrangeEmptySettingPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.OrangeEmptySettingPanel.Location = new System.Drawing.Point(0, 0);
            this.OrangeEmptySettingPanel.Margin = new System.Windows.Forms.Padding(0);
            this.OrangeEmptySettingPanel.Name = "OrangeEmptySettingPanel";
            this.OrangeEmptySettingPanel.Size = new System.Drawing.Size(31, 62);
            this.OrangeEmptySettingPanel.TabIndex = 2;
            // 
            // Toolbar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.orangeSettingPannel);
            this.Controls.Add(this.orangeSplitterServices);
            this.Controls.Add(this.orangeServicesPanel);
            this.Controls.Add(this.orangeSplitterSearch);
            this.Controls.Add(this.orangeSearchPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(0, 32);
            this.MinSize = new System.Drawing.Size(0, 24);
            this.Name = "Toolbar";
            this.Size = new System.Drawing.Size(898, 62);
            this.Title = "";
            this.Load += new System.EventHandler(this.Toolbar_Load);
            this.SizeChanged += new System.EventHandler(this.OrangeToolbarWinform_SizeChanged);
            this.orangeServicesPanel.ClientArea.ResumeLayout(false);
            this.orangeServicesPanel.ResumeLayout(false);
            this.orangeServicesPanelRightSide.ClientArea.ResumeLayout(false);
            this.orangeServicesPanelRightSide.ResumeLayout(false);
            this.orangeServicesPanelCenter.ClientArea.ResumeLayout(false);
            this.orangeServicesPanelCenter.ResumeLayout(false);
            this.orangeServicesPanelLeftSide.ResumeLayout(false);
            this.orangeSearchPanel.ClientArea.ResumeLayout(false);
            this.orangeSearchPanel.ResumeLayout(false);
            this.orangeSettingPannel.ClientArea.ResumeLayout(false);
            this.orangeSettingPannel.ResumeLayout(false);
            this.orangeChevronPanel.ResumeLayout(false);
            this.orangeSettingCenterPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion //Component Designer generated code

        /// <summary>
        /// Runs on its own STA thread, started by Toolbar_Load. Each pass calls InitRemoting again
        /// while no proxy exists, then tries ConnectToserver, and sleeps one second whether or not
        /// that worked. The loop ends after the first successful attach, and any exception ends the
        /// thread silently.
        /// </summary>
        private void runServerConenctionListener() {
            try
            {
                bool connected = false;
                while (!connected) {
                    if (!isServerInit)
                    {
                        InitRemoting();
                    }

                    connected = ConnectToserver();
                   
                        Thread.Sleep(1000);
                    
                    
                }
            }
            catch (Exception) { 
                //Pas de gestion d'exception réelle pour le moment.
            }
        }

        /// <summary>
        /// Off the UI thread, it calls itself through getInvoker and converts the boxed result back
        /// to bool. On the UI thread it attaches the client to the server and starts the client's
        /// connection listener. isClientAttached is set only after both succeed, so an exception
        /// returns false and the next pass tries again.
        /// </summary>
        private bool ConnectToserver()
        {
            try {
                if (this.needInvoke())
                {
                    return Convert.ToBoolean(this.getInvoker().Invoke(new _connectToServer(this.ConnectToserver)));
                }
                if (!isClientAttached)
                {
                    Log.logMessage("INOUT", "Ajout de ce client à la liste des Clients sur le server");
                    remoteServer.AttachClient(client);
                    client.startConnectionListener();
                    isClientAttached = true;
                }
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Builds the view, registers remoting, and then picks the sync path. If the server already
        /// has clients attached, serverSync copies their panel widths on an STA thread and sets
        /// isSync when it is done. Otherwise isSync is set at once. The connection thread starts
        /// last, and each stage's empty catch lets the next stage run.
        /// </summary>
        private void Toolbar_Load(object sender, EventArgs e)
        {
            // Start Toolbar
            try
            {
                startToolbar();
            }
            catch (Exception)
            {

            }

            try
            {
                InitRemoting();
                
                // This client is not attached yet, because attaching happens on the connection
                // thread started below. A count above zero therefore means other clients are
                // attached.
                if (remoteServer.getClientCount() > 0)
                {
                    Thread initToolbarThread = new Thread(new ThreadStart(serverSync));
                    initToolbarThread.SetApartmentState(ApartmentState.STA);
                    initToolbarThread.Start();

                }
                else {
                    client.isSync = true;
                }
            }
            catch (Exception)
            {

            }
            try
            {
                Thread t2 = new System.Threading.Thread(new System.Threading.ThreadStart(runServerConenctionListener));
                t2.SetApartmentState(System.Threading.ApartmentState.STA);
                t2.Start();
            }
            catch (Exception)
            {

            }
        }

        //Gestion de l'editBox:
        public void onGotFocus(System.EventArgs e)
        {

            // Public wrapper so other code can raise the band's protected OnGotFocus. onLostFocus
            // does the same for OnLostFocus.
            Log.logMessage("INOUT", "Toolbar::onGotFocus");
            this.OnGotFocus(e);
        }

        public void onLostFocus(System.EventArgs e)
        {
            Log.logMessage("INOUT", "Toolbar::onLostFocus");
            this.OnLostFocus(e);
        }

        public delegate void _updateHistorySearch(string history);

        /// <summary>
        /// After one second, reads the search and services widths stored on the server and applies
        /// them, re-reading the server every half second until both panels match. Each target goes
        /// through widthWithin first, so the comparison uses the width the panel can actually take.
        /// </summary>
        private void serverSync()
        {
            Thread.Sleep(1000);
            int sw = remoteServer.getSearchPanelWidth();
            int pw = remoteServer.getServicePanelWidth();


            // Example: with a search minimum of 120 and a stored width of 90, widthWithin gives
            // 120, so the loop stops once the panel is 120 wide.
            while (this.orangeServicesPanel.Width != widthWithin(this.orangeServicesPanel, pw) || this.orangeSearchPanel.Width != widthWithin(this.orangeSearchPanel, sw))
            {
                updatePanelWidth(sw, pw);
                sw = remoteServer.getSearchPanelWidth();
                pw = remoteServer.getServicePanelWidth();
                Thread.Sleep(500);
            }
        }

        // The width a panel takes when given this one: its minimum and maximum sizes bound it.
        private static int widthWithin(Control panel, int width)
        {
            // In WinForms a MaximumSize width of 0 means no upper bound, so only a positive
            // maximum caps the value; the minimum is applied last. With max 300 and min 75, 500
            // gives 300 and 40 gives 75.
            if (panel.MaximumSize.Width > 0)
            {
                width = Math.Min(width, panel.MaximumSize.Width);
            }
            return Math.Max(width, panel.MinimumSize.Width);
        }

        public delegate void _updatePanelWidth(int SearchPanelWidth, int ServicePanelWidth);

        /// <summary>
        /// Runs on the UI thread. The search width is applied between calls to DragStart and
        /// DragCompleted with null arguments. DragStart records the services splitter's X, and
        /// DragCompleted then resizes the services panel against it. The null sender and args stop
        /// DragCompleted from sending the width back to the server. isSync is set on both the
        /// invoking and the UI path.
        /// </summary>
        private void updatePanelWidth(int SearchPanelWidth, int ServicePanelWidth)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(new _updatePanelWidth(this.updatePanelWidth), new object[] { SearchPanelWidth, ServicePanelWidth });
            }
            else
            {
                if (this.orangeSearchPanel.Width != SearchPanelWidth)
                {
                    this.orangeSplitterSearch_SplitterDragStart(null, null);
                    this.orangeSearchPanel.Width = SearchPanelWidth;
                    this.orangeSplitterSearch_SplitterDragCompleted(null, null);
                }
                if (this.orangeServicesPanel.Width != ServicePanelWidth)
                {
                    this.orangeServicesPanel.Width = ServicePanelWidth;
                }
            }
            client.isSync = true;
        }

        public string getCurrentUrl()
        {
            return Explorer.IWebBrowser_get_LocationURL();
        }

        // NAVIGATION WITH A SPECIFIC PANEL AS TARGET FOR CONTROLS FROM OTHER PANELS
        public void NavigateUrl(string url, string target)
        {
            Log.logMessage("INOUT", "Toolbar::NavigateUrl url[" + url + "], target[" + target + "]");
            try
            {
                // Only the toolbar the server reports as current navigates; the others return
                // without acting, so one request opens only once.
                if (this.remoteServer.getCurrentViewID() == this.viewID)
                {
                    // Uri throws on a malformed or relative URL, and the catch only logs it.
                    // OriginalString passes the text exactly as given.
                    Uri URI = new Uri(url);

                    object navParams = string.Empty;
                    object navTarget = string.Empty;
                    // "_blank" opens a new window with that target name. "_tab" opens a new tab
                    // with no target name. Anything else, null included, navigates the current
                    // window with empty flags and target.
                    if (string.Compare(target, "_blank") == 0)
                    {
                        navTarget = "_blank";
                        navParams = BrowserNavConstants.navOpenInNewWindow;
                    }
                    else if (string.Compare(target, "_tab") == 0)
                    {
                        navTarget = string.Empty;
                        navParams = BrowserNavConstants.navOpenInNewTab;
                    }
                    else
                    {
                        navTarget = string.Empty;
                        navParams = string.Empty;
                    }
                    object objMyEmptyString = string.Empty;
                    Explorer.Navigate(URI.OriginalString, ref navParams, ref navTarget, ref objMyEmptyString, ref objMyEmptyString);
                }
            }
            catch (Exception e)
            {
                Log.logException("Toolbar::NavigateUrl", e);
            }
        }

        // NAVIGATION WITH A SPECIFIC PANEL AS TARGET FOR CONTROLS FROM OTHER PANELS
        public void NavigateUrlPostData(string url, string postData, string target)
        {
            Log.logMessage("INOUT", "Toolbar::NavigateUrlPostData: url[" + url + "], postData[" + postData + "], target[" + target + "]");
            try
            {
                // Post data is sent as its UTF-8 bytes. One null object fills both the flags and
                // the headers arguments, and target is passed as is, so "_tab" here is just a
                // frame name.
                if (this.remoteServer.getCurrentViewID() == this.viewID)
                {
                    Uri URI = new Uri(url);

                    object myPostData = System.Text.Encoding.UTF8.GetBytes(postData);
                    object myTarget = target;

                    object Flags = null;

                    Explorer.Navigate(URI.OriginalString, ref Flags, ref myTarget, ref myPostData, ref Flags);
                }
            }
            catch (Exception e)
            {
                Log.logException("Toolbar::NavigateUrlPostData", e);
            }
        }

        //**** New with a viewId parameter ****
        // NAVIGATION WITH A SPECIFIC PANEL AS TARGET FOR CONTROLS FROM OTHER PANELS
        public void NavigateUrlViewID(string url, string target, int paramViewID)
        {
            Log.logMessage("INOUT", "Toolbar::NavigateUrl url[" + url + "], target[" + target + "]");
            // Same mapping as NavigateUrl, but the caller names the toolbar by viewID, so no
            // remote call is needed to decide whether to act.
            if (paramViewID == this.viewID)
            {
                try
                {
                    Uri URI = new Uri(url);

                    object navParams = string.Empty;
                    object navTarget = string.Empty;
                    if (string.Compare(target, "_blank") == 0)
                    {
                        navTarget = "_blank";
                        navParams = BrowserNavConstants.navOpenInNewWindow;
                    }
                    else if (string.Compare(target, "_tab") == 0)
                    {
                        navTarget = string.Empty;
                        navParams = BrowserNavConstants.navOpenInNewTab;
                    }
                    else
                    {
                        navTarget = string.Empty;
                        navParams = string.Empty;
                    }
                    object objMyEmptyString = string.Empty;
                    Explorer.Navigate(URI.OriginalString, ref navParams, ref navTarget, ref objMyEmptyString, ref objMyEmptyString);
                }
                catch (Exception e)
                {
                    Log.logException("Toolbar::NavigateUrl", e);
                }
            }
        }

        // NAVIGATION WITH A SPECIFIC PANEL AS TARGET FOR CONTROLS FROM OTHER PANELS
        public void NavigateUrlPostDataViewID(string url, string postData, string target, int viewID)
        {
            Log.logMessage("INOUT", "Toolbar::NavigateUrlPostData: url[" + url + "], postData[" + postData + "], target[" + target + "]");
            try
            {
                // The parameter hides the field, so this.viewID is needed to reach the toolbar's
                // own identifier.
                if (viewID == this.viewID)
                {
                    Uri URI = new Uri(url);

                    object myPostData = System.Text.Encoding.UTF8.GetBytes(postData);
                    object myTarget = target;

                    object Flags = null;

                    Explorer.Navigate(URI.OriginalString, ref Flags, ref myTarget, ref myPostData, ref Flags);
                }
            }
            catch (Exception e)
            {
                Log.logException("Toolbar::NavigateUrlPostData", e);
            }
        }


        #region interface

        /// <summary>
        /// Empty overrides: these browser events arrive here and are ignored.
        /// </summary>
        public override void Explorer_BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel)
        {
        }

        public override void Explorer_NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
        }

        /// <summary>
        /// Re-runs the services sizing after every completed navigation. When the URL does not
        /// contain WASSUP_URL, it also switches the selected button's style off.
        /// </summary>
        public override void Explorer_NavigateComplete(string url)
        {
            Log.logMessage("INOUT", "Toolbar::Explorer_NavigateComplete [" + url + "]");
            orangeServicesPanel_SizeChanged(null, null);
            if (url.IndexOf(WASSUP_URL, 0) == -1)
            {
                selectedButton.toggleButtonStyle(false);
            }
        }

        #endregion

            
        /// <summary>
        /// Converts the client rectangle to screen coordinates and returns its left edge; getBottom
        /// returns its bottom edge.
        /// </summary>
        public int getLeft()
        {
            return this.RectangleToScreen(this.ClientRectangle).Left;
        }

        public int getBottom()
        {
            return this.RectangleToScreen(this.ClientRectangle).Bottom;
        }

        public int getServiceChevronleft()
        {

            Point p = this.orangeServicesPanel.Location;
            return p.X + this.orangeServicesPanelCenter.Location.X + this.orangeServicesPanelRightSide.Location.X + this.servicesChevronButton.Location.X;
        }

        public int getGlobalChevronleft()
        {

            Point p = this.orangeSettingPannel.Location;
            return p.X + this.orangeSettingCenterPanel.Location.X + this.globalChevronButton.Location.X;
        }
        /// <summary>
        /// Switches the services chevron between two style sets from the loaded style library. The
        /// constructor starts it on "Chevron".
        /// </summary>
        public void toggleServiceChevronStyle(bool isOn)
        {
            Log.logMessage("INOUT", "Toolbar::toggleServiceChevronStyle isOn[" + isOn + "]");
            if (isOn)
            {
                servicesChevronButton.StyleSetName = "ChevronOnglet";
            }
            else
            {
                servicesChevronButton.StyleSetName = "Chevron";
            }
        }

        /// <summary>
        /// Disposes the container only on an explicit Dispose, not during finalization, then lets
        /// the base band dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        // DLL IMPORT
        #region DLLimport

        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateEvent (IntPtr eventAttributes, bool manualReset, bool initialState, string name);

        /// <summary>
        /// Win32 imports used only by startToolbarThread to open the watched key, register for
        /// change notification, wait on the event, and close both handles.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern IntPtr RegOpenKey(IntPtr key, string subKey, out IntPtr resultSubKey);

        [DllImport("advapi32.dll")]
        private static extern long RegNotifyChangeKeyValue(IntPtr key, bool watchSubTree, int notifyFilter, IntPtr regEvent, bool async);

        [DllImport("advapi32.dll")]
        private static extern long RegCloseKey(IntPtr key);

        [DllImport("kernel32.dll")]
        private static extern long WaitForSingleObject(IntPtr handle, int timeOut);

        [DllImport("kernel32.dll")]
        private static extern IntPtr CloseHandle(IntPtr handle);

        /// <summary>
        /// Predefined root key handle, cast unchecked to int in startToolbarThread.
        /// </summary>
        private const long HKEY_CURRENT_USER = 0x80000001;

        #endregion
        /// <summary>
        /// Notify filter for changes to a value's data, passed to RegNotifyChangeKeyValue.
        /// </summary>
        private const long REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;

        /// <summary>
        /// Marks this toolbar as current both in the local browser singleton and on the server, so
        /// NavigateUrl in this toolbar passes its getCurrentViewID check. A server failure is
        /// ignored and leaves only the local mark.
        /// </summary>
        public void getFocus()
        {
                global::Controls.Browser.GetInstance().setCurrentViewID(this.viewID);
                try
                {
                    remoteServer.setCurrentViewID(this.viewID);
                }
                catch
                {
                }
        }

        // PanelServices resize
        public void orangeServicesPanel_SizeChanged(object sender, EventArgs evt)
        {
            // Skipped while the toolbar has no width. The services maximum is what remains after
            // the search panel, the settings center, both splitters, the left edge piece and 4
            // pixels: at 898 wide with 200, 210, 15, 15 and 6, it is 898 - 200 - 210 - 15 - 15 - 6
            // - 4 = 448.
            if (this.Width > 0)
            {

                // On recalcule la taille maximum du panel de services
                int tmpMaxPanelWidth = this.Width - this.orangeSearchPanel.Width - this.orangeSettingCenterPanel.Width -
                                        this.orangeSplitterSearch.Width - this.orangeSplitterServices.Width - this.orangeServicesPanelLeftSide.Width - 4;

                this.orangeServicesPanel.MaximumSize = new Size(tmpMaxPanelWidth, 34);

                // affichage du panel de service
                if (isLoaded && tmpMaxPanelWidth > 0)
                {
                    // On the first pass, the panel fills all available width and the center takes
                    // the rest after the two edge pieces. Clearing isLoaded here also ends the
                    // first-layout branches of the search and settings handlers that run after it.
                    this.orangeServicesPanel.Width = tmpMaxPanelWidth;
                    this.orangeServicesPanelCenter.Width = tmpMaxPanelWidth - (this.orangeServicesPanelLeftSide.Width + this.orangeServicesPanelRightSide.Width);
                    this.isLoaded = false;
                }

                // resize du panel de service
                if (isDropCompleted)
                {
                    // After a search-splitter drag, the services panel spans from the search
                    // splitter to the services splitter's pre-drag X, keeping that splitter in
                    // place: 615 recorded and the search splitter at 250 give 365.
                    this.orangeServicesPanel.Width = splitterOldPosition - this.orangeSplitterSearch.Location.X;
                    this.isDropCompleted = false;
                }

                // The center always spans the panel minus the two edge pieces: 400 - (6 + 65) =
                // 329.
                this.orangeServicesPanelCenter.Width = this.orangeServicesPanel.Width - (this.orangeServicesPanelLeftSide.Width + this.orangeServicesPanelRightSide.Width);
            }
            try
            {
                // Widths are published only after this toolbar has synced, so a new toolbar's
                // first layout does not overwrite the widths serverSync is about to copy.
                if (client.isSync )
                {
                    remoteServer.setServicePanelWidth(orangeServicesPanel.Width);
                }

            }
            catch (Exception) { }

        }

        // Search panel resize
        public void orangeSearchPanel_SizeChanged(object sender, LayoutEventArgs evt)
        {
            // Wired to Layout, so it runs on every layout of the search panel. It sums the visible
            // controls' minimum and maximum widths, counting the current width where either is 0,
            // plus 4 pixels of padding. A 100-wide box with min 80 and max 300, plus a 24-wide
            // button, gives min 108, max 328 and natural width 128.
            if (this.Width > 0)
            {
                // Valeurs intiales dependantes de la taille du flowLayoutPanel (taille des controles)
                int padding = 4;

                int searchSize = padding;

                int minWidth = padding;
                int maxWidth = padding;

                // On cumul les valeurs minimum et maximum de chaque controles contenus dans le FlowLayoutPanelSearch
                if (this.orangeFlowLayoutPanelSearch.HasChildren)
                {
                    foreach (Control ctrl in this.orangeFlowLayoutPanelSearch.Controls)
                    {
                        if (ctrl.Visible)
                        {
                            if (ctrl.MinimumSize.Width != 0)
                            {
                                minWidth += ctrl.MinimumSize.Width;
                            }
                            else
                            {
                                minWidth += ctrl.Width;
                            }

                            if (ctrl.MaximumSize.Width != 0)
                            {
                                maxWidth += ctrl.MaximumSize.Width;
                            }
                            else
                            {
                                maxWidth += ctrl.Width;
                            }

                            searchSize += ctrl.Width;
                        }
                    }

                }

                // Equal bounds, as with only fixed-width controls or no controls at all (4 and 4),
                // leave the previous bounds unchanged.
                if (minWidth < maxWidth)
                {
                    this.orangeSearchPanel.MinimumSize = new Size(minWidth, 0);
                    this.orangeSearchPanel.MaximumSize = new Size(maxWidth, 0);
                }

                // affichage des panels de recherche et service
                if (isLoaded)
                {
                    // On the first layout, the panel takes its natural width, and that width
                    // becomes the preferred searchWidth.
                    this.orangeSearchPanel.Width = searchSize;
                    searchWidth = searchSize;
                }

                // After the first layout, searchWidth follows the panel, so a drag or a sync also
                // changes the preferred width.
                if (this.orangeSearchPanel.Width != searchWidth)
                {
                    searchWidth = this.orangeSearchPanel.Width;
                }

            }
            try
            {
                if (client.isSync )
                {
                    remoteServer.setSearchPanelWidth(orangeSearchPanel.Width);
                }

            }
            catch (Exception) { }
        }

        // The Toolbar (desk band) Resize
        private void OrangeToolbarWinform_SizeChanged(object sender, System.EventArgs e)
        {

            // Gives the whole width change to one area, tested in order. First the search panel,
            // while it is above its minimum and the settings spacer is 0 wide. Then the services
            // panel, when search is at its minimum and the toolbar shrinks. Then the settings
            // panel, while it is narrower than maxSettingsWidth plus 10. Then the search panel,
            // while it is below searchWidth and the toolbar grows. Otherwise the services panel.
            if (this.Width > 0)
            {
                try
                {
                    int diffWidth = this.Width - this.oldBrowserWidth;
                    // Skipped during the first layout and when the change equals the whole width,
                    // meaning the old width was 0. oldBrowserWidth is still updated below.
                    if (!isLoaded && diffWidth != this.Width)
                    {
                        int marginLeft, marginRight;
                        if (this.orangeSearchPanel.Width > this.orangeSearchPanel.MinimumSize.Width && this.OrangeEmptySettingPanel.Width == 0)
                        {
                            this.orangeSearchPanel.Width += diffWidth;
                        }
                        else if (this.orangeSearchPanel.Width == this.orangeSearchPanel.MinimumSize.Width 
                            && diffWidth < 0)
                        {
                            // After the services panel shrinks, the center is adjusted by the
                            // panel's margin less the right side and 5 pixels: panel 400, center
                            // 350 and right side 65 give 350 + (50 - 65 - 5) = 330.
                            this.orangeServicesPanel.Width += diffWidth;
                            marginLeft = this.orangeServicesPanel.Width - this.orangeServicesPanelCenter.Width;
                            this.orangeServicesPanelCenter.Width += marginLeft - this.orangeServicesPanelRightSide.Width - 5;
                        }
                        else if (this.orangeSettingPannel.Width < maxSettingsWidth + 10)
                        {
                            this.orangeSettingPannel.Width += diffWidth;
                            this.orangeSettingCenterPanel.Width += diffWidth;
                        }
                        else  if (this.orangeSearchPanel.Width < searchWidth && diffWidth > 0)
                        {
                            this.orangeSearchPanel.Width += diffWidth;
                        }
                        else
                        {
                            this.orangeServicesPanel.Width += diffWidth;
                            marginRight = this.orangeServicesPanel.Width - this.orangeServicesPanelCenter.Width;
                            this.orangeServicesPanelCenter.Width += marginRight - this.orangeServicesPanelRightSide.Width - 5;
                        }
                        // Whichever branch ran, the settings chevron re-checks whether its button
                        // should show.
                        globalChevron.checkChevronButtonVisibility();
                    }

                    this.oldBrowserWidth = this.Width;
                }
                catch (Exception error) {
                    Log.logException("OrangeToolbarWinform_SizeChanged: ",error);
                } 
            }
        }

        /// <summary>
        /// Records the services splitter's X before the search splitter moves. updatePanelWidth
        /// also calls this, with nulls, before it changes the search width in code.
        /// </summary>
        public void orangeSplitterSearch_SplitterDragStart(object sender, Infragistics.Win.Misc.SplitterDragStartEventArgs evt)
        {
            this.splitterOldPosition = this.orangeSplitterServices.Location.X;
        }

        /// <summary>
        /// Sets isDropCompleted and runs the services sizing, which puts the services splitter back
        /// at the recorded X. Only a real drag, with a sender or event args, sends the new search
        /// width to the server; calls made with nulls stay local.
        /// </summary>
        public void orangeSplitterSearch_SplitterDragCompleted(object sender, SplitterDragCompletedEventArgs e)
        {
            this.isDropCompleted = true;
            orangeServicesPanel_SizeChanged(null, null);
            try
            {
                if (sender != null || e != null)
                {
                    remoteServer.synchronizeSearchSplitter(viewID, orangeSearchPanel.Width);
                }
            }catch{}
        }

        /// <summary>
        /// Sends the services width to the server after a user drag. Any failure, including no
        /// proxy yet, is ignored.
        /// </summary>
        public void orangeSplitterServices_SplitterDragCompleted(object sender, SplitterDragCompletedEventArgs e)
        {
            try
            {
                remoteServer.synchronizeServiceSplitter(viewID, orangeServicesPanel.Width);
            }
            catch { }
        }

        // panneau de service resize
        public void orangeSettingPannel_SizeChanged(object sender, EventArgs evt)
        {

            Log.logMessage("OUT", "");
            if (this.Width > 0)
            {

                // marginLeft becomes the summed width of the controls that are visible and whose
                // widget has display set. Each control in the settings panel is looked up through
                // widgetFactory, and the widget it returns is used directly.
                int marginLeft = 0;
                int padding = 10;
                // On calcul la taille utile que vont prendre les settings
                if (this.orangeFlowLayoutPanelSettings.HasChildren)
                {
                    Controls.Widget w;
                    foreach (Control ctrl in this.orangeFlowLayoutPanelSettings.Controls)
                    {
                        w = widgetFactory.getWidgetByControl(ctrl);
                        if (w.display && ctrl.Visible)
                        {
                            marginLeft += ctrl.Width;
                        }
                    }
                }
                // Only on the first layout does the center take that summed width, which also
                // becomes maxSettingsWidth for the toolbar resize handler.
                if (isLoaded)
                {
                    this.orangeSettingCenterPanel.Width = marginLeft;
                    maxSettingsWidth = marginLeft;
                }

                globalChevron.reAlignButton();
                
                // The spacer takes the space between the services splitter's right edge and the
                // settings center, less 10 pixels of padding: right edge 898, splitter at 615 and
                // 15 wide, center 210 give 898 - 615 - 15 - 10 - 210 = 48.
                this.OrangeEmptySettingPanel.Width = this.orangeSettingPannel.Right -
                   this.orangeSplitterServices.Location.X - this.orangeSplitterServices.Width
                                                    - padding - this.orangeSettingCenterPanel.Width;

                int diffWidth = this.Width - this.oldBrowserWidth;
                // When the toolbar has grown since the last recorded width, the services maximum
                // is recomputed as in orangeServicesPanel_SizeChanged, but without the 4-pixel
                // margin.
                if (diffWidth > 0 && !isLoaded)
                {
                    int tmpMaxPanelWidth = this.Width - this.orangeSearchPanel.Width - this.orangeSettingCenterPanel.Width -
                                        this.orangeSplitterSearch.Width - this.orangeSplitterServices.Width - this.orangeServicesPanelLeftSide.Width;

                    this.orangeServicesPanel.MaximumSize = new Size(tmpMaxPanelWidth, 34);
                }

                globalChevron.checkChevronButtonVisibility();
                globalChevron.reajustContextWidth();
                serviceChevron.checkChevronButtonVisibility();
            }
            Log.logMessage("OUT", "-----------------------------------------orangeSettingPannel_SizeChanged : " + orangeFlowLayoutPanelSearch.Width.ToString());
        }

        /// <summary>
        /// Hovering the services chevron makes this toolbar current, locally and on the server,
        /// through getFocus.
        /// </summary>
        private void servicesChevronButton_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
        {
            Log.logMessage("INOUT", "Toolbar::servicesChevronButton_MouseEnterElement");
            getFocus();
        }

        private void globalChevronButton_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
        {
            Log.logMessage("INOUT", "Toolbar::globalChevronButton_MouseEnterElement");
            getFocus();
        }

        /// <summary>
        /// The splitter tooltips are shown here on hover and hidden by the MouseLeave handlers
        /// below.
        /// </summary>
        private void orangeSplitterSearch_MouseHover(object sender, EventArgs e)
        {
            this._toolTipSplitterSearch.Show();
        }

        private void orangeSplitterServices_MouseHover(object sender, EventArgs e)
        {
            this._toolTipSplitterService.Show();
        }

        private void orangeSplitterServices_MouseLeave(object sender, EventArgs e)
        {
            this._toolTipSplitterService.Hide();
        }

        private void orangeSplitterSearch_MouseLeave(object sender, EventArgs e)
        {
            this._toolTipSplitterSearch.Hide();
        }

        private void orangeFlowLayoutPanelSearch_Resize(object sender, EventArgs e)
        {
            Log.logMessage("INOUT", "***************************************orangeFlowLayoutPanelSearch_Resize : " + orangeFlowLayoutPanelSearch.Width.ToString());
            // Refresh repaints each child at once, so the controls redraw at their new positions
            // and sizes.
            foreach (Control ctrl in this.orangeFlowLayoutPanelSearch.Controls)
            {
                ctrl.Refresh();        }
        }

        
    }
}
