/*
 * Tests that a hosted toolbar starts with the expected widgets in its panels and that a binary
 * load-time value under the current user's registry is rewritten. Each test creates a
 * HostedToolbar in a using block, reads widget state through host.Ui, and disposes the host when
 * done. AllShown checks that the shown widgets match HostedToolbar.Widgets, both before and after
 * a click.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tests.Toolbar
{
    [Collection("2 toolbar")]
    public class StartTests
    {
        [Fact]
        public void T1_the_panels_hold_the_widgets_of_the_description()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                WeldeTor.Toolbar tb = host.toolbar;
                Assert.Same(tb, Controls.Browser.GetInstance().getToolbar(tb.viewID));
                // Takes entries two to seven of HostedToolbar.Widgets and formats each as context,
                // a space and caption, so two widgets without captions appear as "services " with
                // a trailing space.
                string[] services = host.Ui(() => HostedToolbar.Widgets.Skip(1).Take(6)
                    .Select(id => tb.widgetFactory.getWidgetById(id)).Select(w => w.Context + " " + w.getGraphicalWidget().Text).ToArray());
                Assert.Equal(new[] { "services Mail", "services Actualités", "services ", "services ", "services Sport", "services Boutique" }, services);
                Assert.Equal(1, host.Ui(() => tb.orangeFlowLayoutPanelSearch.Controls.Count));
                Assert.Equal(8, host.Ui(() => tb.orangeFlowLayoutPanelSettings.Controls.Count));
                Infragistics.Win.Misc.UltraButton about = (Infragistics.Win.Misc.UltraButton)tb.widgetFactory.getWidgetById("about").getGraphicalWidget();
                Assert.Equal("ButtonIcon", host.Ui(() => about.StyleSetName));
                Assert.NotNull(host.Ui(() => about.Image));
                AllShown(host);
                // Clicking the news widget and waiting half a second checks that the layout still
                // shows every widget after the click.
                host.Ui(() => ((IButtonControl)tb.widgetFactory.getWidgetById("news").getGraphicalWidget()).PerformClick());
                System.Threading.Thread.Sleep(500);
                AllShown(host);
            }
        }

        [Fact]
        public void T1_a_load_time_the_browser_records_is_reset()
        {
            const string stats = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Ext\Stats\{C9A6357B-25CC-4BCF-96C1-78736985D412}\iexplore";
            using (new HostedToolbar())
            {
                Registry.SetValue(stats, "LoadTimeArray", new byte[] { 1, 2, 3, 4 }, RegistryValueKind.Binary);
                // WaitFor polls until the first byte has become 7, giving up after 10000, so the
                // following assert sees the rewritten value rather than the 1, 2, 3, 4 written
                // here.
                HostedToolbar.WaitFor(() => ((byte[])Registry.GetValue(stats, "LoadTimeArray", null))[0] == 7, 10000);
                Assert.Equal(new byte[] { 7, 0, 0, 0 }, Registry.GetValue(stats, "LoadTimeArray", null));
            }
        }

        /// <summary>Every widget wholly inside the window, or in a chevron whose button is.</summary>
        internal static void AllShown(HostedToolbar host)
        {
            // Widgets shown inside a chevron carry a " chevron" suffix, which is stripped so they
            // compare equal to the plain ids; the comparison also requires the same order.
            Assert.Equal(HostedToolbar.Widgets, host.Shown().Select(s => s.Replace(" chevron", "")));
        }
    }
}
