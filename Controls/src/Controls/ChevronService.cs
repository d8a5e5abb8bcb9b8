/*
 * Moves service buttons between a toolbar's services panel and a drop-down panel behind a chevron
 * button, so buttons that don't fit the toolbar's width stay reachable from a popup. initChevron
 * builds the popup, a list view hosting a bottom-up flow panel, and the two lists the other
 * methods read, so it must run before any of them. checkChevronItem works from the last button:
 * PanelToChevron runs while free space is under 10 pixels, and ChevronToPanel runs while there is
 * room. The two lists record each moved button's width and style in the order it entered the
 * chevron, so entry i matches chevron control i. When the chevron drops down, its entries are
 * restyled and sized to one common width. ChevronMenuItem copies a widget's caption, image and
 * size into a separate UltraButton whose click is passed on to the widget.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.Misc;

using System.Windows.Forms;


using WeldeTor;
using ToolsCsharp;


namespace Controls
{
    /**
     * Chevron elements
     */
    public class ChevronMenuItem
    {
        private Button button;
        private UltraButton item;
        private int indexItem;

        /// <summary>
        /// The caption, image and size are copied once, here, so later changes to the widget are
        /// not carried over to item.
        /// </summary>
        public ChevronMenuItem(Button _widget)
        {
            button = _widget;
            button.isInServicesChevron = true;

            item = new UltraButton();
            item.Text = button.getCaption();
            item.Appearance.Image = button.getImage();
            item.Width = button.getWidth();
            item.Height = button.getHeight();
            item.Click += new System.EventHandler(this.click);
        }

        public ChevronMenuItem(Control _item)
        {
        
        }

        /// <summary>
        /// Passes the menu item's own sender and arguments unchanged to the widget's click handler.
        /// </summary>
        public void click(object sender, EventArgs e)
        {
            button.click(sender, e);
        }

        public Control getControl()
        {
            return item;
        }

        public int getIndex()
        {
            return indexItem;
        }
        /// <summary>
        /// The index is appended to the current caption on every call, so the text accumulates. For
        /// example, "Mail" becomes "Mail 2" after setIndex(2), then "Mail 2 3" after setIndex(3).
        /// </summary>
        public void setIndex(int _index)
        {
            indexItem = _index;
            item.Text = item.Text + " " + indexItem.ToString();
        }

    }


    /**
    * Service Pane chevron management
    */
    public class ChevronService
    {
        /// <summary>
        /// The toolbar owns every panel whose size and children this service reads or changes.
        /// </summary>
        private Toolbar toolbar;

        /// <summary>
        /// The toolbar's own chevron button is shown when a button moves into the chevron and
        /// hidden when the chevron empties.
        /// </summary>
        private UltraDropDownButton chevronButton;
        /// <summary>
        /// Holds the buttons moved out of the toolbar. Its last control is the most recently moved
        /// one.
        /// </summary>
        public System.Windows.Forms.FlowLayoutPanel chevronFlowLayoutPanel;

        /// <summary>
        /// The popup control hosting the flow panel. autoSize keeps the two the same size.
        /// </summary>
        private Infragistics.Win.UltraWinListView.UltraListView menuListView;
        private Infragistics.Win.Misc.UltraPopupControlContainer menuContainer;
        /// <summary>
        /// Picks the style given to buttons in the toolbar: "ButtonIconBg" when true, "Default"
        /// when false.
        /// </summary>
        public bool isIcon;

        //widths of buttons computed at loading
        private List<Int32> listOfButtonOldWidth;

        //styles of button at load time
        private List<String> listOfButtonOldStyle;

        //width of the first button
        private Int32 chevronWidth;

        /// <summary>
        /// Only the toolbar and its chevron button are stored here. The panel and lists the other
        /// methods use are created by initChevron.
        /// </summary>
        public ChevronService(Toolbar _toolbar)
        {
            toolbar = _toolbar;
            chevronButton = toolbar.servicesChevronButton;
        }

        /**
         * Destructor
         */
        ~ChevronService()
        {
            // This runs on the finalizer thread: the menu's controls, when initChevron made them,
            // are released on their own thread while their window is there.
            toolbar = null;
            try
            {
                if (chevronFlowLayoutPanel != null && menuListView.IsHandleCreated)
                {
                    menuListView.BeginInvoke((MethodInvoker)delegate
                    {
                        chevronFlowLayoutPanel.Controls.Clear();
                        chevronFlowLayoutPanel.Dispose();

                        menuListView.Controls.Clear();
                        menuListView.Dispose();
                    });
                }
            }
            catch (Exception) { }

            // The width and style lists are emptied and released.
            if (listOfButtonOldWidth != null)
                listOfButtonOldWidth.Clear();
            listOfButtonOldWidth = null;
            if (listOfButtonOldStyle != null)
                listOfButtonOldStyle.Clear();
            listOfButtonOldStyle = null;

            chevronButton = null;
        }

        /*
         * init of Chevron of service panel
         * */
        public void initChevron()
        {
            try
            {
                // Both the list view and the panel start at zero size. chevronButton_DroppingDown
                // gives them their real size before each display.
                menuListView = new Infragistics.Win.UltraWinListView.UltraListView();
                menuListView.Width = 0;
                menuListView.Height = 0;

                chevronFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
                chevronFlowLayoutPanel.BackColor = Color.Transparent;
                // With BottomUp flow, the first button moved in sits at the bottom and each later
                // one stacks above it.
                chevronFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.BottomUp;
                chevronFlowLayoutPanel.Width = 0;
                chevronFlowLayoutPanel.Height = 0;

                menuListView.Controls.Add(chevronFlowLayoutPanel);

                menuContainer = new Infragistics.Win.Misc.UltraPopupControlContainer();
                // The container pops up the list view when the chevron button drops down.
                // DroppingDown fires first, so sizes are computed before the popup shows.
                menuContainer.PopupControl = menuListView;
                menuContainer.Opened += new EventHandler(menuContainer_Opened);
                chevronButton.PopupItem = menuContainer;
                chevronButton.DroppingDown += new CancelEventHandler(chevronButton_DroppingDown);
                menuListView.StyleSetName = "Menu";

                // Clears any previous minimum width so the panel can shrink until
                // updateServicesPanelMinSize sets a new one.
                toolbar.orangeServicesPanel.MinimumSize = new Size(0, 0);
                listOfButtonOldWidth = new List<Int32>();
                listOfButtonOldStyle = new List<String>();
                // initChevronWidth calls Clear on both lists and hides the chevron button, so the
                // lists must be created before this call.
                this.initChevronWidth();
            }
            catch (Exception e)
            {
                // Any failure here is only logged, and the service may be left partly built.
                Log.logException("impossible d'ajouter le sous menu au chevron de la barre de service", e);
            }
        }


        /// <summary>
        /// Moves focus into the popup when it opens, unless it already holds the focus.
        /// </summary>
        void menuContainer_Opened(object sender, EventArgs e)
        {
            if (!menuContainer.PopupControl.ContainsFocus)
            {
			    menuContainer.PopupControl.Focus();
            }
        }



        /*
         * Update of the Services panel minimum size
         * */
        public void updateMinSize()
        {
            updateServicesPanelMinSize();
        }





        /*
        * update of Services panel minimum size
        * */
        private void updateServicesPanelMinSize()
        {
            // The minimum sizes are left unchanged while the settings panel is 1 pixel wide or
            // less.
            if (toolbar.orangeFlowLayoutPanelSettings.Width > 1)
            {
                // Reserves room for up to three services, or fewer when there are fewer in all.
                // Example: one toolbar button 40 wide and chevron widths [50, 60] give 41 for i=0,
                // 61 for i=1 and 51 for i=2, a total of 153.
                Int32 nbMinServices = 3;
                Int32 minServicesWidth = 0;
                Int32 servicesInToolbar = toolbar.OrangeFlowLayoutPanelServices.Controls.Count + chevronFlowLayoutPanel.Controls.Count;

                if (nbMinServices > servicesInToolbar)
                {
                    nbMinServices = servicesInToolbar;
                }
                
                Int32 posInList = 0;
                for (Int32 i = 0; i < nbMinServices; i++)
                {
                    if (i >= toolbar.OrangeFlowLayoutPanelServices.Controls.Count)
                    {
                        // Past the visible buttons, saved widths are taken from the end of the
                        // list backwards, most recently moved first. The saved width is used
                        // because the drop-down can change a chevron entry's current width.
                        minServicesWidth += listOfButtonOldWidth[(listOfButtonOldWidth.Count - 1) - posInList++] + 1;
                    }
                    else
                    {
                        minServicesWidth += toolbar.OrangeFlowLayoutPanelServices.Controls[i].Width + 1;
                    }
                }
                // The panel minimum adds the right-side part and a 15-pixel margin to the services
                // width.
                Int32 minServicesPanelWidth = minServicesWidth + toolbar.orangeServicesPanelRightSide.Width + 15;




                toolbar.orangeServicesPanel.MinimumSize = new Size(minServicesPanelWidth, 0);
                toolbar.orangeServicesPanelCenter.MinimumSize = new Size(minServicesWidth, 0);
            }
        }


        //*************************************** Chevron services ***************************************

        /**
         * Calculate size on dropdown
         */
        public void chevronButton_DroppingDown(object sender, CancelEventArgs e)
        {
            // hMax sums each entry's height plus 3, and wMax keeps the widest entry after each
            // widget re-measures itself.
            Int32 wMax = 0;
            Int32 hMax = 0;
            Boolean hasOnlyImageButtons = true;

            foreach (Control c in chevronFlowLayoutPanel.Controls)
            {
                Button widget = (Button)toolbar.widgetFactory.getWidgetByControl(c);
                widget.autosize();
                //resize
                hMax += c.Height + 3;


                // The cast assumes every control in the chevron panel is an UltraButton.
                UltraButton item = (UltraButton)c;

                //update style
                if (item.StyleSetName != "Menu")
                {
                    item.StyleSetName = "Menu";
                }


                //width
                if (wMax <= item.Width)
                {
                    wMax = item.Width;
                }
                // Any entry with a caption clears this flag. When no entry has a caption, the
                // menu width follows the chevron button instead.
                if (item.Text != "")
                {
                    hasOnlyImageButtons = false;
                }
            }

            // When not in icon mode, a chevronWidth below 60 is raised to 120.
            if (!this.isIcon)
            {
                if (chevronWidth < 60)
                {
                    chevronWidth = 120;
                }
            }





            // Both branches size the popup 2 pixels wider than wMax and give every entry width
            // wMax. With no captions, wMax is the chevron button's width instead: entries 24 and
            // 30 wide with a 16-wide button give a popup 18 wide and entries 16 wide.
            if (hasOnlyImageButtons)
            {
                wMax = chevronButton.Width;
                autoSize(wMax + 2, hMax);
                applyChevronWidth(wMax);
            }
            else
            {
                autoSize(wMax + 2, hMax);
                applyChevronWidth(wMax);
            }

        }


        /// <summary>
        /// Panel and list view are given the same width and height.
        /// </summary>
        private void autoSize(Int32 width, Int32 height)
        {
            chevronFlowLayoutPanel.Width = width;
            chevronFlowLayoutPanel.Height = height;
            menuListView.Width = width;
            menuListView.Height = height;
        }







        //***************************** special methodes **************************

        public void updateServices()
        {
            // Clear removes the buttons from the chevron panel without adding them back to the
            // services panel. The lists are then reset to match the empty chevron.
            if (chevronFlowLayoutPanel.HasChildren)
            {
                chevronFlowLayoutPanel.Controls.Clear();
            }
            //list will be cleared.
            this.initChevronWidth();
            this.updateButtonStyle();

            this.updateServicesPanelMinSize();
            this.checkChevronButtonVisibility();
        }

        public void setIsIcon(Boolean value)
        {
            isIcon = value;
        }

        /*
         * update style of visible items
         * */
        private void updateButtonStyle()
        {
            //update visible services style
            if (toolbar.OrangeFlowLayoutPanelServices.HasChildren)
            {
                // For each visible button, the style is set on both the control and its widget,
                // then autosize and Refresh make the width follow the new style.
                for (Int32 i = 0; i < toolbar.OrangeFlowLayoutPanelServices.Controls.Count; i++)
                {
                    Button widget = (Button)toolbar.widgetFactory.getWidgetByControl(toolbar.OrangeFlowLayoutPanelServices.Controls[i]);
                    UltraButton item = (UltraButton)toolbar.OrangeFlowLayoutPanelServices.Controls[i];

                    if (isIcon)
                    {
                        item.StyleSetName = "ButtonIconBg";
                        widget._styleName = "ButtonIconBg";
                        widget.autosize();
                        item.Refresh();
                    }
                    else
                    {
                        item.StyleSetName = "Default";
                        widget._styleName = "Default";
                        widget.autosize();
                        item.Refresh();
                    }
                }
            }

            //update un-visible style
            if (chevronFlowLayoutPanel.HasChildren)
            {
                Control itemIHM = null;
                // Writes listOfButtonOldStyle at the same index as each chevron control. This
                // relies on the list matching the panel index for index, which holds only while
                // each index is filled.
                for (Int32 i = chevronFlowLayoutPanel.Controls.Count - 1; i >= 0; i--)
                {
                    itemIHM = chevronFlowLayoutPanel.Controls[i];
                    Button widget = (Button)toolbar.widgetFactory.getWidgetByControl(itemIHM);

                    if (isIcon)
                    {
                        listOfButtonOldStyle[i] = "ButtonIconBg";
                    }
                    else
                    {
                        listOfButtonOldStyle[i] = "Default";
                    }
                }
            }
        }

        /*
        * called when button style is changed
        * */
        public void buttonStyleChanged()
        {
            // The style goes first because it changes the widths that the minimum size and the
            // free space are computed from.
            this.updateButtonStyle();
            this.updateServicesPanelMinSize();
            this.checkChevronButtonVisibility();
        }

        /**
         * check if the chevron button must be visible
         */
        public void checkChevronButtonVisibility()
        {
            // checkChevronItem reads orangeServicesPanel.MinimumSize, so that size is refreshed
            // first.
            this.updateServicesPanelMinSize();
            this.checkChevronItem();
        }

        private void checkChevronItem()
        {
            // The loop below makes at most one pass per button, counting both places.
            Int32 nItemsChevron = chevronFlowLayoutPanel.Controls.Count;
            Int32 nItemsWindow = toolbar.OrangeFlowLayoutPanelServices.Controls.Count;
            Int32 totalNbItems = nItemsWindow + nItemsChevron;

            // Free space is the center panel's width less the summed widths of the visible
            // buttons.
            Int32 freeSpace = toolbar.orangeServicesPanelCenter.Width - buttonsWidth();

            Int32 minWidth;

            // Nothing moves unless the toolbar is wider than the sum of its panel minimums and
            // splitters.
            minWidth = toolbar.orangeServicesPanel.MinimumSize.Width + toolbar.orangeSearchPanel.MinimumSize.Width
                + toolbar.orangeSplitterSearch.Width + toolbar.orangeSplitterServices.Width;

            if (toolbar.Width > minWidth)
            {
                // Example: center 300 with three buttons 100 wide gives free space 0. The last
                // button moves to the chevron, free space rises to 100, and the loop returns.
                for (Int32 i = totalNbItems - 1; i >= 0; i--)
                {
                    if (freeSpace < 10)
                    {
                        //we must hide a button
                        if (toolbar.OrangeFlowLayoutPanelServices.HasChildren)
                        {
                            // After a button is hidden, the loop stops only once more than 10
                            // pixels are free. Otherwise it goes round to hide another.
                            freeSpace = PanelToChevron(freeSpace);

                            if (freeSpace > 10)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // ChevronToPanel leaves the free space unchanged when the next button
                        // doesn't fit. The loop then runs on without moving anything until its
                        // count ends.
                        if (chevronFlowLayoutPanel.HasChildren)
                        {
                            //show a button
                            freeSpace = ChevronToPanel(freeSpace);
                        }

                        if (freeSpace < 10)
                        {
                            return;
                        }
                    }
                }
            }

        }

        /**
         * move a button from front to chevron if only the minimum button are in front
         */
        private Int32 PanelToChevron(Int32 freeSpace)
        {
            try
            {
                // The last control in the services panel is the one moved out.
                Int32 index = toolbar.OrangeFlowLayoutPanelServices.Controls.Count - 1;

                if (index >= 0)
                {
                    UltraButton item = (UltraButton)toolbar.OrangeFlowLayoutPanelServices.Controls[index];
                    // Records the style the button should get back, chosen by isIcon at the time
                    // of the move.
                    string savedStyle = (isIcon) ? "ButtonIconBg" : "Default";
                    this.listOfButtonOldStyle.Add(savedStyle);

                    Int32 savedWidth = item.Width;
                    // Both lists grow by one at their end as the control is appended to the
                    // chevron panel, keeping list index i tied to chevron control i.
                    this.listOfButtonOldWidth.Add(savedWidth);
                    this.updateChevronWidth(savedWidth);
                    item.StyleSetName = "Menu";

                    // Adding the control to the chevron panel takes it out of the services panel,
                    // since a control has one parent.
                    this.chevronFlowLayoutPanel.Controls.Add(item);
                    this.chevronButton.Show();
                    // Free space grows by the item's width as read after its style became "Menu".
                    freeSpace += item.Width;
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and freeSpace is returned as it stood.
                Log.logException("Erreur dans ChevronService::PanelToChevron ", ex);
            }
            return freeSpace;
        }

        /**
         * move a button from chevron to front if only the minimum button are in front
         */
        private Int32 ChevronToPanel(Int32 freeSpace)
        {
            try
            {
                // The last chevron control is the most recently moved one, so buttons come back in
                // the reverse of the order they left.
                Int32 index = chevronFlowLayoutPanel.Controls.Count - 1;
                if (index >= 0)
                {
		
                    UltraButton item = (UltraButton)chevronFlowLayoutPanel.Controls[index];
                    Button widget = (Button)toolbar.widgetFactory.getWidgetByControl(chevronFlowLayoutPanel.Controls[index]);
		
		
        		
                    // A button comes back only if its saved width fits entirely (the drop-down may
                    // have widened the item). Otherwise the free space is returned unchanged.
                    if (listOfButtonOldWidth[index] <= freeSpace)
                    {
			            // Add takes the item out of the chevron panel and puts it at the end of
			            // the services panel.
			            toolbar.OrangeFlowLayoutPanelServices.Controls.Add(item);
                        Control lastItemIHM = toolbar.OrangeFlowLayoutPanelServices.Controls[toolbar.OrangeFlowLayoutPanelServices.Controls.Count - 1];
                        
                        UltraButton lastItem = (UltraButton)toolbar.OrangeFlowLayoutPanelServices.Controls[toolbar.OrangeFlowLayoutPanelServices.Controls.Count - 1];

                        // The button is restyled and re-measured before its width is subtracted
                        // below.
                        lastItem.StyleSetName = (isIcon)?"ButtonIconBg":"Default";
                        Button lastWidget = (Button)toolbar.widgetFactory.getWidgetByControl(lastItemIHM);
                        lastWidget.autosize();
                        lastItem.Refresh();
                        // The same index is removed from both lists to keep them aligned with the
                        // chevron panel.
                        listOfButtonOldWidth.RemoveAt(index);
                        listOfButtonOldStyle.RemoveAt(index);

                        // The width subtracted is the new width in the toolbar style, which can
                        // differ from the saved one.
                        freeSpace -= toolbar.OrangeFlowLayoutPanelServices.Controls[toolbar.OrangeFlowLayoutPanelServices.Controls.Count - 1].Width;

                        // When the last button leaves, the lists and width are reset and the
                        // chevron button is hidden.
                        if (!chevronFlowLayoutPanel.HasChildren)
                        {
                            this.initChevronWidth();

                            chevronButton.Hide();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.logException("Erreur dans ChevronService::ChevronToPanel ", ex);
            }

            return freeSpace;
        }

        /**
         * return the aggregate width of buttons
         */
        private Int32 buttonsWidth()
        {
            // Only button widths are summed; gaps between buttons are not counted.
            Int32 width = 0;
            for (Int32 i = toolbar.OrangeFlowLayoutPanelServices.Controls.Count - 1; i >= 0; i--)
            {
                width += toolbar.OrangeFlowLayoutPanelServices.Controls[i].Width;
            }
            return width;
        }

        //***************************** logic of chevron width width **************************

        private void initChevronWidth()
        {
            // The lists mirror the chevron panel, so callers must leave that panel empty when this
            // runs.
            this.listOfButtonOldWidth.Clear();
            this.listOfButtonOldStyle.Clear();
            this.chevronWidth = 0;
            this.chevronButton.Hide();
        }

        /// <summary>
        /// chevronWidth keeps the largest width seen since the last reset.
        /// </summary>
        private void updateChevronWidth(Int32 width)
        {
            if (chevronWidth < width)
            {
                chevronWidth = width;
            }
        }

        /// <summary>
        /// Every chevron entry is given the same width.
        /// </summary>
        private void applyChevronWidth(Int32 width)
        {
            for (Int32 i = 0; i < chevronFlowLayoutPanel.Controls.Count; i++)
            {
                chevronFlowLayoutPanel.Controls[i].Width = width;
            }
        }


    }
}
