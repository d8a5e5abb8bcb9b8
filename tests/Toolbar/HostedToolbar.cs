using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BandObjectLib;
using Tests.Server;

namespace Tests.Toolbar
{
    /// <summary>
    /// The toolbar sited in a browser window as the example host does it; a process named iexplore
    /// keeps the server it starts alive. The windows share one interface thread: Mono's X11 driver
    /// keeps one caret and one timer list for all the threads of a process, which several interface
    /// threads corrupt.
    /// </summary>
    public sealed class HostedToolbar : IDisposable
    {
        static readonly Process browser = ServerProcess.StartBrowser();
        static readonly NavigationWriter output = new NavigationWriter();
        static readonly Control ui = startInterfaceThread();

        public Form window;
        public WeldeTor.Toolbar toolbar;

        static HostedToolbar()
        {
            Console.SetOut(output);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => ServerProcess.Stop(browser);
        }

        /// <summary>The interface thread's message loop, and a control that runs calls on it.</summary>
        static Control startInterfaceThread()
        {
            XServer.Hold();
            Control invoker = null;
            Exception failed = null;
            ManualResetEvent made = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                try { invoker = new Control(); invoker.CreateControl(); }
                catch (Exception e) { failed = e; }
                made.Set();
                if (failed == null) Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            made.WaitOne();
            if (failed != null) throw failed;
            return invoker;
        }

        public HostedToolbar(int width = 1100)
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            ui.Invoke((Action)(() =>
            {
                window = new Form();
                window.ClientSize = new System.Drawing.Size(width, 60);
                toolbar = new WeldeTor.Toolbar();
                toolbar.Dock = DockStyle.Top;
                window.Controls.Add(toolbar);
                Explorer explorer = new Explorer();
                explorer.HWND = window.Handle;
                toolbar.SetSite(explorer);
                toolbar.ShowDW(true);
                // The browser opens its first page once its window shows, as the example host does.
                window.Shown += delegate { object none = null, empty = ""; explorer.Navigate("about:blank", ref empty, ref empty, ref none, ref none); shown.Set(); };
                window.Show();
            }));
            shown.WaitOne(20000);
            WaitFor(() => toolbar.isClientAttached, 20000);
        }

        public T Ui<T>(Func<T> f) { return (T)window.Invoke(f); }
        public void Ui(Action a) { window.Invoke(a); }

        /// <summary>Navigations printed by the browser window since the call of <paramref name="act"/>.</summary>
        public static List<string> Navigations(Action act)
        {
            int before = output.Lines.Count;
            act();
            Thread.Sleep(300);
            lock (output.Lines) return output.Lines.Skip(before).ToList();
        }

        /// <summary>The widgets of the shipped description, search, services then settings.</summary>
        public static readonly string[] Widgets = { "search", "mail", "news", "weather", "account", "sport", "shop",
            "preferences", "popup", "about", "home", "reload", "cookie", "flash", "uninstall" };

        /// <summary>Each widget as the window shows it: "id" when it lies wholly inside the window through its
        /// panels, "id chevron" when a chevron holds it and the chevron's button shows so, else "id shown/width".</summary>
        public string[] Shown()
        {
            return Ui(() => Widgets.Select(id =>
            {
                Control c = toolbar.widgetFactory.getWidgetById(id).getGraphicalWidget(), shown = c;
                string where = "";
                if (toolbar.serviceChevron.chevronFlowLayoutPanel.Contains(c)) { shown = toolbar.servicesChevronButton; where = " chevron"; }
                if (toolbar.globalChevron.chevronFlowLayoutPanel.Contains(c)) { shown = toolbar.globalChevronButton; where = " chevron"; }
                System.Drawing.Rectangle r = shown.RectangleToScreen(shown.ClientRectangle);
                for (Control a = shown; a != null; a = a.Parent)
                    r.Intersect(a.Visible ? a.RectangleToScreen(a.ClientRectangle) : System.Drawing.Rectangle.Empty);
                return id + where + (r.Width == shown.Width && r.Width > 0 ? "" : " " + r.Width + "/" + shown.Width);
            }).ToArray());
        }

        public static void WaitFor(Func<bool> condition, int ms = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < ms) Thread.Sleep(50);
        }

        public void Dispose()
        {
            try { Ui(() => window.Close()); } catch (InvalidOperationException) { }
            // The server forgets the closed window, so the next one starts with its own widths.
            try { toolbar.remoteServer.pingClients(); } catch (Exception) { }
        }

        class NavigationWriter : TextWriter
        {
            public readonly List<string> Lines = new List<string>();
            public override Encoding Encoding { get { return Encoding.UTF8; } }
            public override void WriteLine(string value)
            {
                if (value != null && value.StartsWith("NAVIGATE")) lock (Lines) Lines.Add(value);
            }
        }
    }

    /// <summary>
    /// Xvfb resets once its last client leaves and drops a client that connects meanwhile. Mono's
    /// GDI+ opens and closes a connection just before WinForms opens its own, so a process that is
    /// the display's only client fails now and then with "Could not open display". The tests hold
    /// a connection of their own before any window or host process opens one.
    /// </summary>
    public static class XServer
    {
        [DllImport("libX11")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        static IntPtr held;

        public static void Hold()
        {
            if (held == IntPtr.Zero) held = XOpenDisplay(IntPtr.Zero);
        }
    }
}
