/*
 * Wraps an Infragistics UltraButton as a toolbar widget that forwards clicks to a CButtonWrapper
 * and switches between style sets. The type string given at construction, together with _styleName
 * (which setBackgroundImage can change), decides the style set and the sizing. click and
 * toggleButtonStyle swap the button to a selected look and back, and the toolbar's selectedButton
 * marks the one currently selected. The mouse handlers swap between the resting and rollover
 * bitmaps. startFlash runs a background thread that posts simuleMouseHover calls to the button's
 * thread to blink the hover look until stopFlash, a click, a newer flash or one minute ends it.
 */
namespace Controls
{
  using ControllersWrapper;
  using Infragistics.Win;
  using Infragistics.Win.Misc;
  using ManagedInterface;
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.IO;
  using System.Resources;
  using System.Threading;
  using WeldeTor;
  using ToolsCsharp;

  /*
  * Sous classe de widget 
  */
  public class Button : Widget, CSharpIButton
  {
    /// <summary>
    /// Window in milliseconds after toolbar.btnReleasedTimestamp: inside it, a click on the
    /// toolbar's lastAssociatedButton that is already pushed only releases it (see click).
    /// </summary>
    private const int DELAY_AFTER_CLOSE = 200;/* in ms */

    private CButtonWrapper buttonController;
    private bool isPush = false;
    protected string _typeOf = "";
    /// <summary>
    /// Style set shown when the button is not selected. Default means applyTypeOf uses the type
    /// string instead.
    /// </summary>
    public string _styleName = "Default";
    public string _newStyle = "";
    protected Infragistics.Win.ToolTip _toolTip;
    protected Bitmap _buttonImage;
    protected Bitmap _buttonRolloverImage;
    /// <summary>
    /// The appearance a flash swapped for the hot-track one, put back when the flash turns off.
    /// </summary>
    private AppearanceBase _restingAppearance;
    /// <summary>
    /// Last value given to setCaption, kept even when ignoreCaption leaves the button text empty,
    /// so button_SizeChanged can show it in the Menu style.
    /// </summary>
    public string caption = "";
    protected bool ignoreCaption = false;

    private volatile bool flashing = false;
    /// <summary>
    /// The flash thread started last; an earlier one still sleeping ends at its next check.
    /// </summary>
    private volatile Thread threadFlash;

    public Button() { }
    public Button(Toolbar _toolbar) : base(_toolbar) { }

    public Button(ControllersWrapper.CButtonWrapper _buttonController, Toolbar _toolbar, string _context, string _typeOf, string id)
      : base(_toolbar, "Button", _context, id)
    {
      Infragistics.Win.Misc.UltraButton button = new Infragistics.Win.Misc.UltraButton();
      _toolTip = new Infragistics.Win.ToolTip(button);
      _toolTip.AutoPopDelay = 0;
      _toolTip.InitialDelay = 500;
      _toolTip.ToolTipText = "";
      button.Click += new EventHandler(click);
      button.MouseHover += new EventHandler(mouseHover);
      button.MouseLeave += new EventHandler(mouseLeave);
      button.MouseEnterElement += new UIElementEventHandler(button_MouseEnterElement);
      button.SizeChanged += new EventHandler(button_SizeChanged);
      button.ShowFocusRect = false;

      buttonController = _buttonController;
      initialize(button);

      this._typeOf = _typeOf;
      applyTypeOf(_typeOf);
    }

    /// <summary>
    /// With ignoreCaption set, the Menu style set gets the stored caption back and every other
    /// style set gets an empty text.
    /// </summary>
    private void button_SizeChanged(object sender, System.EventArgs e)
    {
      UltraButton button = (UltraButton)widget;
      if (button.StyleSetName == "Menu")
      {
        if (ignoreCaption) button.Text = caption;
      }
      else
      {
        if (ignoreCaption)
          button.Text = "";
      }
    }

