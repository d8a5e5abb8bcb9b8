/*
 * Moves toolbar buttons between the toolbar's settings flow panel and a drop-down chevron menu as
 * the available width changes. checkChevronItem measures free width with evalFreeSpace, then
 * repeatedly moves the last settings button into the chevron (PanelToChevron) while space is
 * short, or moves the last chevron item back (ChevronToPanel) while it fits. Two lists save each
 * moved button's former width and style, kept at the same index as the button in the chevron
 * panel, so items come back in last-in, first-out order. Methods that touch the menu panel or
 * those lists need initChevron to have run first. When the menu drops down,
 * chevronButton_DroppingDown sizes the popup to the displayed items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win.Misc;
using ToolsCsharp;
using WeldeTor;
using Infragistics.Win.UltraWinListView;

namespace Controls
{
    /// <summary>
    /// Holds the chevron state for one toolbar; all panel widths it reads and writes belong to that
    /// toolbar.
    /// </summary>
    public class ChevronGlobal
    {
        private Toolbar toolbar = null;
        public UltraDropDownButton chevronButton = null;
        public FlowLayoutPanel chevronFlowLayoutPanel = null;

        private UltraListView menuListView = null;
        private UltraPopupControlContainer menuContainer = null;

        /// <summary>
        /// One saved width per chevron item, at the same index as the item in
        /// chevronFlowLayoutPanel; appended in PanelToChevron and removed in ChevronToPanel.
        /// </summary>
        private List<int> listOfButtonOldWidth = null;
        /// <summary>
        /// Saved style names, kept index for index with listOfButtonOldWidth.
        /// </summary>
        private List<string> listOfButtonOldStyle = null;

        /// <summary>
        /// Largest width passed to updateChevronWidth since the last initChevronWidth.
        /// </summary>
        private int chevronWidth = 0;

        /// <summary>
        /// Only takes the toolbar's chevron button; the popup controls and lists are created later
        /// by initChevron.
        /// </summary>
        public ChevronGlobal(Toolbar _toolbar)
        {
            this.toolbar = _toolbar;
            this.chevronButton = toolbar.globalChevronButton;
        }
        ~ChevronGlobal()
        {
            this.toolbar = null;
            // This runs on the finalizer thread: the menu's controls, when initChevron made them,
            // are released on their own thread while their window is there.
            try
            {
                // The panel is tested for null, but the list view's handle is what is read;
                // initChevron assigns the list view before the panel, so a non-null panel means
                // the list view exists too.
                if (this.chevronFlowLayoutPanel != null && this.menuListView.IsHandleCreated)
                {
                    this.menuListView.BeginInvoke((MethodInvoker)delegate
                    {
                        this.chevronFlowLayoutPanel.Controls.Clear();
                        this.chevronFlowLayoutPanel.Dispose();
                        this.menuListView.Controls.Clear();
                        this.menuListView.Dispose();
                    });
                }
            }
            catch (Exception) { }
            // The saved lists are emptied and dropped whether or not the controls above were
            // released.
            if (this.listOfButtonOldWidth != null)
                this.listOfButtonOldWidth.Clear();
            this.listOfButtonOldWidth = null;
            if (this.listOfButtonOldStyle != null)
                this.listOfButtonOldStyle.Clear();
            this.listOfButtonOldStyle = null;
            this.chevronButton = null;
            this.chevronWidth = 0;
        }

        /// <summary>
        /// Builds a zero-sized list view that holds the flow panel, wraps it in a popup container
        /// attached to the chevron button, and hooks the opening and drop-down events; any
        /// exception is logged and the setup stops where it failed.
        /// </summary>
        public void initChevron()
        {
            try
            {
                this.menuListView = new UltraListView();
                this.menuListView.Width = 0;
                this.menuListView.Height = 0;
                this.chevronFlowLayoutPanel = new FlowLayoutPanel();
                this.chevronFlowLayoutPanel.BackColor = System.Drawing.Color.Transparent;
                // With BottomUp flow, the first item added sits at the bottom of the menu.
                this.chevronFlowLayoutPanel.FlowDirection = FlowDirection.BottomUp;
                this.chevronFlowLayoutPanel.Width = 0;
                this.chevronFlowLayoutPanel.Height = 0;
                this.menuListView.Controls.Add(this.chevronFlowLayoutPanel);
                this.menuListView.StyleSetName = "Menu";

                this.menuContainer = new UltraPopupControlContainer();
                this.menuContainer.PopupControl = this.menuListView;
                this.menuContainer.Opened += new EventHandler(this.menuContainer_Opened);
                this.chevronButton.PopupItem = this.menuContainer;
                this.chevronButton.DroppingDown += new CancelEventHandler(this.chevronButton_DroppingDown);

                this.listOfButtonOldWidth = new List<int>();
                this.listOfButtonOldStyle = new List<string>();
                initChevronWidth();

                // A width of 1 is the collapsed chevron width, the same value used by hide and
                // when the chevron is hidden from setGlobalChevronVisibility.
                this.toolbar.orangeChevronPanel.Width = 1;
                this.chevronButton.ShowFocusRect = false;
            }
            catch (Exception e)
            {
                Log.logException("impossible d'ajouter le sous menu au chevron de la barre de service", e);
            }
        }

        /// <summary>
        /// Moves focus into the popup when it opens, unless focus is already inside it.
        /// </summary>
        private void menuContainer_Opened(object sender, EventArgs e)
        {
            if (!this.menuContainer.PopupControl.ContainsFocus)
            {
                this.menuContainer.PopupControl.Focus();
            }
        }
        /// <summary>
        /// Sizes the menu before it drops down. Only items whose widget is displayed count: each
        /// adds its height plus 3, and the widest sets maxWidth. Example: displayed items 20 and 24
        /// high, 80 and 100 wide give height 50, a popup of 102 by 50, then every item set to width
        /// 100.
        /// </summary>
        public void chevronButton_DroppingDown(object sender, CancelEventArgs e)
        {
            int maxWidth = 0;
            int height = 0;

            foreach (Control control in this.chevronFlowLayoutPanel.Controls)
            {
                Widget widget = this.toolbar.widgetFactory.getWidgetByControl(control);
                if (widget.display)
                {
                    UltraButton item = (UltraButton)control;
                    height += control.Height + 3;
                    if (item.StyleSetName != "Menu")
                    {
                        item.StyleSetName = "Menu";
                    }
                    if (maxWidth <= item.Width)
                    {
                        maxWidth = item.Width;
                    }
                }
            }

            this.autoSize(maxWidth + 2, height);

            // Applies to every chevron item, displayed or not; the saved widths stay untouched, so
            // ChevronToPanel can still restore each item's own width.
            applyChevronWidth(maxWidth);
        }

        /// <summary>
        /// Keeps the flow panel and its list view at the same size.
        /// </summary>
        private void autoSize(int width, int height)
        {
            this.chevronFlowLayoutPanel.Width = width;
            this.chevronFlowLayoutPanel.Height = height;
            this.menuListView.Width = width;
            this.menuListView.Height = height;
        }

        /// <summary>
        /// With the chevron hidden, the center panel is set to exactly the summed width of the
        /// visible, displayed settings buttons.
        /// </summary>
        public void reAlignButton()
        {
            if (!this.chevronButton.Visible)
            {
                this.toolbar.orangeSettingCenterPanel.Width = buttonsWidth();
            }
        }

        /// <summary>
        /// Shows or hides the chevron and returns freeSpace adjusted for the chevron button's
        /// width. If no chevron item has a displayed widget, both the button and its panel are
        /// hidden and freeSpace is left as it is. Otherwise work is done only on a change of state.
        /// Example: freeSpace -10 and a 30-wide button being shown gives -40. On an exception it
        /// logs and returns the value reached so far.
        /// </summary>
        private int setGlobalChevronVisibility(int freeSpace, bool visibility)
        {
            try
            {
                bool displayChevron = false;
                foreach (Control control in this.chevronFlowLayoutPanel.Controls)
                {
                    Widget widget = this.toolbar.widgetFactory.getWidgetByControl(control);
                    displayChevron = displayChevron || widget.display;

                }
                if (!displayChevron)
                {
                    this.toolbar.orangeChevronPanel.Visible = false;
                    this.chevronButton.Visible = false;
                }
                else if (visibility != this.chevronButton.Visible)
                {
                    if (visibility)
                    {
                        this.toolbar.orangeChevronPanel.Width = this.chevronButton.Width;
                        this.toolbar.orangeSettingCenterPanel.Width = this.toolbar.orangeSettingCenterPanel.Width - this.chevronButton.Width;
                        freeSpace = freeSpace - (this.chevronButton.Width);
                    }
                    else
                    {
                        this.toolbar.orangeChevronPanel.Width = 1;
                        this.toolbar.orangeSettingCenterPanel.Width = this.toolbar.orangeSettingCenterPanel.Width + this.chevronButton.Width;
                        freeSpace = freeSpace + (this.chevronButton.Width);
                    }
                    this.toolbar.orangeChevronPanel.Visible = visibility;
                    this.chevronButton.Visible = visibility;
                }
            }
            catch (Exception exception)
            {
                Log.logException("ChevronGlobal:setGlobalChevronVisibility: ", exception);
            }
            return freeSpace;
        }

        /// <summary>
        /// Hides the button and collapses its panel to 1; the center panel's width is not changed
        /// here.
        /// </summary>
        public void hide()
        {
            if (this.chevronButton.Visible)
            {
                this.chevronButton.Visible = false;
                this.toolbar.orangeChevronPanel.Width = 1;
            }
        }
        /// <summary>
        /// Reserves the chevron's width from the center panel before rebalancing items.
        /// </summary>
        public void show()
        {
            if (!this.chevronButton.Visible)
            {
                this.chevronButton.Visible = true;
                this.toolbar.orangeChevronPanel.Width = this.chevronButton.Width;
                this.toolbar.orangeSettingCenterPanel.Width -= this.chevronButton.Width;
            }
            checkChevronItem();
        }
        public void checkChevronButtonVisibility()
        {
            checkChevronItem();
        }

        /// <summary>
        /// Runs only when space is short or the chevron already shows, and makes at most as many
        /// passes as there are items in both panels. Example with a visible chevron: freeSpace -25
        /// and a last button 40 wide gives 15 and stops; if the chevron was hidden and is 30 wide,
        /// showing it gives -25 - 30 + 40 = -15, so another pass follows.
        /// </summary>
        private void checkChevronItem()
        {
            int chevronCount = this.chevronFlowLayoutPanel.Controls.Count;
            int panelSettingCount = this.toolbar.orangeFlowLayoutPanelSettings.Controls.Count;
            int totalItemCount = chevronCount + panelSettingCount;
            int freeSpace = evalFreeSpace();
            if (freeSpace <= 0 || this.chevronButton.Visible)
            {
                for (int cpt = totalItemCount - 1; cpt >= 0; cpt--)
                {
                    if (freeSpace < 0)
                    {
                        if (this.toolbar.orangeFlowLayoutPanelSettings.HasChildren)
                        {
                            freeSpace = PanelToChevron(freeSpace);
                            // Once items have been moved out and space is positive, nothing is
                            // moved back in the same call.
                            if (freeSpace > 0)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // If the last chevron item does not fit, ChevronToPanel returns freeSpace
                        // unchanged and the loop keeps trying until its count runs out.
                        if (this.chevronFlowLayoutPanel.HasChildren)
                        {
                            freeSpace = ChevronToPanel(freeSpace);
                        }
                        if (freeSpace < 0)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Free width is the settings space minus the settings buttons, plus any slack the services
        /// and search panels have above their minimum widths, minus the chevron button when it
        /// shows. Example: toolbar 800, services 300 (min 200), search 200 (min 150), splitters 4
        /// each, buttons 250, chevron 30: 292 - 250 + 100 + 50 - 30 = 162.
        /// </summary>
        private int evalFreeSpace()
        {

            int width = buttonsWidth();
            int settingSpace = GetSettingSpace();
            int extraSpace = settingSpace - width;
            // A panel below its minimum adds nothing, and never subtracts.
            if (this.toolbar.orangeServicesPanel.MinimumSize.Width <= this.toolbar.orangeServicesPanel.Width)
            {
                extraSpace += this.toolbar.orangeServicesPanel.Width - this.toolbar.orangeServicesPanel.MinimumSize.Width;
            }
            if (this.toolbar.orangeSearchPanel.MinimumSize.Width <= this.toolbar.orangeSearchPanel.Width)
            {
                extraSpace += this.toolbar.orangeSearchPanel.Width - this.toolbar.orangeSearchPanel.MinimumSize.Width;
            }
            if (this.chevronButton.Visible)
            {
                extraSpace -= this.chevronButton.Width;
            }
            return extraSpace;
        }
        /// <summary>
        /// Toolbar width left after the services and search panels and both splitters; it can be
        /// negative.
        /// </summary>
        private int GetSettingSpace()
        {
            return this.toolbar.Width - this.toolbar.orangeServicesPanel.Width - this.toolbar.orangeSearchPanel.Width - this.toolbar.orangeSplitterSearch.Width - this.toolbar.orangeSplitterServices.Width;
        }
        /// <summary>
        /// Moves the last settings button into the chevron. Its style and width are saved before it
        /// is restyled, and the button is appended to the chevron panel, so the list index matches
        /// its new position. Adding it to the chevron panel removes it from the settings panel,
        /// since a control has only one parent.
        /// </summary>
        private int PanelToChevron(int freeSpace)
        {
            int maxIndex = this.toolbar.orangeFlowLayoutPanelSettings.Controls.Count - 1;
            UltraButton b = (UltraButton)this.toolbar.orangeFlowLayoutPanelSettings.Controls[maxIndex];
            this.listOfButtonOldStyle.Add(b.StyleSetName);
            int width = b.Width;
            this.listOfButtonOldWidth.Add(width);
            b.StyleSetName = "Menu";

            this.updateChevronWidth(width);

            this.chevronFlowLayoutPanel.Controls.Add(b);

            // Showing the chevron, if needed, costs its width before the moved button's width is
            // credited.
            freeSpace = this.setGlobalChevronVisibility(freeSpace, true);

            // The width credited is the button's width after the style change.
            freeSpace += b.Width;

            return freeSpace;
        }

        private int ChevronToPanel(int freeSpace)
        {
            int maxIndex = this.chevronFlowLayoutPanel.Controls.Count - 1;
            UltraButton b = (UltraButton)this.chevronFlowLayoutPanel.Controls[maxIndex];
            // The saved width is compared, as chevronButton_DroppingDown may have widened the item.
            if (this.listOfButtonOldWidth[maxIndex] <= freeSpace)
            {
                // Restores the style and width saved when the item was moved in, then drops both
                // saved entries at the same index.
                b.StyleSetName = this.listOfButtonOldStyle[maxIndex];
                this.toolbar.orangeFlowLayoutPanelSettings.Controls.Add(b);
                this.toolbar.orangeFlowLayoutPanelSettings.Controls[this.toolbar.orangeFlowLayoutPanelSettings.Controls.Count - 1].Width = this.listOfButtonOldWidth[maxIndex];
                this.listOfButtonOldWidth.RemoveAt(maxIndex);
                this.listOfButtonOldStyle.RemoveAt(maxIndex);

                // Charges the restored width. Example: freeSpace 50 and a saved width of 40 leave
                // 10; if that was the last item, hiding a 30-wide chevron brings it back to 40.
                freeSpace = freeSpace - this.toolbar.orangeFlowLayoutPanelSettings.Controls[this.toolbar.orangeFlowLayoutPanelSettings.Controls.Count - 1].Width;
                if (!this.chevronFlowLayoutPanel.HasChildren)
                {
                    initChevronWidth();
                    freeSpace = this.setGlobalChevronVisibility(freeSpace, false);
                }
            }
            return freeSpace;
        }
        /// <summary>
        /// Rebalances the panels around the settings area. With the chevron shown, too little
        /// settings space narrows the search panel to its minimum (when both minimums are positive)
        /// and lets serviceChevron recheck. With it hidden, any overflow of buttons over settings
        /// space is absorbed first by the empty setting panel, then by the services panel down to
        /// its minimum, then by the search panel.
        /// </summary>
        public void reajustContextWidth()
        {
            if (this.toolbar.globalChevron.chevronButton.Visible)
            {
                if (this.toolbar.Width > 0 && this.toolbar.globalChevron.GetSettingSpace() <= this.toolbar.globalChevron.chevronButton.Width)
                {
                    if (this.toolbar.orangeSearchPanel.MinimumSize.Width > 0)
                    {
                        if (this.toolbar.orangeServicesPanel.MinimumSize.Width > 0)
                        {
                            this.toolbar.orangeSearchPanel.Width = this.toolbar.orangeSearchPanel.MinimumSize.Width;
                            this.toolbar.serviceChevron.checkChevronButtonVisibility();
                        }
                    }
                }
                if (this.toolbar.globalChevron.GetSettingSpace() < 0)
                {
                    this.toolbar.serviceChevron.checkChevronButtonVisibility();
                }
            }
            else
            {
                this.toolbar.orangeChevronPanel.Width = 1;
                int width = buttonsWidth();
                // Called before GetSettingSpace is read, so extraSpace uses the panel widths as
                // they stand after it.
                this.toolbar.serviceChevron.updateMinSize();
                int extraSpace = width - this.toolbar.globalChevron.GetSettingSpace();
                if (extraSpace > 0 && width > 0)
                {
                    if (this.toolbar.orangeServicesPanel.MinimumSize.Width > 0)
                    {
                        int tmp = extraSpace - this.toolbar.OrangeEmptySettingPanel.Width;
                        // Example: extraSpace 15 with an empty panel 20 wide leaves that panel at
                        // 5 and stops.
                        if (tmp < 0)
                        {
                            this.toolbar.OrangeEmptySettingPanel.Width -= extraSpace;
                            return;
                        }
                        else
                        {
                            // Example: extraSpace 60 with an empty panel 20 wide leaves 40 to take
                            // from the other panels, and the empty panel goes to 1.
                            extraSpace -= this.toolbar.OrangeEmptySettingPanel.Width;
                            this.toolbar.OrangeEmptySettingPanel.Width = 1;
                        }
                        int tmpDiff = this.toolbar.orangeServicesPanel.Width - this.toolbar.orangeServicesPanel.MinimumSize.Width;
                        if (tmpDiff >= 0)
                        {
                            // Example: 40 left with services slack 30 gives tmpFree 10; services
                            // go to their minimum, and search slack 50 makes tmpSearchFree -40, so
                            // search shrinks by 10.
                            int tmpFree = extraSpace - tmpDiff;
                            if (tmpFree >= 0)
                            {
                                this.toolbar.orangeServicesPanel.Width = this.toolbar.orangeServicesPanel.MinimumSize.Width;
                                int tmpSearchDiff = this.toolbar.orangeSearchPanel.Width - this.toolbar.orangeSearchPanel.MinimumSize.Width;
                                if (tmpSearchDiff >= 0)
                                {
                                    int tmpSearchFree = tmpFree - tmpSearchDiff;
                                    if (tmpSearchFree >= 0)
                                    {
                                        this.toolbar.orangeSearchPanel.Width = this.toolbar.orangeSearchPanel.MinimumSize.Width;
                                    }
                                    else
                                    {
                                        this.toolbar.orangeSearchPanel.Width = this.toolbar.orangeSearchPanel.Width - tmpFree;
                                    }
                                }
                            }
                            else
                            {
                                // The services slack covers all of it, so only the services panel
                                // shrinks.
                                this.toolbar.orangeServicesPanel.Width = this.toolbar.orangeServicesPanel.Width - extraSpace;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sums only settings buttons that are Visible and whose widget is displayed; items in the
        /// chevron are not counted.
        /// </summary>
        private int buttonsWidth()
        {
            int width = 0;
            for (int cpt = this.toolbar.orangeFlowLayoutPanelSettings.Controls.Count - 1; cpt >= 0; cpt--)
            {
                Widget widget = this.toolbar.widgetFactory.getWidgetByControl(this.toolbar.orangeFlowLayoutPanelSettings.Controls[cpt]);
                if (widget.display && this.toolbar.orangeFlowLayoutPanelSettings.Controls[cpt].Visible)
                {
                    width += this.toolbar.orangeFlowLayoutPanelSettings.Controls[cpt].Width;
                }
            }
            return width;
        }

        /// <summary>
        /// Called at setup and when the chevron empties, so the saved lists are empty exactly when
        /// the chevron panel is.
        /// </summary>
        private void initChevronWidth()
        {
            this.listOfButtonOldWidth.Clear();
            this.listOfButtonOldStyle.Clear();
            this.chevronWidth = 0;
        }

        /// <summary>
        /// Keeps the maximum of the widths passed in.
        /// </summary>
        private void updateChevronWidth(int width)
        {
            if (this.chevronWidth < width)
            {
                this.chevronWidth = width;
            }
        }

        /// <summary>
        /// Sets every chevron item, displayed or not, to the same width.
        /// </summary>
        private void applyChevronWidth(int width)
        {
            for (int i = 0; i < this.chevronFlowLayoutPanel.Controls.Count; i++)
            {
                this.chevronFlowLayoutPanel.Controls[i].Width = width;
            }
        }
    }
}
