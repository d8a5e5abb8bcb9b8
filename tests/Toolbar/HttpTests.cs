/*
 * Drives the browser's HTTP request path end to end. Each test hosts a toolbar, starts a local
 * server (the Portal child process or an in-process HttpListener), locks the browser and calls
 * httpRequest with a wrapper from ControllerHttp. It then waits until the browser unlocks, which
 * is how a finished request is reported. Results are read from the repository description, the
 * request lines the server prints and the toolbar log past a recorded length. Shared state that a
 * test changes (the repository file, the credentials store, http_proxy and the default proxy) is
 * put back in finally blocks, and the shared collection keeps these tests from running in parallel
 * with the other toolbar tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ControllersWrapper;
using ToolbarControllerWrapper;
using Xunit;

namespace Tests.Toolbar
{
    /// <summary>
    /// The update request and the cookie watch against the portal stand-in, started on a free port
    /// of 127.0.0.1 with a folder holding a newer description (toolbar.xml) and the repository's
    /// own (same.xml).
    /// </summary>
    [Collection("2 toolbar")]
    public class HttpTests
    {
        /// <summary>
        /// Every path is built from the test output folder: the description the browser replaces on
        /// update, and the log that Refreshed scans for the toolbar's messages.
        /// </summary>
        static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Repository = Path.Combine(Here, "repository", "toolbar.xml");
        static readonly string LogFile = Path.Combine(Here, "WeldeTor.log");

        [Fact]
        public void T9_a_newer_description_from_the_update_url_is_kept_in_the_repository()
        {
            using (new HostedToolbar())
            using (Portal portal = new Portal())
            {
                // The original bytes are kept so that the finally block restores the description
                // even when the update or an assertion fails, because later tests and each Portal
                // constructor read this file.
                byte[] original = File.ReadAllBytes(Repository);
                try
                {
                    Request(portal.Url + "toolbar.xml");
                    // The browser deletes the description before it moves the new one in its place.
                    HostedToolbar.WaitFor(() => { try { return File.ReadAllText(Repository) == portal.Newer; } catch (IOException) { return false; } });
                    // The portal's log line shows that the content came over HTTP, and the missing
                    // .new file shows that the downloaded copy was moved into place rather than
                    // left beside it.
                    Assert.Equal(portal.Newer, File.ReadAllText(Repository));
                    Assert.Contains("GET /toolbar.xml 200", portal.Lines);
                    Assert.False(File.Exists(Repository + ".new"));
                }
                finally
                {
                    File.WriteAllBytes(Repository, original);
                }
            }
        }

        [Fact]
        public void T10_the_portal_session_cookie_makes_the_controller_refresh_the_views()
        {
            using (new HostedToolbar())
            using (Portal portal = new Portal())
            {
                // Each pass records the log length first, so Refreshed looks only at lines written
                // after that path was requested and a refresh from the first pass cannot satisfy
                // the second.
                foreach (string path in new[] { "login", "logout" })
                {
                    long from = new FileInfo(LogFile).Length;
                    Request(portal.Url + path);
                    HostedToolbar.WaitFor(() => Refreshed(from));
                    // The check runs again inside the assertion because the wait only waits, so a
                    // miss fails with the path's name.
                    Assert.True(Refreshed(from), path + " did not refresh the views");
                }
            }
        }

        /// <summary>
        /// Each is reported (the request unlocks the browser) and leaves the repository untouched.
        /// </summary>
        [Fact]
        public void Errors_and_an_unchanged_description_leave_the_repository_as_it_was()
        {
            using (new HostedToolbar())
            using (Portal portal = new Portal())
            {
                // Binding port 0 and then stopping the listener leaves a loopback port with
                // nothing listening, so a request to it is refused at connect.
                TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                string refused = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/toolbar.xml";
                closed.Stop();
                // The last-write time is the evidence: any write to the repository, even of
                // identical content, would move it, so the same.xml case proves that an unchanged
                // description is not rewritten.
                DateTime written = File.GetLastWriteTimeUtc(Repository);
                foreach (string url in new[] { portal.Url + "missing.xml", refused, portal.Url + "same.xml" })
                {
                    // The three cases are a 404 from the portal, a refused connection and a 200
                    // whose body equals the repository; each must still unlock the browser within
                    // Request's timeout.
                    Assert.True(Request(url), url + " was not reported");
                    // The pause gives any late write a chance to land before the time is compared,
                    // because the unlock alone does not show that nothing follows it.
                    Thread.Sleep(300);
                    Assert.Equal(written, File.GetLastWriteTimeUtc(Repository));
                    Assert.False(File.Exists(Repository + ".new"), url);
                }
                Assert.Contains("GET /missing.xml 404", portal.Lines);
                Assert.Contains("GET /same.xml 200", portal.Lines);
            }
        }

        [Fact]
        public void A_proxy_asking_for_credentials_brings_the_prompt_and_the_request_goes_through()
        {
            // A saved credentials store would answer the proxy without a prompt, so it is moved
            // aside for the test and moved back in finally.
            string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".credentials-store");
            // The process-wide default proxy and http_proxy are saved because both are replaced
            // below and would otherwise steer every later request through this portal.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            string httpProxy = Environment.GetEnvironmentVariable("http_proxy");
            using (new HostedToolbar())
            using (Portal portal = new Portal())
            {
                // Where UserProfile is unset, it is filled from HOME so that code reading the
                // variable finds a profile folder.
                if (Environment.GetEnvironmentVariable("UserProfile") == null)
                    Environment.SetEnvironmentVariable("UserProfile", Environment.GetEnvironmentVariable("HOME"));
                if (File.Exists(store)) File.Move(store, store + ".test");
                try
                {
                    // As the README's run: the default proxy from http_proxy, which leaves out loopback names, and
                    // this machine's name, which it doesn't, so the request goes through the proxy, which answers it itself.
                    Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + portal.Port + "/");
                    WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                    // Uri lower-cases the host in AbsoluteUri, so this string matches the
                    // absolute-form request line that the portal prints when it acts as the proxy.
                    string url = new Uri("http://" + Dns.GetHostName() + ":" + portal.Port + "/same.xml").AbsoluteUri;
                    // Request is not used here because the test must drive the prompt while the
                    // request is still pending; the lock still comes first so that the unlock
                    // marks completion.
                    Controls.Browser.GetInstance().@lock();
                    Controls.Browser.GetInstance().httpRequest(url, ControllerHttp(), false, "");
                    Form prompt = null;
                    // The dialog is found by its form name among the open forms; the longer
                    // timeout covers the 407 round trip before the prompt appears.
                    HostedToolbar.WaitFor(() => (prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "CredentialsDialog")) != null, 20000);
                    Assert.NotNull(prompt);
                    // The fields are filled and OK is clicked on the dialog's own thread through
                    // Invoke, and save is cleared so the test writes no stored login.
                    prompt.Invoke((Action)(() =>
                    {
                        prompt.Controls["name"].Text = "user";
                        prompt.Controls["password"].Text = "password";
                        ((CheckBox)prompt.Controls["save"]).Checked = false;
                        ((Button)prompt.Controls["ok"]).PerformClick();
                    }));
                    HostedToolbar.WaitFor(() => portal.Lines.Contains("GET " + url + " 200"), 20000);
                    // The first line must be the 407 challenge, which shows the prompt was raised
                    // by the proxy's demand and the retry with credentials then got the 200.
                    Assert.Equal("GET " + url + " 407", portal.Lines.First());
                    Assert.Contains("GET " + url + " 200", portal.Lines);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                    Environment.SetEnvironmentVariable("http_proxy", httpProxy);
                    if (File.Exists(store + ".test")) File.Move(store + ".test", store);
                }
            }
        }

        [Fact]
        public void A_cookie_from_one_answer_is_sent_with_the_next_request()
        {
            using (new HostedToolbar())
            using (HttpListener site = new HttpListener())
            {
                string url = Listen(site);
                string sent = null;
                // The thread answers exactly two requests. The first sets TEST_COOKIE, and the
                // second records the Cookie header, or an empty string when none was sent, so the
                // wait below ends either way. Being a background thread, it cannot keep the
                // process alive.
                new Thread(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext c = site.GetContext();
                        if (i == 0) c.Response.AppendHeader("Set-Cookie", "TEST_COOKIE=42; path=/");
                        else sent = c.Request.Headers["Cookie"] ?? "";
                        c.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                Request(url + "first");
                Request(url + "second");
                HostedToolbar.WaitFor(() => sent != null);
                Assert.Contains("TEST_COOKIE=42", sent);
            }
        }

        /// <summary>
        /// Each is reported and unlocks the browser: a url that can't be requested, and a post to a site
        /// that asks for credentials at every attempt (the stored login is offered without a prompt).
        /// </summary>
        [Fact]
        public void A_bad_url_and_refused_credentials_are_reported_and_a_post_sends_its_parameters()
        {
            string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".credentials-store");
            using (new HostedToolbar())
            using (HttpListener site = new HttpListener())
            {
                string url = Listen(site);
                List<string> received = new List<string>();
                // Every request is recorded as its method and body and refused with 401, so no
                // attempt succeeds and the browser must give up on its own.
                new Thread(() =>
                {
                    while (true)
                    {
                        HttpListenerContext c = site.GetContext();
                        lock (received) received.Add(c.Request.HttpMethod + " " + new StreamReader(c.Request.InputStream).ReadToEnd());
                        c.Response.StatusCode = 401;
                        c.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                if (File.Exists(store)) File.Move(store, store + ".test");
                try
                {
                    // A login is saved through the dialog itself with Persist set, so the browser
                    // finds a stored credential and retries with it instead of prompting.
                    CredentialsDialog stored = new CredentialsDialog("Barre d'outils Orange", "", "") { Persist = true };
                    stored.Show("user", "wrong", true);
                    stored.Confirm(true);

                    // The unclosed bracket makes the URL unparsable; Request returns true only if
                    // the browser still unlocks.
                    Assert.True(Request("http://[bad/toolbar.xml"), "a bad url was not reported");
                    Controls.Browser browser = Controls.Browser.GetInstance();
                    browser.@lock();
                    browser.httpRequest(url, ControllerHttp(), true, "q=meteo");
                    HostedToolbar.WaitFor(() => !browser.isLocked, 20000);
                    Assert.False(browser.isLocked, "refused credentials were not reported");
                    // Five identical posts show that the body went with every attempt and pin the
                    // number of attempts before the browser reports failure.
                    Assert.Equal(Enumerable.Repeat("POST q=meteo", 5), received);
                }
                finally
                {
                    // The store this test wrote is deleted before any saved one is moved back over
                    // it.
                    File.Delete(store);
                    if (File.Exists(store + ".test")) File.Move(store + ".test", store);
                }
            }
        }

        /// <summary>
        /// Starts the site on a free port of 127.0.0.1; its url.
        /// </summary>
        static string Listen(HttpListener site)
        {
            // Port 0 lets the system pick a free loopback port; the probe is stopped so that the
            // HttpListener can take the port through the prefix, which needs the trailing slash.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            site.Prefixes.Add(url);
            site.Start();
            return url;
        }

        /// <summary>
        /// Runs a request through the browser as the controller does and waits for its report.
        /// </summary>
        static bool Request(string url)
        {
            Controls.Browser browser = Controls.Browser.GetInstance();
            // The lock must come first: the browser unlocks when it reports, so isLocked turning
            // false is the completion signal, and the result is true only if that happens within
            // ten seconds.
            browser.@lock();
            browser.httpRequest(url, ControllerHttp(), false, "");
            HostedToolbar.WaitFor(() => !browser.isLocked, 10000);
            return !browser.isLocked;
        }

        /// <summary>
        /// A wrapper whose answers reach the controller, made as the controller makes its own.
        /// </summary>
        static CHttpWrapper ControllerHttp()
        {
            // The controller's toolbar wrapper is pinned with a GCHandle, and that handle's value
            // is written into unmanaged memory whose address is what the wrapper constructor
            // receives.
            IntPtr handle = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(handle, GCHandle.ToIntPtr(GCHandle.Alloc(CToolbarWrapper.instance())));
            // The emitted IL only loads that address and calls CHttpWrapper's first constructor,
            // so the pointer reaches it without a C# call site for that constructor.
            DynamicMethod make = new DynamicMethod("make", typeof(CHttpWrapper), new[] { typeof(IntPtr) }, typeof(HttpTests).Module);
            ILGenerator il = make.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Newobj, typeof(CHttpWrapper).GetConstructors()[0]);
            il.Emit(OpCodes.Ret);
            return (CHttpWrapper)make.Invoke(null, new object[] { handle });
        }

        /// <summary>
        /// The log since <paramref name="from"/> tells of a cookie change followed by a refresh.
        /// </summary>
        static bool Refreshed(long from)
        {
            // FileShare.ReadWrite allows the read while the toolbar keeps the log open for
            // writing.
            using (FileStream f = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                f.Seek(from, SeekOrigin.Begin);
                string log = new StreamReader(f).ReadToEnd();
                int change = log.IndexOf("CookieManager : Cookie Change : PORTAL_SESSION");
                // The refresh must come after the cookie change: the second search starts at the
                // change's index, so any hit lies at or after it.
                return change >= 0 && log.IndexOf("WidgetFactory::globalRefresh", change) > 0;
            }
        }

        /// <summary>
        /// Runs the portal executable under mono on a free port, serving a temporary folder that
        /// holds both descriptions, and collects its stdout.
        /// </summary>
        sealed class Portal : IDisposable
        {
            public readonly int Port;
            public readonly string Url, Newer;
            public readonly List<string> Lines = new List<string>();
            /// <summary>
            /// A GUID in the folder name keeps each Portal's files apart, so Dispose can delete the
            /// whole tree.
            /// </summary>
            readonly string folder = Path.Combine(Path.GetTempPath(), "portal" + Guid.NewGuid().ToString("N"));
            readonly Process process;

            public Portal()
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                Port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                Url = "http://127.0.0.1:" + Port + "/";
                Directory.CreateDirectory(folder);
                string description = File.ReadAllText(Repository);
                File.WriteAllText(Path.Combine(folder, "same.xml"), description);
                // Newer is the repository description with its update URL pointed at this portal
                // and the Mail caption replaced, so its content always differs from same.xml.
                Newer = description.Replace("http://127.0.0.1:8642/toolbar.xml", Url + "toolbar.xml").Replace("caption=\"Mail\"", "caption=\"Courrier\"");
                File.WriteAllText(Path.Combine(folder, "toolbar.xml"), Newer);
                // The portal gets the newer description's path and the folder to serve as its two
                // arguments.
                ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.GetFullPath(Path.Combine(Here, "..", "..", "..", "..", "stubs", "portal", "bin", "Debug", "net48", "portal.exe"))
                    + "\" \"" + Path.Combine(folder, "toolbar.xml") + "\" \"" + folder + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                process = Process.Start(info);
                ManualResetEvent listening = new ManualResetEvent(false);
                // A line starting with "portal listening" signals readiness, and every other
                // non-null line is a request line; output arrives on another thread, so lines are
                // added under a lock.
                process.OutputDataReceived += (s, e) =>
                {
                    if (e.Data == null) return;
                    if (e.Data.StartsWith("portal listening")) listening.Set();
                    else lock (Lines) Lines.Add(e.Data);
                };
                process.BeginOutputReadLine();
                // The constructor blocks for up to ten seconds, so a test never sends requests
                // before the server accepts them.
                Assert.True(listening.WaitOne(10000), "the portal did not start");
            }

            public void Dispose()
            {
                // Kill throws InvalidOperationException when the process has already exited; it is
                // caught so the folder is still deleted.
                try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
                Directory.Delete(folder, true);
            }
        }
    }
}