    /// <summary>
    /// Menu-styled buttons are never restyled. On: Onglet unless the type is ButtonIcon, then
    /// OngletIconBg for ButtonIconBg by type or style. Off: back to _styleName, after which
    /// ButtonIcon and ButtonIconBg types force their own name.
    /// </summary>
    public void toggleButtonStyle(bool isOn)
    {
      UltraButton button = (UltraButton)widget;
      Log.INOUT("Button::toggleButtonStyle");

      if (button.StyleSetName == "Menu")
        return;

      if (isOn)
      {
        if (_typeOf != "ButtonIcon")
          button.StyleSetName = "Onglet";

        if (_typeOf == "ButtonIconBg" || _styleName == "ButtonIconBg")
          button.StyleSetName = "OngletIconBg";
      }
      else
      {
        if (button.StyleSetName != "Menu")
          button.StyleSetName = _styleName;

        if (_typeOf == "ButtonIconBg" || _typeOf == "ButtonIcon")
          button.StyleSetName = _typeOf;
      }
    }

    /// <summary>
    /// Runs on its own thread and alternates the hover look every 800 ms, for at most one minute or
    /// until flashing is cleared; the look is changed on the button's own thread.
    /// </summary>
    public void flash()
    {
      UltraButton button = (UltraButton)widget;

      DateTime start = DateTime.Now;
      Boolean OnOff = true;

      // Exits when stopFlash clears flashing, when startFlash has put a newer thread in
      // threadFlash, or once a minute has passed since start.
      while (flashing && threadFlash == Thread.CurrentThread && start.AddMinutes(1) >= DateTime.Now)
      {
        try
        {
          button.BeginInvoke((Action<bool>)simuleMouseHover, OnOff);
          OnOff = !OnOff;
        }
        catch (Exception) { }
        // Each phase lasts 800 ms, so one full blink takes 1.6 s and a stopFlash is seen within
        // 800 ms.
        Thread.Sleep(800);
      }

      try
      {
        // OnOff is false only when the last post was an 'on', so one more 'off' is posted to leave
        // the button in its resting look.
        if (!OnOff)
          button.BeginInvoke((Action<bool>)simuleMouseHover, false);
      }
      catch (Exception) { }
    }

    public void startFlash()
    {
      // threadFlash is set before flashing and Start, so the new thread passes its own identity
      // check and any older flash thread fails it and stops.
      threadFlash = new Thread(flash);
      flashing = true;
      threadFlash.Start();
    }

    public void stopFlash()
    {
      flashing = false;
    }

    private void simuleMouseHover(bool active)
    {
      UltraButton button = (UltraButton)widget;

      AppearanceBase hoverAppearance = button.HotTrackAppearance;
      AppearanceBase buttonAppearance = button.Appearance;

      if (active)
      {
        // Saves the resting appearance only when the current one is not already the hot-track one,
        // so two 'on' calls in a row don't store the hover look as resting.
        if (buttonAppearance != hoverAppearance)
          _restingAppearance = buttonAppearance;
        // With a rollover image only the image on the current appearance changes; otherwise the
        // whole appearance becomes the hot-track one.
        if (_buttonRolloverImage != null)
        {
          button.Appearance.Image = _buttonRolloverImage;
          button.Refresh();
        }
        else
          button.Appearance = hoverAppearance;

      }
      else
      {
        // Puts back the appearance saved by the last 'on' call, or keeps the current one if none
        // was saved, then restores the resting image on it.
        button.Appearance = buttonAppearance = _restingAppearance ?? buttonAppearance;
        if (_buttonImage != null)
        {
          button.Appearance.Image = _buttonImage;
          button.Refresh();
        }
        else
          button.Appearance = buttonAppearance;
      }
    }

