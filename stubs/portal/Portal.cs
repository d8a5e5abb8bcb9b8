// Stand-in for the portal web server: files, search pages, session cookie and an HTTP proxy asking for Basic credentials, on 127.0.0.1.
// Usage: portal.exe <toolbar.xml> <folder> [--proxy user:password]
// The port is that of the root element's `update` URL (8642 if none). A request whose line holds an absolute URL is a proxy
// request; with --proxy every request is. A proxy request is answered 407 until it carries Proxy-Authorization: Basic
// base64(user:password) (user:password unless --proxy gives others), then served here. One line per request on stdout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

static class Portal
{
    static string root;
    static string proxyCredentials = "user:password";
    static bool proxyAll;

    static int Main(string[] args)
    {
        if (args.Length < 2) { Console.Error.WriteLine("usage: portal <toolbar.xml> <folder> [--proxy user:password]"); return 2; }
        int port = 8642;
        try
        {
            var doc = new XmlDocument();
            doc.Load(args[0]);
            string update = doc.DocumentElement.GetAttribute("update");
            if (Uri.TryCreate(update, UriKind.Absolute, out Uri u)) port = u.Port;
        }
        catch (Exception e) { Console.Error.WriteLine("portal: " + args[0] + ": " + e.Message + ", port " + port); }
        root = Path.GetFullPath(args[1]).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        for (int i = 2; i + 1 < args.Length; i++)
            if (args[i] == "--proxy") { proxyAll = true; proxyCredentials = args[i + 1]; }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("portal listening on http://127.0.0.1:" + port + "/ serving " + root);
        Console.Out.Flush();
        while (true)
        {
            TcpClient c = listener.AcceptTcpClient();
            new Thread(() => Serve(c)) { IsBackground = true }.Start();
        }
    }

    static string ReadLine(Stream s)
    {
        var b = new List<byte>();
        int ch;
        while ((ch = s.ReadByte()) != -1 && ch != '\n') b.Add((byte)ch);
        if (ch == -1 && b.Count == 0) return null;
        return Encoding.UTF8.GetString(b.ToArray()).TrimEnd('\r');
    }

    // Serves the requests of one connection, kept open unless the client or an error closes it.
    static void Serve(TcpClient client)
    {
        using (client)
        using (Stream s = client.GetStream())
        {
            try
            {
                while (true)
                {
                    string line = ReadLine(s);
                    if (line == null) return;
                    if (line == "") continue;
                    string[] parts = line.Split(' ');
                    if (parts.Length < 2) return;
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string h;
                    while (!string.IsNullOrEmpty(h = ReadLine(s)))
                    {
                        int i = h.IndexOf(':');
                        if (i > 0) headers[h.Substring(0, i).Trim()] = h.Substring(i + 1).Trim();
                    }
                    if (headers.TryGetValue("Content-Length", out string len))
                    {
                        var body = new byte[int.Parse(len)];
                        for (int n = 0, r; n < body.Length; n += r)
                            if ((r = s.Read(body, n, body.Length - n)) <= 0) return;
                    }
                    bool close = headers.TryGetValue("Connection", out string conn) && conn.Equals("close", StringComparison.OrdinalIgnoreCase)
                        || headers.TryGetValue("Proxy-Connection", out conn) && conn.Equals("close", StringComparison.OrdinalIgnoreCase)
                        || parts.Length > 2 && parts[2] == "HTTP/1.0" && !headers.ContainsKey("Connection") && !headers.ContainsKey("Proxy-Connection");
                    int status = Answer(s, parts[0], parts[1], headers, close);
                    Console.WriteLine(parts[0] + " " + parts[1] + " " + status);
                    Console.Out.Flush();
                    if (close) return;
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine("portal: " + e.Message); }
        }
    }

    static int Answer(Stream s, string method, string target, Dictionary<string, string> headers, bool close)
    {
        bool absolute = target.StartsWith("http://", StringComparison.OrdinalIgnoreCase), proxied = absolute || proxyAll;
        string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(proxyCredentials));
        if (proxied && !(headers.TryGetValue("Proxy-Authorization", out string auth) && auth == expected))
            return Send(s, method, 407, "Proxy Authentication Required", "text/html", Html("Proxy authentication required"),
                "Proxy-Authenticate: Basic realm=\"portal\"\r\n", close);
        string pathAndQuery = absolute ? new Uri(target).PathAndQuery : target;
        int q = pathAndQuery.IndexOf('?');
        string path = Uri.UnescapeDataString(q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q));
        string query = q < 0 ? "" : pathAndQuery.Substring(q + 1);
        switch (path)
        {
            case "/search":
            case "/search2":
                string text = Param(query, "q");
                return Send(s, method, 200, "OK", "text/html; charset=utf-8", Html("Search " + path.Substring(1) + ": " + WebUtility.HtmlEncode(text)), "", close);
            case "/login":
                return Send(s, method, 200, "OK", "text/html", Html("Logged in"),
                    "Set-Cookie: PORTAL_SESSION=" + Guid.NewGuid().ToString("N") + "; path=/\r\n", close);
            case "/logout":
                return Send(s, method, 200, "OK", "text/html", Html("Logged out"),
                    "Set-Cookie: PORTAL_SESSION=; expires=Thu, 01 Jan 1970 00:00:00 GMT; path=/\r\n", close);
        }
        string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
        if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            return Send(s, method, 404, "Not Found", "text/html", Html("Not found: " + WebUtility.HtmlEncode(path)), "", close);
        return Send(s, method, 200, "OK", ContentType(file), File.ReadAllBytes(file), "", close);
    }

    static string Param(string query, string name)
    {
        foreach (string p in query.Split('&'))
        {
            int i = p.IndexOf('=');
            if (i > 0 && p.Substring(0, i) == name) return Uri.UnescapeDataString(p.Substring(i + 1).Replace('+', ' '));
        }
        return "";
    }

    static byte[] Html(string body) =>
        Encoding.UTF8.GetBytes("<html><head><meta charset=\"utf-8\"><title>Portal</title></head><body><p>" + body + "</p></body></html>");

    static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".xml": case ".isl": return "text/xml; charset=utf-8";
            case ".htm": case ".html": return "text/html; charset=utf-8";
            case ".txt": case ".hst": return "text/plain; charset=utf-8";
            case ".png": return "image/png";
            case ".gif": return "image/gif";
            case ".jpg": case ".jpeg": return "image/jpeg";
            case ".ico": return "image/x-icon";
            case ".css": return "text/css";
            case ".js": return "application/javascript";
            default: return "application/octet-stream";
        }
    }

    static int Send(Stream s, string method, int status, string reason, string type, byte[] body, string extraHeaders, bool close)
    {
        string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length
            + "\r\nCache-Control: no-cache\r\n" + extraHeaders + (close ? "Connection: close\r\n" : "") + "\r\n";
        byte[] h = Encoding.ASCII.GetBytes(head);
        s.Write(h, 0, h.Length);
        if (method != "HEAD") s.Write(body, 0, body.Length);
        s.Flush();
        return status;
    }
}
