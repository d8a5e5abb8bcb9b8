/*
 * Detects changes to one named cookie for a domain by polling, and reports each change through the
 * listener wrapper's onCookieChange. On each poll it first searches the Cookies folder and its Low
 * subfolder for the newest text file holding a record with that name. If no file has one, it asks
 * SystemTools for a session cookie on the domain's http URL. Results are eight-string arrays
 * compared field by field with the last one seen, and the shared _empty instance marks "no
 * cookie". The three-argument constructor sets the names the search uses and the starting snapshot
 * before startlistener begins polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Net;
using ControllersWrapper;
using ToolsCsharp;

namespace Controls
{
    public class CookieManager
    {
        /// <summary>
        /// Static, so every CookieManager shares this one lock; it serializes cookie-file reads and
        /// getCookieValue across instances.
        /// </summary>
        private static Object _thisLock = new Object();
        /// <summary>
        /// Sentinel for "no cookie found". Methods return this exact instance, and callers test it
        /// with == and != on the reference, so a fresh array of eight empty strings would not count
        /// as empty.
        /// </summary>
        static readonly string[] _empty = { "", "", "", "", "", "", "", "" };
        // Thread flags
        private bool _isThreadRunning;
        // Thread polling the cookie
        private Thread _threadCookieListener;

        // Wrapper
        private CookieListenerWrapper _cookieListenerWrapper;
        // Init to 200 by default
        public int _checkCookieDelay = 200;

        // Path of the cookie file
        private string _pathCookie = "";

        // Real domain of the page (first call)
        private string _domainCookie = "";
        // domain cookie name (second call)
        private string _domainCookieName = "";
        /** Cookie's desired value */
        private string _nameCookieValue = "";
        /// <summary>
        /// Last cookie snapshot that check compares against. The domain constructor seeds it from
        /// the files, so a cookie already on disk does not raise an event on the first poll.
        /// </summary>
        private string[] _oldCookie = _empty;
        /// <summary>
        /// This overload only stores the wrapper and path; the domain, cookie name and snapshot
        /// keep their defaults.
        /// </summary>
        public CookieManager(CookieListenerWrapper cookieListenerWrapper, string pathCookie)
        {
            _cookieListenerWrapper = cookieListenerWrapper;
            _pathCookie = pathCookie;
        }
        /// <summary>
        /// Constructor    
        /// </summary>
        /// <param name="domainCookie"></param>
        /// <param name="nameCookieValue"></param>
        public CookieManager(CookieListenerWrapper cookieListenerWrapper, string domainCookie, string nameCookieValue)
        {
            try
            {
                _cookieListenerWrapper = cookieListenerWrapper;
                string host = "";

                // Strips one leading dot, but only when something follows it: ".example.com" gives
                // "example.com", while "." stays as it is.
                if ((domainCookie.Length > 1) && (domainCookie[0] == '.'))
                {
                    host = domainCookie.Substring(1);
                }
                else
                {
                    host = domainCookie;
                }

                int extPos;

                extPos = host.LastIndexOf('.');

                if (extPos != -1)
                {
                    _domainCookieName = host.Substring(0, extPos);
                }
                else
                {
                    _domainCookieName = host;
                }

                _domainCookie = domainCookie;
                _nameCookieValue = nameCookieValue;
                // _oldCookies used to check if there is any changes to the Cookie.
                _oldCookie = initializeCookiePath();
            }
            catch (Exception e)
            {
                // A failure here, such as a null domainCookie, is only logged, so the object can
                // be left with some fields still at their defaults.
                Log.logException("CookieManager::Constructor ", e);
            }

        }

        /// <summary>
        /// Init path for the cookies
        /// </summary>
        private string[] initializeCookiePath()
        {
            // Returns the newest matching record. As a side effect it points _pathCookie at the
            // file that record came from, or at "" when no file matched.
            string[] retour = _empty;
            try
            {
                string[] detourCookiePath = new string[0];
                string[] lowDetourCookiePath = new string[0];
                // Detour Mode
                try
                {
                    // Matches names like "<anything>@<name>[<anything>.txt", where <name> is
                    // _domainCookieName; in .NET search patterns only * and ? are wildcards, so
                    // '[' is literal. A missing or unreadable folder leaves the array empty and
                    // the search goes on.
                    detourCookiePath = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Cookies), "*@" + _domainCookieName + "[*.txt");
                }
                catch (Exception)
                {
                }
                // Low mode
                try
                {
                    // Priv mode
                    // C:\Users\XXX\AppData\Locallow\Microsoft\Windows\Cookies
                    string lowPath = Environment.GetFolderPath(Environment.SpecialFolder.Cookies) + "/Low";
                    // The Low folder is optional and is searched only when it exists.
                    if (Directory.Exists(lowPath))
                    {
                        lowDetourCookiePath = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Cookies) + "/Low",
                                               "*@" + _domainCookieName + "[*.txt");
                    }
                }
                catch (Exception)
                {
                }

                // Cookie are in both array get them all
                string[] cookiePaths = new string[detourCookiePath.Length + lowDetourCookiePath.Length];
                // Cookies-folder hits come first, then Low-folder hits. Order matters only when
                // two files have the same write time: the earlier file wins, because the test
                // below is strictly greater-than.
                detourCookiePath.CopyTo(cookiePaths, 0);
                lowDetourCookiePath.CopyTo(cookiePaths, detourCookiePath.Length);

                // Find the LastModify cookie in the Cookie array.
                DateTime lastModify = new DateTime();
                string lastModifyPath = "";
                foreach (string path in cookiePaths)
                {
                    DateTime modifyDate = File.GetLastWriteTime(path);
                    // Get the cookie path of the last modified cookie
                    if ((lastModifyPath == "") || (modifyDate > lastModify))
                    {
                        // A file becomes the candidate only if it really holds a record named
                        // _nameCookieValue. lastModify therefore tracks the newest file that
                        // qualified, not the newest file seen.
                        string[] tmpCookie = getCookieFromFile(path);
                        if (tmpCookie != _empty)
                        {
                            lastModify = modifyDate;
                            lastModifyPath = path;
                            retour = tmpCookie;
                        }
                    }
                }

                if (lastModifyPath != "")
                {
                    _pathCookie = lastModifyPath;
                }
                else
                {
                    _pathCookie = "";
                }
            }
            catch (Exception e)
            {
                Log.logException("Erreur dans initializeCookiePath", e);
            }
            return retour;
        }

        /** Retrieve cookie from id_....[domain].txt file */
        private string[] getPermanent()
        {
            // Re-runs the whole folder search on every call, so each poll picks up a newer file
            // even when the cookie moved to another file.
            return initializeCookiePath();
        }

        /// <summary>
        /// Check if there is any changes to the cookie
        /// </summary>
        /// <returns></returns>
        private void check()
        {
            // check compares fields 1 to 7 of the current cookie with _oldCookie. Index 0, the
            // name, is not compared, because both sources already filter by that name.
            bool makeTrigger = false;
            string[] tmpCookie = _empty;
            try
            {
                // Get permanent cookie
                tmpCookie = getPermanent();
                // When a file record exists, the session cookie is not consulted at all.
                if (tmpCookie != _empty)
                {
                    // Check permanent Cookie
                    // 0 => Name
                    // 1 => Value
                    // 2 => Domain
                    // 3 => Path
                    // 4 => Flag
                    // 5 => Expires nbFrame Hex
                    // 6 => Persistent Bit Init
                    // 7 => Domain Init ( without '.' )
                    if (_oldCookie.Length >= 8
                        && (_oldCookie[1] != tmpCookie[1] ||
                            _oldCookie[2] != tmpCookie[2] ||
                            _oldCookie[3] != tmpCookie[3] ||
                            _oldCookie[4] != tmpCookie[4] ||
                            _oldCookie[5] != tmpCookie[5] ||
                            _oldCookie[6] != tmpCookie[6] ||
                            _oldCookie[7] != tmpCookie[7]))
                    {
                        Log.logMessage("DBG", "CookieManager::check: Trigger event due to permanent cookie Name[" + tmpCookie[0] + "], Domain[" + tmpCookie[2] + "]");
                        makeTrigger = true;
                        // The snapshot is replaced only when a field differs, so a file rewritten
                        // with identical fields raises no event.
                        _oldCookie = tmpCookie;
                    }
                }
                else
                {
                    // No permanent Cookie lets try to get session cookie 
                    tmpCookie = getCookieSession();
                    // Check session Cookie
                    if (tmpCookie != _empty && _oldCookie.Length >= 8)
                    {
                        // 0 => Name
                        // 1 => Value
                        // 2 => ""
                        // 3 => ""
                        // 4 => ""
                        // 5 => ""
                        if (_oldCookie[1] != tmpCookie[1] ||
                            _oldCookie[2] != tmpCookie[2] ||
                            _oldCookie[3] != tmpCookie[3] ||
                            _oldCookie[4] != tmpCookie[4] ||
                            _oldCookie[5] != tmpCookie[5] ||
                            _oldCookie[6] != tmpCookie[6] ||
                            _oldCookie[7] != tmpCookie[7])
                        {
                            // A session cookie has empty strings in fields 2 to 7. A move from a
                            // file record to a session cookie is therefore reported even when the
                            // value is unchanged, unless those file fields were empty too.
                            Log.logMessage("DBG", "CookieManager::check: Trigger event due to session cookie Name[" + tmpCookie[0] + "], Domain[" + tmpCookie[2] + "]");
                            makeTrigger = true;
                            _oldCookie = tmpCookie;
                        }
                    }
                }

                // Cookie has been destroyed
                if (tmpCookie == _empty && _oldCookie != _empty)
                {
                    Log.logMessage("DBG", "CookieManager::check: Trigger event due to removal [" + _nameCookieValue + "]");
                    // Reached only when neither the files nor the session hold the cookie.
                    // Resetting to _empty makes this fire once per removal, not on every poll.
                    _oldCookie = _empty;
                    makeTrigger = true;
                }

                // Make Cookie change event
                if(makeTrigger)
                {
                    Log.logMessage("INOUT", "CookieManager : Cookie Change : " + _nameCookieValue);
                    // Runs on the polling thread.
                    _cookieListenerWrapper.onCookieChange();
                }
            }
            catch (Exception e)
            {
                Log.logException("Erreur dans check. ", e);
            }
        }


        /// <summary>
        /// Thead methodss
        /// </summary>
        private void runThread()
        {
            try
            {
                // Clearing the flag ends the loop at its next test; StopListener also aborts the
                // thread.
                while (_isThreadRunning)
                {
                    check();
                    // _checkCookieDelay is in milliseconds, public, and read again on each pass,
                    // so a new value applies from the next sleep.
                    Thread.Sleep(_checkCookieDelay);
                }
            }
            catch(Exception e)
            {
                // check catches its own errors. Exceptions that reach here, such as the abort from
                // StopListener, end the polling thread.
                Log.logException("Erreur dans runThread", e);
            }
        }

        // Stop thread after next check
        private void stopThreadRunning()
        {
            _isThreadRunning = false;
        }

        // Starts _threadCookieListener
        public void startlistener()
        {
            try
            {
                // The flag is set before Start so the loop's first test sees true. Each call
                // creates a new thread.
                _isThreadRunning = true;
                _threadCookieListener = new Thread(new ThreadStart(runThread));
                _threadCookieListener.SetApartmentState(ApartmentState.STA);
                _threadCookieListener.Start();
            }
            catch (Exception e)
            {
                Log.logException("",e);
            }
        }

        /// <summary>
        /// Stop le CookieListener
        /// </summary>
        public void StopListener()
        {
            Log.INOUT("CookieManager::StopListener: domain[" + _domainCookie + "], Name[" + _nameCookieValue + "]");
            // Stop the thread
            stopThreadRunning();
            // Abort stops the thread even during its sleep, instead of waiting for the loop test.
            _threadCookieListener.Abort();
        }

        public string getCookieValue(string domainCookie, string nameCookieValue)
        {
            Log.INOUT("CookieManager::getCookieValue: domain[" + domainCookie + "], Name[" + nameCookieValue + "]");
            string retour = "";
            try
            {
                int index;
                lock (_thisLock)
                {
                    // Reads only the session source for the given domain and name, never the
                    // cookie files. A missing cookie yields "", since index 1 of _empty is "".
                    retour = getCookieSession(domainCookie, nameCookieValue)[1];
                    // Si c'est le cookie de fermeture il faut supprimer le '%7CFALSE' si il existe                
                    if (nameCookieValue == "TLB_Close")
                    {
                        // For "TLB_Close" the value is cut at the first "%7C" (an encoded '|'),
                        // e.g. "TRUE%7CFALSE" becomes "TRUE".
                        index = retour.IndexOf("%7C");
                        if (index != -1)
                        {
                            retour = retour.Remove(index);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Log.logException("Erreur dans getCookieValue", e);
            }
            Log.logMessage("DBG", "CookieManager::getCookieValue: return length[" + retour.Length + "]");
            return retour;
        }

        /// <summary>
        /// Retrieve cookie Content from Session ( No File / RAM - Cookiez )
        /// </summary>
        /// <returns></returns>
        private string[] getCookieSession(string domain, string name)
        {
            string[] retour = _empty;
            string host;
            // Same leading-dot rule as the constructor.
            if ((domain.Length > 1) && (domain[0] == '.'))
            {
                host = domain.Substring(1);
            }
            else
            {
                host = domain;
            }
            string v = SystemTools.getUriCookieContainer(@"http://" + host, name);
            if (v != "")
            {
                // Padded to eight entries so check can compare indices 1 to 7 the same way as file
                // records.
                retour = new string[] { name, v, "", "", "", "", "", "" };
            }
            return retour;
        }
        private string[] getCookieSession()
        {
            return getCookieSession(_domainCookie, _nameCookieValue);
        }

        /// <summary>
        /// Retrieve cookie Content from File
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string[] getCookieFromFile(string path)
        {
            string[] retour = _empty;
            try
            {
                // Lock on file path to prevent from reading while winner is writing
                lock (_thisLock)
                {
                    // An empty or vanished path returns _empty.
                    if (path != "" && File.Exists(path))
                    {
                        string cookie = File.ReadAllText(path);
                        // A quick substring test before parsing; the exact match is made on each
                        // record's first line below.
                        if (cookie.Contains(_nameCookieValue))
                        {
                            string[] separator = { "\n*\n" };
                            // Records are separated by lines holding only "*". A record counts
                            // only if it splits into exactly eight lines with the cookie name
                            // first, and the first such record wins.
                            string[] cookies = cookie.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string tmpCookie in cookies)
                            {
                                string[] tmpSplit = tmpCookie.Split('\n');
                                if (tmpSplit.Length == 8 && tmpSplit[0] == _nameCookieValue)
                                {
                                    retour = tmpSplit;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.logException("Erreur dans getCookie", e);
            }
            return retour;
        }
    }
}
