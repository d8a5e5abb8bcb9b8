// Stand-in for the Infragistics.Win.Misc controls (buttons, drop-down button, panel, splitter, popup container) built on WinForms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.AppStyling;

namespace Infragistics.Win.Misc
{
  public enum SplitButtonDisplayStyle { DropDownButtonOnly, PushButtonWithActiveDropDownButton }
  public enum CollapseUIType { None }

  public class SplitterDragStartEventArgs : EventArgs { }
  public class SplitterDragCompletedEventArgs : EventArgs { }
  public delegate void SplitterDragStartEventHandler(object sender, SplitterDragStartEventArgs e);
  public delegate void SplitterDragCompletedEventHandler(object sender, SplitterDragCompletedEventArgs e);

  /// <summary>A flat button showing Appearance.Image and text with the look of its style set.</summary>
  public abstract class UltraButtonBase : System.Windows.Forms.Button, IStyled
  {
    AppearanceBase appearance = new Appearance();
    string styleSetName = "";
    Size imageSize;

    protected UltraButtonBase()
    {
      FlatStyle = FlatStyle.Flat;
      UseVisualStyleBackColor = false;
      TextImageRelation = TextImageRelation.ImageBeforeText;
      appearance.Changed += Restyle;
      StyleManager.Register(this);
      Restyle();
    }

    public AppearanceBase Appearance
    {
      get { return appearance; }
      set
      {
        appearance.Changed -= Restyle;
        appearance = value ?? new Appearance();
        appearance.Changed += Restyle;
        Restyle();
      }
    }

    public string StyleSetName
    {
      get { return styleSetName; }
      set { styleSetName = value ?? ""; Restyle(); }
    }

    public bool ShowFocusRect { get; set; } = true;

    internal Size ImageSizeValue { set { imageSize = value; Restyle(); } }

    internal virtual bool Hot { get { return false; } }

    /// <summary>No space around the button: the toolbar counts a panel's buttons by their widths alone.</summary>
    protected override System.Windows.Forms.Padding DefaultMargin { get { return System.Windows.Forms.Padding.Empty; } }

    public event UIElementEventHandler MouseEnterElement;

    protected override bool ShowFocusCues { get { return ShowFocusRect && base.ShowFocusCues; } }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      MouseEnterElement?.Invoke(this, new UIElementEventArgs());
    }

    void Restyle(object sender, EventArgs e) { Restyle(); }

    void IStyled.Restyle() { Restyle(); }

