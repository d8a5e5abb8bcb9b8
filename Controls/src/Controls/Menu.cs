/*
 * Builds a menu out of a list view that hosts a flow layout panel, into which the controls of menu
 * items and separators are stacked. Both are kept at the same width, and resize sets their height
 * from the number of child controls. Items are created with the toolbar held by the base widget.
 */
using Infragistics.Win.UltraWinListView;
using System.Windows.Forms;
using System.Drawing;
using ControllersWrapper;
using ManagedInterface;
using WeldeTor;

namespace Controls
{
    public class Menu : Widget, CSharpIMenu
    {
        
         /// <summary>
         /// resize allows this height plus 3 pixels for each child control.
         /// </summary>
         public readonly int ITEM_HEIGHT = 25;
         public readonly int MENU_WIDHT = 200;
         private FlowLayoutPanel menuFlowLayout;
         private UltraListView menuListview;
         /// <summary>
         /// Raised by both createSeparator and createMenuItem; nothing here lowers it.
         /// </summary>
         public int nbrOfMenuItem; 

        public Menu(Toolbar _toolbar) : base (_toolbar)
        {
            this.menuFlowLayout = new FlowLayoutPanel();
            this.menuFlowLayout.BackColor = Color.Transparent;

            this.menuListview = new UltraListView();
            // Items added to the flow panel appear inside the list view.
            this.menuListview.Controls.Add(this.menuFlowLayout);
            this.menuListview.StyleSetName = "Menu";
            this.setWidth(MENU_WIDHT);
        }
        
        public UltraListView getMenuListView()
        {
            return this.menuListview;
        }

        public void setMenuListView(UltraListView _menulistView)
        {
            this.menuListview = _menulistView;
        }

        public FlowLayoutPanel getMenuFlowLayout()
        {
            return this.menuFlowLayout;
        }

        public void setWidth(int value)
        {
            this.menuListview.Width = value;
            this.menuFlowLayout.Width = value;
        }

        public void resize()
        {
            
            int height = 0;

            // Every child counts the same, separators included: 4 controls give 4 × 28 = 112
            // pixels, and none gives 0.
            foreach (Control ctl in this.menuFlowLayout.Controls)
            {
                height += ITEM_HEIGHT + 3;
            }

            this.menuListview.Height = height;
            
            this.menuFlowLayout.Height = this.menuListview.Height;
        }

        public void createSeparator()
        {
            MenuItem item = new MenuItem(toolbar);
            this.menuFlowLayout.Controls.Add(item.getMenuItemControl());
            item.setSeparator(true);
            // At the default width of 200 the item width is 198.
            item.setWidth(this.menuListview.Width - 2);
            nbrOfMenuItem++;
            
        }

        public CSharpIMenuItem createMenuItem(CMenuItemWrapper _CMenuItem)
        {
            MenuItem item = new MenuItem(_CMenuItem,toolbar);
            this.menuFlowLayout.Controls.Add(item.getMenuItemControl());
            
            item.setWidth(this.menuListview.Width - 2);
            item.setHeight(ITEM_HEIGHT);
            // Runs after the add, so the new item is counted in the height.
            this.resize();
            nbrOfMenuItem++;
            
            return item;
        }

    }
}
