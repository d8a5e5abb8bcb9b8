/*
 * Drives HostedToolbar instances and checks what the toolbar's widgets make the browser do. Each
 * interaction runs inside host.Ui, and HostedToolbar.Navigations wraps it to return the NAVIGATE
 * lines that the tests compare, with URL, target, flags and post data. Helpers raise the protected
 * mouse, key and click handlers of controls by reflection, and they read popup menus, chevron
 * panels and splitter-sized panels back from the control tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Controls;
using Infragistics.Win.Misc;
using Xunit;

namespace Tests.Toolbar
{
    /// <summary>
    /// The jobs the controller runs in a hosted toolbar: service buttons, search, drop-downs,
    /// chevrons and splitters, then the rules they rest on.
    /// </summary>
    [Collection("2 toolbar")]
    public class ControllerTests
    {
        /// <summary>
        /// Base of every expected URL; 8642 is the portal's default port.
        /// </summary>
        const string Site = "http://127.0.0.1:8642/";

        static UltraButton Control(HostedToolbar host, string id)
        {
            // Maps a widget id to its graphical control; callers cast the result further to
            // UltraDropDownButton for drop-down widgets.
            return (UltraButton)host.toolbar.widgetFactory.getWidgetById(id).getGraphicalWidget();
        }

        /// <summary>The browser window opens its first page, as it does on start.</summary>
        static void Open(HostedToolbar host)
        {
            HostedToolbar.Navigations(() => host.Ui(() =>
            {
                object none = null, empty = "";
                // Navigate takes its optional arguments by ref, so they pass through locals: empty
                // strings for the first two and null for the last two.
                host.toolbar.Explorer.Navigate("about:blank", ref empty, ref empty, ref none, ref none);
            }));
        }

        static List<string> Click(HostedToolbar host, UltraButton button)
        {
            return HostedToolbar.Navigations(() => host.Ui(() => button.PerformClick()));
        }

        /// <summary>A press on the drop-down arrow at the right of the button, as the mouse makes it.</summary>
        static void PressArrow(HostedToolbar host, UltraDropDownButton button)
        {
            host.Ui(() =>
            {
                // x = Width - 3 puts the press 3 pixels from the right edge, on the arrow, so the
                // click that follows counts as an arrow press and not as a press on the button's
                // body.
                Protected(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, button.Width - 3, 5, 0));
                button.PerformClick();
            });
        }

        static void Protected(Control c, string name, EventArgs e)
        {
            // Picks the overload whose one parameter is exactly e's runtime type, so a
            // MouseEventArgs finds OnMouseDown(MouseEventArgs) and EventArgs.Empty finds
            // OnClick(EventArgs).
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        static string[] Items(HostedToolbar host, UltraDropDownButton button)
        {
            // Captions are read from the children of the popup control's first child, in their
            // order there.
            return host.Ui(() => button.PopupItem.PopupControl.Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToArray());
        }

        static UltraButton Item(UltraDropDownButton button, string caption)
        {
            // Matches by ending, so an item whose text has something before the caption is still
            // found; the first match wins.
            return button.PopupItem.PopupControl.Controls[0].Controls.OfType<UltraButton>().First(c => c.Text.EndsWith(caption));
        }

        /// <summary>The text typed into the search box, then Enter.</summary>
        static List<string> Search(HostedToolbar host, string text)
        {
            EditBox box = host.toolbar.editBox;
            return HostedToolbar.Navigations(() => host.Ui(() =>
            {
                box.editBox.Focus();
                box.editBox.Text = text;
                // Enter goes to the TextBox found among the edit box's own controls, after the
                // text is set.
                Protected(box.editBox.Controls.OfType<TextBox>().First(), "OnKeyDown", new KeyEventArgs(Keys.Return));
            }));
        }

        [Fact]
        public void T2_a_service_button_navigates_to_its_target_and_takes_the_selected_style()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                UltraButton mail = Control(host, "mail"), news = Control(host, "news");
                // Mail opens in a new window (_blank) and news in a new tab; the Onglet style set
                // follows the last clicked service, and the other service returns to Default.
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "mail.htm target=_blank flags=navOpenInNewWindow postData=" }, Click(host, mail));
                Assert.Equal("Onglet", host.Ui(() => mail.StyleSetName));
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "news.htm target= flags=navOpenInNewTab postData=" }, Click(host, news));
                Assert.Equal(new[] { "Default", "Onglet" }, host.Ui(() => new[] { mail.StyleSetName, news.StyleSetName }));
                // Account posts from=toolbar&view=1, while weather navigates with no target, flags
                // or post data.
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "account.htm target= flags= postData=from=toolbar&view=1" }, Click(host, Control(host, "account")));
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "weather.htm target= flags= postData=" }, Click(host, Control(host, "weather")));
                // An action with a view id navigates in that view, whichever view the server holds as current.
                host.toolbar.remoteServer.setCurrentViewID(0);
                // Given this toolbar's viewID while the server's current view is 0, the post data
                // view=2 is passed through unchanged.
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "account.htm target= flags= postData=view=2" },
                    HostedToolbar.Navigations(() => host.Ui(() => Browser.GetInstance().navigateWithPostViewID(Site + "account.htm", "", "view=2", host.toolbar.viewID))));
            }
        }

        [Fact]
        public void T3_a_search_navigates_to_the_checked_engine_and_enters_the_history()
        {
            // The history file is saved here and written back in finally, because searching adds
            // to it.
            string file = Browser.GetInstance().getRepositoryPath() + "history.hst";
            string kept = File.ReadAllText(file);
            try
            {
                using (HostedToolbar host = new HostedToolbar())
                {
                    // TickCount makes the text new to the file on each run, so the Single checks
                    // below count only this test's entries.
                    string text = "chat noir " + Environment.TickCount;
                    // The mouse over the window makes it the current view.
                    host.toolbar.getFocus();
                    Assert.Equal(new[] { "NAVIGATE url=" + Site + "search?q=" + Uri.EscapeDataString(text) + " target= flags= postData=" }, Search(host, text));
                    // Searched again, it stays once in the file, whose lines end as its reader splits them.
                    Search(host, text);
                    Assert.Single(File.ReadAllLines(file), text);
                    // Each history line is written with a \r\n ending.
                    Assert.Contains(text + "\r\n", File.ReadAllText(file));
                    EditBox box = host.toolbar.editBox;
                    Assert.Contains(text, host.Ui(() => box.editBox.Items.Cast<object>().Select(Convert.ToString).ToArray()));

                    // The left drop-down shows the engines and the history; choosing the other engine changes the URL.
                    Control left = host.Ui(() => box.editBox.Controls.OfType<System.Windows.Forms.Button>().OrderBy(c => c.Left).First());
                    host.Ui(() => Protected(left, "OnClick", EventArgs.Empty));
                    // Menu is a private field of EditBox, read by reflection.
                    Control menu = ((Controls.Menu)typeof(EditBox).GetField("menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box)).getMenuListView();
                    Assert.True(host.Ui(() => menu.Visible && menu.Parent is Form));
                    string[] entries = host.Ui(() => Descendants(menu).OfType<UltraButton>().Where(b => b.Visible).Select(b => b.Text).ToArray());
                    Assert.Single(entries, text);
                    Assert.Contains(entries, e => e.EndsWith("Portail"));
                    // A history entry puts its text in the box; the drop-down closes without fault.
                    host.Ui(() => Descendants(menu).OfType<UltraButton>().First(b => b.Text == text).PerformClick());
                    // Waits for the drop-down to close before the box's text is read.
                    Thread.Sleep(300);
                    Assert.Equal(text, host.Ui(() => box.editBox.Text));
                    host.Ui(() => Protected(left, "OnClick", EventArgs.Empty));
                    UltraButton images = host.Ui(() => Descendants(menu).OfType<UltraButton>().First(b => b.Text.EndsWith("Images")));
                    host.Ui(() => images.PerformClick());
                    // Once the Images engine is chosen, a search goes to search2 instead of
                    // search.
                    Assert.Equal(new[] { "NAVIGATE url=" + Site + "search2?q=chien target= flags= postData=" }, Search(host, "chien"));

                    // Left empty, the box shows its placeholder again.
                    host.Ui(() => { box.editBox.Focus(); box.editBox.Text = ""; Control(host, "mail").Focus(); });
                    Assert.Equal("rechercher...", host.Ui(() => box.editBox.Text));
                }
            }
            finally
            {
                File.WriteAllText(file, kept);
            }
        }

        static IEnumerable<Control> Descendants(Control c)
        {
            // Depth-first, each control before its own children.
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child)) yield return d;
            }
        }

        [Fact]
        public void T4_drop_downs_open_their_menu_and_run_the_chosen_item()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                UltraDropDownButton sport = (UltraDropDownButton)Control(host, "sport"), shop = (UltraDropDownButton)Control(host, "shop");
                // The mouse comes over the drop-down button first.
                host.Ui(() => Protected(shop, "OnMouseEnter", EventArgs.Empty));
                // A click on the button's body navigates like a plain button; the arrow press that
                // follows opens the menu instead.
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "shop.htm target= flags= postData=" }, Click(host, shop));
                PressArrow(host, shop);
                Assert.Equal(new[] { "Promotions", "Panier" }, Items(host, shop));
                // Panier posts cart=1, and Tennis below opens in a new tab.
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "shop/cart.htm target= flags= postData=cart=1" }, Click(host, host.Ui(() => Item(shop, "Panier"))));
                PressArrow(host, sport);
                Assert.Equal(new[] { "Football", "Tennis" }, Items(host, sport));
                Assert.Equal(new[] { "NAVIGATE url=" + Site + "sport/tennis.htm target= flags=navOpenInNewTab postData=" }, Click(host, host.Ui(() => Item(sport, "Tennis"))));
            }
        }

        [Fact]
        public void T4_a_drop_down_item_navigates_the_window_it_was_chosen_in()
        {
            using (HostedToolbar first = new HostedToolbar())
            using (HostedToolbar second = new HostedToolbar())
            {
                // With a second toolbar open, choosing Football in the first must land in the
                // first window's browser, which is checked through its location URL.
                UltraDropDownButton sport = (UltraDropDownButton)Control(first, "sport");
                first.Ui(() => Protected(sport, "OnMouseEnter", EventArgs.Empty));
                PressArrow(first, sport);
                Click(first, first.Ui(() => Item(sport, "Football")));
                Assert.Equal(Site + "sport/football.htm", first.Ui(() => first.toolbar.Explorer.IWebBrowser_get_LocationURL()));
            }
        }

        [Fact]
        public void Rules_a_quick_second_click_after_the_popup_closed_is_swallowed_once()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                Controls.Button widget = (Controls.Button)host.toolbar.widgetFactory.getWidgetById("news");
                UltraButton news = Control(host, "news");
                Assert.Single(Click(host, news));
                // The popup of the button closes as WebPopup.releaseButton records it.
                Action released = () => host.Ui(() => { host.toolbar.lastAssociatedButton = widget; host.toolbar.btnReleasedTimestamp = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; });
                released();
                // The first click right after the release is swallowed, and the next one goes
                // through.
                Assert.Empty(Click(host, news));
                Assert.Single(Click(host, news));
                released();
                // After 250 ms, a click following a release passes again, and a release recorded
                // for news never swallows a click on mail.
                Thread.Sleep(250);
                Assert.Single(Click(host, news));
                released();
                Assert.Single(Click(host, Control(host, "mail")));
            }
        }

        [Fact]
        public void Rules_an_empty_or_placeholder_search_is_not_submitted_and_a_menu_is_filled_once()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                // Empty, blank and placeholder text produce no navigation, whether sent by Enter
                // or by the rightmost button.
                Assert.Empty(Search(host, ""));
                Assert.Empty(Search(host, "   "));
                Assert.Empty(Search(host, "rechercher..."));
                EditBox box = host.toolbar.editBox;
                Control right = host.Ui(() => box.editBox.Controls.OfType<System.Windows.Forms.Button>().OrderBy(c => c.Left).Last());
                Assert.Empty(HostedToolbar.Navigations(() => host.Ui(() => { box.editBox.Text = "rechercher..."; Protected(right, "OnClick", EventArgs.Empty); })));

                UltraDropDownButton sport = (UltraDropDownButton)Control(host, "sport");
                PressArrow(host, sport);
                // A click on the window closes the menu; after it reopens, the items are still the
                // same two and not added a second time.
                host.Ui(() => Protected(host.window, "OnClick", EventArgs.Empty));
                Thread.Sleep(300);
                PressArrow(host, sport);
                Assert.Equal(new[] { "Football", "Tennis" }, Items(host, sport));
            }
        }

        /// <summary>
        /// Returns two strings: the comma-joined ids in the services chevron panel, in panel order,
        /// and the ids after the first seven of HostedToolbar.Widgets whose control is not in the
        /// settings panel, in Widgets order.
        /// </summary>
        static string[] Chevrons(HostedToolbar host)
        {
            WeldeTor.Toolbar tb = host.toolbar;
            return host.Ui(() => new[]
            {
                string.Join(",", tb.serviceChevron.chevronFlowLayoutPanel.Controls.Cast<Control>().Select(c => tb.widgetFactory.getWidgetByControl(c).id)),
                string.Join(",", HostedToolbar.Widgets.Skip(7)
                    .Where(id => !tb.orangeFlowLayoutPanelSettings.Controls.Contains(tb.widgetFactory.getWidgetById(id).getGraphicalWidget()))),
            });
        }

        /// <summary>The window's edge dragged to that width, as a user does it, by steps.</summary>
        static void Resize(HostedToolbar host, int width)
        {
            int from = host.Ui(() => host.window.ClientSize.Width), step = width > from ? 50 : -50;
            // Steps 50 pixels at a time and clamps the last step to the target, with the height
            // fixed at 60: from 1000 to 575 the widths are 950, 900, …, 600 and then 575, and the
            // loop stops at w = 500.
            for (int w = from + step; step > 0 ? w < width + step : w > width + step; w += step)
            {
                int now = step > 0 ? Math.Min(w, width) : Math.Max(w, width);
                host.Ui(() => host.window.ClientSize = new System.Drawing.Size(now, 60));
                Thread.Sleep(50);
            }
            // The final wait lets layout settle before the chevrons are read.
            Thread.Sleep(200);
        }

        [Fact]
        public void T5_narrowed_the_last_buttons_go_into_the_chevrons_and_come_back_when_widened()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                Open(host);
                string[] wide = Chevrons(host);
                Resize(host, 550);
                string[] narrow = Chevrons(host);
                // At 550 the chevron's list starts with shop and sport, and uninstall ends the
                // list of hidden settings widgets.
                Assert.StartsWith("shop,sport", narrow[0]);
                Assert.EndsWith("uninstall", narrow[1]);
                Assert.True(host.Ui(() => host.toolbar.servicesChevronButton.Visible && host.toolbar.globalChevronButton.Visible));
                StartTests.AllShown(host);
                // The chevron's menu shows each entry as wide as its caption needs.
                PressArrow(host, host.toolbar.servicesChevronButton);
                Assert.All(host.Ui(() => host.toolbar.serviceChevron.chevronFlowLayoutPanel.Controls.Cast<Control>().ToArray()),
                    c => Assert.True(host.Ui(() => c.Width >= TextRenderer.MeasureText(c.Text, c.Font).Width), c.Text + " " + c.Width));
                // The menu widened its entries; an entry comes back once its own width fits.
                Resize(host, 800);
                // At 800 only shop and sport stay in the chevron; at 1100 everything is back as
                // first read, with no settings widget hidden.
                Assert.Equal("shop,sport", Chevrons(host)[0]);
                Resize(host, 1100);
                Assert.Equal(wide, Chevrons(host));
                Assert.Equal("", wide[1]);
                StartTests.AllShown(host);
            }
        }

        [Fact]
        public void T6_dragging_a_splitter_resizes_its_panel()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                WeldeTor.Toolbar tb = host.toolbar;
                Open(host);
                int services = host.Ui(() => tb.orangeServicesPanel.Width);
                // Half the room above the minimum width: a width of 400 and a minimum of 300 give
                // 50, so the width must end at 350.
                int by = (services - host.Ui(() => tb.orangeServicesPanel.MinimumSize.Width)) / 2;
                Drag(host, tb.orangeSplitterServices, -by);
                Assert.Equal(services - by, host.Ui(() => tb.orangeServicesPanel.Width));
                // Not below the first three services and the chevron's side.
                Drag(host, tb.orangeSplitterServices, -1000);
                Assert.Equal(host.Ui(() => tb.orangeServicesPanel.MinimumSize.Width), host.Ui(() => tb.orangeServicesPanel.Width));
                // The minimum equals the first three services' widths plus one each, plus the
                // right side, plus 15: services 80 wide and a right side of 30 give 3 × 81 + 30 +
                // 15 = 288.
                Assert.Equal(host.Ui(() => tb.OrangeFlowLayoutPanelServices.Controls.Cast<Control>().Take(3).Sum(c => c.Width + 1) + tb.orangeServicesPanelRightSide.Width + 15), host.Ui(() => tb.orangeServicesPanel.Width));
            }
        }

        static void Drag(HostedToolbar host, UltraSplitter splitter, int dx)
        {
            host.Ui(() =>
            {
                // Presses at (5,5), then moves and releases dx pixels to the side; the wait below
                // lets the panel resize before it is read.
                Protected(splitter, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Protected(splitter, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 5 + dx, 5, 0));
                Protected(splitter, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5 + dx, 5, 0));
            });
            Thread.Sleep(200);
        }
    }
}