    public void click(object sender, EventArgs e)
    {
      this.stopFlash();

      UltraButton button = (UltraButton)widget;

      widget_Click(sender, e);

      // The previous selection, which may be this button itself, returns to its unselected style
      // before the new one is chosen.
      if (toolbar.selectedButton != null)
      {
        toolbar.selectedButton.toggleButtonStyle(false);
        toolbar.selectedButton = null;
      }

      /* toolbar.lastAssociatedButton == this
               * => le tooltip (message d'aide) d'un bouton
               * est una bouton associé à un menu
               * Sa propriété btnReleasedTimeStamp permet de temporiser
               * l'apparition du tooltip tandis qu'il correspondrait
               * en fait à un menu générique d'erreur car le menu qui
               * était associé à ce bouton vient de disparaitre avec le
               * clic sur une page d'erreur
               */
      if (toolbar.lastAssociatedButton != this ||
          ((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - toolbar.btnReleasedTimestamp > DELAY_AFTER_CLOSE) || !isPush))
      {
        // Reached unless this is the toolbar's lastAssociatedButton, it is already pushed, and the
        // click comes within DELAY_AFTER_CLOSE ms of btnReleasedTimestamp. Example: released at
        // 1000 ms and clicked at 1150, 150 is not over 200, so the else branch only releases it; a
        // click at 1300 goes through.
        isPush = true;

        // A Menu style set means the button counts as in the services chevron. Otherwise the
        // selected style is OngletIconBg for an icon-background style, or Onglet unless the
        // context is search or the type is ButtonIcon.
        if (button.StyleSetName == "Menu")
          isInServicesChevron = true;
        else
        {
          if (_styleName == "ButtonIconBg")
            button.StyleSetName = "OngletIconBg";
          else
          {
            isInServicesChevron = false;
            if (getContext() != "search" && _typeOf != "ButtonIcon")
              button.StyleSetName = "Onglet";
          }
        }
        toolbar.selectedButton = this;

        buttonController.click();
      }
      else
      {
        isPush = false;
      }
    }

    private void button_MouseEnterElement(object sender, UIElementEventArgs e)
    {
      try
      {
        UltraButton button = (UltraButton)widget;
        ultraWidget_MouseEnterElement(sender, e);

        if (_buttonRolloverImage != null)
        {
          button.Appearance.Image = _buttonRolloverImage;
          button.Refresh();
        }
      }
      catch (Exception) { }
    }

    public void mouseHover(object sender, EventArgs e)
    {
      try
      {
        if (_toolTip.ToolTipText != "")
          _toolTip.Show();
      }
      catch
      {
        ;
      }
    }

    public void mouseLeave(object sender, EventArgs e)
    {
      try
      {
        UltraButton button = (UltraButton)widget;
        if (_buttonImage != null)
        {
          button.Appearance.Image = _buttonImage;
          button.Refresh();
        }
        _toolTip.Hide();
      }
      catch
      {
        ;
      }
    }

    /// <summary>
    /// Icon types take the image width plus 10 and keep their width when there is no image. Text
    /// types measure the text in the button font and add 40: a 60-pixel text gives 100 for
    /// ButtonText and 110 for ButtonTextIcon. Other types keep their width.
    /// </summary>
    public void autosize()
    {
      UltraButton button = (UltraButton)widget;

      if (_typeOf == "ButtonIconBg" || _typeOf == "ButtonIcon")
      {
        if (_buttonImage != null)
        {
          button.Width = _buttonImage.Width + 10;
          button.ImageSize = _buttonImage.Size;
        }
      }
      else
      {
        Size s = TextRenderer.MeasureText(button.Text, button.Font);

        int tailleTotale = s.Width + 40;

        if (_typeOf == "ButtonText")
        {
          button.Width = tailleTotale;
        }
        else if (_typeOf == "ButtonTextIcon")
          button.Width = tailleTotale + 10;
      }
    }

    public void applyTypeOf(String _typeOf)
    {
      try
      {
        UltraButton button = (UltraButton)widget;

        if (_styleName != "Default")
          button.StyleSetName = _styleName;
        else
          button.StyleSetName = _typeOf;

        button.Appearance.ImageHAlign = HAlign.Center;
        button.Appearance.ImageVAlign = VAlign.Middle;
        if (_typeOf == "ButtonTextIcon")
          button.Padding = new System.Drawing.Size(3, 0);
        else
        {
          button.Padding = new System.Drawing.Size(0, 0);

          //les icones qui sont bg ne necessite pas de texte...
          if (_typeOf == "ButtonIconBg")
            ignoreCaption = true;
        }
        button.Refresh();
      }
      catch (Exception e)
      {
        Log.logException("impossible d'appliquer le typeOf : " + _typeOf + "\n", e);
      }
    }

