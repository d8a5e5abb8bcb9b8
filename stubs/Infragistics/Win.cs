// Stand-in for the Infragistics.Win base types (appearances, tooltips, style library) built on WinForms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Shared;

namespace Infragistics.Win
{
  public enum DefaultableBoolean { Default, True, False }
  public enum ImageBackgroundStyle { Stretched, Tiled }
  public enum GradientStyle { None }
  public enum BackHatchStyle { None }
  public enum UIElementBorderStyle { None }
  public enum UIElementButtonStyle { Flat }
  public enum HAlign { Default, Center }
  public enum VAlign { Default, Middle }
  public enum AutoCompleteMode { None, Suggest }
  public enum AutoSuggestFilterMode { StartsWith }
  public enum ButtonDisplayStyle { Default, Always }

  public class UIElementEventArgs : EventArgs { }
  public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);

  public class FontData
  {
    DefaultableBoolean bold, italic;
    internal event EventHandler Changed;
    public DefaultableBoolean Bold { get { return bold; } set { bold = value; Changed?.Invoke(this, EventArgs.Empty); } }
    public DefaultableBoolean Italic { get { return italic; } set { italic = value; Changed?.Invoke(this, EventArgs.Empty); } }
  }

  /// <summary>Look of a control or button part; a value left unset falls back to the control's style set.</summary>
  public abstract class AppearanceBase
  {
    Color back, fore;
    Image image, imageBackground;
    ImageBackgroundStyle imageBackgroundStyle;
    internal event EventHandler Changed;

    protected AppearanceBase() { FontData.Changed += (s, e) => Changed?.Invoke(this, e); }

    void Set<T>(ref T field, T value) { field = value; Changed?.Invoke(this, EventArgs.Empty); }

    public Color BackColor { get { return back; } set { Set(ref back, value); } }
    public Color ForeColor { get { return fore; } set { Set(ref fore, value); } }
    public Image Image { get { return image; } set { Set(ref image, value); } }
    public Image ImageBackground { get { return imageBackground; } set { Set(ref imageBackground, value); } }
    public ImageBackgroundStyle ImageBackgroundStyle { get { return imageBackgroundStyle; } set { Set(ref imageBackgroundStyle, value); } }
    public FontData FontData { get; } = new FontData();
    public HAlign ImageHAlign { get; set; }
    public VAlign ImageVAlign { get; set; }
    public GradientStyle BackGradientStyle { get; set; }
    public BackHatchStyle BackHatchStyle { get; set; }

    internal Color Back(StyleSet s, bool hot, Color fallback)
    {
      if (!back.IsEmpty) return back;
      if (hot && !s.Hot.IsEmpty) return s.Hot;
      return s.Back.IsEmpty ? fallback : s.Back;
    }

    internal Color Fore(StyleSet s, Color fallback)
    {
      return !fore.IsEmpty ? fore : s.Fore.IsEmpty ? fallback : s.Fore;
    }

    internal Font FontFor(Font f, StyleSet s)
    {
      FontStyle st = FontStyle.Regular;
      if (FontData.Bold == DefaultableBoolean.True || (FontData.Bold == DefaultableBoolean.Default && s.Bold)) st |= FontStyle.Bold;
      if (FontData.Italic == DefaultableBoolean.True) st |= FontStyle.Italic;
      return f.Style == st ? f : new Font(f, st);
    }

    /// <summary>Paints the background part (colour and image) onto a container control.</summary>
    internal void ApplyBackground(Control c)
    {
      if (!back.IsEmpty) c.BackColor = back;
      c.BackgroundImage = imageBackground;
      c.BackgroundImageLayout = imageBackgroundStyle == ImageBackgroundStyle.Tiled ? ImageLayout.Tile : ImageLayout.Stretch;
    }
  }

  public class Appearance : AppearanceBase { }

  /// <summary>A hint shown on demand for one control, after InitialDelay, for AutoPopDelay ms (0: until Hide).</summary>
  public class ToolTip
  {
    readonly Control control;
    readonly System.Windows.Forms.ToolTip tip = new System.Windows.Forms.ToolTip();
    readonly Timer timer = new Timer();

    public ToolTip(Control control)
    {
      this.control = control;
      timer.Tick += (s, e) => Display();
    }

    public int AutoPopDelay { get; set; }
    public int InitialDelay { get; set; }
    public string ToolTipText { get; set; } = "";

    public void Show()
    {
      timer.Stop();
      timer.Interval = Math.Max(1, InitialDelay);
      timer.Start();
    }

    public void Hide()
    {
      timer.Stop();
      if (control.IsHandleCreated) tip.Hide(control);
    }

    void Display()
    {
      timer.Stop();
      if (string.IsNullOrEmpty(ToolTipText) || !control.IsHandleCreated || !control.Visible) return;
      Point p = control.PointToClient(Cursor.Position);
      p.Offset(0, 20);
      if (AutoPopDelay > 0) tip.Show(ToolTipText, control, p, AutoPopDelay);
      else tip.Show(ToolTipText, control, p);
    }
  }

  /// <summary>The borderless window a drop-down part shows its control in, under its owner.</summary>
  internal sealed class DropDownForm : Form
  {
    // Each interface thread (a browser window) has its own drop-downs.
    [ThreadStatic] static DropDownForm open;
    static Control closedOwner;
    static int closedAt;
    readonly Control owner, content;
    readonly bool activate;
    readonly List<Control> hooked = new List<Control>();
    DropDownForm parent;
    bool dropped;

    DropDownForm(Control owner, Control content, bool activate)
    {
      this.owner = owner;
      this.content = content;
      this.activate = activate;
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      content.Location = Point.Empty;
      Controls.Add(content);
      Fit(null, null);
      content.SizeChanged += Fit;
    }

    protected override bool ShowWithoutActivation { get { return !activate; } }

    internal static bool IsOpen(Control content) { return open != null && open.content == content; }

    /// <summary>True just after a drop-down of this owner closed: the click that closed it must not reopen it.</summary>
    internal static bool JustClosed(Control owner)
    {
      return closedOwner == owner && unchecked(Environment.TickCount - closedAt) < 250;
    }

    /// <summary>Shows content under owner; activate: takes the focus and closes when it loses it;
    /// closeOnClick: a click anywhere in it closes it once the click has run.</summary>
    internal static void Open(Control owner, Control content, bool activate, bool closeOnClick)
    {
      if (IsOpen(content)) return;
      // A drop-down opened from inside an open one stays above it; any other closes them all.
      while (open != null && !open.Contains(owner)) open.Drop();
      DropDownForm f = new DropDownForm(owner, content, activate);
      f.parent = open;
      if (closeOnClick) f.Hook(content);
      f.Location = owner.PointToScreen(new Point(0, owner.Height));
      open = f;
      if (!filtering) { Application.AddMessageFilter(new OutsideClick()); filtering = true; }
      Form top = owner.FindForm();
      if (top != null) f.Show(top); else f.Show();
    }

    /// <summary>A mouse press outside the open drop-down closes it.</summary>
    sealed class OutsideClick : IMessageFilter
    {
      public bool PreFilterMessage(ref Message m)
      {
        if (open == null || (m.Msg != 0x201 && m.Msg != 0x204 && m.Msg != 0x207 && m.Msg != 0xA1 && m.Msg != 0xA4)) return false;
        Control c = Control.FromHandle(m.HWnd);
        while (c != null && c.Parent != null) c = c.Parent;
        while (open != null && c != open && !open.Below(c)) open.Drop();
        return false;
      }
    }

    [ThreadStatic] static bool filtering;

    internal static void Close(Control content)
    {
      if (content == null) while (open != null) open.Drop();
      else if (open != null && open.content == content) open.Drop();
    }

    /// <summary>True when f is one of the drop-downs this one was opened from.</summary>
    bool Below(Control f)
    {
      for (DropDownForm p = parent; p != null; p = p.parent) if (p == f) return true;
      return false;
    }

    void Fit(object sender, EventArgs e)
    {
      ClientSize = new Size(Math.Max(1, content.Width), Math.Max(1, content.Height));
    }

    void Hook(Control c)
    {
      c.Click += Clicked;
      hooked.Add(c);
      foreach (Control child in c.Controls) Hook(child);
    }

    /// <summary>A click in the drop-down closes it and those it was opened from, once the click has run.</summary>
    void Clicked(object sender, EventArgs e)
    {
      if (!dropped) BeginInvoke((MethodInvoker)delegate { for (DropDownForm f = this; f != null; f = f.parent) f.Drop(); });
    }

    protected override void OnDeactivate(EventArgs e)
    {
      base.OnDeactivate(e);
      if (activate && (open == null || !open.Below(this))) Drop();
    }

    void Drop()
    {
      while (open != null && open.Below(this)) open.Drop();
      if (open == this) open = parent;
      if (dropped) return;
      dropped = true;
      if (activate) { closedOwner = owner; closedAt = Environment.TickCount; }
      foreach (Control c in hooked) c.Click -= Clicked;
      content.SizeChanged -= Fit;
      Hide();
      Controls.Remove(content);
      Dispose();
    }
  }
}

