/*
 * Shows web content in a borderless form, kept out of the taskbar, that holds a WebBrowser placed
 * just under the toolbar of a view. Callers first store settings: geometry, alignment, scroll
 * bars, resizing, and button push and flash. A show method then applies them, presses or styles
 * the toolbar button tied to the popup, navigates, and starts a PopupSpy. hide undoes this: it
 * stops the spy, releases the button, blanks the page and resets toolbar styles. hide and
 * createAndShow re-run themselves through the toolbar's invoker when called from another thread,
 * and each show makes this view WebPopupManager's active one.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinListView;
using ToolsCsharp;
using Infragistics.Win.Misc;

namespace Controls
{
    public class WebPopup : ManagedInterface.CSharpIWebPopup
    {
        /// <summary>
        /// Delegate types used to re-run createAndShow and hide on the toolbar's thread.
        /// </summary>
        private delegate void _createAndShow(string urlToNavigate, bool grabFocus);
        private delegate void _hide();
        /// <summary>
        /// associated button
        /// </summary>
        private Button _associatedButton;
        /// <summary>
        /// The form's window handle, read once in the constructor; PopupSpy compares it with the
        /// foreground window.
        /// </summary>
        private int _hWnd;
        private int _top;
        private int _left;
        /// <summary>
        /// _width and _height come from setGeometry. managePlacement and showWithPost apply them,
        /// and the placement math uses them.
        /// </summary>
        private int _width;
        private int _height;
        private bool _resizable;
        private bool _showScrollBar;
        private bool _grabFocus;
        private string _url;
        private bool _isAssociedButtonFlash;
        private PopupSpy _popupSpy;
        private WebBrowser _popupBrowser;
        private Form _popup;
        /// <summary>
        /// Selects which toolbar this popup styles through Browser.getToolbar, and which view
        /// becomes active in WebPopupManager.
        /// </summary>
        private int _viewId = -1;
        /// <summary>
        /// -1 is auto, 0 centre, 1 left, 2 right, and 3 auto plus 10 px. managePlacement resets it
        /// to -1 after each use.
        /// </summary>
        private int _align = -1;
        private string _widgetID = "null";
        /// <summary>
        /// Defaults to true, so show presses the associated button unless setButtonPush(false) was
        /// called.
        /// </summary>
        private bool _isAssociedButtonPushed = true;

        public WebPopup(int viewId)
        {
            _viewId = viewId;
            _popup = new Form();
            // The form keeps this 300×500 size until a show path resizes it; showPreferences uses
            // whatever size the form currently has.
            _popup.Width = 300;
            _popup.Height = 500;
            _popup.FormBorderStyle = FormBorderStyle.None;
            _popup.ShowInTaskbar = false;
            _popup.StartPosition = FormStartPosition.Manual;

            _popupBrowser = new WebBrowser();
            _popupBrowser.Width = 300;
            _popupBrowser.Height = 500;
            _popupBrowser.Visible = true;

            _popup.Controls.Add(_popupBrowser);
            // Reading Handle forces Windows Forms to create the form's window before it is first
            // shown, so the handle is valid for PopupSpy from the start.
            _hWnd = (int)_popup.Handle;
            Log.logMessage("DBG", "WebPopup::WebPopup: hWnd[" + _hWnd + "]");
	    }

        public Form getPopup()
        {
            return _popup;
        }

        public WebBrowser getBrowser()
        {
            return _popupBrowser;
        }

	    /// <summary>
	    /// permet d'aligner la popup au centre du toolbar
	    /// </summary>
	    public void alignCenter()
	    {
		    _align = 0;
	    }

	    /// <summary>
		/// permet d'aligner la popup a la gauche du toobar
	    /// </summary>
	    public void alignLeft()
	    {
		    _align = 1;
	    }

	    /// <summary>
	    /// permet d'aligner la popup a la droite du toolbar
	    /// </summary>
	    public void alignRight()
	    {
		    _align = 2;
	    }

	    /// <summary>
		/// NON UTILISE
		/// permet d'aligner la popup au milieu du bouton passé en parametre
	    /// </summary>
	    /// <param name="id"></param>
	    public void alignWidget(string id)
	    {
		    _widgetID = id;
		    _align = 3;
		    // Makes the widget the toolbar's selected button, so placement and button styling use
		    // it. The cast throws if the widget is not a Button.
		    Button button = (Button)Browser.GetInstance().getSelectedToolbar().widgetFactory.getWidgetById(id);
		    Browser.GetInstance().getSelectedToolbar().selectedButton = button;

		    // Keeps the current _width and _height and only moves the stored origin to the
		    // widget's bottom-left.
		    setGeometry(Browser.GetInstance().getSelectedToolbar().widgetFactory.getWidgetById(id).getBottom(), Browser.GetInstance().getSelectedToolbar().widgetFactory.getWidgetById(id).getLeft(), (uint)_width, (uint)_height);
	    }

	    /// <summary>
		/// NON UTILISE
		/// Si autoclose = true la fenetre est detruite a la prochaine modification du dom du document
	    /// </summary>
	    /// <param name="autoClose"></param>
	    public void setAutoClose(bool autoClose)
	    {
	    }

	    /// <summary>
	    /// Restore the selected button showButton (mouse up)
	    /// </summary>
	    public void hide()
	    {
            Log.logMessage("INOUT", "WebPopup::hide");
            // The spy is stopped before the thread check, so when hide re-runs on the toolbar
            // thread the spy is already gone.
            if (_popupSpy != null)
            {
                _popupSpy.stop();
                _popupSpy = null;
            }

            try
            {
                // Off the toolbar thread, hide hands itself to the toolbar's invoker and returns;
                // the rest of the body runs only through that invoker.
                if (Browser.GetInstance().getToolbar(_viewId).needInvoke())
                {
                    _hide d = new _hide(hide);
                    Log.logMessage("DBG", "WebPopup::hide: Invoke requested");
                    Browser.GetInstance().getToolbar(_viewId).getInvoker().Invoke(d, null);
                    return;
                }
                Log.logMessage("DBG", "WebPopup::hide: Visible[" + _popup.Visible.ToString() + "]");
                // The button is released only if the popup was showing, so a second hide leaves
                // the toolbar's selected button alone.
                if (_popup.Visible)
                {
                    releaseButton();
                }
                _popup.Hide();
                // Loading about:blank drops the loaded page, so nothing from it remains in the
                // hidden form and the next show starts empty.
                _popupBrowser.Navigate("about:blank");

                // Undoes the OngletIconBg style that showPreferences puts on the first settings
                // control; an empty settings panel is skipped.
                if (Browser.GetInstance().getToolbar(_viewId).orangeFlowLayoutPanelSettings.Controls.Count > 0)
                    {
                    UltraButton settingsIcon = (UltraButton)Browser.GetInstance().getToolbar(_viewId).orangeFlowLayoutPanelSettings.Controls[0];
                    settingsIcon.StyleSetName = "ButtonIconBg";
                }

                // Both chevrons go back to the "Chevron" style, whichever was pressed.
                Browser.GetInstance().getToolbar(_viewId).servicesChevronButton.StyleSetName = "Chevron";
                Browser.GetInstance().getToolbar(_viewId).globalChevronButton.StyleSetName = "Chevron";
            }
            catch (Exception e)
            {
                Log.logException("WebPopup::hide", e);
            }
	    }

	    /// <summary>
	    /// pour l'instant, traite l'appui simple quand le bouton associe a la fenetre n'est pas enfonce
	    /// </summary>
	    public void setButtonPush(bool isbuttonPushed)
	    {
		    // Read only by show(url, grabFocus); showWithPost presses the button regardless.
		    _isAssociedButtonPushed = isbuttonPushed;
	    }
	    
	    /// <summary>
	    /// permet de faire clignoter le bouton associe a la fenetre lors du showButton
	    /// </summary>
	    public void setButtonFlash(bool isbuttonFlash)
	    {
		    // Read by show only, and only when grabFocus is true and the selected button resolves
		    // to an UltraButton.
		    _isAssociedButtonFlash = isbuttonFlash;
	    }

	    /// <summary>
	    /// deplace la fenetre au coordonnees x, y
	    /// </summary>
	    /// <param name="top"></param>
	    /// <param name="left"></param>
	    /// <param name="width"></param>
	    /// <param name="height"></param>
	    public void setGeometry(int top, int left, uint width, uint height)
	    {
		    // Only stores the values; the form does not move or resize until the next show.
		    _top = top;
		    _left = left;
		    _width = (int)width;
		    _height = (int)height;
	    }

	    /// <summary>
        /// units size can be redimensioned by the user when set as true
	    /// </summary>
	    /// <param name="isResizable"></param>
	    public void setResizable(bool isResizable)
	    {
		    _resizable = isResizable;
	    }

	    /// <summary>
	    /// Display ScrollBars if set as true
	    /// </summary>
	    /// <param name="isDisplayed"></param>
	    public void setShowScollBars(bool isDisplayed)
	    {
		    _showScrollBar = isDisplayed;
	    }

        public void showWithPost(string url, string postParams, bool grabFocus)
        {
            Log.logMessage("INOUT", "WebPopup::showWithPost");
            try
            {
                Log.logMessage("INOUT", "WebPopup::showWithPost: url[" + url + "], postParams[" + postParams + "], grabFocus[" + grabFocus.ToString() + "]");
                _url = url;
                _grabFocus = grabFocus;

                // The ?. and as operators turn a missing button, or a widget that is not an
                // UltraButton, into null instead of throwing.
                UltraButton targetButton = Browser.GetInstance().getToolbar(_viewId).selectedButton?.getGraphicalWidget() as UltraButton;
                // Unlike show, this path ignores setButtonPush and setButtonFlash. Any non-"Menu"
                // button is pressed and remembered for release, while a "Menu" button styles the
                // services chevron instead.
                if (_grabFocus && targetButton != null)
                {
                    if (targetButton.StyleSetName != "Menu")
                    {
                        _associatedButton = Browser.GetInstance().getToolbar(_viewId).selectedButton;
                        _associatedButton.toggleButtonStyle(true);
                    }
                    else
                    {
                        Browser.GetInstance().getToolbar(_viewId).toggleServiceChevronStyle(true);
                    }
                }
                WebPopupManager.instance()._activeWebPopupViewId = _viewId;
                // With grabFocus, managePlacement places the popup under the toolbar; without it,
                // the stored setGeometry values are used as given.
                if (_grabFocus)
                {
                    managePlacement();
                }
                else
                {
                    _popup.Width = _width;
                    _popup.Height = _height;
                    _popup.Top = _top;
                    _popup.Left = _left;
                }
                _popupBrowser.Width = _popup.Width;
                _popupBrowser.Height = _popup.Height;
                _popup.HorizontalScroll.Enabled = _showScrollBar;
                _popup.VerticalScroll.Enabled = _showScrollBar;
                _popupBrowser.ScrollBarsEnabled = _showScrollBar;
                if (_resizable)
                {
                    _popup.SizeGripStyle = SizeGripStyle.Show;
                }
                else
                {
                    _popup.SizeGripStyle = SizeGripStyle.Hide;
                }
                string fichier = Browser.GetInstance().getResourcesPath() + "serviceIE.htm?url=" + url + "&" + postParams;
                Uri Navigateuri = new Uri(@"file://" + fichier);
                Log.logMessage("DBG", Navigateuri.OriginalString);
                // OriginalString is navigated, so the text goes to the browser exactly as built,
                // not in Uri's normalized form.
                _popupBrowser.Navigate(Navigateuri.OriginalString);
                // The private show, which displays the form and starts a spy if none is set.
                show();
            }
            catch (Exception e)
            {
                Log.logException("url[" + url + "], postParams[" + postParams + "], grabFocus[" + grabFocus.ToString() + "]", e);
            }
        }

        public void showPreferences(string url, string postParams, bool grabFocus, int viewID)
        {
            Log.logMessage("INOUT", "WebPopup::showPreferences");
            try
            {
                // Stopping and clearing the old spy lets show() below start a fresh one, because
                // show only creates a spy when the reference is null.
                if (_popupSpy != null)
                {
                    _popupSpy.stop();
                    _popupSpy = null;
                }
                _url = url;
                _grabFocus = grabFocus;
                // The currently pressed toolbar button is released first, because the settings
                // icon becomes the associated button here.
                if (Browser.GetInstance().getToolbar(_viewId).selectedButton != null)
                {
                    Browser.GetInstance().getToolbar(_viewId).selectedButton.toggleButtonStyle(false);
                }
                if (Browser.GetInstance().getToolbar(_viewId).orangeFlowLayoutPanelSettings.Controls.Count > 0)
                {
                    UltraButton settingsIcon = (UltraButton)Browser.GetInstance().getToolbar(_viewId).orangeFlowLayoutPanelSettings.Controls[0];
                    // Recording the settings widget as _associatedButton lets releaseButton
                    // unpress it when the popup hides.
                    _associatedButton = (Button)Browser.GetInstance().getToolbar(_viewId).widgetFactory.getWidgetByControl(settingsIcon);
                    settingsIcon.StyleSetName = "OngletIconBg";
                }

                WebPopupManager.instance()._activeWebPopupViewId = _viewId;

                // Right-aligned 20 px inside the toolbar's right edge: toolbar left 100, width 800
                // and _width 300 give 100 + 800 - 300 - 20 = 580. The form keeps its current size,
                // which can differ from _width.
                _popup.Left = placeRight() - 20;
                // Under the toolbar, as managePlacement places the other popups.
                _popup.Top = Browser.GetInstance().getSelectedToolbar().getBottom() - 1;

                // In every show path the browser is sized to fill the form.
                _popupBrowser.Width = _popup.Width;
                _popupBrowser.Height = _popup.Height;
                _popup.HorizontalScroll.Enabled = _showScrollBar;
                _popup.VerticalScroll.Enabled = _showScrollBar;
                _popupBrowser.ScrollBarsEnabled = _showScrollBar;
                if (_resizable)
                {
                    _popup.SizeGripStyle = SizeGripStyle.Show;
                }
                else
                {
                    _popup.SizeGripStyle = SizeGripStyle.Hide;
                }
                string fichier = Browser.GetInstance().getResourcesPath() + "serviceIE.htm?url=" + url + "&" + postParams;
                Uri Navigateuri = new Uri(@"file://" + fichier);
                Log.logMessage("DBG", Navigateuri.OriginalString);
                _popupBrowser.Navigate(Navigateuri.OriginalString);
                show();
            }
            catch (Exception e)
            {
                Log.logException("url[" + url + "], postParams[" + postParams + "], grabFocus[" + grabFocus.ToString() + "]", e);
            }
        }
	    /// <summary>
	    /// show the window associated with an url.
	    /// si grabFocus est a true, alors la fenetre sera positionee en fonction du showButton associe.
	    /// si grabFocus est a true, alors la fenetre ne gardera pas le focus.
	    /// </summary>
	    /// <param name="url"></param>
	    /// <param name="grabFocus"></param>
	    public void show(string url, bool grabFocus)
	    {
            Log.logMessage("INOUT", "WebPopup::show: url[" + url + "], grabFocus[" + grabFocus.ToString() + "]");
		    try
		    {
			    _url = url;
			    _grabFocus = grabFocus;
			    // Button handling runs only when grabFocus is true.
			    if (_grabFocus)
			    {
                    UltraButton targetButton = null;
                    try
                    {
                        // Any failure getting the widget leaves targetButton null and skips the
                        // button styling. This covers a missing selected button and a widget that
                        // is not an UltraButton.
                        targetButton = (UltraButton)Browser.GetInstance().getToolbar(_viewId).selectedButton.getGraphicalWidget();
                    }
                    catch (Exception)
                    {
                    }
                    if(targetButton != null) // Sans doute le widget qui ne supporte pas encore getGraphicalWidget
                    {
                        // A "Menu" button is not pressed itself; the services chevron is styled
                        // instead, and no _associatedButton is recorded.
                        if (targetButton.StyleSetName != "Menu")
                        {
                            if (_isAssociedButtonPushed)
                            {
                                _associatedButton = Browser.GetInstance().getToolbar(_viewId).selectedButton;
                                _associatedButton.toggleButtonStyle(true);
                            }
                        }
                        else
                        {
                            if (_isAssociedButtonPushed)
                                Browser.GetInstance().getToolbar(_viewId).toggleServiceChevronStyle(true);
                        }
                        if (_isAssociedButtonFlash)
                        {
                            Browser.GetInstance().getToolbar(_viewId).selectedButton.startFlash();
                        }
                    }
			    }

			    // Called whatever grabFocus was; createAndShow always positions through
			    // managePlacement.
			    createAndShow(url, grabFocus);
		    }
		    catch (Exception e)
		    {
                Log.logException("url[" + url + "], grabFocus[" + grabFocus.ToString() + "]", e);
		    }
	    }

	    /// <summary>
	    /// Permet de restaurer l'etat du bouton associe a la fenetre True => enfonce / False => levee
	    /// </summary>
	    private void releaseButton()
	    {
            Log.logMessage("INOUT", "WebPopup::releaseButton");
		    try
		    {
			    // Does nothing if no button was associated, e.g. after a "Menu" button or a show
			    // without grabFocus.
			    if (_associatedButton != null)
			    {
                    Log.logMessage("INOUT", "WebPopup::releaseButton: Toggle");
				    _associatedButton.toggleButtonStyle(false);
				    // Clearing selectedButton means placement sees no selected button until one is
				    // chosen again.
				    Browser.GetInstance().getToolbar(_viewId).selectedButton = null;
				    Browser.GetInstance().getToolbar(_viewId).lastAssociatedButton = _associatedButton;
				    // Stores the release time in milliseconds: UTC ticks, at 100 ns each, divided
				    // by 10,000 ticks per millisecond.
				    Browser.GetInstance().getToolbar(_viewId).btnReleasedTimestamp = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;                    
				    _associatedButton = null;
			    }
		    }
		    catch(Exception e)
		    {
                Log.logException("WebPopup::changeButtonState", e);
		    }	
	    }

	    /// <param name="urlToNavigate"></param>
	    /// <param name="grabFocus"></param>
	    private void createAndShow(string urlToNavigate, bool grabFocus)
	    {
            Log.logMessage("INOUT", "WebPopup::createAndShow");
		    try
		    {
                // Off the toolbar thread, the call is re-issued through the invoker with the same
                // arguments packed in an object array, in the delegate's parameter order.
                if (Browser.GetInstance().getToolbar(_viewId).needInvoke())
                {
                    _createAndShow d = new _createAndShow(createAndShow);
                    object[] args = new object[] { urlToNavigate, grabFocus };
                    Log.logMessage("DBG", "WebPopup::createAndShow: Invoke required");
                    Browser.GetInstance().getToolbar(_viewId).getInvoker().Invoke(d, args);
                }
                else
                {
                    WebPopupManager.instance()._activeWebPopupViewId = _viewId;
                    // Placement here ignores grabFocus; _align, _width and _height decide it.
                    managePlacement();
                    _popupBrowser.Width = _popup.Width;
                    _popupBrowser.Height = _popup.Height;
                    _popup.HorizontalScroll.Enabled = _showScrollBar;
                    _popup.VerticalScroll.Enabled = _showScrollBar;
                    _popupBrowser.ScrollBarsEnabled = _showScrollBar;
                    if (_resizable)
                    {
                        _popup.SizeGripStyle = SizeGripStyle.Show;
                    }
                    else
                    {
                        _popup.SizeGripStyle = SizeGripStyle.Hide;
                    }

                    // Unlike showWithPost, this navigates to the url directly, not through
                    // serviceIE.htm.
                    _popupBrowser.Navigate(urlToNavigate);

                    show();
                }
		    }
		    catch(Exception e)
		    {
                Log.logException("[" + urlToNavigate + "][" + grabFocus.ToString() + "]", e);
		    }
	    }

        private void show()
        {
            _popup.Show();
            // One spy per shown popup; showing again while visible keeps the running spy.
            if (_popupSpy == null)
            {
                _popupSpy = new PopupSpy(_hWnd, this);
                _popupSpy.start();
            }
        }
        /// <summary>
        /// window lostFocus
        /// </summary>
        public void toolbarClick()
	    {
		    // A toolbar click closes the popup the same way losing focus does.
		    lostFocus();
	    }

	    /// <summary>
	    /// Hides the window
	    /// </summary>
	    public void lostFocus()
	    {
		    // Also called from PopupSpy's thread; hide moves itself to the toolbar's thread when
		    // needed.
		    hide();
	    }

	    private void managePlacement()
	    {
            Log.logMessage("INOUT", "WebPopup::managePlacement: Alignment[" + _align.ToString() + "]");
		    // The size always comes from the values setGeometry stored.
		    _popup.Width = _width;
		    _popup.Height = _height;
            // Le -1 en bas est necessaire car d'apres test avec spy++ on est decale de 1px vers le bas
		    _popup.Top = Browser.GetInstance().getSelectedToolbar().getBottom();
            _popup.Top = _popup.Top - 1;
		    // Any _align outside -1 to 3 leaves Left unchanged.
		    switch (_align)
		    {
			    case -1:
				    _popup.Left = placeAuto(_popup.Width);
				    break;
			    case 0:
				    _popup.Left = placeCenter(_popup.Width);
				    break;
			    case 1:
				    _popup.Left = placeLeft();
				    break;
			    case 2:
				    _popup.Left = placeRight();
				    break;
			    case 3:
				    // Case 3 is auto placement shifted 10 px to the right.
				    _popup.Left = placeAuto(_popup.Width)+10;
				    break;
		    }
		    // Alignment applies to one show only: the next show returns to automatic placement
		    // unless an align method is called again.
		    _align = -1; // valeur by default
	    }

	    /// <summary>
	    /// place la popup a la gauche du toolbar
	    /// </summary>
	    /// <returns></returns>
	    private int placeLeft()
	    {
            Log.logMessage("INOUT", "WebPopup::placeLeft");
            // The popup's left edge is flush with the toolbar's left edge.
            return Browser.GetInstance().getSelectedToolbar().getLeft();
	    }

	    /// <summary>
	    /// place la popup a droite du toolbar
	    /// </summary>
	    /// <returns></returns>
	    private int placeRight()
	    {
            Log.logMessage("INOUT", "WebPopup::placeRight");
            int placeRight = Browser.GetInstance().getSelectedToolbar().getLeft() + Browser.GetInstance().getSelectedToolbar().Width;
		    // The right edges line up: toolbar left 100, width 800 and _width 300 give 600.
		    // placeAuto also falls back to this when it fails.
		    return placeRight - _width;
	    }

	    /// <summary>
	    /// place la popup au milieu du toolbar avec une widht replace en parametre
	    /// </summary>
	    /// <param name="popupWidth"></param>
	    /// <returns></returns>
	    private int placeCenter(int popupWidth)
	    {
            Log.logMessage("INOUT", "WebPopup::placeCenter");
            int placeCenter = Browser.GetInstance().getSelectedToolbar().getLeft() + (Browser.GetInstance().getSelectedToolbar().Width / 2);
		    // Uses _width, not popupWidth; managePlacement passes _popup.Width, which it has just
		    // set from _width. Toolbar left 100, width 800 and _width 300 give 100 + 400 - 150 =
		    // 350.
		    return placeCenter - (_width / 2);
	    }

	    private void placeStaticServices(ref int buttonLeft, ref int leftLimit, ref int rightLimit)
	    {
            // The limits span the services panel: the toolbar's left plus the panel's X offset,
            // and that plus the panel width.
            leftLimit = Browser.GetInstance().getSelectedToolbar().getLeft() + Browser.GetInstance().getSelectedToolbar().orangeServicesPanel.Location.X;
            rightLimit = leftLimit + Browser.GetInstance().getSelectedToolbar().orangeServicesPanel.Width;
            if (Browser.GetInstance().getSelectedToolbar().selectedButton.isInServicesChevron)
            {
                // A button moved into the services chevron is placed by the chevron's position
                // instead of its own.
                buttonLeft = Browser.GetInstance().getSelectedToolbar().getServiceChevronleft();
            }
            else
            {
                buttonLeft = Browser.GetInstance().getSelectedToolbar().selectedButton.getLeft();
            }
            // This 7 px shift to the left is the only difference from placeServices.
            buttonLeft = buttonLeft - 7;
	    }
	    private void placeServices(ref int buttonLeft, ref int leftLimit, ref int rightLimit)
	    {
            leftLimit = Browser.GetInstance().getSelectedToolbar().getLeft() + Browser.GetInstance().getSelectedToolbar().orangeServicesPanel.Location.X;
            rightLimit = leftLimit + Browser.GetInstance().getSelectedToolbar().orangeServicesPanel.Width;
            if (Browser.GetInstance().getSelectedToolbar().selectedButton.isInServicesChevron)
            {
                buttonLeft = Browser.GetInstance().getSelectedToolbar().getServiceChevronleft();
            }
            else
            {
                buttonLeft = Browser.GetInstance().getSelectedToolbar().selectedButton.getLeft();
            }
	    }

	    private void placeSettings(ref int buttonLeft, ref int leftLimit, ref int rightLimit)
	    {
            Log.logMessage("INOUT", "WebPopup::placeSettings");
            // Like placeServices, but bounded by the settings panel and using the global chevron.
            leftLimit = Browser.GetInstance().getSelectedToolbar().getLeft() + Browser.GetInstance().getSelectedToolbar().orangeSettingPannel.Location.X;
			rightLimit = leftLimit + Browser.GetInstance().getSelectedToolbar().orangeSettingPannel.Width;
            if (Browser.GetInstance().getSelectedToolbar().selectedButton.isInGlobalChevron)
            {
                buttonLeft = Browser.GetInstance().getSelectedToolbar().getGlobalChevronleft();
            }
            else
            {
                Log.logMessage("DBG", "WebPopup::placeSettings: Not in global Chevron");
                buttonLeft = Browser.GetInstance().getSelectedToolbar().selectedButton.getLeft();
            }
	    }
	
	    private int placeAuto(int popupWidth)
	    {
            Log.logMessage("INOUT", "WebPopup::placeAuto");
		    try
		    {
			    int retour = 0;
			    int leftLimit = 0, rightLimit = 0;
			    int buttonLeft = 0;

                if (Browser.GetInstance().getSelectedToolbar().selectedButton != null)
                {
                    // Context picks which panel bounds the popup; any other Context leaves all
                    // three values at 0.
                    switch (Browser.GetInstance().getSelectedToolbar().selectedButton.Context)
                    {
                        case "settings":
                            placeSettings(ref buttonLeft, ref leftLimit, ref rightLimit);
                            break;
                        case "search":
						case "services":
							placeServices(ref buttonLeft, ref leftLimit, ref rightLimit);
							break;
						case "StaticServices":
							placeStaticServices(ref buttonLeft, ref leftLimit, ref rightLimit);
							break;
					}
                }
                else
                {
                    Log.logMessage("DBG", "WebPopup::placeAuto: Selected Button is null");
                    // Placed under services chevron
                    buttonLeft = Browser.GetInstance().getSelectedToolbar().getServiceChevronleft();
                }
                Log.logMessage("DBG", "WebPopup::placeAuto: buttonLeftPosition[" + buttonLeft + "], leftLimit[" + leftLimit + "], rightLimit[" + rightLimit + "]");
			    //Calcul des distances de la position du bouton aux bords du navigateur
			    int distanceLeft = buttonLeft - leftLimit;
			    // distanceLeft >= 0 with distanceRight < 0 means the button's left edge lies
			    // inside the panel.
			    int distanceRight = buttonLeft - rightLimit;

			    // largeur maximale qu'il est possible d'empieter sur la gauche du bouton
			    int maxDistanceLeft = _width - Browser.GetInstance().getSelectedToolbar().selectedButton.getWidth();

			    // position du bord droit du toolbar
			    int maxDistanceRight = Browser.GetInstance().getSelectedToolbar().getLeft() + Browser.GetInstance().getSelectedToolbar().Width;

			    // Le bouton à tendance à être trop proche de la droite donc il faut replacer à gauche
			    if (distanceLeft >= 0 && distanceRight < 0)
			    {
                    Log.logMessage("DBG", "WebPopup::placeAuto: (buttonLeftPosition - maxDistanceLeft + popupWidth)[" + (buttonLeft - maxDistanceLeft + popupWidth) + "], maxDistanceRight[" +
                        maxDistanceRight + "], (leftLimit + popupWidth)[" + (leftLimit + popupWidth) + "], width[" + Browser.GetInstance().getSelectedToolbar().Width + "], _width[" + _width + "], popupWidth[" + popupWidth + "]");
				    // When popupWidth equals _width, buttonLeft - maxDistanceLeft + popupWidth is
				    // the button's right edge. The test asks whether right-aligning the popup to
				    // the button, or starting it at the panel, would pass the toolbar's right
				    // edge.
				    if ((buttonLeft - maxDistanceLeft + popupWidth > maxDistanceRight) || (leftLimit + popupWidth > maxDistanceRight))
				    {
					    // la fenetre déborde du bord droit du navigateur
                        Log.logMessage("DBG", "WebPopup::placeAuto: if...");
					    int marge = 15;
					    // The popup then ends 15 px before the toolbar's right edge.
					    retour = maxDistanceRight - popupWidth - marge;
				    }
				    else if (maxDistanceLeft < distanceLeft)
				    {
                        Log.logMessage("DBG", "WebPopup::placeAuto: else (maxDistanceLeft < distanceLeft)");
					    int marge = 7;
					    // The popup's right edge lands 7 px past the button's right edge. Take a
					    // toolbar spanning 0 to 1000, a panel spanning 100 to 700, a button at 500
					    // that is 40 wide, and _width 300. maxDistanceLeft 260 is less than
					    // distanceLeft 400, so the result is 500 - 260 + 7 = 247, and the popup
					    // spans 247 to 547.
					    retour = buttonLeft - maxDistanceLeft + marge;
				    }
				    else
				    {
                        Log.logMessage("DBG", "WebPopup::placeAuto: else...");
					    // fenetre commencant au bord du bloc
					    int marge = 7;
					    // Used when right-aligning to the button would cross the panel's left
					    // edge; the popup starts 7 px inside the panel.
					    retour = leftLimit + marge;
				    }
			    }
			    else if (distanceRight > 0)
			    {
                    Log.logMessage("DBG", "WebPopup::placeAuto: else(distanceRight > 0)");
				    // Le bouton est hors du bloc, on le replace au centre du bloc
				    int buttonRight = buttonLeft + Browser.GetInstance().getSelectedToolbar().selectedButton.getWidth();
				    int distanceToolbarButton = maxDistanceRight - buttonRight;

				    // For a button past the panel, the popup's right edge goes halfway between the
				    // button's right edge and the toolbar's. A button at 800 that is 40 wide, a
				    // toolbar right edge of 1000 and _width 300 give 840 - 300 + 80 = 620.
				    retour = buttonLeft - _width + Browser.GetInstance().getSelectedToolbar().selectedButton.getWidth() + (distanceToolbarButton / 2);
			    }
			    else if (distanceLeft < 0)
			    {
                    Log.logMessage("DBG", "WebPopup::placeAuto: else(distanceLeft < 0)");
				    // A button left of the panel gets the popup's left edge directly under it.
				    retour = buttonLeft; // Affichage sous le bouton
			    }

                Log.logMessage("DBG", "WebPopup::placeAuto: return " + retour);
			    return retour;
            }
            catch (Exception e)
            {
                Log.logException("exception dans WebPopup::PlaceAuto : placement par defaut a droite du navigateur. Exception :  ",e);
                // Any exception during the computation falls back to right alignment.
                return placeRight();
            }
	    }
    }
}
