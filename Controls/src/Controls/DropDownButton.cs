/*
 * Uses the same split UltraDropDownButton and popup Menu as DropDown, but a click on the button
 * part also reaches the controller through onClick. Its constructor chains to Button(Toolbar)
 * through DropDown(Toolbar), so it keeps its own menu and controller fields, separate from
 * DropDown's private ones. The handlers it hooks are the methods declared here, which hide those
 * of the same name in DropDown and Button.
 */
namespace Controls
{
  using ControllersWrapper;
  using Infragistics.Win;
  using Infragistics.Win.Misc;
  using ManagedInterface;
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using ToolsCsharp;
  using WeldeTor;

  /*
  * Sous classe de widget 
  */
  public class DropDownButton : DropDown, CSharpIDropDownButton
  {
    private Menu dropDownMenu;
    private ControllersWrapper.CDropDownWrapper dropDownController;

    public DropDownButton() { }
    public DropDownButton(Toolbar _toolbar) : base(_toolbar) { }

    public virtual void destroy()
    {
    }

    /*
     * Constructeur
     */
    public DropDownButton(CDropDownWrapper _dropDownController, Toolbar _toolbar, string _context, string _typeOf, string id) : base(_toolbar)
    {
      UltraDropDownButton dropDownButton = new UltraDropDownButton();
      dropDownButton.Style = SplitButtonDisplayStyle.PushButtonWithActiveDropDownButton;
      // Stored in this class's own field; on this path DropDown's private menu stays unset.
      this.dropDownMenu = new Menu(_toolbar);

      _toolTip = new ToolTip(dropDownButton);
      _toolTip.AutoPopDelay = 2000;
      _toolTip.InitialDelay = 1000;
      _toolTip.ToolTipText = "";
      
      // Binds to this class's click, so Button.click's flash stop, toolbar selection and style
      // swap don't run here.
      dropDownButton.Click += new EventHandler(click);
      dropDownButton.DroppingDown += new System.ComponentModel.CancelEventHandler(onDropDown);
      dropDownButton.MouseHover += new EventHandler(mouseHover);
      dropDownButton.MouseLeave += new EventHandler(mouseLeave);

      dropDownButton.MouseEnterElement += new UIElementEventHandler(dropDownButton_MouseEnterElement);

      this.dropDownController = _dropDownController;
      dropDownButton.PopupItem = new UltraPopupControlContainer { PopupControl = this.dropDownMenu.getMenuListView() };
      Context = _context; this._typeOf = _typeOf; this.id = id;
      initialize(dropDownButton);
    }

    private void dropDownButton_MouseEnterElement(object sender, UIElementEventArgs e)
    {
      try
      {
        UltraDropDownButton button = (UltraDropDownButton)widget;
        ultraWidget_MouseEnterElement(sender, e);

        if (_buttonRolloverImage != null)
        {
          button.Appearance.Image = _buttonRolloverImage;
          button.Refresh();
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Only forwards to the controller; the drop-down part goes through onDropDown instead.
    /// </summary>
    public void click(object sender, EventArgs e)
    {
      dropDownController.onClick();
    }

    public void onDropDown(Object sender, EventArgs e)
    {
      dropDownController.onDropDown();
    }

    public void mouseLeave(object sender, EventArgs e)
    {
      UltraDropDownButton button = (UltraDropDownButton)widget;

      button.Appearance.Image = _buttonImage;
      button.Refresh();
      _toolTip.Hide();
    }

    #region CSharpIDropDownButton Members

    /// <summary>
    /// Public and hides Button.setCaption: sets the text directly, with no ignoreCaption, caption
    /// or autosize handling.
    /// </summary>
    public void setCaption(string value)
    {
      UltraDropDownButton dropDown = (UltraDropDownButton)widget;

      dropDown.Text = value;
    }

    /// <summary>
    /// File path only. The previous bitmap is disposed after the new one is on the widget; a failed
    /// load keeps the old one and returns false.
    /// </summary>
    public bool setImage(string value)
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
        Log.logException("DropDownButton::setImage:" + value, e);
        return false;
      }
    }

    #endregion

    /// <summary>
    /// Adds to this class's menu, the one shown as the popup.
    /// </summary>
    public CSharpIMenuItem createMenuItem(CMenuItemWrapper _CMenuItem)
    {
      return this.dropDownMenu.createMenuItem(_CMenuItem);
    }

  }
}
