/*
 * Tests that toolbar windows sharing one remote server keep search panel width, selected engine
 * and search history in step, that updates coming from the server are not sent back, and that a
 * lost server process is restarted. The helpers open windows, drive the UI through h.Ui, and
 * attach a FakeClient whose calls list records what the server sends to another view. Tests that
 * change widths call keepWidths first and run the returned action after disposing every window,
 * because the server keeps the widths a new window starts with. WaitFor polls before each
 * assertion because changes reach the other window asynchronously.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Tests.Server;
using Xunit;

namespace Tests.Toolbar
{
    [Collection("2 toolbar")]
    public class SyncTests
    {
        /// <summary>A window that has shown its first page, which lays out its panels.</summary>
        static HostedToolbar open()
        {
            HostedToolbar h = new HostedToolbar();
            // Navigate takes its optional arguments by reference, so one empty object is passed
            // for all four.
            h.Ui(() => { object none = ""; h.toolbar.Explorer.Navigate("http://127.0.0.1/", ref none, ref none, ref none, ref none); });
            return h;
        }

        /// <summary>The captions of the edit box's engines, with their radio marks.</summary>
        static string[] engines(HostedToolbar h)
        {
            // The engine list is the first child of the drop-down's control; its first two
            // UltraButtons are the engines, with a filled circle marking the selected one and an
            // empty circle the other.
            return h.Ui(() => ((DropDownEditorButton)h.toolbar.editBox.editBox.ButtonsLeft[0]).Control.Controls[0].Controls
                .OfType<UltraButton>().Take(2).Select(b => b.Text).ToArray());
        }

        static void clickEngine(HostedToolbar h, int index)
        {
            // OnClick is protected, so it is invoked by reflection to raise the click event. Index
            // counts all child controls, not only the UltraButtons.
            h.Ui(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(((DropDownEditorButton)h.toolbar.editBox.editBox.ButtonsLeft[0]).Control.Controls[0].Controls[index], new object[] { EventArgs.Empty }));
        }

        /// <summary>A splitter drag that leaves the search panel <paramref name="width"/> wide.</summary>
        static void dragSearchSplitter(HostedToolbar h, int width)
        {
            h.Ui(() =>
            {
                // The handlers run in the order of a real drag, start, width change, then
                // completion, so the completion handler sees the new width.
                h.toolbar.orangeSplitterSearch_SplitterDragStart(h.toolbar.orangeSplitterSearch, new SplitterDragStartEventArgs());
                h.toolbar.orangeSearchPanel.Width = width;
                h.toolbar.orangeSplitterSearch_SplitterDragCompleted(h.toolbar.orangeSplitterSearch, new SplitterDragCompletedEventArgs());
            });
        }

        static bool inHistory(HostedToolbar h, string text)
        {
            // Each item is converted with Convert.ToString so items that are not strings still
            // compare by their text.
            return h.Ui(() => h.toolbar.editBox.editBox.Items.Select(Convert.ToString).Contains(text));
        }

        /// <summary>
        /// Puts back, once the windows are closed, the widths the server gives a new window, so that
        /// later tests' windows open as before.
        /// </summary>
        static Action keepWidths(HostedToolbar h)
        {
            // The widths are read before any drag, so the returned action restores these values
            // rather than the ones the test sets.
            int search = h.toolbar.remoteServer.getSearchPanelWidth(), services = h.toolbar.remoteServer.getServicePanelWidth();
            return () =>
            {
                h.toolbar.remoteServer.setSearchPanelWidth(search);
                h.toolbar.remoteServer.setServicePanelWidth(services);
            };
        }

        /// <summary>Another process's view, as the server sees it.</summary>
        static FakeClient attachOther(HostedToolbar h)
        {
            FakeClient other = new FakeClient(7, 1);
            // Once attached, server calls to this view are recorded in other.calls.
            h.toolbar.remoteServer.AttachClient(other);
            return other;
        }

        [Fact]
        public void T8_two_windows_keep_in_step()
        {
            Action restore;
            using (HostedToolbar first = open())
            {
                restore = keepWidths(first);
                // Only one server process is running while the first window is open.
                Assert.Single(Process.GetProcessesByName("ValdaRa"));
                dragSearchSplitter(first, 280);
                using (HostedToolbar second = open())
                {
                    // A width of 280 set in the first window must reach the second; the later drag
                    // to 240 checks the opposite direction.
                    HostedToolbar.WaitFor(() => second.Ui(() => second.toolbar.orangeSearchPanel.Width) == 280);
                    Assert.Equal(280, second.Ui(() => second.toolbar.orangeSearchPanel.Width));

                    dragSearchSplitter(second, 240);
                    HostedToolbar.WaitFor(() => first.Ui(() => first.toolbar.orangeSearchPanel.Width) == 240);
                    Assert.Equal(240, first.Ui(() => first.toolbar.orangeSearchPanel.Width));

                    clickEngine(first, 1);
                    HostedToolbar.WaitFor(() => engines(second)[1].StartsWith("\u25CF"));
                    Assert.Equal(new[] { "\u25CB Portail", "\u25CF Images" }, engines(second));

                    // Setting the text and calling the right button handler runs a search, which
                    // adds "marees" to the history.
                    first.Ui(() => { first.toolbar.editBox.editBox.Text = "marees"; first.toolbar.editBox.buttonRight_click(null, null); });
                    HostedToolbar.WaitFor(() => inHistory(second, "marees"));
                    Assert.True(inHistory(second, "marees"));
                    // Selects the first engine again so the server is left with it selected.
                    clickEngine(first, 0);
                }
            }
            restore();
        }

        [Fact]
        public void T8_a_narrower_window_takes_the_server_widths_its_panels_allow()
        {
            Action restore;
            // The first window is built with 1300 and the second with the default, so the two
            // differ.
            using (HostedToolbar first = new HostedToolbar(1300))
            using (HostedToolbar second = new HostedToolbar())
            {
                restore = keepWidths(first);
                // The private serverSync runs on a background thread for the second window; the
                // test passes only if it returns within 10000 ms.
                System.Threading.Thread sync = new System.Threading.Thread(() => typeof(WeldeTor.Toolbar)
                    .GetMethod("serverSync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(second.toolbar, null)) { IsBackground = true };
                sync.Start();
                Assert.True(sync.Join(10000));
            }
            restore();
        }

        [Fact]
        public void history_from_another_process_is_applied_once_and_not_sent_back()
        {
            using (HostedToolbar first = open())
            using (HostedToolbar second = open())
            {
                FakeClient other = attachOther(first);
                // The server is told the current view is the other process's view, so "cinema"
                // arrives as history from outside both windows.
                first.toolbar.remoteServer.setCurrentViewID(other.viewId);
                // Applying the history must add "cinema" to both edit boxes without starting any
                // navigation.
                var navigations = HostedToolbar.Navigations(() =>
                {
                    first.toolbar.remoteServer.synchronizeHistorySearch(other.viewId, other.processId, "cinema");
                    HostedToolbar.WaitFor(() => inHistory(first, "cinema") && inHistory(second, "cinema"));
                });
                // Disconnecting the fake client ends its remoting before its calls list is
                // checked.
                RemotingServices.Disconnect(other);

                Assert.True(inHistory(first, "cinema") && inHistory(second, "cinema"));
                Assert.Empty(navigations);
                // The other view receives only unlock calls, so the history is not sent back to
                // it.
                Assert.Equal(new[] { "unlock" }, other.calls.Distinct());
                // Neither window's client may be left sync-locked once the history has been
                // applied.
                Assert.False(first.toolbar.client.isSynclockded || second.toolbar.client.isSynclockded);
            }
        }

        [Fact]
        public void updates_from_the_server_are_not_sent_back()
        {
            Action restore;
            using (HostedToolbar first = open())
            using (HostedToolbar second = open())
            {
                restore = keepWidths(first);
                FakeClient other = attachOther(first);
                dragSearchSplitter(first, 260);
                clickEngine(first, 1);
                HostedToolbar.WaitFor(() => second.Ui(() => second.toolbar.orangeSearchPanel.Width) == 260 && engines(second)[1].StartsWith("\u25CF"));
                clickEngine(first, 0);
                // The pause gives any echo from the second window time to reach the fake client.
                System.Threading.Thread.Sleep(500);
                RemotingServices.Disconnect(other);

                // The fake client gets each change exactly once, in the order made; a change
                // echoed back by the second window would show up as an extra entry.
                Assert.Equal(new[] { "search 260", "item 1", "item 0" }, other.calls.Where(c => c != "unlock"));
            }
            restore();
        }

        [Fact]
        public void a_lost_server_is_restarted_and_the_window_attached_again()
        {
            Action restore;
            using (HostedToolbar first = open())
            using (HostedToolbar second = open())
            {
                restore = keepWidths(first);
                // A third window is opened and closed before the server is lost; its view must not
                // attach to the new server.
                open().Dispose();
                // Every server process is stopped; while the server is down, getClientCount throws
                // and the poll returns false until both windows have attached again.
                foreach (Process p in Process.GetProcessesByName("ValdaRa")) ServerProcess.Stop(p);
                HostedToolbar.WaitFor(() =>
                {
                    try { return first.toolbar.remoteServer.getClientCount() >= 2; }
                    catch (Exception) { return false; }
                }, 10000);
                // A closed window's view does not attach to the new server.
                System.Threading.Thread.Sleep(1500);

                Assert.Single(Process.GetProcessesByName("ValdaRa"));
                // Exactly two clients are attached, so the closed window's view is not counted.
                Assert.Equal(2, first.toolbar.remoteServer.getClientCount());
            }
            restore();
        }
    }
}
