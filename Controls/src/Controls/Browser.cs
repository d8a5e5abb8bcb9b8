using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ControllersWrapper;
using ManagedInterface;
using ToolsCsharp;
using WeldeTor;

namespace Controls
{
    /// <summary>
    /// The browser as the toolbar core sees it: one per process, holding the toolbar of each view
    /// and the runtime folders beside WeldeTor.dll.
    /// </summary>
    public class Browser : CSharpIBrowser
    {
        private static Browser _instance = new Browser();

        private const string BROWSER_VERSION = "7.0.0";
        private const string MAIN_KEY = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main";
        private const string START_PAGE = "Start Page";
        private const string NEW_REPOSITORY = "toolbar.xml.new";
        /// <summary>
        /// The preferences page is the one the description's showPreferences action names.
        /// </summary>
        private const string PREFERENCES_URL = "//*[@action='showPreferences']/@url";

        public string SEARCH_STRING = "";
        public bool isLocked = false;
        public bool needAuthent = false;
        public Dictionary<int, Toolbar> toolbarsDictionary = new Dictionary<int, Toolbar>();

        private int currentViewID;
        private string _path = Path.GetDirectoryName(typeof(Browser).Assembly.Location);
        private Dictionary<string, CookieManager> _cookieManagers = new Dictionary<string, CookieManager>();

        private delegate void _displayAbout(string title, string copyright, string copyrightDescription, string toolbarName, string homeUrl, string homeUrlDisplay, string icon, string version);
        private delegate void _loadPreferences();

        private Browser()
        {
        }

        public static Browser GetInstance()
        {
            return _instance;
        }

        public void addToolbar(Toolbar toolbar, int viewID)
        {
            toolbarsDictionary[viewID] = toolbar;
        }

        public void setCurrentViewID(int viewID)
        {
            currentViewID = viewID;
        }

        public Toolbar getToolbar(int viewId)
        {
            Toolbar toolbar;
            toolbarsDictionary.TryGetValue(viewId, out toolbar);
            return toolbar;
        }

        public Toolbar getSelectedToolbar()
        {
            return getToolbar(currentViewID);
        }

        public string getBrowserVersion()
        {
            return BROWSER_VERSION;
        }

        public string getRepositoryPath()
        {
            return Path.Combine(_path, "repository") + Path.DirectorySeparatorChar;
        }

        public string getResourcesPath()
        {
            return Path.Combine(_path, "resources") + Path.DirectorySeparatorChar;
        }

        public string getStylesPath()
        {
            return Path.Combine(_path, "styles") + Path.DirectorySeparatorChar;
        }

        public string getUpdateFilePath()
        {
            return Path.Combine(_path, "update") + Path.DirectorySeparatorChar;
        }

        #region CSharpIBrowser

        public void navigateWithPost(string url, string target, string postData)
        {
            getSelectedToolbar().NavigateUrlPostData(url, postData, target);
        }

        public void navigate(string url, string target)
        {
            getSelectedToolbar().NavigateUrl(url, target);
        }

        public void navigateWithPostViewID(string url, string target, string postData, int viewID)
        {
            getToolbar(viewID).NavigateUrlPostDataViewID(url, postData, target, viewID);
        }

        public void navigateViewID(string url, string target, int viewID)
        {
            getToolbar(viewID).NavigateUrlViewID(url, target, viewID);
        }

        public void setHomePage(string url)
        {
            Log.logMessage("INOUT", "Browser::setHomePage: url[" + url + "]");
            Registry.SetValue(MAIN_KEY, START_PAGE, url);
        }

        public void displayAbout(string title, string copyright, string copyrightDescription, string toolbarName, string homeUrl, string homeUrlDisplay, string icon, string version)
        {
            Toolbar toolbar = getSelectedToolbar();
            if (toolbar != null && toolbar.needInvoke())
            {
                toolbar.Invoke(new _displayAbout(displayAbout), new object[] { title, copyright, copyrightDescription, toolbarName, homeUrl, homeUrlDisplay, icon, version });
                return;
            }
            Form about = new Form();
            about.Name = "about";
            about.Text = title;
            about.FormBorderStyle = FormBorderStyle.FixedDialog;
            about.MaximizeBox = false;
            about.MinimizeBox = false;
            about.ShowInTaskbar = false;
            about.StartPosition = FormStartPosition.CenterScreen;
            about.AutoSize = true;
            about.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.AutoSize = true;
            panel.Padding = new Padding(10);
            try
            {
                // The icon is a file of the resources folder, or a full path.
                PictureBox picture = new PictureBox();
                picture.SizeMode = PictureBoxSizeMode.AutoSize;
                picture.Image = Image.FromFile(Path.Combine(getResourcesPath(), icon));
                panel.Controls.Add(picture);
            }
            catch (Exception e)
            {
                Log.logException("Browser::displayAbout: icon[" + icon + "]", e);
            }
            foreach (string text in new string[] { toolbarName, version, copyright, copyrightDescription })
            {
                Label label = new Label();
                label.AutoSize = true;
                label.MaximumSize = new Size(400, 0);
                label.Text = text;
                panel.Controls.Add(label);
            }
            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.Text = homeUrlDisplay;
            link.LinkClicked += delegate { about.Close(); navigate(homeUrl, "_blank"); };
            panel.Controls.Add(link);
            System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            panel.Controls.Add(ok);
            about.AcceptButton = ok;
            about.Controls.Add(panel);
            about.ShowDialog(toolbar);
            about.Dispose();
        }

