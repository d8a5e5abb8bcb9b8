/*
 * Sends HTTP GET or POST requests, attaching and storing cookies through SystemTools, and hands
 * each result to a native wrapper's onDone as a status string, a pinned byte pointer and a length.
 * AssyncRequest does this without blocking and retries from its completion callback.
 * HttpRequest.request blocks and retries in a loop. Both treat a 401 or 407 answer as a proxy
 * login request: the next attempt first calls proxyAuthent, which reads the newest stored
 * credential with a fixed target name, shows a credentials dialog and sets the result on the
 * default web proxy. Lighter overloads return only a status or an open response stream, and
 * getDomainName cuts the host out of an http or https URL.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

using System.Net;
using System.Text.RegularExpressions;

using ControllersWrapper;

using Infragistics.Win.Misc;





using Microsoft.Win32;
using Microsoft.VisualBasic;

using ToolsCsharp;

using Infragistics.Shared;


namespace ToolsCsharp
{
    /*
     * class that handles asynch Http requests
     * */
    class AssyncRequest
    {
        const string SPLIT_STRING = "\\";

        /// <summary>
        /// These hold the last request's arguments so that ResponseCallback can send the same
        /// request again.
        /// </summary>
        private ControllersWrapper.CHttpWrapper _httpController;
        private string _url;
        private bool _isPost;
        private string _param;
        /// <summary>
        /// Counts callbacks that have already run, each before it starts a new attempt, which it does
        /// only while this is at most 4, so one instance makes at most five attempts in all.
        /// </summary>
        private volatile int nbRetries = 0;
        /// <summary>
        /// Set once a result has been reported or a login prompt was cancelled. It is volatile
        /// because both the caller's thread and thread-pool callbacks read and write it.
        /// </summary>
        private volatile bool done = false;
        /// <summary>
        /// Set by the callback after a 401 or 407, so that the next httpRequest prompts for proxy
        /// credentials before sending.
        /// </summary>
        private bool needProxyInfo = false;
  
   
        public AssyncRequest(){}


        /// <summary>
        /// Starts the request (a POST of param when isPost) without blocking and returns at once.
        /// The result comes later through ResponseCallback on a thread-pool thread. An exception
        /// thrown while the request is being set up is reported to onDone as status 404.
        /// </summary>
        public void httpRequest(string url,ControllersWrapper.CHttpWrapper httpController,bool isPost,string param)
        {
            try
            {
                if (needProxyInfo)
                {
                    // Passing 1 keeps AlwaysDisplay off, so stored credentials are used silently
                    // if the dialog accepts them. A cancelled dialog sets done; the request below
                    // is still sent, and its answer is reported.
                    bool rc = HttpRequest.proxyAuthent(1);
                    if (!rc) {
                        done = true;
                    }
                    
                }
                
                // A retry passes back the saved values, so on a retry nothing changes here.
                if (this._httpController != httpController || this._url != url || this._isPost != isPost || this._param != param )
                {
                    //save information
                    this._httpController = httpController;
                    this._url = url;
                    this._isPost = isPost;
                    this._param = param;
                }
                
                
                // A bad URL, or one whose request isn't an HttpWebRequest, throws into the catch
                // below and is reported as 404.
                HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create(url);
                // Cookies from the shared store are attached before sending.
                SystemTools.setCookieRequest(ref webReq);
                if (isPost)
                {
                    // The POST body is written on this thread before the response is awaited.
                    HttpRequest.setPost(webReq, param);
                }
            
                // Create an instance of the RequestState and assign the previous myHttpWebRequest
                // object to its request field.
                RequestState rs = new RequestState();
                // RequestState carries the request to ResponseCallback through AsyncState.
                rs.Request = webReq;
                // Start the asynchronous request.
                IAsyncResult result = webReq.BeginGetResponse(new AsyncCallback(ResponseCallback), rs);
                
            }
            catch(Exception e){
                Log.logException("Erreur dans AssyncRequest::request ", e);
                // The browser's isLocked flag is cleared before the failure is reported.
                Controls.Browser.GetInstance().isLocked = false;
                // A one-byte array gives fixed a non-null pointer to pass; length 0 tells onDone
                // there is no body.
                byte[] data = new byte[1];
                unsafe
                {
                    fixed (byte* p = data)
                    {
                        httpController.onDone(404.ToString(), p, 0);
                    }
                }
                // When this call came from a retry in ResponseCallback, done stops any further
                // attempt.
                done = true;
            }
                                
        }

        //continuation of the async request
        private void ResponseCallback(IAsyncResult ar)
        {
            try
            {
			    RequestState rs = (RequestState)ar.AsyncState;
			
                HttpWebRequest request = rs.Request;
			
                // EndGetResponse throws WebException for error statuses, so only success statuses
                // continue here.
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar);
            
                // Read the response into a Stream object.
                
                byte[] data = new byte[32 * 1024];
                byte[] result;
                 
                using(Stream receiveStream = response.GetResponseStream()) {
                    using(MemoryStream byteStream = new MemoryStream()) {
                        int read = 0;
                        do {
                            read = receiveStream.Read(data, 0, data.Length);
                            byteStream.Write(data, 0, read);
                        }
                        while (read != 0);
                        result = byteStream.ToArray();
                        byteStream.Close();
                    }
                    receiveStream.Close();
                }

                
                Int32 status = (Int32)response.StatusCode;
                
                // Response cookies are stored for later requests.
                foreach (Cookie cookie in response.Cookies) {
                    SystemTools.setCookie(cookie);
                }
                
                response.Close();
                
                Controls.Browser.GetInstance().isLocked = false;


                unsafe
                {
                    fixed (byte* p = result)
                    {
                        // The pointer is valid only inside the fixed block. An empty body pins an
                        // empty array, so p is null and the length is 0.
                        _httpController.onDone(status.ToString(), p, result.Length);
                    }
                }

                // A reported result clears the proxy flags for the next request.
                needProxyInfo = false;
                Controls.Browser.GetInstance().needAuthent = false;
                done = true;


 
            }            
            // The last attempt that got no answer falls to the catch below and is reported as 404.
            catch(WebException e) when (e.Response != null || nbRetries < 4)
            {
                // Example with no answer at all: callbacks run with nbRetries 0 to 3 pass the
                // filter and retry. The fifth callback runs with nbRetries 4, fails the filter and
                // is reported as 404 by the general catch.
                HttpWebResponse webResponse = (HttpWebResponse)e.Response;

                if (webResponse != null)
                {
                    // Both 401 and 407 are treated as a proxy login request. done stays false, so
                    // the retry at the end of this method sends again with the prompt; the last
                    // attempt, or one sent after a cancelled prompt, reports its status below.
                    if ((webResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired || webResponse.StatusCode == HttpStatusCode.Unauthorized)
                        && !done && nbRetries < 4)
                    {
                        Log.logMessage("DEBUG", "AssyncRequest::request: Proxy authent requested");

                        //do not fill parameter anymore:
                        needProxyInfo = true;

                        Controls.Browser.GetInstance().needAuthent = true;
                    }
                    else
                    {
                        // Any other status is reported with no body, and the request ends.
                        Controls.Browser.GetInstance().isLocked = false;

                        byte[] data = new byte[1];
                        Log.logMessage("DEBUG", "AssyncRequest::request: Unexpected status received: " + ((Int32)webResponse.StatusCode).ToString());
                                                
                       
                        unsafe
                        {
                            fixed (byte* p = data)
                            {
                                _httpController.onDone(((Int32)webResponse.StatusCode).ToString(), p, 0);
                            }
                        }

                        needProxyInfo = false;
                        Controls.Browser.GetInstance().needAuthent = false;
                        done = true;

                    }
                    webResponse.Close();
                }
              
            }
            catch (Exception e)
            {
                Log.logException("Erreur dans AssyncRequest::request ", e);

                Controls.Browser.GetInstance().isLocked = false;
      
                byte[] data = new byte[1];

                
                unsafe
                {
                    fixed (byte* p = data)
                    {
                        _httpController.onDone(404.ToString(), p, 0);
                    }
                }

                needProxyInfo = false;
                Controls.Browser.GetInstance().needAuthent = false;
                done = true;

                
            }

            // Only the first four attempts may start a new one. A WebException without a response
            // leaves done false, so it also leads to a retry.
            nbRetries++;
            if (!done&&nbRetries<=4)
            {
                httpRequest(_url, _httpController, _isPost, _param);
            }

        }

    }

    /*
     * class that handles synchronous http requests
     * */
    class HttpRequest
    {
        const string SPLIT_STRING = "\\";


        /// <summary>
        /// Every member is static, so no instance is made.
        /// </summary>
        private HttpRequest()
        {
        }

        /*
         * send a http request
         * @return
         * 
         * */
        static public void request(string url, ControllersWrapper.CHttpWrapper httpController, bool isPost, string param)
        {
            
            // Blocking version. It makes at most four attempts. Each attempt either ends the loop
            // or, after a 401 or 407, sets needProxyAuthent so that the next attempt prompts
            // first; the last attempt reports what it got.
            bool requestDone = false;
            int nbRetries = 0;
            bool needProxyAuthent = false; 
            
            // Example of four 407 answers: attempts with nbRetries 0, 1 and 2 set
            // needProxyAuthent, and the attempt with nbRetries 3 reports 407 to onDone.
            for (; !requestDone && nbRetries < 4; nbRetries++)
            {
                try
                {
                    //ask for proxy authent:
                    if (needProxyAuthent)
                    {
                        // proxyAuthent gets the attempt number. At 1 the dialog can be skipped
                        // when stored credentials are accepted; at 2 and 3 it is always shown.
                        bool rc = proxyAuthent(nbRetries);
                        if (!rc)
                        {
                            // The user cancelled the prompt. The request is still sent once more,
                            // its answer is reported and requestDone stops the loop after that.
                            requestDone = true;
                        }
                    }

 
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create(url);

                    // The current user's login is offered to servers that ask for integrated
                    // authentication.
                    webReq.Credentials = CredentialCache.DefaultCredentials;
                    
                    SystemTools.setCookieRequest(ref webReq);
                    if (isPost)
                    {
                        setPost(webReq, param);
                    }
                    

                    HttpWebResponse webResponse = (HttpWebResponse)webReq.GetResponse();

                    byte[] data = new byte[32 * 1024];
                    byte[] result;
                    
                    using(Stream receiveStream = webResponse.GetResponseStream()) {
                        using(MemoryStream byteStream = new MemoryStream()) {
                            int read = 0;
                            do {
                                read = receiveStream.Read(data, 0, data.Length);
                                byteStream.Write(data, 0, read);
                            }
                            while (read != 0);
                            
                            result = byteStream.ToArray();
                            byteStream.Close();
                        }
                        receiveStream.Close();
                    }

                    Int32 status = (Int32)webResponse.StatusCode;

                   
                    // Every response header is logged, with Set-Cookie values masked as "***".
                    for (int i = 0; i < webResponse.Headers.Count; i++)
                    {
                        Log.logMessage("DBG", "httpRequest::request: Response Header Name: " + webResponse.Headers.Keys[i]
                            + ", Value : " +
                            (String.Equals(webResponse.Headers.Keys[i], "Set-Cookie", StringComparison.OrdinalIgnoreCase) ? "***" : webResponse.Headers[i]));
                    }

                    foreach (Cookie cookie in webResponse.Cookies)
                    {
                        SystemTools.setCookie(cookie);
                    }
                    webResponse.Close();

                    unsafe
                    {
                        fixed (byte* p = result)
                        {
                            httpController.onDone(status.ToString(), p, result.Length);
                            Log.LOGINFO("send onDone from Front to Pont","HttpRequest.cs",110);
                        }
                    }

                    
                    requestDone = true;

                }            
                // The last attempt that got no answer falls to the catch below and is reported as 404.
                catch(WebException e) when (e.Response != null || nbRetries < 3)
                {
                    // A WebException without a response on attempts 0 to 2 changes nothing and the
                    // loop tries again. On attempt 3 it misses this filter and the general catch
                    // reports 404.
                    HttpWebResponse webResponse = (HttpWebResponse)e.Response;

                    if (webResponse != null)
                    {
                        // No onDone is sent for 401 or 407 while an attempt is left; the last one,
                        // or one sent after a cancelled prompt, reports its status below.
                        if (((webResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired) || (webResponse.StatusCode == HttpStatusCode.Unauthorized))
                            && !requestDone && nbRetries < 3)
                        {
                            Log.logMessage("DEBUG", "httpRequest::request: Proxy authent requested");

                            needProxyAuthent = true;
                        }
                        else
                        {
                            byte[] data = new byte[1];
                            Log.logMessage("DEBUG", "httpRequest::request: Unexpected status recived: " + ((Int32)webResponse.StatusCode).ToString());

                            unsafe
                            {
                                fixed (byte* p = data)
                                {
                                    httpController.onDone(((Int32)webResponse.StatusCode).ToString(), p, 0);
                                }
                            }

                            requestDone = true;

                        }
                        webResponse.Close();
                    }
              
                }
                catch (Exception e)
                {
                    // Any other failure is reported as 404 with no body, and the loop ends.
                    Log.logException("Erreur dans Tools::request ", e);
                    byte[] data = new byte[1];

                    unsafe
                    {
                        fixed (byte* p = data)
                        {
                            httpController.onDone(404.ToString(), p, 0);
                        }
                    }
                    
                    requestDone = true;
                }
            }
        
        }

        /// <summary>
        /// Makes the request a POST whose body is param, form-encoded.
        /// </summary>
        static public void setPost(HttpWebRequest webReq, string param)
        {
            // ContentLength counts UTF-8 bytes, not characters: "é" is 2 bytes. param is sent as
            // given, so the caller must pass text already in form encoding.
            byte[] body = System.Text.Encoding.UTF8.GetBytes(param);
            webReq.Method = "POST";
            webReq.ContentType = "application/x-www-form-urlencoded";
            webReq.ContentLength = body.Length;
            // The request stream is written and closed before the caller asks for the response.
            using (Stream requestStream = webReq.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }
        }

        const string CREDENTIAL_DESCRIPTION_STRING = "Barre d'outils Orange";
        /// <summary>
        /// Returns true once the dialog was accepted and its credentials set on the default web
        /// proxy, and false when the dialog did not return OK.
        /// </summary>
        public static bool proxyAuthent(int nbRetries)
        {
            //lookup creds in wallet:
            string name = System.Environment.GetEnvironmentVariable("UserProfile");

            string[] splitted_name = name.Split(SPLIT_STRING.ToCharArray());
            string login = "";
            string password = "";
            DateTime lastDate = DateTime.MinValue;
            Kerr.CredentialSet creds = new Kerr.CredentialSet( );
            try
            {
                
                // Among credentials with the fixed target name, the one with the latest
                // LastWriteTime wins. With >=, on a tie the one enumerated later wins.
                foreach (Kerr.Credential credential in creds)
                {
                    if (credential.TargetName == CREDENTIAL_DESCRIPTION_STRING 
                        && credential.LastWriteTime >= lastDate)
                    {
                        lastDate = credential.LastWriteTime;
	                                               
                        // The secure password is copied into a BSTR, read into a managed string,
                        // and the BSTR is freed in the finally block.
                        IntPtr ptr = Marshal.SecureStringToBSTR(credential.Password);
                        try
                        {
                            login = credential.UserName;
                            password = Marshal.PtrToStringBSTR(ptr);                     
                            
                        }
                        finally
                        {
                            Marshal.FreeBSTR(ptr);
                        }
                    }
                }
            }
            finally
            {
                if (creds != null)
		        {
			        creds.Dispose( );
		        }
            }
            {
                CredentialsDialog credDlg = new CredentialsDialog("Barre d'outils Orange",
                                                          "Connexion au Proxy",
                                                          "Chargement de la barre d'outils Orange");
	    
                // Persist and SaveChecked start on, so the dialog offers to store what the user
                // enters.
                credDlg.Persist = true;
	            credDlg.SaveChecked = true;
                
                // Only attempt numbers above 1 force the dialog. The asynchronous path always
                // passes 1.
                if (nbRetries > 1)
                {
                    //prompt creds:
                    
		            credDlg.AlwaysDisplay = true;
                }
                else
                {
                    credDlg.AlwaysDisplay = false;
                }


                string domainName = System.Environment.GetEnvironmentVariable("UserDomain");
                string userName = login;

		        
	            // The dialog is pre-filled with the stored login and password, if any.
	            if (credDlg.Show(userName, password, credDlg.SaveChecked) == DialogResult.OK)
                {
		            string pwd = credDlg.Password;
		
		            if (credDlg.Name.IndexOf(SPLIT_STRING.ToCharArray()[0]) != -1)
                    {
			            string[] splittedDomainUser = credDlg.Name.Split(SPLIT_STRING.ToCharArray());
			            userName = splittedDomainUser[1];
			            domainName = splittedDomainUser[0];
		            }
		            else
                    {
			            userName = credDlg.Name;
			            domainName = "";
		            }

                    // set to wallet:
                    {
                        try {
                            
                            // The dialog's own credential store is told whether to keep the entry,
                            // following the save box.
                            if (credDlg.SaveChecked) {
                                credDlg.Confirm(true);
                            }
                            else {
                                credDlg.Confirm(false);
                            }

                        }
                        catch (Exception e) {
                            Log.logException("Erreur dans HttpRequest::proxyAuthent ", e);
                        }

                    }

                    // Only the password's length is logged, never the password.
                    Log.logMessage("INOUT", String.Format("HttpRequest::proxyAuthent: dialog[{0},{1}], user[{2}], domain[{3}]"
                        , credDlg.Name
                        , credDlg.Password.Length
                        , userName
                        , domainName));


		            // DefaultWebProxy is process-wide, so these credentials serve every later
		            // request that uses the default proxy. With an empty domain, the two-argument
		            // form replaces them.
		            System.Net.WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(userName, pwd, domainName);
		            if (domainName == "")
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(userName, pwd);

	                return true;
                }

                Log.logMessage("DBG", "HttpRequest::proxyAuthent: show did not return OK");
                return false;
            }
        }

        /*
         * More simple version of HttpRequest
         * 
         * */
        static public int request(string url)
        {            
            // GET only. The body is read and discarded, and the last status seen is returned.
            // Example: four 401 answers return 401; if no attempt got any answer, 0 is returned.
            bool requestDone = false;
            int nbRetries = 0;
            bool needProxyAuthent = false;
            int status = 0;
            
            for (; !requestDone && nbRetries < 4; nbRetries++)
            {
                try
                {
                    //ask for proxy authent:
                    if (needProxyAuthent)
                    {
                        bool rc = proxyAuthent(nbRetries);
                        if (!rc)
                        {
                            requestDone = true;
                        }
                    }

 
            
                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create(url);
                    webReq.Credentials = CredentialCache.DefaultCredentials;
                    
                    SystemTools.setCookieRequest(ref webReq);
                    
       

                    HttpWebResponse webResponse = (HttpWebResponse)webReq.GetResponse();

                    byte[] data = new byte[32 * 1024];
                    byte[] result;
                    
                    using(Stream receiveStream = webResponse.GetResponseStream()) {
                        using(MemoryStream byteStream = new MemoryStream()) {
                            int read = 0;
                            do {
                                read = receiveStream.Read(data, 0, data.Length);
                                byteStream.Write(data, 0, read);
                            }
                            while (read != 0);
                            
                            result = byteStream.ToArray();
                            byteStream.Close();
                        }
                        receiveStream.Close();
                    }
                    
                    status = (Int32)webResponse.StatusCode;
                    foreach (Cookie cookie in webResponse.Cookies)
                    {
                        SystemTools.setCookie(cookie);
                    }
                    
                    webResponse.Close();

                   
                    requestDone = true;

                }            
                catch(WebException e)
                {
                    // Unlike request with a controller, every WebException lands here, and its
                    // status is kept as the return value.
                    HttpWebResponse webResponse = (HttpWebResponse)e.Response;

                    
                    if (webResponse != null)
                    {
                        status = (Int32)webResponse.StatusCode;
                        if ((status == 407) || (status == 401))
                        {
                            Log.logMessage("DEBUG", "httpRequest::request: Proxy authent requested");

                            needProxyAuthent = true;
                        }
                        else
                        {
                            Log.logMessage("DEBUG", "httpRequest::request: Unexpected status recived: " + status);

                            requestDone = true;
                        }
                        webResponse.Close();
                    }
              
                }
                catch (Exception e)
                {
                    Log.logException("Erreur dans Tools::request ", e);
                    
                    requestDone = true;
                }
            }

            
            return status;
        }

        /*
         * More simple version of HttpRequest
         * 
         * */
        static public Stream getRequestResult(string url)
        {
            // Returns the open response stream from the first successful attempt, or null when no
            // attempt succeeded.
            bool requestDone = false;
            int nbRetries = 0;
            bool needProxyAuthent = false;
            int status = 0;

            for (; !requestDone && nbRetries < 4; nbRetries++)
            {
                try
                {
                    //ask for proxy authent:
                    if (needProxyAuthent)
                    {
                        bool rc = proxyAuthent(nbRetries);
                        if (!rc)
                        {
                            requestDone = true;
                        }
                    }



                    HttpWebRequest webReq = (HttpWebRequest)HttpWebRequest.Create(url);
                    webReq.Credentials = CredentialCache.DefaultCredentials;

                    SystemTools.setCookieRequest(ref webReq);



                    HttpWebResponse webResponse = (HttpWebResponse)webReq.GetResponse();

                    // The response is not closed here: the caller owns the stream and must close
                    // it to release the connection.
                    return webResponse.GetResponseStream();



                }
                catch (WebException e)
                {
                    HttpWebResponse webResponse = (HttpWebResponse)e.Response;


                    if (webResponse != null)
                    {
                        status = (Int32)webResponse.StatusCode;
                        if ((status == 407) || (status == 401))
                        {
                            Log.logMessage("DEBUG", "httpRequest::request: Proxy authent requested");

                            needProxyAuthent = true;
                        }
                        else
                        {
                            Log.logMessage("DEBUG", "httpRequest::request: Unexpected status recived: " + status);

                            requestDone = true;
                        }
                        webResponse.Close();
                    }

                }
                catch (Exception e)
                {
                    Log.logException("Erreur dans Tools::request ", e);

                    requestDone = true;
                }
            }
            return null;
        }

        static public string getDomainName(string url)
        {

            string errorRetcode = "";

            // The scheme test ignores case, and group 2 holds everything after "://".
            Regex regExResult = new Regex(@"^(http|https)://(.*)",
                       RegexOptions.IgnoreCase | RegexOptions.Compiled);

            Match match = regExResult.Match(url);

            if (match.Success)
            {
                string domainAndMore = match.Groups[2].Value;

                // The host ends at its port's colon, or at the path or query when these come first.
                if (domainAndMore.IndexOf(':') > 0)
                {
                    regExResult = new Regex(@"^(.*?)[:/?].*$",
                       RegexOptions.IgnoreCase | RegexOptions.Compiled);

                    Match regexMatch = regExResult.Match(domainAndMore);
                    if (regexMatch.Success)
                    {
                        return regexMatch.Groups[1].Value;
                    }
                }
                else if (domainAndMore.IndexOf('/') > 0)
                {
                    regExResult = new Regex(@"^(.*?)/.*$",
                       RegexOptions.IgnoreCase | RegexOptions.Compiled);

                    Match regexMatch = regExResult.Match(domainAndMore);
                    if (regexMatch.Success)
                    {
                        return regexMatch.Groups[1].Value;
                    }
                }

                return domainAndMore;
            }

            return errorRetcode;
        }
    }

}
