// Stand-in for the Infragistics.Win.UltraWinEditors combo editor and its buttons, and for UltraWinListView, built on WinForms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.AppStyling;

namespace Infragistics.Win.UltraWinEditors
{
  public class EditorButtonEventArgs : EventArgs { }
  public class BeforeEditorButtonDropDownEventArgs : EventArgs { }
  public class BeforeExitEditModeEventArgs : EventArgs { }
  public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);
  public delegate void BeforeEditorButtonDropDownEventHandler(object sender, BeforeEditorButtonDropDownEventArgs e);
  public delegate void BeforeExitEditModeEventHandler(object sender, BeforeExitEditModeEventArgs e);

  /// <summary>A button part that leaves the focus in the editor's text.</summary>
  internal sealed class PartButton : System.Windows.Forms.Button
  {
    internal PartButton()
    {
      SetStyle(ControlStyles.Selectable, false);
      FlatStyle = FlatStyle.Flat;
      FlatAppearance.BorderSize = 0;
      TabStop = false;
    }
  }

  /// <summary>A button at one side of an UltraComboEditor; it takes the editor's style set.</summary>
  public abstract class EditorButtonBase
  {
    internal readonly PartButton Part = new PartButton();
    internal UltraComboEditor Owner;

    protected EditorButtonBase()
    {
      Part.TextImageRelation = TextImageRelation.ImageBeforeText;
      Part.Click += (s, e) => OnClick();
      Appearance.Changed += (s, e) => Owner?.Restyle();
    }

    public AppearanceBase Appearance { get; } = new Appearance();
    public string Text { set { Part.Text = value; Owner?.Restyle(); } }
    public int WidthResolved { get { return Part.Width; } }
    public event EditorButtonEventHandler Click;

    internal virtual void OnClick() { Click?.Invoke(this, new EditorButtonEventArgs()); }

    internal void Restyle(StyleSet s)
    {
      Part.BackColor = Appearance.Back(s, false, SystemColors.Control);
      Part.ForeColor = Appearance.Fore(s, SystemColors.ControlText);
      Part.FlatAppearance.MouseOverBackColor = Appearance.Back(s, true, Part.BackColor);
      Part.Font = Appearance.FontFor(Owner.Font, s);
      Part.Image = Appearance.Image;
      int w = 8;
      if (Part.Image != null) w += Part.Image.Width + 2;
      if (Part.Text != "") w += TextRenderer.MeasureText(Part.Text, Part.Font).Width + 4;
      Part.Width = Math.Max(20, w);
    }
  }

  public class EditorButton : EditorButtonBase { }

  /// <summary>A button that shows Control as a drop-down under the editor, after BeforeDropDown.</summary>
  public class DropDownEditorButton : EditorButtonBase
  {
    public bool AutoFocus { get; set; }
    public System.Windows.Forms.Control Control { get; set; }
    public event BeforeEditorButtonDropDownEventHandler BeforeDropDown;

    internal override void OnClick()
    {
      base.OnClick();
      if (Control == null || Owner == null || DropDownForm.JustClosed(Owner)) return;
      BeforeDropDown?.Invoke(this, new BeforeEditorButtonDropDownEventArgs());
      DropDownForm.Open(Owner, Control, true, true);
      if (AutoFocus) Control.Focus();
    }

    public void CloseUp() { DropDownForm.Close(Control); }
  }

  public class EditorButtonsCollection : Collection<EditorButtonBase>
  {
    readonly UltraComboEditor owner;
    internal EditorButtonsCollection(UltraComboEditor owner) { this.owner = owner; }

    protected override void InsertItem(int index, EditorButtonBase item)
    {
      base.InsertItem(index, item);
      item.Owner = owner;
      owner.Controls.Add(item.Part);
      owner.Restyle();
    }
  }

  /// <summary>A text editor with buttons at its sides, an optional drop-down list of its Items and
  /// suggestions from Items while typing. Edit mode is the time the focus is inside it.</summary>
  public class UltraComboEditor : Control, IStyled
  {
    readonly TextBox box = new TextBox();
    readonly PartButton arrow = new PartButton();
    readonly ListBox list = new ListBox();
    readonly AppearanceBase appearance = new Appearance();
    string styleSetName = "";
    ButtonDisplayStyle dropDownButtonDisplayStyle;
    bool typed, editing;

    public UltraComboEditor()
    {
      ButtonsLeft = new EditorButtonsCollection(this);
      ButtonsRight = new EditorButtonsCollection(this);
      SetStyle(ControlStyles.Selectable, false);
      Size = new Size(150, 22);
      box.BorderStyle = BorderStyle.None;
      arrow.Width = 16;
      arrow.Visible = false;
      arrow.Paint += PaintArrow;
      list.IntegralHeight = false;
      Controls.Add(box);
      Controls.Add(arrow);
      box.KeyPress += (s, e) => typed = true;
      box.KeyDown += (s, e) => BoxKeyDown(e);
      box.KeyUp += (s, e) => OnKeyUp(e);
      box.TextChanged += (s, e) => { OnTextChanged(e); if (typed) Suggest(); typed = false; };
      box.MouseHover += (s, e) => OnMouseHover(e);
      box.MouseLeave += (s, e) => OnMouseLeave(e);
      box.Enter += (s, e) => EnterEdit();
      box.Leave += (s, e) => ExitEdit();
      list.Click += (s, e) => Pick();
      arrow.Click += (s, e) =>
      {
        if (DropDownForm.JustClosed(this)) return;
        List<string> all = new List<string>();
        foreach (object o in Items) all.Add(Convert.ToString(o));
        ShowList(all, true);
      };
      appearance.Changed += (s, e) => Restyle();
      StyleManager.Register(this);
      Restyle();
    }

    public EditorButtonsCollection ButtonsLeft { get; }
    public EditorButtonsCollection ButtonsRight { get; }
    public List<object> Items { get; } = new List<object>();
    public AppearanceBase Appearance { get { return appearance; } }
    public AutoCompleteMode AutoCompleteMode { get; set; }
    public AutoSuggestFilterMode AutoSuggestFilterMode { get; set; }

    public ButtonDisplayStyle DropDownButtonDisplayStyle
    {
      set { dropDownButtonDisplayStyle = value; arrow.Visible = value == ButtonDisplayStyle.Always; PerformLayout(); }
    }

    public string StyleSetName
    {
      get { return styleSetName; }
      set { styleSetName = value ?? ""; Restyle(); }
    }

    public override string Text { get { return box.Text; } set { box.Text = value; } }
    public int SelectionStart { get { return box.SelectionStart; } set { box.SelectionStart = value; } }
    public int SelectionLength { get { return box.SelectionLength; } set { box.SelectionLength = value; } }
    public int TextLength { get { return box.TextLength; } }

    public event EventHandler AfterEnterEditMode;
    public event BeforeExitEditModeEventHandler BeforeExitEditMode;

    /// <summary>Focuses the text part.</summary>
    public new bool Focus() { return box.Focus(); }

    void EnterEdit()
    {
      if (editing) return;
      editing = true;
      AfterEnterEditMode?.Invoke(this, EventArgs.Empty);
    }

    void ExitEdit()
    {
      if (!editing) return;
      editing = false;
      DropDownForm.Close(list);
      BeforeExitEditMode?.Invoke(this, new BeforeExitEditModeEventArgs());
    }

    void BoxKeyDown(KeyEventArgs e)
    {
      if (DropDownForm.IsOpen(list))
      {
        if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
        {
          int i = list.SelectedIndex + (e.KeyCode == Keys.Down ? 1 : -1);
          if (i >= 0 && i < list.Items.Count) list.SelectedIndex = i;
          e.Handled = true;
          return;
        }
        if (e.KeyCode == Keys.Return && list.SelectedIndex >= 0) Pick();
        if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape) DropDownForm.Close(list);
      }
      OnKeyDown(e);
    }

    void Suggest()
    {
      string t = box.Text;
      List<string> found = new List<string>();
      if (AutoCompleteMode == AutoCompleteMode.Suggest && t != "")
        foreach (object o in Items)
        {
          string s = Convert.ToString(o);
          if (s.StartsWith(t, StringComparison.CurrentCultureIgnoreCase) && !found.Contains(s)) found.Add(s);
        }
      if (found.Count == 0) DropDownForm.Close(list);
      else ShowList(found, false);
    }

    void ShowList(List<string> items, bool focus)
    {
      list.Items.Clear();
      foreach (string s in items) list.Items.Add(s);
      list.Size = new Size(Math.Max(Width, 60), Math.Min(items.Count, 8) * list.ItemHeight + 4);
      DropDownForm.Open(this, list, focus, false);
      if (focus) list.Focus(); else box.Focus();
    }

    void Pick()
    {
      if (list.SelectedItem != null)
      {
        box.Text = list.SelectedItem.ToString();
        box.SelectionStart = box.TextLength;
      }
      DropDownForm.Close(list);
      box.Focus();
    }

    void IStyled.Restyle() { Restyle(); }

    internal void Restyle()
    {
      if (IsHandleCreated && InvokeRequired) { BeginInvoke((MethodInvoker)Restyle); return; }
      StyleSet s = StyleManager.Find(styleSetName);
      BackColor = box.BackColor = SystemColors.Window;
      box.ForeColor = appearance.Fore(StyleSet.None, SystemColors.WindowText);
      box.Font = appearance.FontFor(Font, StyleSet.None);
      arrow.BackColor = appearance.Back(s, false, SystemColors.Control);
      arrow.ForeColor = appearance.Fore(s, SystemColors.ControlText);
      foreach (EditorButtonBase b in ButtonsLeft) b.Restyle(s);
      foreach (EditorButtonBase b in ButtonsRight) b.Restyle(s);
      PerformLayout();
      Invalidate();
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      int h = ClientSize.Height, x = 1, r = ClientSize.Width - 1;
      foreach (EditorButtonBase b in ButtonsLeft) { b.Part.SetBounds(x, 1, b.Part.Width, h - 2); x += b.Part.Width; }
      for (int i = ButtonsRight.Count - 1; i >= 0; i--)
      {
        Control c = ButtonsRight[i].Part;
        r -= c.Width;
        c.SetBounds(r, 1, c.Width, h - 2);
      }
      if (dropDownButtonDisplayStyle == ButtonDisplayStyle.Always) { r -= arrow.Width; arrow.SetBounds(r, 1, arrow.Width, h - 2); }
      box.SetBounds(x + 3, (h - box.Height) / 2, Math.Max(0, r - x - 6), box.Height);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Color c = StyleManager.Find(styleSetName).Back;
      ControlPaint.DrawBorder(e.Graphics, ClientRectangle, c.IsEmpty ? SystemColors.ControlDark : c, ButtonBorderStyle.Solid);
      base.OnPaint(e);
    }

    void PaintArrow(object sender, PaintEventArgs e)
    {
      int x = arrow.Width / 2, y = arrow.Height / 2;
      using (Brush b = new SolidBrush(arrow.ForeColor))
        e.Graphics.FillPolygon(b, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
    }
  }
}

namespace Infragistics.Win.UltraWinListView
{
  /// <summary>A container (used as a drop-down menu) with the background of its style set and a border.</summary>
  public class UltraListView : Control, IStyled
  {
    string styleSetName = "";

    public UltraListView()
    {
      SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
      StyleManager.Register(this);
      Restyle();
    }

    public string StyleSetName
    {
      get { return styleSetName; }
      set { styleSetName = value ?? ""; Restyle(); }
    }

    void IStyled.Restyle() { Restyle(); }

    void Restyle()
    {
      if (IsHandleCreated && InvokeRequired) { BeginInvoke((MethodInvoker)Restyle); return; }
      Color c = StyleManager.Find(styleSetName).Back;
      BackColor = c.IsEmpty ? SystemColors.Window : c;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ControlPaint.Dark(BackColor), ButtonBorderStyle.Solid);
    }
  }
}
