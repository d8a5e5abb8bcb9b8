/*
 * Checks web popups and the settings buttons of a hosted toolbar. Buttons are clicked through
 * their graphical widgets on the toolbar's thread with host.Ui, the active popup is taken from
 * WebPopupManager, and form geometry, style set names, the registry, cookies and files are read
 * back. Logged captures what the toolbar logs during an action by reading from the length the file
 * had before it, which is how a test sees which resource a click loaded. Tests that change the
 * history file or the cross-thread check restore them in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Controls;
using Infragistics.Win.Misc;
using Microsoft.Win32;
using ToolsCsharp;
using Xunit;

namespace Tests.Toolbar
{
    [Collection("2 toolbar")]
    public class PopupTests
    {
        /// <summary>
        /// The resource query that a click on preferences or reload is expected to log after
        /// "resources/".
        /// </summary>
        const string PREFERENCES = "serviceIE.htm?url=http://127.0.0.1:8642/preferences.htm&";
        /// <summary>
        /// The log is expected next to the assembly that defines Log.
        /// </summary>
        static readonly string log = Path.Combine(Path.GetDirectoryName(typeof(Log).Assembly.Location), "WeldeTor.log");

        static void Click(HostedToolbar host, string id)
        {
            // The click runs through host.Ui, so it happens on the toolbar's thread as a user
            // click would.
            host.Ui(() => ((IButtonControl)host.toolbar.widgetFactory.getWidgetById(id).getGraphicalWidget()).PerformClick());
        }

        static UltraButton Graphic(HostedToolbar host, string id)
        {
            return (UltraButton)host.toolbar.widgetFactory.getWidgetById(id).getGraphicalWidget();
        }

        /// <summary>What the toolbar logged while act ran.</summary>
        static string Logged(Action act)
        {
            // The length is read before the action, so only what the action wrote is returned; the
            // shared read mode lets the logger keep the file open.
            long from = new FileInfo(log).Length;
            act();
            using (FileStream f = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                f.Seek(from, SeekOrigin.Begin);
                return new StreamReader(f).ReadToEnd();
            }
        }

        [Fact]
        public void T7_a_popup_action_shows_the_page_borderless_under_its_pushed_button()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                WeldeTor.Toolbar tb = host.toolbar;
                Click(host, "popup");
                WebPopup popup = WebPopupManager.instance().getActiveWebPopup();
                Assert.NotNull(popup);
                host.Ui(() =>
                {
                    Form form = popup.getPopup();
                    Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                    // The popup must be 300 by 400 with its top one pixel above the toolbar's
                    // bottom, so it overlaps that edge; its left is taken from the form itself and
                    // checked on the next lines.
                    Assert.Equal(new System.Drawing.Rectangle(form.Left, tb.getBottom() - 1, 300, 400), form.Bounds);
                    Control button = Graphic(host, "popup");
                    // Placement is only checked loosely here: the button's left edge on screen
                    // must fall within the popup's horizontal span.
                    Assert.InRange(button.RectangleToScreen(button.ClientRectangle).Left, form.Left, form.Right);
                    // OngletIconBg is the pushed style set, and ButtonIconBg after the second
                    // click is the released one.
                    Assert.Equal("OngletIconBg", Graphic(host, "popup").StyleSetName);
                });
                // A second click on the toolbar's button closes the popup and does not open it again.
                Click(host, "popup");
                Assert.False(host.Ui(() => popup.getPopup().Visible));
                Assert.Equal("ButtonIconBg", host.Ui(() => Graphic(host, "popup").StyleSetName));

                string logged = Logged(() => Click(host, "preferences"));
                WebPopup preferences = WebPopupManager.instance().getActiveWebPopup();
                // The log shows that the preferences page was loaded from the local resources with
                // the expected query.
                Assert.Contains("resources/" + PREFERENCES, logged);
                Assert.Equal(FormBorderStyle.None, host.Ui(() => preferences.getPopup().FormBorderStyle));
                // The preferences popup must sit at the same height as the first one, one pixel
                // over the toolbar's bottom.
                Assert.Equal(host.Ui(() => tb.getBottom() - 1), host.Ui(() => preferences.getPopup().Top));
                Assert.Equal("OngletIconBg", host.Ui(() => Graphic(host, "preferences").StyleSetName));
                host.Ui(() => preferences.hide());
            }
        }

        [Fact]
        public void T11_the_browser_actions_of_the_settings_buttons_have_their_effect()
        {
            // The start page value under this key is read back to see the effects of home and
            // uninstall.
            const string main = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main";
            string history = Controls.Browser.GetInstance().getRepositoryPath() + "history.hst";
            // The history text is kept, or null when the file is absent, so finally can put back
            // what was there.
            string kept = File.Exists(history) ? File.ReadAllText(history) : null;
            using (HostedToolbar host = new HostedToolbar())
            {
                try
                {
                    WeldeTor.Toolbar tb = host.toolbar;
                    Click(host, "home");
                    Assert.Equal("http://127.0.0.1:8642/", Registry.GetValue(main, "Start Page", null));

                    // The click is posted with BeginInvoke, so the test thread carries on and can
                    // look for the about box while it is open.
                    host.window.BeginInvoke((Action)(() => ((IButtonControl)Graphic(host, "about")).PerformClick()));
                    HostedToolbar.WaitFor(() => Application.OpenForms.OfType<Form>().Any(f => f.Name == "about"));
                    Form about = Application.OpenForms.OfType<Form>().First(f => f.Name == "about");
                    // The texts of the panel's children are compared in order; the first is the
                    // picture box, whose text is empty.
                    string[] texts = (string[])about.Invoke((Func<string[]>)(() => about.Controls[0].Controls.OfType<Control>().Select(c => c.Text).ToArray()));
                    Assert.Equal(new[] { "", "Barre du portail", "1.0.0", "Copyright 2010", "Tous droits réservés.", "127.0.0.1:8642", "OK" }, texts);
                    Assert.Equal("À propos", about.Invoke((Func<string>)(() => about.Text)));
                    Assert.NotNull(about.Invoke((Func<object>)(() => ((PictureBox)about.Controls[0].Controls[0]).Image)));
                    // The link closes the box and opens the home page.
                    var navigations = HostedToolbar.Navigations(() => about.Invoke((Action)(() =>
                    {
                        LinkLabel link = about.Controls[0].Controls.OfType<LinkLabel>().Single();
                        // OnLinkClicked is not public, so reflection raises the link's click with
                        // its first link, as a user's click would.
                        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    })));
                    Assert.Contains(navigations, n => n.StartsWith("NAVIGATE url=http://127.0.0.1:8642/ target=_blank"));
                    HostedToolbar.WaitFor(() => !Application.OpenForms.OfType<Form>().Any(f => f.Name == "about"));
                    Assert.DoesNotContain(Application.OpenForms.OfType<Form>(), f => f.Name == "about");

                    string logged = Logged(() => Click(host, "reload"));
                    Assert.Contains("resources/" + PREFERENCES, logged);
                    WebPopup preferences = WebPopupManager.instance().getActiveWebPopup();
                    Assert.True(host.Ui(() => preferences.getPopup().Visible), "preferences shown");
                    host.Ui(() => preferences.hide());

                    // A PORTAL_SESSION cookie is set first so that the cookie button has one to
                    // clear; an empty string read back means it is gone.
                    SystemTools.setCookie(new System.Net.Cookie("PORTAL_SESSION", "t11", "/", "127.0.0.1"));
                    Click(host, "cookie");
                    Assert.Equal("", SystemTools.getUriCookieContainer("http://127.0.0.1:8642/", "PORTAL_SESSION"));

                    UltraButton mail = Graphic(host, "mail");
                    // The flash thread may not touch the button, as Windows Forms checks under a debugger.
                    Control.CheckForIllegalCrossThreadCalls = true;
                    Click(host, "flash");
                    // Each wait allows two seconds, to see the mail button lit, unlit and lit
                    // again, which proves a repeating flash rather than a single highlight;
                    // stopFlash ends it before the next steps.
                    HostedToolbar.WaitFor(() => host.Ui(() => mail.Appearance == mail.HotTrackAppearance), 2000);
                    Assert.True(host.Ui(() => mail.Appearance == mail.HotTrackAppearance), "flash on");
                    HostedToolbar.WaitFor(() => host.Ui(() => mail.Appearance != mail.HotTrackAppearance), 2000);
                    Assert.True(host.Ui(() => mail.Appearance != mail.HotTrackAppearance), "flash off");
                    HostedToolbar.WaitFor(() => host.Ui(() => mail.Appearance == mail.HotTrackAppearance), 2000);
                    Assert.True(host.Ui(() => mail.Appearance == mail.HotTrackAppearance), "flash on again");
                    ((Controls.Button)tb.widgetFactory.getWidgetById("mail")).stopFlash();

                    // A history file is written so that uninstall has one to remove; the start
                    // page value must be gone as well.
                    File.WriteAllText(history, kept ?? "");
                    Click(host, "uninstall");
                    Assert.False(File.Exists(history));
                    Assert.Null(Registry.GetValue(main, "Start Page", null));
                }
                finally
                {
                    // CheckForIllegalCrossThreadCalls is a static that applies to the whole
                    // process, so it is reset even when an assertion fails.
                    Control.CheckForIllegalCrossThreadCalls = false;
                    if (kept != null)
                        File.WriteAllText(history, kept);
                }
            }
        }

        [Fact]
        public void A_popup_action_of_a_window_shows_while_another_window_is_the_selected_one()
        {
            using (HostedToolbar first = new HostedToolbar())
            {
                // The mail click happens first in the first window, and then a second window
                // opens, so the popup below is shown while the first window is not the selected
                // one.
                Click(first, "mail");
                using (HostedToolbar second = new HostedToolbar())
                {
                    // What a drop-down item's showWithPost action runs in the first window.
                    WebPopup popup = (WebPopup)first.toolbar.widgetFactory.createWebPopup();
                    first.Ui(() => { popup.setGeometry(0, 0, 300, 400); popup.showWithPost("http://127.0.0.1:8642/popup.htm", "", true); });
                    Assert.True(first.Ui(() => popup.getPopup().Visible));
                    first.Ui(() => popup.hide());
                }
            }
        }

        /// <summary>Left of a popup shown by the button of that id, read as if it were in the given context.</summary>
        static int PlacedLeft(HostedToolbar host, WebPopup popup, string id, string context)
        {
            return host.Ui(() =>
            {
                // The button is selected and its context swapped only around the show call, then
                // restored, so placement is computed as if the button sat in that context while
                // the widget keeps its own.
                Controls.Button button = (Controls.Button)host.toolbar.widgetFactory.getWidgetById(id);
                string was = button.Context;
                host.toolbar.getFocus();
                host.toolbar.selectedButton = button;
                button.Context = context;
                popup.setGeometry(0, 0, 300, 400);
                popup.show("about:blank", true);
                button.Context = was;
                // The left is read before hiding, so the value is the one placement set.
                int left = popup.getPopup().Left;
                popup.hide();
                return left;
            });
        }

        [Fact]
        public void Auto_placement_follows_the_button_left_of_inside_or_right_of_its_panel()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                WeldeTor.Toolbar tb = host.toolbar;
                WebPopup popup = (WebPopup)tb.widgetFactory.createWebPopup();
                Widget inside = tb.widgetFactory.getWidgetById("popup"), left = tb.widgetFactory.getWidgetById("mail");
                // The panel's left edge on screen is the toolbar's left plus the panel's offset
                // within it.
                int leftLimit = host.Ui(() => tb.getLeft() + tb.orangeServicesPanel.Location.X);
                int toolbarRight = host.Ui(() => tb.getLeft() + tb.Width);
                // Inside its panel, near its left edge, the popup starts 7px in from that edge.
                Assert.Equal(leftLimit + 7, PlacedLeft(host, popup, "mail", "services"));
                // A button left of its panel has the popup under it.
                Assert.Equal(host.Ui(() => left.getLeft()), PlacedLeft(host, popup, "mail", "settings"));
                // Right of its panel: right-aligned on the button, moved by half the gap to the toolbar's right.
                int bl = host.Ui(() => inside.getLeft()), bw = host.Ui(() => inside.getWidth());
                // Take a button at 500 that is 40 wide and a toolbar ending at 1000: 500 - 300 +
                // 40 = 240 puts the popup's right edge on the button's right edge, and half of the
                // 460 gap, 230, moves it to 470.
                Assert.Equal(bl - 300 + bw + (toolbarRight - bl - bw) / 2, PlacedLeft(host, popup, "popup", "services"));
            }
        }

        [Fact]
        public void The_popup_hides_on_a_foreign_foreground_window_or_a_toolbar_click_only_while_shown()
        {
            using (HostedToolbar host = new HostedToolbar())
            {
                WeldeTor.Toolbar tb = host.toolbar;
                WebPopup popup = null;
                Form owned = null;
                // What the toolbar logged meanwhile, the spy's checks among it, tells why the popup hid if it did.
                string logged = Logged(() =>
                {
                    Click(host, "popup");
                    popup = WebPopupManager.instance().getActiveWebPopup();
                    // The pauses let the popup's foreground checks run, first with the popup
                    // active and then with the owned window active, before visibility is read.
                    Thread.Sleep(400);
                    // A window the popup owns keeps it open.
                    owned = host.Ui(() => { Form f = new Form { Owner = popup.getPopup(), ShowInTaskbar = false }; f.Show(); f.Activate(); return f; });
                    Thread.Sleep(600);
                });
                // The owned window must really be in the foreground, or its keeping the popup open
                // would prove nothing.
                Assert.Equal(host.Ui(() => (int)owned.Handle), SystemTools.GetForegroundWindow());
                Assert.True(host.Ui(() => popup.getPopup().Visible), logged);
                host.Ui(() => owned.Close());
                // Any other window hides it.
                Form other = host.Ui(() => { Form f = new Form { ShowInTaskbar = false }; f.Show(); f.Activate(); return f; });
                // The popup hides asynchronously once another window takes the foreground, so the
                // test waits up to two seconds before the assertion.
                HostedToolbar.WaitFor(() => !host.Ui(() => popup.getPopup().Visible), 2000);
                Assert.False(host.Ui(() => popup.getPopup().Visible));
                host.Ui(() => other.Close());

                // A toolbar click hides the shown popup and releases its button; a second one, with no popup shown, leaves the selection.
                Click(host, "popup");
                // toolbarClick is called directly on the toolbar's thread just after the button
                // opened the popup.
                host.Ui(() => popup.toolbarClick());
                Assert.False(host.Ui(() => popup.getPopup().Visible));
                Assert.Null(tb.selectedButton);
                Controls.Button mail = (Controls.Button)tb.widgetFactory.getWidgetById("mail");
                // The selection is set and toolbarClick is called in one call on the toolbar's
                // thread, so nothing can change the selection in between.
                host.Ui(() => { tb.selectedButton = mail; popup.toolbarClick(); });
                Assert.Same(mail, tb.selectedButton);
                host.Ui(() => tb.selectedButton = null);
            }
        }
    }
}
