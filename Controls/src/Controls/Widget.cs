using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedInterface;
using WeldeTor;

namespace Controls
{
  /*
  * Classe de base des widgets : le controle graphique, sa toolbar et son contexte
  */
  public class Widget : CSharpIWidget
  {
    protected Control widget;
    protected Toolbar toolbar;
    public string id;
    public string Context;
    public bool display = true;
    public bool isInServicesChevron = false;
    public bool isInGlobalChevron = false;

    public Widget() { }
    public Widget(Toolbar _toolbar)
    {
      toolbar = _toolbar;
    }
    public Widget(Toolbar _toolbar, string type, string context, string _id)
    {
      toolbar = _toolbar;
      Context = context;
      id = _id;
    }

    /// <summary>
    /// Keeps the control and adds it to the panel of its context; the factory registers the
    /// widget itself.
    /// </summary>
    protected void initialize(Control c)
    {
      widget = c;
      switch (Context)
      {
        case "search":
          toolbar.AddOrangeFlowLayoutPanelSearch(c);
          break;
        case "services":
          toolbar.AddOrangeFlowLayoutPanelServices(c);
          break;
        case "settings":
          toolbar.AddOrangeFlowLayoutPanelSettings(c);
          break;
        case "StaticServices":
          toolbar.AddOrangeFlowLayoutPanelStatisticServices(c);
          break;
      }
    }

    /// <summary>
    /// A click makes this view the current one and closes the web popup shown.
    /// </summary>
    protected void widget_Click(object sender, EventArgs e)
    {
      toolbar.getFocus();
      WebPopup popup = WebPopupManager.instance().getActiveWebPopup();
      if (popup != null)
        popup.toolbarClick();
    }

    protected void ultraWidget_MouseEnterElement(object sender, Infragistics.Win.UIElementEventArgs e)
    {
      toolbar.getFocus();
    }

    public Control getGraphicalWidget()
    {
      return widget;
    }

    public string getContext()
    {
      return Context;
    }

    #region CSharpIWidget Members

    public void destroy()
    {
      toolbar.widgetFactory.removeWidget(this);
      widget.Dispose();
    }

    public void setEnabled(bool b)
    {
      widget.Enabled = b;
    }

    public void setVisible(bool b)
    {
      display = b;
      widget.Visible = b;
    }

    // Positions are on the screen, like those of the toolbar.
    private Rectangle getScreenBounds()
    {
      return widget.RectangleToScreen(widget.ClientRectangle);
    }

    public int getTop()
    {
      return getScreenBounds().Top;
    }

    public int getBottom()
    {
      return getScreenBounds().Bottom;
    }

    public int getLeft()
    {
      return getScreenBounds().Left;
    }

    public int getRight()
    {
      return getScreenBounds().Right;
    }

    public int getHeight()
    {
      return widget.Height;
    }

    public int getWidth()
    {
      return widget.Width;
    }

    #endregion
  }
}
