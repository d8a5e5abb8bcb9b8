// The part of Internet Explorer that hosts the toolbar band, and no more: a browser window with the
// band sited in it. Built as iexplore.exe and run under the process name iexplore (README).
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BandObjectLib;

static class Host
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Form window = new Form();
        window.Text = "Portail";
        window.ClientSize = new Size(1100, 120);
        WeldeTor.Toolbar band = new WeldeTor.Toolbar();
        band.Dock = DockStyle.Top;
        window.Controls.Add(band);
        Explorer explorer = new Explorer();
        explorer.HWND = window.Handle;
        band.SetSite(explorer);
        band.ShowDW(true);
        // The browser opens its first page once its window shows.
        window.Shown += delegate { object none = null, empty = ""; explorer.Navigate("about:blank", ref empty, ref empty, ref none, ref none); };
        Application.Run(window);
        // The browser's process ends with its window, whatever threads the band left waiting.
        Console.Out.Flush();
        _exit(0);
    }

    [DllImport("libc")]
    static extern void _exit(int status);
}
