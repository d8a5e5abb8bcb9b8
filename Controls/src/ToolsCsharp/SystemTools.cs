using System;
using System.Net;
using System.Windows.Forms;

namespace ToolsCsharp
{
    /// <summary>
    /// The cookie store shared by the HTTP requests, and the foreground and owner window look-ups
    /// PopupSpy needs, done on the process's own forms (handles as ints, 0 for none).
    /// </summary>
    public static class SystemTools
    {
        public const int GW_OWNER = 4;

        private static CookieContainer _cookies = new CookieContainer();

        public static void setCookie(Cookie cookie)
        {
            try
            {
                // An expired cookie removes the stored one of the same name.
                _cookies.Add(cookie);
            }
            catch (Exception e)
            {
                Log.logException("SystemTools::setCookie", e);
            }
        }

        public static void setCookieRequest(ref HttpWebRequest request)
        {
            request.CookieContainer = _cookies;
        }

        public static string getUriCookieContainer(string uri, string name)
        {
            try
            {
                Cookie cookie = _cookies.GetCookies(new Uri(uri))[name];
                if (cookie != null)
                {
                    return cookie.Value;
                }
            }
            catch (Exception e)
            {
                Log.logException("SystemTools::getUriCookieContainer", e);
            }
            return "";
        }

        public static void deleteCookie(string uri, string name)
        {
            foreach (Cookie cookie in _cookies.GetCookies(new Uri(uri)))
            {
                if (cookie.Name == name)
                {
                    cookie.Expired = true;
                }
            }
        }

        public static int GetForegroundWindow()
        {
            try
            {
                Form form = Form.ActiveForm;
                if (form == null)
                {
                    // Without a window manager no form is active; the one holding the focus is.
                    // The interface thread adds and removes forms under this lock.
                    lock (Application.OpenForms)
                    {
                        foreach (Form f in Application.OpenForms)
                        {
                            if (f.ContainsFocus)
                            {
                                form = f;
                            }
                        }
                    }
                }
                if (form != null)
                {
                    return (int)form.Handle;
                }
            }
            catch (Exception e)
            {
                Log.logException("SystemTools::GetForegroundWindow", e);
            }
            return 0;
        }

        public static bool SetForegroundWindow(int hWnd)
        {
            Form form = Control.FromHandle(new IntPtr(hWnd)) as Form;
            if (form == null)
            {
                return false;
            }
            MethodInvoker activate = delegate { form.Activate(); form.Focus(); };
            if (form.InvokeRequired)
            {
                form.Invoke(activate);
            }
            else
            {
                activate();
            }
            return true;
        }

        public static int GetWindow(int hWnd, int cmd)
        {
            Form form = Control.FromHandle(new IntPtr(hWnd)) as Form;
            if (cmd == GW_OWNER && form != null && form.Owner != null)
            {
                return (int)form.Owner.Handle;
            }
            return 0;
        }
    }
}