        public void LoadPreferences()
        {
            Toolbar toolbar = getSelectedToolbar();
            if (toolbar.needInvoke())
            {
                toolbar.Invoke(new _loadPreferences(LoadPreferences), null);
                return;
            }
            // showPreferences opens resources/serviceIE.htm with the page as its url parameter.
            toolbar.widgetFactory.getWebPopup().showPreferences(new System.Xml.XPath.XPathDocument(getRepositoryPath() + "toolbar.xml").CreateNavigator().SelectSingleNode(PREFERENCES_URL).Value, "", true, currentViewID);
        }

        public void httpRequest(string url, CHttpWrapper http, bool isPost, string @params)
        {
            new AssyncRequest().httpRequest(url, http, isPost, @params);
        }

        public int getCurrentViewId()
        {
            return currentViewID;
        }

        public void @lock()
        {
            isLocked = true;
        }

        public void unlock()
        {
            isLocked = false;
        }

        public void setCookieListener(CookieListenerWrapper l, string domain, string name)
        {
            unsetCookieListener(domain, name);
            CookieManager manager = new CookieManager(l, getDomain(domain), name);
            manager.startlistener();
            lock (_cookieManagers)
            {
                _cookieManagers[domain + "|" + name] = manager;
            }
        }

        public void unsetCookieListener(string domain, string name)
        {
            CookieManager manager;
            lock (_cookieManagers)
            {
                if (_cookieManagers.TryGetValue(domain + "|" + name, out manager))
                {
                    _cookieManagers.Remove(domain + "|" + name);
                    manager.StopListener();
                }
            }
        }

        /// <summary>
        /// Copies the downloaded description into the repository as toolbar.xml.new.
        /// </summary>
        public bool copyRepository(string sourcePath)
        {
            try
            {
                File.Copy(sourcePath, getRepositoryPath() + NEW_REPOSITORY, true);
                return true;
            }
            catch (Exception e)
            {
                Log.logException("Browser::copyRepository: path[" + sourcePath + "]", e);
                return false;
            }
        }

        /// <summary>
        /// Replaces the repository's file of that name with toolbar.xml.new.
        /// </summary>
        public bool renameRepository(string fileName)
        {
            try
            {
                File.Delete(getRepositoryPath() + fileName);
                File.Move(getRepositoryPath() + NEW_REPOSITORY, getRepositoryPath() + fileName);
                return true;
            }
            catch (Exception e)
            {
                Log.logException("Browser::renameRepository: fileName[" + fileName + "]", e);
                return false;
            }
        }

        /// <summary>
        /// Removes the search history and the start page value.
        /// </summary>
        public bool uninstall(string path)
        {
            Log.logMessage("INOUT", "Browser::uninstall: path[" + path + "]");
            try
            {
                File.Delete(getRepositoryPath() + "history.hst");
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MAIN_KEY.Substring(MAIN_KEY.IndexOf('\\') + 1), true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(START_PAGE, false);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.logException("Browser::uninstall", e);
                return false;
            }
        }

        public void deleteCookie(string domain, string name)
        {
            SystemTools.deleteCookie("http://" + getDomain(domain).TrimStart('.'), name);
        }

        public void buttonFlash(string button)
        {
            Button b = getSelectedToolbar().widgetFactory.getWidgetById(button) as Button;
            if (b != null)
            {
                b.startFlash();
            }
        }

        #endregion

        /// <summary>
        /// A cookie's domain may be given as a URL of the site.
        /// </summary>
        private static string getDomain(string domain)
        {
            return domain.Contains("://") ? new Uri(domain).Host : domain;
        }
    }
}
