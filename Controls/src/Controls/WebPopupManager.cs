using System.Collections.Generic;

namespace Controls
{
  /*
  * Les popups web de chaque vue, et la vue de la derniere popup montree
  */
  public class WebPopupManager
  {
    private static WebPopupManager _instance = new WebPopupManager();
    private Dictionary<int, List<WebPopup>> _webPopups = new Dictionary<int, List<WebPopup>>();
    public int _activeWebPopupViewId = -1;

    public static WebPopupManager instance()
    {
      return _instance;
    }

    public void addWebPopup(int viewId, WebPopup popup)
    {
      if (!_webPopups.ContainsKey(viewId))
        _webPopups[viewId] = new List<WebPopup>();
      _webPopups[viewId].Add(popup);
    }

    /// <summary>
    /// The first popup made for the view, or null.
    /// </summary>
    public WebPopup getWebPopup(int viewId)
    {
      List<WebPopup> popups;
      return _webPopups.TryGetValue(viewId, out popups) ? popups[0] : null;
    }

    /// <summary>
    /// The popup on show in the active view, or null.
    /// </summary>
    public WebPopup getActiveWebPopup()
    {
      List<WebPopup> popups;
      if (_webPopups.TryGetValue(_activeWebPopupViewId, out popups))
        foreach (WebPopup popup in popups)
          if (popup.getPopup().Visible)
            return popup;
      return null;
    }
  }
}
