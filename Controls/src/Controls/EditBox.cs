/*
 * Turns an Infragistics combo editor into a toolbar search box, with a left drop-down button that
 * shows a menu list view, a text area with a gray placeholder, and a right submit button. Pressing
 * Return or the right button calls _submit. _submit copies the text to the shared Browser search
 * string, tries to sync it with the remote server, then calls the controller's onSubmit. History
 * arrives in addToHistory as '\x0001'-separated text and becomes buttons in a panel appended to
 * the drop-down menu, autocomplete items, and lines in a history file under the repository path.
 * The separator and history panel only enter the menu through refreshMenuTemplate. Any text equal
 * to defaultText counts as the placeholder and is never submitted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.Misc;
using Infragistics.Win;
using ToolsCsharp;
using System.Drawing;
using ManagedInterface;
using WeldeTor;
using ToolTip = Infragistics.Win.ToolTip;
using AutoCompleteMode = Infragistics.Win.AutoCompleteMode;

namespace Controls
{
    /// <summary>
    /// Links one combo editor to a CEditBoxWrapper controller and to the owning toolbar's remote
    /// server and client.
    /// </summary>
    public class EditBox : Widget, CSharpIEditBox
    {
        /************
         * VARIABLE *
         ************/

        public UltraComboEditor editBox;
        /// <summary>
        /// Submit button on the right; its click runs _submit unless the placeholder is showing.
        /// </summary>
        private EditorButton buttonRight;
        private ToolTip _rightToolTip;
        /// <summary>
        /// Receives onSubmit after every submit of real text, whether or not the remote sync
        /// succeeded.
        /// </summary>
        private ControllersWrapper.CEditBoxWrapper editBoxController;
        private ToolTip _editToolTip;
        /// <summary>
        /// Drop-down button whose control is the menu list view, so opening it shows the menu plus
        /// the history panel.
        /// </summary>
        private DropDownEditorButton buttonLeft;
        /// <summary>
        /// Kept so that setSearchImage can dispose the previous bitmap once the new one is in
        /// place.
        /// </summary>
        private Bitmap _leftImage;
        private ToolTip _leftToolTip;
        /// <summary>
        /// Appended directly to getRepositoryPath(), so that path must already end with a
        /// separator.
        /// </summary>
        private static string HISTORY_FILENAME = "history.hst";
        /// <summary>
        /// Besides the editor's suggest mode, this flag decides whether addToHistory writes the
        /// history file and fills the autocomplete items.
        /// </summary>
        private bool isAutoCompletionEnable = true;
        private bool isHistoryEnable = true;
        /// <summary>
        /// When set, clicking a history button submits its text at once instead of only filling the
        /// box.
        /// </summary>
        private bool isAutoSearchEnable;
        /// <summary>
        /// Null until refreshMenuTemplate takes the last control of the menu flow layout after
        /// creating a separator.
        /// </summary>
        private System.Windows.Forms.Control separator;
        /// <summary>
        /// Placeholder text: shown when the box is empty, cleared on entering edit mode, and
        /// excluded from submits and history.
        /// </summary>
        private string defaultText = "rechercher...";
        /// <summary>
        /// Distinct entries that are neither empty nor the placeholder, in the reverse of the order
        /// received by addToHistory; one button is built per entry.
        /// </summary>
        private List<string> listOfHistoryItems;
        /// <summary>
        /// Maps each history entry's text to its tooltip; rebuilt together with the buttons.
        /// </summary>
        private Dictionary<string, ToolTip> HistoryTooltipList;
        /// <summary>
        /// True right after refreshMenuTemplate, so the next drop-down does not rebuild the history
        /// buttons.
        /// </summary>
        private bool _initMenu = true;
        private Menu menu;
        private System.Windows.Forms.FlowLayoutPanel historyPanel;
        /// <summary>
        /// Menu list view height without history, plus 10 for the separator; history height is
        /// added on top of it.
        /// </summary>
        private int menuHeight;
        /// <summary>
        /// Lets the first paint add the button widths to the size limits exactly once.
        /// </summary>
        private bool isFirstPaint = true;
        /// <summary>
        /// Set by KeyDown on Backspace in the version-'6' path so that the matching KeyUp only
        /// clears the flag.
        /// </summary>
        private bool backPressed;
        /// <summary>
        /// The first enableHistory call also loads the file and, when disabling, runs initHistory
        /// instead of hideHistory.
        /// </summary>
        private bool isFirstEnableHistoryCall = true;
        /// <summary>
        /// The first clearHistory call only clears this flag and erases nothing.
        /// </summary>
        private bool isFirstClearHistoryCall = true;
        /// <summary>
        /// Last text passed to _submit; addToHistory ignores an incoming string equal to it.
        /// </summary>
        public string historyString;


        /***************
         * CONSTRUCTOR *
         ***************/

        public EditBox()
        {
        }

        /// <summary>
        /// Builds only the combo editor; the buttons, menu, panel and controller stay null with
        /// this constructor.
        /// </summary>
        public EditBox(Toolbar _toolbar)
            : base(_toolbar)
        {
            editBox = new UltraComboEditor();
            initialize(editBox);
        }

        /// <summary>
        /// Builds the editor with its two buttons, the menu and the history panel. It wires every
        /// editor, button and tooltip event before handing the editor to initialize.
        /// </summary>
        public EditBox(ControllersWrapper.CEditBoxWrapper _editBoxController, Toolbar _toolbar, string context, string id) : base(_toolbar, "EditBox", context, id)
        {
            Log.INOUT("EditBox::constructor");
            editBox = new UltraComboEditor();
            buttonLeft = new DropDownEditorButton();
            buttonRight = new EditorButton();
            menu = new Menu(_toolbar);
            toolbar = _toolbar;
            buttonLeft.AutoFocus = true;

            editBox.AutoSize = false;
            editBox.DropDownButtonDisplayStyle = ButtonDisplayStyle.Always;
            editBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            editBox.AutoSuggestFilterMode = AutoSuggestFilterMode.StartsWith;
            // setMinWidth and setMaxWidth reapply both values, with button widths added, on the
            // first paint.
            editBox.MaximumSize = new System.Drawing.Size(300, 0);
            editBox.MinimumSize = new System.Drawing.Size(100, 0);
            // Buttons are added before sizing happens; setMinWidth and setMaxWidth read their
            // WidthResolved.
            editBox.ButtonsLeft.Add(buttonLeft);
            editBox.Name = "Editbox";
            buttonRight.Appearance.FontData.Bold = DefaultableBoolean.True;
            editBox.ButtonsRight.Add(buttonRight);
            listOfHistoryItems = new List<string>();
            HistoryTooltipList = new Dictionary<string, ToolTip>();

            // A missing style set is only logged, so construction still completes with the default
            // look.
            try
            {
                editBox.StyleSetName = "boutonEditBox";
            }
            catch (Exception ex)
            {
                Log.logError("impossible de charger le style de l'editBox : " + ex.Message + ex.StackTrace);
            }
            // The panel stays outside the menu until refreshMenuTemplate adds it under the
            // separator.
            historyPanel = new System.Windows.Forms.FlowLayoutPanel();
            historyPanel.BackColor = Color.Transparent;
            historyPanel.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);

            // Set the control of the drop-down button to be the menu list view
            buttonLeft.Control = menu.getMenuListView();

            // Subscribe to the appropriate events of the Editor and its associated Buttons
            buttonLeft.Click += new EditorButtonEventHandler(this.buttonLeft_click);
            buttonLeft.BeforeDropDown += new BeforeEditorButtonDropDownEventHandler(this.buttonLeft_BeforeDropDown);
            buttonRight.Click += new EditorButtonEventHandler(this.buttonRight_click);
            editBox.AfterEnterEditMode += new EventHandler(editBox_AfterEnterEditMode);
            editBox.KeyDown += new KeyEventHandler(editBox_KeyDown);
            editBox.KeyUp += new KeyEventHandler(editBox_KeyUp);
            editBox.Paint += new PaintEventHandler(editBox_Paint);
            editBox.BeforeExitEditMode += new BeforeExitEditModeEventHandler(editBox_BeforeExitEditMode);

            // Each tooltip starts with empty text, and the hover handlers show nothing until a
            // hint is set.
            _leftToolTip = new ToolTip(buttonLeft.Control);
            _leftToolTip.AutoPopDelay = 0;
            _leftToolTip.InitialDelay = 1000;
            _leftToolTip.ToolTipText = "";
            buttonLeft.Control.MouseHover += new EventHandler(mouseHoverLeft);
            buttonLeft.Control.MouseLeave += new EventHandler(mouseLeaveLeft);

            _editToolTip = new ToolTip(editBox);
            _editToolTip.AutoPopDelay = 0;
            _editToolTip.InitialDelay = 1000;
            _editToolTip.ToolTipText = "";
            editBox.MouseHover += new EventHandler(mouseHoverEdit);
            editBox.MouseLeave += new EventHandler(mouseLeaveEdit);

            _rightToolTip = new ToolTip(editBox);
            _rightToolTip.AutoPopDelay = 0;
            _rightToolTip.InitialDelay = 1000;
            _rightToolTip.ToolTipText = "";

            // Stored before initialize runs.
            editBoxController = _editBoxController;
            initialize(editBox);
        }


        /**********
         * EVENTS *
         **********/

        private void editBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The fourth character of the browser version string selects a path where Backspace
            // deletion is done by hand in KeyUp.
            string browserVersion = Browser.GetInstance().getBrowserVersion();

            if (browserVersion[3] == '6')
            {
                // A KeyUp that follows a Backspace KeyDown only resets the flag, so the manual
                // deletion below runs only when KeyUp arrives without that KeyDown.
                if (this.backPressed)
                {
                    this.backPressed = false;
                }
                else if (e.KeyCode == Keys.Back)
                {
                    string text = this.editBox.Text;
                    if (text != "")
                    {
                        if (this.editBox.SelectionLength == 0)
                        {
                            if (this.editBox.SelectionStart != 0)
                            {
                                // Deletes the character before the caret. Example: "abcd" with the
                                // caret at 3 becomes "abd" with the caret at 2. At position 0
                                // nothing happens.
                                int selpos = this.editBox.SelectionStart - 1;
                                text = text.Remove(selpos, 1);
                                this.editBox.Text = text;
                                this.editBox.SelectionStart = selpos;
                            }
                        }
                        else if (this.editBox.SelectionLength <= this.editBox.TextLength)
                        {
                            // Deletes the selected range. Example: "abcd" with start 1 and length
                            // 2 becomes "ad" with the caret at 1 and no selection.
                            int selpos = this.editBox.SelectionStart;
                            text = text.Remove(selpos, this.editBox.SelectionLength);
                            this.editBox.Text = text;
                            this.editBox.SelectionStart = selpos;
                            this.editBox.SelectionLength = 0;
                        }
                    }
                }
            }
            // Keeps the shared search string in step with each keystroke, except while the
            // placeholder is shown; getText reads it back.
            if (editBox.Text != this.defaultText)
            {
                Browser.GetInstance().SEARCH_STRING = editBox.Text;
            }
        }

        /// <summary>
        /// Rebuilds history buttons only if the panel is empty, history is on, and this is not the
        /// first drop-down since refreshMenuTemplate.
        /// </summary>
        private void buttonLeft_BeforeDropDown(object sender, BeforeEditorButtonDropDownEventArgs e)
        {
            if (historyPanel.Controls.Count == 0 && !_initMenu && this.isHistoryEnable)
            {
                _createHistoryItems();
            }
            _initMenu = false;
        }

        /// <summary>
        /// Leaving the box empty puts the placeholder back; setPlaceholder is called with the
        /// current defaultText, so that value does not change.
        /// </summary>
        private void editBox_BeforeExitEditMode(object sender, BeforeExitEditModeEventArgs e)
        {
            Log.INOUT("EditBox::editBox_BeforeExitEditMode");
            if (this.editBox.Text == "")
            {
                this.setPlaceholder(this.defaultText);
            }

        }

        public virtual void destroy()
        {
        }

        /// <summary>
        /// Stretches the editor to the parent's right edge on every paint. Example: parent 400
        /// wide, editor Left 80, width 320.
        /// </summary>
        private void editBox_Paint(object sender, PaintEventArgs e)
        {
            this.editBox.Width = this.editBox.Parent.Width - this.editBox.Left;
            // Reapplies 100 and 300 through the setters so the buttons' widths are added. Example:
            // buttons 20 and 30 give a minimum of 150 and a maximum of 350.
            if (isFirstPaint)
            {
                this.setMinWidth((uint)editBox.MinimumSize.Width);
                this.setMaxWidth((uint)editBox.MaximumSize.Width);
                isFirstPaint = false;
            }
        }

        public void buttonLeft_click(object sender, EventArgs e)
        {
        }

        public void buttonRight_click(object sender, EventArgs e)
        {
            if (this.editBox.Text == this.defaultText)
            {
                return;
            }
            _submit();
        }

        /// <summary>
        /// Tells the toolbar it got focus, then clears the placeholder and switches to black,
        /// non-italic text for real input.
        /// </summary>
        public void editBox_AfterEnterEditMode(object sender, EventArgs e)
        {
            Log.logMessage("INOUT", "EditBox::editBox_AfterEnterEditMode");
            toolbar.onGotFocus(e);
            this.editBox.Focus();
            if (this.editBox.Text == this.defaultText)
            {
                this.editBox.Text = "";
                this.editBox.Appearance.ForeColor = Color.Black;
                this.editBox.Appearance.FontData.Italic = DefaultableBoolean.False;
            }
        }

        /// <summary>
        /// Return submits directly; _submit itself skips the sync and the controller call when the
        /// text is the placeholder.
        /// </summary>
        private void editBox_KeyDown(object sender, KeyEventArgs e)
        {
            string browserVersion = Browser.GetInstance().getBrowserVersion();
            if (browserVersion[3] == '6')
            {
                if (e.KeyCode == Keys.Back)
                {
                    this.backPressed = true;
                }
            }
            if (e.KeyCode == Keys.Return)
            {
                _submit();
            }
        }

        /// <summary>
        /// Hover shows the tooltip only after a non-empty hint has been set; leaving hides it.
        /// </summary>
        public void mouseHoverLeft(object sender, EventArgs e)
        {
            if (this._leftToolTip.ToolTipText != "")
            {
                this._leftToolTip.Show();
            }
        }

        public void mouseLeaveLeft(object sender, EventArgs e)
        {
            this._leftToolTip.Hide();
        }

        public void mouseHoverEdit(object sender, EventArgs e)
        {
            if (this._editToolTip.ToolTipText != "")
            {
                this._editToolTip.Show();
            }
        }

        public void mouseLeaveEdit(object sender, EventArgs e)
        {
            this._editToolTip.Hide();
        }

        public void mouseHoverRight(object sender, EventArgs e)
        {
            if (this._rightToolTip.ToolTipText != "")
            {
                this._rightToolTip.Show();
            }
        }

        public void mouseLeaveRight(object sender, EventArgs e)
        {
            this._rightToolTip.Hide();
        }


        /**************
         * PRIVATE WE *
         **************/

        private void loadHistory()
        {
            // Adds every non-empty line of the history file to the autocomplete items, last line
            // first, skipping text already present. Example: "a\r\nb\r\n" adds "b" then "a".
            Log.logMessage("INOUT", "EditBox::loadHistory");
            if (File.Exists(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME))
            {
                string historyFileContent = File.ReadAllText(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME);
                string[] historyLinesTab = { "\r\n" };
                var items = new List<string>(historyFileContent.Split(historyLinesTab, StringSplitOptions.RemoveEmptyEntries));
                items.Reverse();

                foreach (var item in items)
                {
                    bool historyItemNotFound = true;

                    // Compares by string form, so existing items of any type count as duplicates
                    // when their text matches.
                    foreach (Object value in editBox.Items)
                    {
                        if (System.Convert.ToString(value) == item)
                        {
                            historyItemNotFound = false;
                        }
                    }

                    if (historyItemNotFound)
                    {
                        editBox.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Only deletes the file; the autocomplete items and buttons are cleared by the caller.
        /// </summary>
        private void eraseHistoryFile()
        {
            Log.logMessage("INOUT", "EditBox::eraseHistoryFile");
            if (File.Exists(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME))
            {
                File.Delete(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME);
            }
        }

        /// <summary>
        /// Appends the item as a new CRLF line only when the file already exists and does not yet
        /// hold that exact line. The file is never created here, and any I/O error is ignored.
        /// </summary>
        private void addToHistoryFile(string historyItem)
        {
            Log.logMessage("INOUT", "EditBox::addToHistoryFile");
            try
            {

                if (File.Exists(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME))
                {
                    string historyFileContent = File.ReadAllText(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME);
                    string[] historyLinesTab = { "\r\n" };
                    var items = new List<string>(historyFileContent.Split(historyLinesTab, StringSplitOptions.RemoveEmptyEntries));

                    if (items.IndexOf(historyItem) < 0)
                    {
                        StreamWriter sw = new StreamWriter(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME, true);
                        sw.NewLine = "\r\n";
                        sw.WriteLine(historyItem);
                        sw.Close();
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Hides the history and shrinks the list view and flow layout back to menuHeight; needs
        /// separator, so refreshMenuTemplate must have run.
        /// </summary>
        public void hideHistory()
        {
            Log.logMessage("INOUT", "EditBox::hideHistory");
            historyPanel.Visible = false;
            separator.Visible = false;
            menu.getMenuListView().Height = menuHeight;
            menu.getMenuFlowLayout().Height = menu.getMenuListView().Height;
        }

        /// <summary>
        /// Feeds up to five of the last lines of the file into addToHistory, each followed by
        /// '\x0001'. Example: file lines a, b, c give "c\x0001b\x0001a\x0001".
        /// </summary>
        private void initHistory()
        {
            Log.logMessage("INOUT", "EditBox::InitHistory");
            if (File.Exists(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME))
            {
                string historyFileContent = File.ReadAllText(Browser.GetInstance().getRepositoryPath() + HISTORY_FILENAME);
                string[] historyLinesTab = { "\r\n" };
                var items = new List<string>(historyFileContent.Split(historyLinesTab, StringSplitOptions.RemoveEmptyEntries));
                items.Reverse();
                string historyInit = "";

                for (int i = 0; i < 5 && i < items.Count; i++)
                {
                    historyInit += items[i] + '\x0001';
                }
                this.addToHistory(historyInit);
            }
        }

        /// <summary>
        /// Does nothing while the panel has no buttons. Otherwise it grows the list view by the
        /// panel height and matches the flow layout to it, without the extra 25 that _resizeMenu
        /// adds.
        /// </summary>
        private void showHistory()
        {
            Log.logMessage("INOUT", "EditBox::showHistory");
            if (historyPanel.Controls.Count > 0)
            {
                historyPanel.Visible = true;
                separator.Visible = true;
                menu.getMenuListView().Height = menuHeight + historyPanel.Height;
                menu.getMenuFlowLayout().Height = menu.getMenuListView().Height;
            }
        }

        /// <summary>
        /// historyString is set first, so a later addToHistory carrying this same text is ignored.
        /// </summary>
        public void _submit()
        {
            historyString = editBox.Text;
            try
            {
                // Syncs only when the text differs from the server's current history string and
                // this toolbar's view is the current view.
                if (editBox.Text != this.toolbar.remoteServer.getCurrentHistoryString() && this.toolbar.remoteServer.getCurrentViewID() == this.toolbar.viewID)
                { 
                    if (editBox.Text != this.defaultText) 
                    {
                        this.toolbar.remoteServer.synchronizeHistorySearch(this.toolbar.viewID, this.toolbar.client.getProcessId(), editBox.Text); 
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Placeholder text never reaches the controller or the shared search string.
                if (editBox.Text != this.defaultText)
                {
                    Browser.GetInstance().SEARCH_STRING = editBox.Text;
                    editBoxController.onSubmit();
                }
            }
        }

        private delegate void __createHistoryItems();

        /// <summary>
        /// Clears old buttons and tooltips, then adds one button per non-empty entry. Example: 3
        /// entries with ITEM_HEIGHT 20 give a 60-high panel. Any exception, such as a duplicate
        /// tooltip key, ends the rebuild silently.
        /// </summary>
        private void _createHistoryItems()
        {
            Log.logMessage("INOUT", "EditBox::_createHistoryItems");
            try
            {
                int itemno = 0;
                this._removeHistoryItems();
                HistoryTooltipList.Clear();
                foreach (var item in listOfHistoryItems)
                {

                    if (item != "")
                    {
                        UltraButton historyItem = new UltraButton();
                        // The click looks up the button's text when it runs, after Text has been
                        // set below.
                        historyItem.Click += new EventHandler((object sender, EventArgs e) =>
                        {
                            // Tooltips are keyed by item text, which addToHistory keeps unique.
                            HistoryTooltipList[historyItem.Text].Hide();
                            editBox.Text = historyItem.Text;
                            if (this.isAutoSearchEnable)
                            {
                                _submit();
                            }
                            editBox.Focus();
                        });

                        historyItem.ShowFocusRect = false;
                        ToolTip tp = new ToolTip(historyItem);
                        tp.AutoPopDelay = 2000;
                        tp.InitialDelay = 1000;
                        tp.ToolTipText = "rechercher " + item;
                        // Dictionary.Add throws on a repeated key, so the entries must be
                        // distinct.
                        HistoryTooltipList.Add(item, tp);
                        historyItem.MouseHover += new EventHandler((object sender, EventArgs e) =>
                        {
                            HistoryTooltipList[historyItem.Text].Show();
                        });
                        historyItem.MouseLeave += new EventHandler((object sender, EventArgs e) =>
                        {
                            HistoryTooltipList[historyItem.Text].Hide();
                        });
                        historyItem.Width = menu.MENU_WIDHT - 2;
                        historyItem.Height = menu.ITEM_HEIGHT;
                        historyItem.StyleSetName = "Menu";
                        historyItem.Text = item;
                        historyItem.Margin = new Padding(0, 0, 0, 0);
                        historyItem.ShowFocusRect = false;

                        try
                        {
                            this.historyPanel.Controls.Add(historyItem);
                        }
                        catch (Exception e)
                        {
                        }
                        // Uses the loop counter, which also counts skipped empty entries, so the
                        // height tracks the list position rather than the button count.
                        this.historyPanel.Height = (itemno + 1) * menu.ITEM_HEIGHT;
                        historyPanel.Visible = true;
                    }
                    itemno++;
                }
                // Shows the separator and resizes the menu once at least one entry was processed.
                if (itemno > 0)
                    {
                    separator.Visible = true;
                    this._resizeMenu();
                }
            }
            catch (Exception e)
            {
            }
        }

        private void _removeHistoryItems()
        {
            Log.logMessage("INOUT", "EditBox::_removeHistoryItems");
            // Removes and disposes the buttons from the end and shrinks the panel by one item
            // height per button. With 3 buttons, the height falls by 3 × ITEM_HEIGHT.
            for (int i = historyPanel.Controls.Count; i > 0; i--)
            {
                System.Windows.Forms.Control removed = historyPanel.Controls[historyPanel.Controls.Count - 1];
                historyPanel.Controls.RemoveAt(historyPanel.Controls.Count - 1);
                removed.Dispose();
                historyPanel.Height -= menu.ITEM_HEIGHT;
            }
        }

        /// <summary>
        /// Puts the history panel height on top of menuHeight, and makes the flow layout 25 taller.
        /// Example: menuHeight 110 and panel 60 give 170 and 195.
        /// </summary>
        private void _resizeMenu()
        {
            Log.logMessage("INOUT", "EditBox::_resizeMenu");
            menu.getMenuListView().Height = menuHeight + historyPanel.Height;
            menu.getMenuFlowLayout().Height = menu.getMenuListView().Height + 25;
        }

        

        /*************
         * PUBLIC WE *
         *************/
        public void addToHistory(string historyItemText)
        {
            // Another window's search reaches this box from that window's thread.
            if (toolbar.needInvoke())
            {
                // If the toolbar is already disposed, the marshalled call is dropped.
                if (!toolbar.IsDisposed)
                    toolbar.BeginInvoke(new Action<string>(this.addToHistory), new object[] { historyItemText });
                return;
            }
            // Skips the echo of the text this box just submitted.
            if (historyItemText != this.historyString)
            {
                Log.logMessage("INOUT", "EditBox::addToHistory : " + historyItemText);

                try
                {
                    if (historyItemText == "")
                    {
                        return;
                    }
                    if (!isHistoryEnable)
                    {
                        return;
                    }

                    // Example: "c\x0001b\x0001a\x0001" splits to c, b, a, "" and reverses to "",
                    // a, b, c, so the list becomes a, b, c.
                    string[] historyTab = historyItemText.Split('\x0001');
                    List<string> items = new List<string>(historyTab.Length);
                    items.AddRange(historyTab);
                    items.Reverse();
                    listOfHistoryItems.Clear();

                    foreach (string item in items)
                    {
                        if (item != "" && item != this.defaultText && !listOfHistoryItems.Contains(item))
                        {
                            listOfHistoryItems.Add(item);
                        }
                    }
                    // Buttons are rebuilt before the file and autocomplete work, so they still
                    // appear if that work throws.
                    this._createHistoryItems();

                    if (isAutoCompletionEnable)
                    {
                        // Writes the second element of the reversed array; in the example above
                        // that is "a". With fewer than two elements the index throws, the catch
                        // ends the call, and the items below are not added.
                        addToHistoryFile(items[1]);
                        foreach (string item in listOfHistoryItems)
                        {
                            bool historyItemNotFound = true;

                            foreach (Object value in editBox.Items)
                            {
                                if (System.Convert.ToString(value) == item)
                                {
                                    historyItemNotFound = false;
                                }
                            }
                            if (historyItemNotFound)
                            {
                                editBox.Items.Add(item);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Later calls remove the buttons, list, autocomplete items and history file, and hide the
        /// separator. Failures are logged.
        /// </summary>
        public void clearHistory()
        {
            Log.logMessage("INOUT", "EditBox::clearHistory");
            try
            {
                if (!isFirstClearHistoryCall)
                {
                    this._removeHistoryItems();
                    listOfHistoryItems.Clear();
                    this._resizeMenu();
                    editBox.Items.Clear();
                    eraseHistoryFile();
                    this.separator.Visible = false;
                }
                isFirstClearHistoryCall = false;
            }
            catch (Exception e)
            {
                Log.logMessage("ERROR", "message : " + e.Message);
            }
        }

        /// <summary>
        /// Registers the controller with the client first to get its index, then stores that index
        /// on the new menu item.
        /// </summary>
        public CSharpIMenuItem createMenuItem(ControllersWrapper.CMenuItemWrapper _CMenuItem)
        {            
            int index = toolbar.client.addMenuItemController(_CMenuItem);
            MenuItem ret = (MenuItem)(menu.createMenuItem(_CMenuItem));
            ret.index = index;

            return ret;
        }

        /// <summary>
        /// On the first call, loads the file into the autocomplete items. Then it sets
        /// autocompletion to match. Enabling shows the panel and reloads, with duplicates skipped.
        /// Disabling runs initHistory on the first call and hideHistory afterwards.
        /// </summary>
        public void enableHistory(bool enableHistory)
        {
            Log.logMessage("INOUT", "EditBox::enableHistory : " + enableHistory);
            try
            {
                if (isFirstEnableHistoryCall)
                {
                    this.loadHistory();
                }
                this.setAutoCompletion(enableHistory);
                this.isHistoryEnable = enableHistory;
                if (enableHistory)
                {
                    this.showHistory();
                    this.loadHistory();
                }
                else
                {
                    if (isFirstEnableHistoryCall)
                    {
                        this.initHistory();
                    }
                    else
                    {
                        this.hideHistory();
                    }
                }
                isFirstEnableHistoryCall = false;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The shared search string wins whenever it is non-empty; it is updated on key up and on
        /// submit.
        /// </summary>
        public string getText()
        {
            Log.logMessage("INOUT", "EditBox::getText");
            if (Browser.GetInstance().SEARCH_STRING == "")
            {
                return this.editBox.Text;
            }
            else
            {
                return Browser.GetInstance().SEARCH_STRING;
            }            
        }

        /// <summary>
        /// Takes the list view height before adding the separator and history panel, so menuHeight
        /// holds only the menu items plus 10. The next drop-down is set to skip the history
        /// rebuild.
        /// </summary>
        public void refreshMenuTemplate()
        {
            Log.logMessage("INOUT", "EditBox::refreshMenuTemplate");
            _initMenu = true;
            menuHeight = menu.getMenuListView().Height;
            menu.createSeparator();
            separator = menu.getMenuFlowLayout().Controls[menu.getMenuFlowLayout().Controls.Count - 1];
            menuHeight += 10;
            menu.getMenuFlowLayout().Controls.Add(historyPanel);
        }

        /// <summary>
        /// Turning this off also stops addToHistory from writing the history file and adding
        /// autocomplete items.
        /// </summary>
        public void setAutoCompletion(bool autoCompletion)
        {
            Log.logMessage("INOUT", "EditBox::setAutoCompletion : [" + autoCompletion + "]");
            this.isAutoCompletionEnable = autoCompletion;
            if (autoCompletion)
            {
                this.editBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            }
            else
            {
                this.editBox.AutoCompleteMode = AutoCompleteMode.None;
            }
        }

        public void setAutoSearch(bool autoSearch)
        {
            isAutoSearchEnable = autoSearch;
        }

        public void setMaxVisibleHistoryItem(uint maxVisibleHistoryitem)
        {
        }

        /// <summary>
        /// Adds the resolved widths of both buttons and keeps the current height. Example: 300 with
        /// buttons 20 and 30 gives 350.
        /// </summary>
        public void setMaxWidth(uint maxWidth)
        {
            maxWidth += (uint)(buttonLeft.WidthResolved + buttonRight.WidthResolved);
            this.editBox.MaximumSize = new System.Drawing.Size((int)maxWidth, this.editBox.Height);
        }

        public void setMinWidth(uint minWidth)
        {
            minWidth += (uint)(this.buttonLeft.WidthResolved + this.buttonRight.WidthResolved);
            this.editBox.MinimumSize = new System.Drawing.Size((int)minWidth, this.editBox.Height);
        }

        /// <summary>
        /// Shows the text in dim gray and makes it the value treated as empty from now on.
        /// </summary>
        public void setPlaceholder(string PlaceHolder)
        {
            Log.logMessage("INOUT", "EditBox::setPlaceholder : " + PlaceHolder);
            this.editBox.Text = PlaceHolder;
            this.editBox.Appearance.ForeColor = Color.DimGray;
            this.defaultText = PlaceHolder;
        }

        public void setResizeSplitterVisible(bool ResizeSplitterVisible)
        {
        }

        /// <summary>
        /// The new bitmap is loaded before the old one is disposed, so a file that fails to load
        /// leaves the current image in place.
        /// </summary>
        public void setSearchImage(string SearchImage)
        {
            Log.logMessage("INOUT", "EditBox::setSearchImage");
            try
            {
                Bitmap previous = _leftImage;
                _leftImage = new Bitmap(SearchImage);
                this.buttonLeft.Appearance.Image = _leftImage;
                if (previous != null) previous.Dispose();
                this.buttonLeft.CloseUp();
            }
            catch (Exception e)
            {
            }

        }

        public void setText(string text)
        {
            this.editBox.Text = text;
        }

        /// <summary>
        /// Sizes the search panel to its first control plus the requested width; any error leaves
        /// both widths as they were.
        /// </summary>
        public void setWidth(uint width)
        {
            try
            {
                this.toolbar.orangeSearchPanel.Width = this.toolbar.orangeFlowLayoutPanelSearch.Controls[0].Width + (int)width;
                this.editBox.Width = (int)width;
            }
            catch (Exception e)
            {
            }
        }

        public void setDropdownCaption(string caption)
        {
            try
            {
                buttonLeft.Text = caption;
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// An empty hint stops the drop-down tooltip from showing on hover.
        /// </summary>
        public void setDropdownHint(string hint)
        {
            _leftToolTip.ToolTipText = hint;
        }

        public void setInputHint(string hint)
        {
            _editToolTip.ToolTipText = hint;
        }

        public void setButtonCaption(string caption)
        {
            try
            {
                buttonRight.Text = caption;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The right tooltip is attached to the editor itself, not to the button.
        /// </summary>
        public void setButtonHint(string hint)
        {
            _rightToolTip.ToolTipText = hint;
        }

        public string getDefaultText()
        {
            return this.defaultText;
        }
    }
}