namespace Infragistics.Shared
{
  /// <summary>A control whose look follows its style set.</summary>
  internal interface IStyled { void Restyle(); }

  /// <summary>One named look of the style library.</summary>
  internal sealed class StyleSet
  {
    internal static readonly StyleSet None = new StyleSet(null);
    internal readonly Color Back, Fore, Hot;
    internal readonly bool Bold;

    internal StyleSet(XmlElement e)
    {
      if (e == null) return;
      Back = ColorOf(e, "backColor");
      Fore = ColorOf(e, "foreColor");
      Hot = ColorOf(e, "hotBackColor");
      Bold = e.GetAttribute("fontWeight") == "Bold";
    }

    static Color ColorOf(XmlElement e, string name)
    {
      string v = e.GetAttribute(name);
      return v == "" ? Color.Empty : ColorTranslator.FromHtml(v);
    }
  }
}

namespace Infragistics.Win.AppStyling
{
  /// <summary>Holds the style library: &lt;styleLibrary&gt; with one
  /// &lt;styleSet name=".." backColor=".." foreColor=".." hotBackColor=".." fontWeight="Bold|Normal"/&gt; per name.</summary>
  public static class StyleManager
  {
    static Dictionary<string, StyleSet> sets = new Dictionary<string, StyleSet>();
    static readonly List<WeakReference> users = new List<WeakReference>();

    public static void Load(string path)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(path);
      Dictionary<string, StyleSet> loaded = new Dictionary<string, StyleSet>();
      foreach (XmlElement e in doc.GetElementsByTagName("styleSet"))
        loaded[e.GetAttribute("name")] = new StyleSet(e);
      List<IStyled> live = new List<IStyled>();
      lock (users)
      {
        sets = loaded;
        users.RemoveAll(w => !w.IsAlive);
        foreach (WeakReference w in users)
          if (w.Target is IStyled c) live.Add(c);
      }
      foreach (IStyled c in live) c.Restyle();
    }

    internal static void Register(IStyled c)
    {
      lock (users) users.Add(new WeakReference(c));
    }

    /// <summary>The named set, else the "Default" set, else an empty look.</summary>
    internal static StyleSet Find(string name)
    {
      Dictionary<string, StyleSet> d = sets;
      StyleSet s;
      if (d.TryGetValue(name ?? "", out s) || d.TryGetValue("Default", out s)) return s;
      return StyleSet.None;
    }
  }
}
