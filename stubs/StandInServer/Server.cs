// Stand-in for the Zimbra server and the vendor's licence/config/update servers, for local runs
// and tests. This file: the HTTP side (listener, upload, attachment download, vendor endpoints,
// static files). The SOAP service is in Soap.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace StandInServer {
    public partial class Server {
        class Session { public Account Acct; public bool Temp; }
        class Upload { public Account Owner; public Att Att; }

        readonly object sync = new object();
        readonly string dataFile, filesDir;
        Store store;
        HttpListener listener;
        int port;
        readonly Dictionary<string, Session> tokens = new Dictionary<string, Session>();
        readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();

        public Server(string dataFile) {
            this.dataFile = Path.GetFullPath(dataFile);
            filesDir = Path.Combine(Path.GetDirectoryName(this.dataFile), "files");
        }

        public string BaseUrl { get { return "http://127.0.0.1:" + port + "/"; } }

        /// <summary>Loads the data file (times relative to now) and serves on background threads.</summary>
        public void Start(int port) {
            this.port = port;
            store = new Store(dataFile, Now());
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            var l = listener;
            new Thread(() => {
                while (l.IsListening) {
                    HttpListenerContext ctx;
                    try { ctx = l.GetContext(); } catch (Exception) { break; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true, Name = "StandInServer" }.Start();
        }

        public void Stop() {
            if (listener == null) return;
            try { listener.Close(); } catch (Exception) { }
            listener = null;
        }

        /// <summary>Every issued auth token (session or temporary) becomes unknown.</summary>
        public void ExpireTokens() {
            lock (sync) tokens.Clear();
        }

        static long Now() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }

        void Handle(HttpListenerContext ctx) {
            var req = ctx.Request;
            var res = ctx.Response;
            try {
                byte[] body;
                using (var ms = new MemoryStream()) {
                    req.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string path = req.Url.AbsolutePath;
                int status = 200;
                string ct = "text/plain; charset=utf-8";
                byte[] output;
                lock (sync) {
                    if (path == "/service/soap" || path.StartsWith("/service/soap/")) {
                        output = Encoding.UTF8.GetBytes(Soap(Encoding.UTF8.GetString(body), out status));
                        ct = "application/soap+xml; charset=utf-8";
                    } else if (path == "/service/upload") {
                        output = UploadFile(req, body, out status);
                    } else if (path.StartsWith("/service/home/")) {
                        output = Download(req, out status, out ct);
                    } else if (path.EndsWith("/get_data.php")) {
                        output = Json(GetData(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body))));
                        ct = "application/json";
                    } else if (path.EndsWith("/znotifier/check.php") || path.EndsWith("/license/check.php")) {
                        output = Json(new Dictionary<string, object> { { "status", "error" }, { "message", "licenseRefused" } });
                        ct = "application/json";
                    } else if (req.HttpMethod == "GET") {
                        output = StaticFile(path, out status, out ct);
                    } else {
                        status = 404;
                        output = Encoding.UTF8.GetBytes("not found");
                    }
                }
                res.StatusCode = status;
                res.ContentType = ct;
                res.OutputStream.Write(output, 0, output.Length);
            } catch (Exception e) {
                Console.Error.WriteLine(e);
                try { res.StatusCode = 500; } catch (Exception) { }
            } finally {
                try { res.Close(); } catch (Exception) { }
            }
        }

        static byte[] Json(object o) {
            return Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(o));
        }

        Account CookieAccount(HttpListenerRequest req) {
            var m = Regex.Match(req.Headers["Cookie"] ?? "", "ZM_AUTH_TOKEN=\"?([^;\"]+)");
            Session s;
            return m.Success && tokens.TryGetValue(m.Groups[1].Value.Trim(), out s) && !s.Temp ? s.Acct : null;
        }

        // POST /service/upload?fmt=extended,raw, the raw body is the file.
        byte[] UploadFile(HttpListenerRequest req, byte[] body, out int status) {
            var acct = CookieAccount(req);
            status = acct == null ? 401 : 200;
            if (acct == null) return Encoding.UTF8.GetBytes("401,'null'");
            var m = Regex.Match(req.Headers["Content-Disposition"] ?? "", "filename=\"?([^\";]*)");
            string name = m.Success ? m.Groups[1].Value : "upload.bin";
            string aid = Guid.NewGuid().ToString("N");
            // Every upload here is stored and reported as application/octet-stream, whatever
            // Content-Type the request sent, and the reply always takes the extended form,
            // whatever fmt asks for; Zimbra keeps the sent type and answers in the requested
            // format.
            uploads[aid] = new Upload { Owner = acct, Att = new Att { Name = name, Ct = "application/octet-stream", Data = body } };
            return Encoding.UTF8.GetBytes("200,'null',[{\"aid\":\"" + aid + "\",\"ct\":\"application/octet-stream\",\"filename\":\""
                + HttpUtility.JavaScriptStringEncode(name) + "\",\"s\":" + body.Length + "}]");
        }

        // GET /service/home/~/?id=MID&part=N: the attachment's bytes.
        byte[] Download(HttpListenerRequest req, out int status, out string ct) {
            ct = "text/plain";
            var acct = CookieAccount(req);
            status = 401;
            if (acct == null) return Encoding.UTF8.GetBytes("not signed in");
            Account owner;
            var msg = FindMsg(acct, req.QueryString["id"] ?? "", out owner);
            int part;
            status = 404;
            // Part N here is the (N-2)th attachment of the message, so part 2 is the first. A
            // dotted part such as 2.1, which Zimbra uses for nested MIME parts, fails TryParse and
            // gives 404.
            if (msg == null || !int.TryParse(req.QueryString["part"], out part) || part < 2 || part - 2 >= msg.Atts.Count)
                return Encoding.UTF8.GetBytes("no such part");
            var att = msg.Atts[part - 2];
            status = 200;
            ct = att.Ct;
            return att.Data;
        }

        // get_data.php: the server config for a known e-mail with the right init code.
        Dictionary<string, object> GetData(System.Collections.Specialized.NameValueCollection form) {
            string email = form["email"] ?? "";
            var cfg = store.Configs.FirstOrDefault(c => string.Equals((string)c.Attribute("email"), email, StringComparison.OrdinalIgnoreCase));
            string code = Convert.ToBase64String(Encoding.UTF8.GetBytes("INIT_CODE_SALT_PLACEHOLDER" + email));
            if (cfg == null || form["init_code"] != code)
                return new Dictionary<string, object> { { "status", "error" } };
            Func<string, string, string> v = (n, def) => string.IsNullOrEmpty((string)cfg.Attribute(n)) ? def : (string)cfg.Attribute(n);
            var data = new Dictionary<string, object> {
                { "host", v("host", "127.0.0.1") }, { "port", v("port", port.ToString()) }, { "ssl", v("ssl", "0") },
                { "message_logo", v("message_logo", "") }, { "alert_logo", v("alert_logo", "") }, { "check_update", v("check_update", "0") }
            };
            return new Dictionary<string, object> { { "status", "success" }, { "data", data } };
        }

        // Any other GET: a file under files/ beside the data file ("/" gives index.html).
        byte[] StaticFile(string urlPath, out int status, out string ct) {
            string rel = Uri.UnescapeDataString(urlPath).TrimStart('/');
            if (rel == "") rel = "index.html";
            string file = Path.GetFullPath(Path.Combine(filesDir, rel.Replace('/', Path.DirectorySeparatorChar)));
            bool ok = file.StartsWith(filesDir + Path.DirectorySeparatorChar) && File.Exists(file);
            status = ok ? 200 : 404;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            ct = ext == ".xml" ? "text/xml" : ext == ".html" ? "text/html; charset=utf-8" : ext == ".txt" ? "text/plain; charset=utf-8" : "application/octet-stream";
            return ok ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("not found");
        }
    }
}