    internal void Restyle()
    {
      if (IsHandleCreated && InvokeRequired) { BeginInvoke((MethodInvoker)Restyle); return; }
      StyleSet s = StyleManager.Find(styleSetName);
      BackColor = appearance.Back(s, Hot, SystemColors.Control);
      ForeColor = appearance.Fore(s, SystemColors.ControlText);
      FlatAppearance.MouseOverBackColor = appearance.Back(s, true, BackColor);
      FlatAppearance.BorderColor = ControlPaint.Dark(BackColor);
      Font = appearance.FontFor(Font, s);
      Image img = appearance.Image;
      if (img != null && !imageSize.IsEmpty && img.Size != imageSize) img = new Bitmap(img, imageSize);
      Image = img;
      Invalidate();
    }
  }

  public class UltraButton : UltraButtonBase
  {
    public AppearanceBase HotTrackAppearance { get; } = new Appearance();

    /// <summary>Size the image is drawn at.</summary>
    public Size ImageSize { set { ImageSizeValue = value; } }

    /// <summary>Space around the content: Width left and right, Height top and bottom.</summary>
    public new Size Padding { set { base.Padding = new System.Windows.Forms.Padding(value.Width, value.Height, value.Width, value.Height); } }

    /// <summary>Showing the hot-track appearance gives the style set's hot look.</summary>
    internal override bool Hot { get { return Appearance == HotTrackAppearance; } }
  }

  /// <summary>Holds the control an UltraDropDownButton drops down.</summary>
  public class UltraPopupControlContainer
  {
    public Control PopupControl { get; set; }
    public event EventHandler Opened;
    internal void OnOpened() { Opened?.Invoke(this, EventArgs.Empty); }
  }

  /// <summary>A button with a drop-down arrow at its right: the arrow (or the whole button when
  /// DropDownButtonOnly) raises DroppingDown then drops PopupItem.PopupControl under the button;
  /// with a split style, the rest of the button raises Click.</summary>
  public class UltraDropDownButton : UltraButton
  {
    const int ArrowWidth = 14;
    SplitButtonDisplayStyle style;
    int downX;

    public UltraDropDownButton()
    {
      ((Control)this).Padding = new System.Windows.Forms.Padding(0, 0, ArrowWidth, 0);
    }

    public SplitButtonDisplayStyle Style { get { return style; } set { style = value; Invalidate(); } }
    public bool WrapText { get; set; }
    public UltraPopupControlContainer PopupItem { get; set; }
    public event CancelEventHandler DroppingDown;

    protected override void OnMouseDown(MouseEventArgs e)
    {
      downX = e.X;
      base.OnMouseDown(e);
    }

    protected override void OnClick(EventArgs e)
    {
      if (style == SplitButtonDisplayStyle.PushButtonWithActiveDropDownButton && downX < Width - ArrowWidth)
        base.OnClick(e);
      else
        DropDown();
    }

    void DropDown()
    {
      if (DropDownForm.JustClosed(this)) return;
      CancelEventArgs e = new CancelEventArgs();
      DroppingDown?.Invoke(this, e);
      Control c = PopupItem == null ? null : PopupItem.PopupControl;
      if (e.Cancel || c == null) return;
      DropDownForm.Open(this, c, true, true);
      PopupItem.OnOpened();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      int x = Width - ArrowWidth / 2 - 1, y = Height / 2;
      using (Brush b = new SolidBrush(ForeColor))
        e.Graphics.FillPolygon(b, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
      if (style == SplitButtonDisplayStyle.PushButtonWithActiveDropDownButton)
        using (Pen p = new Pen(ForeColor))
          e.Graphics.DrawLine(p, Width - ArrowWidth, 4, Width - ArrowWidth, Height - 5);
    }
  }

  /// <summary>A panel whose children go into ClientArea, with a background from its Appearance.</summary>
  public class UltraPanel : Panel
  {
    AppearanceBase appearance;

    public UltraPanel()
    {
      ClientArea = new Panel { Dock = DockStyle.Fill, BackColor = Color.Transparent };
      Controls.Add(ClientArea);
    }

    public Control ClientArea { get; }

    public AppearanceBase Appearance
    {
      set
      {
        if (appearance != null) appearance.Changed -= Repaint;
        appearance = value;
        if (value == null) return;
        value.Changed += Repaint;
        value.ApplyBackground(this);
      }
    }

    void Repaint(object sender, EventArgs e) { appearance.ApplyBackground(this); }

    static readonly System.Reflection.MethodInfo setWindowPos = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
      ?.GetMethod("SetWindowPos", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
    int resizing;
    bool resizedAgain;

    /// <summary>The toolbar sizes its panels again from their own SizeChanged and Layout handlers. Windows
    /// keeps the last size; Mono's X11 driver gives the window the outer size once the inner call returns,
    /// and reads it back at the next window message, so the window is given the last size again.</summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      if (resizing > 0) resizedAgain = true;
      resizing++;
      try
      {
        base.SetBoundsCore(x, y, width, height, specified);
        while (resizing == 1 && resizedAgain && setWindowPos != null && IsHandleCreated)
        {
          resizedAgain = false;
          setWindowPos.Invoke(null, new object[] { Handle, Left, Top, Width, Height });
        }
      }
      finally { resizing--; }
    }
  }

  /// <summary>A splitter (docked left by default) that resizes the control docked before it when
  /// dragged with the mouse, raising SplitterDragStart and SplitterDragCompleted.</summary>
  public class UltraSplitter : Splitter
  {
    public UltraSplitter()
    {
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
    }

    public AppearanceBase Appearance { set { value.ApplyBackground(this); } }
    public new UIElementBorderStyle BorderStyle { get; set; }
    public UIElementButtonStyle ButtonStyle { get; set; }
    public CollapseUIType CollapseUIType { get; set; }
    public int RestoreExtent { get; set; }
    public DefaultableBoolean UseOsThemes { get; set; }

    public event SplitterDragStartEventHandler SplitterDragStart;
    public event SplitterDragCompletedEventHandler SplitterDragCompleted;

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left) SplitterDragStart?.Invoke(this, new SplitterDragStartEventArgs());
      base.OnMouseDown(e);
    }

    protected override void OnSplitterMoved(SplitterEventArgs e)
    {
      base.OnSplitterMoved(e);
      SplitterDragCompleted?.Invoke(this, new SplitterDragCompletedEventArgs());
    }
  }
}