    public string getCaption()
    {
      UltraButton button = (UltraButton)widget;
      return button.Text;
    }

    public Bitmap getImage()
    {
      return _buttonImage;
    }

    public void setCaption(string value)
    {
      UltraButton button = (UltraButton)widget;

      if (!ignoreCaption)
        button.Text = value;

      // In the services context, an empty caption switches the toolbar's service chevron to its
      // icon form and any other caption switches it back.
      if (Context == "services")
      {
        if (value == "")
          toolbar.serviceChevron.setIsIcon(true);
        else
          toolbar.serviceChevron.setIsIcon(false);
      }
      this.caption = value;
      autosize();
    }

    public void setHint(string value)
    {
      _toolTip.ToolTipText = value;
    }

    public bool setImage(String value)
    {
      try
      {
        UltraButton button = (UltraButton)widget;

        Bitmap previous = _buttonImage;
        // Any value containing http is fetched over HTTP, dropping the text before the first http.
        // Other values are loaded as a file path.
        if (value.IndexOf("http") >= 0)
        {
          value = value.Substring(value.IndexOf("http"));
          Stream img = HttpRequest.getRequestResult(value);
          _buttonImage = new Bitmap(img);
        }
        else
        {
          _buttonImage = new Bitmap(value);
        }

        Log.logMessage("+++ DEBUG +++", "Button setImage: " + value);

        button.Appearance.Image = _buttonImage;
        button.Refresh();
        // The old bitmap is disposed only after the new one is on the button. If loading fails,
        // _buttonImage keeps the old bitmap and false is returned.
        if (previous != null)
          previous.Dispose();
        return true;
      }
      catch (Exception e)
      {
        Log.logException("Parameter: " + value, e);
        return false;
      }
    }

    public bool setRolloverImage(String value)
    {
      try
      {
        if (value != "")
        {
          _buttonRolloverImage = new Bitmap(value);
        }
        return true;
      }
      catch (Exception e)
      {
        Log.logException("Parameter: " + value, e);
        return false;
      }
    }

    public bool setBackgroundImage(String value)
    {
      try
      {
        UltraButton button = (UltraButton)widget;
        if (value != "")
        {
          // The image name is the text after the resources path, up to its first dot; the
          // resources path followed by button.png gives button.
          string os_path = Browser.GetInstance().getResourcesPath();
          string[] separators = { os_path };
          var substrings = value.Split(separators, StringSplitOptions.RemoveEmptyEntries);
          var imgNameExt = substrings[0].Split('.');
          string imgName = imgNameExt[0];
          // authentButton picks AuthentButton_Unknow. button picks ButtonIconBg in the services
          // context while the chevron is in icon form, and Default otherwise. Any other name falls
          // back to the type. The choice is kept in _styleName for toggleButtonStyle.
          if (imgName == "authentButton")
          {
            _styleName = "AuthentButton_Unknow";
          }
          else if (imgName == "button")
          {
            if (toolbar.serviceChevron.isIcon && Context == "services")
              _styleName = "ButtonIconBg";
            else
              _styleName = "Default";
          }
          else
          {
            _styleName = _typeOf;
          }
          button.StyleSetName = _styleName;
        }

        return true;
      }
      catch (Exception e)
      {
        Log.logException("Parameter: " + value, e);
        return false;
      }
    }

    public bool setRolloverBackgroundImage(string value)
    {
      return true;
    }

    public bool setIconBackgroundImage(string value)
    {
      return true;
    }

    public bool setIconRolloverBackgroundImage(string value)
    {
      return true;
    }

    public void setChevronItemCaption(string value)
    {
    }

    public void setFontColor(String value)
    {
    }

    public void setFontHoverColor(String value)
    {
    }

    public void setFontWeight(string _s)
    {
    }

  }

}
