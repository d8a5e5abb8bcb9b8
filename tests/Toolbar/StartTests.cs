using System.Linq;
using System.Windows.Forms;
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
                string[] services = host.Ui(() => new[] { "mail", "news", "weather", "account", "sport", "shop" }
                    .Select(id => tb.widgetFactory.getWidgetById(id)).Select(w => w.Context + " " + w.getGraphicalWidget().Text).ToArray());
                Assert.Equal(new[] { "services Mail", "services Actualités", "services ", "services ", "services Sport", "services Boutique" }, services);
                Assert.Equal(1, host.Ui(() => tb.orangeFlowLayoutPanelSearch.Controls.Count));
                Assert.Equal(8, host.Ui(() => tb.orangeFlowLayoutPanelSettings.Controls.Count));
                Infragistics.Win.Misc.UltraButton about = (Infragistics.Win.Misc.UltraButton)tb.widgetFactory.getWidgetById("about").getGraphicalWidget();
                Assert.Equal("ButtonIcon", host.Ui(() => about.StyleSetName));
                Assert.NotNull(host.Ui(() => about.Image));
                AllShown(host);
                host.Ui(() => ((IButtonControl)tb.widgetFactory.getWidgetById("news").getGraphicalWidget()).PerformClick());
                System.Threading.Thread.Sleep(500);
                AllShown(host);
            }
        }

        /// <summary>Every button wholly inside the window or in a chevron whose button is, and the search box
        /// with a width (its right button may lie past its panel: the first commit sizes the panel to the box's
        /// first width, before the box adds its buttons to its minimum).</summary>
        internal static void AllShown(HostedToolbar host, bool search = true)
        {
            string[] shown = host.Shown();
            if (search) Assert.Matches(@"^search( [1-9]\d*/\d+)?$", shown[0]);
            Assert.Equal(HostedToolbar.Widgets.Skip(1), shown.Skip(1).Select(s => s.Replace(" chevron", "")));
        }
    }
}
