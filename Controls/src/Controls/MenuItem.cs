using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using ControllersWrapper;
using ManagedInterface;
using ToolsCsharp;
using WeldeTor;

namespace Controls
{
  /*
  * Entree d'un menu : un bouton au style "Menu" dans le FlowLayoutPanel du menu
  */
  public class MenuItem : CSharpIMenuItem
  {
    // The engine's place among the edit box's engines; -1: no engine.
    public int index = -1;
    private Toolbar toolbar;
    private CMenuItemWrapper menuItemController;
    private UltraButton item;
    private Infragistics.Win.ToolTip toolTip;
    private string caption = "";
    private bool isChecked = false;
    private bool hasRadioMark = false;

    public MenuItem(Toolbar _toolbar)
    {
      toolbar = _toolbar;
      item = new UltraButton();
      item.StyleSetName = "Menu";
      item.ShowFocusRect = false;
      item.Margin = new Padding(0);
      item.Click += new EventHandler(click);
      toolTip = new Infragistics.Win.ToolTip(item);
      toolTip.AutoPopDelay = 2000;
      toolTip.InitialDelay = 1000;
      toolTip.ToolTipText = "";
      item.MouseHover += delegate { if (toolTip.ToolTipText != "") toolTip.Show(); };
      item.MouseLeave += delegate { toolTip.Hide(); };
    }

    public MenuItem(CMenuItemWrapper _menuItemController, Toolbar _toolbar) : this(_toolbar)
    {
      menuItemController = _menuItemController;
    }

    public Control getMenuItemControl()
    {
      return item;
    }

    /// <summary>
    /// The drop-down the menu is shown in closes before the item's action runs.
    /// </summary>
    private void click(object sender, EventArgs e)
    {
      Control dropDown = item.TopLevelControl;
      if (dropDown != null)
        dropDown.Hide();
      if (menuItemController != null)
        menuItemController.onClick();
      if (index < 0)
        return;
      // The engine choice reaches the other windows: those of other processes through the
      // server, those of this process, which the server leaves out, from here.
      try
      {
        toolbar.remoteServer.synchronizeSearchItem(toolbar.viewID, toolbar.client.getProcessId(), index);
      }
      catch (Exception ex)
      {
        Log.logException("MenuItem::click", ex);
      }
      foreach (Toolbar other in Browser.GetInstance().toolbarsDictionary.Values)
        if (other != toolbar && !other.IsDisposed)
          other.client.updateEditBoxSelectedItem(index);
    }

    // The mark before the caption: a radio mark, filled when checked, or a check.
    private void showCaption()
    {
      string mark = hasRadioMark ? (isChecked ? "\u25CF " : "\u25CB ") : (isChecked ? "\u2713 " : "");
      item.Text = mark + caption;
    }

    public void setWidth(int value)
    {
      item.Width = value;
    }

    public void setHeight(int value)
    {
      item.Height = value;
    }

    #region CSharpIMenuItem Members

    public void setCaption(string value)
    {
      caption = value;
      showCaption();
    }

    public void setImage(string value)
    {
      try
      {
        item.Appearance.Image = new Bitmap(Path.Combine(Browser.GetInstance().getResourcesPath(), value));
      }
      catch (Exception e)
      {
        Log.logException("MenuItem::setImage:" + value, e);
      }
    }

    public void setHint(string value)
    {
      toolTip.ToolTipText = value;
    }

    /// <summary>
    /// A separator is a thin line without caption nor action.
    /// </summary>
    public void setSeparator(bool b)
    {
      item.Enabled = !b;
      if (b)
      {
        item.Text = "";
        item.Height = 4;
      }
      else
        showCaption();
    }

    public void setChecked(bool b)
    {
      isChecked = b;
      showCaption();
    }

    public void setEnabled(bool b)
    {
      item.Enabled = b;
    }

    public void setRadioMark(bool b)
    {
      hasRadioMark = b;
      showCaption();
    }

    public void setVisible(bool b)
    {
      item.Visible = b;
    }

    /// <summary>
    /// The new item comes right after this one in the same menu, which grows by one item as
    /// Menu.resize counts it.
    /// </summary>
    public CSharpIMenuItem createMenuItemAfter(CMenuItemWrapper _CMenuItem)
    {
      MenuItem next = new MenuItem(_CMenuItem, toolbar);
      Control menu = item.Parent;
      menu.Controls.Add(next.item);
      menu.Controls.SetChildIndex(next.item, menu.Controls.GetChildIndex(item) + 1);
      next.setWidth(item.Width);
      next.setHeight(item.Height);
      menu.Height += item.Height + 3;
      menu.Parent.Height = menu.Height;
      return next;
    }

    public CSharpIMenuItem createMenuItem(CMenuItemWrapper _CMenuItem)
    {
      return createMenuItemAfter(_CMenuItem);
    }

    #endregion
  }
}
