/*
 * A Button subclass whose widget is an UltraDropDownButton in split style, with a Menu's list view
 * as its popup. Opening the drop-down notifies a CDropDownWrapper, and createMenuItem fills that
 * Menu. It is built through Button(Toolbar), so Button's own UltraButton setup and event wiring
 * don't run. Mouse hover reuses Button's tooltip handler, while mouse leave and
 * setImage/setCaption called through CSharpIButton use the versions here.
 */
using ControllersWrapper;
using Infragistics.Win;
using Infragistics.Win.Misc;
using ManagedInterface;
using System;
using System.Drawing;
using WeldeTor;
using ToolsCsharp;

namespace Controls
{
  /*
  * Sous classe de widget 
  */
  public class DropDown : Button, CSharpIDropDown
  {
    private Menu dropDownMenu;
    private ControllersWrapper.CDropDownWrapper dropDownController;
    private Infragistics.Win.ToolTip toolTip;

    public DropDown() { }
    public DropDown(Toolbar _toolbar) : base(_toolbar) { }
    public virtual void destroy()
    {
    }

    /*
     * Constructeur
     */
    public DropDown(CDropDownWrapper _dropDownController, Toolbar _toolbar, string _context, string _typeOf, string id) : base(_toolbar)
    {
      UltraDropDownButton dropDown = new UltraDropDownButton();
      dropDown.Style = SplitButtonDisplayStyle.PushButtonWithActiveDropDownButton;
      // Items added by createMenuItem go into this menu.
      this.dropDownMenu = new Menu(_toolbar);

      _toolTip = new ToolTip(dropDown);
      _toolTip.AutoPopDelay = 2000;
      _toolTip.InitialDelay = 1000;
      _toolTip.ToolTipText = "";
      
      dropDown.DroppingDown += new System.ComponentModel.CancelEventHandler(onDropDown);
      dropDown.MouseHover += new EventHandler(mouseHover);
      dropDown.MouseLeave += new EventHandler(mouseLeave);
      dropDown.MouseEnterElement += new UIElementEventHandler(dropDown_MouseEnterElement);

      this.dropDownController = _dropDownController;
      // The menu's list view becomes the popup shown when the drop-down part is opened.
      dropDown.PopupItem = new UltraPopupControlContainer { PopupControl = this.dropDownMenu.getMenuListView() };
      Context = _context; this._typeOf = _typeOf; this.id = id;
      initialize(dropDown);
    }

    /// <summary>
    /// Runs the shared widget enter handling, then shows the rollover image; mouseLeave puts back
    /// _buttonImage.
    /// </summary>
    private void dropDown_MouseEnterElement(object sender, UIElementEventArgs e)
    {
      try
      {
        UltraDropDownButton dropDown = (UltraDropDownButton)widget;
        ultraWidget_MouseEnterElement(sender, e);

        if (_buttonRolloverImage != null)
        {
          dropDown.Appearance.Image = _buttonRolloverImage;
          dropDown.Refresh();
        }
      }
      catch (Exception) { }
    }
    /// <summary>
    /// Cancel is left unset, so the list opens after the controller is told.
    /// </summary>
    public void onDropDown(Object sender, EventArgs e)
    {
      dropDownController.onDropDown();
    }

    /// <summary>
    /// Hides Button.mouseLeave for the hook above: it puts back _buttonImage even when that is
    /// null, and hides the tooltip.
    /// </summary>
    public void mouseLeave(object sender, EventArgs e)
    {
      UltraDropDownButton dropDown = (UltraDropDownButton)widget;

      dropDown.Appearance.Image = _buttonImage;
      dropDown.Refresh();
      _toolTip.Hide();
    }

    public CSharpIMenuItem createMenuItem(CMenuItemWrapper _CMenuItem)
    {
      return this.dropDownMenu.createMenuItem(_CMenuItem);
    }

    #region CSharpIDropDown Members

    /// <summary>
    /// Interface calls land here instead of in Button.setCaption: the text is set directly, with no
    /// ignoreCaption check, caption field, services check or autosize.
    /// </summary>
    void CSharpIButton.setCaption(string value)
    {
      UltraDropDownButton dropDown = (UltraDropDownButton)widget;

      dropDown.Text = value;
    }

    /// <summary>
    /// Loads from a file path only. The old bitmap is disposed after the new one is assigned; on
    /// failure the old one stays and false is returned.
    /// </summary>
    bool CSharpIButton.setImage(string value)
    {
      try
      {
        UltraDropDownButton dropDown = (UltraDropDownButton)widget;

        Bitmap previous = _buttonImage;
        _buttonImage = new Bitmap(value);
        dropDown.Appearance.Image = _buttonImage;
        if (previous != null) previous.Dispose();
        dropDown.Refresh();
        return true;
      }
      catch (Exception e)
      {
        Log.logException("DropDown::setImage:" + value, e);
        return false;
      }
    }
    #endregion
  }
}
