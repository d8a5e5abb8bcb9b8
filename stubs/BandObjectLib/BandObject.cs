// Stand-in for Internet Explorer's band-object host: the band base class, its attribute, and the browser window (Explorer).
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace BandObjectLib
{
    public enum BandObjectStyle { ExplorerToolbar }

    [AttributeUsage(AttributeTargets.Class)]
    public class BandObjectAttribute : Attribute
    {
        public BandObjectAttribute(string name, BandObjectStyle style) { }
        public string HelpText { get; set; }
    }

    public class BandObject : UserControl
    {
        public Explorer Explorer { get; private set; }
        public Size MinSize { get; set; }
        public string Title { get; set; }

        // Sites the band in a browser window, as IE does before showing it.
        public void SetSite(Explorer explorer)
        {
            Explorer = explorer;
            explorer.band = this;
            OnExplorerAttached(EventArgs.Empty);
        }

        protected virtual void OnExplorerAttached(EventArgs ea) { }
        public virtual void ShowDW(bool fShow) { Visible = fShow; }
        // IE shows the band at the scale it was designed for: no font scaling of it or its children.
        protected override bool ScaleChildren { get { return false; } }
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) { }
        public virtual void Explorer_BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel) { }
        public virtual void Explorer_NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel) { }
        public virtual void Explorer_NavigateComplete(string url) { }
    }

    // The browser window: keeps the current URL, prints each navigation on stdout and fires the band's events
    // for the navigations that stay in it.
    public class Explorer
    {
        internal BandObject band;
        string url = "about:blank";

        public IntPtr HWND { get; set; }
        public string IWebBrowser_get_LocationURL() { return url; }

        public void Navigate(string url, ref object flags, ref object targetFrame, ref object postData, ref object headers)
        {
            this.url = url;
            // As Internet Explorer, it sends post data only from a byte array: any other is dropped (a plain GET).
            string pd = postData is byte[] b ? Encoding.UTF8.GetString(b) : "";
            Console.WriteLine("NAVIGATE url=" + url + " target=" + targetFrame + " flags=" + flags + " postData=" + pd);
            Console.Out.Flush();
            if (band == null) return;
            int f = 0;
            try { f = flags == null || flags is string ? 0 : Convert.ToInt32(flags); } catch (Exception) { }
            // A new window or tab has its own band: this window's sink hears nothing of it.
            if ((f & 0x0801) != 0 || targetFrame as string == "_blank") return;
            bool cancel = false;
            try { band.Explorer_BeforeNavigate(url, f, targetFrame as string, ref postData, headers as string, ref cancel); } catch (Exception) { }
            try { band.Explorer_NavigateComplete(url); } catch (Exception) { }
        }
    }
}
