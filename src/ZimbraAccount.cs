/*
 * Wraps a Zimbra mail server's SOAP interface for one account: it signs in by password or by
 * preauth key, with optional two-factor codes and trusted devices, reads preferences, signatures,
 * folders, messages, contacts, appointments, quota and send-as rights, saves drafts, sends and
 * deletes messages, and uploads attachments. Each SOAP method builds its envelope as a string,
 * puts the shared zmAuthToken in the header, posts it through request and picks values out of the
 * reply by element local name. The parameterized constructor signs in at once, so the token and
 * the two-factor state exist before any other call. When a SOAP call fails with WebException, the
 * method calls refreshAuthToken and runs itself once more with tryAgainOnError false. A second
 * failure, or any other exception, gives an empty or false result instead of an exception;
 * getPrefs gives its built-in defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Z_Notifier.Classes;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Z_Notifier {
    /// <summary>
    /// Holds one account's settings and session. zmAuthToken is read afresh by every SOAP method,
    /// so a refresh made inside one method is seen by the next call. The two-factor flag, trusted
    /// token and device id are written on the sign-in path and reused by refreshAuthToken().
    /// </summary>
    public class Zimbra {
        // A private variables
        private string servicePath;


        // Public variables
        /// <summary>
        /// true if use ssl
        /// </summary>
        public bool ssl { get; }

        /// <summary>
        /// http:// or https://
        /// </summary>
        public string protocol { get; }

        /// <summary>
        /// Hostname or address
        /// </summary>
        public string host { get; }

        /// <summary>
        /// Web port
        /// </summary>
        public int port { get; }

        /// <summary>
        /// username account
        /// </summary>
        public string username { get; }

        /// <summary>
        /// password
        /// </summary>
        public string password { get; }

        /// <summary>
        /// preauth Key
        /// </summary>
        public string preauthKey { get; }

        /// <summary>
        /// auth token obtained by getToken function
        /// </summary>
        public string zmAuthToken { get; set; }

        /// <summary>
        /// Tested at the top of each pass of the chunk loop in uploadFile. Once it is true the loop
        /// stops at its next test, and the chunk just read is not written. Only the constructors
        /// set it, both to false.
        /// </summary>
        public bool cancelUpload { get; set; }

        /// <summary>
        /// webmail url
        /// </summary>
        public string webmailUrl { get; set; }

        /// <summary>
        /// url webmail with authtoken
        /// </summary>
        public string webmailUrlAuth { get; set; }

        /// <summary>
        /// proxy host with protocol and port ex: http://10.10.10.10:80
        /// </summary>
        public string proxyHost { get; }

        /// <summary>
        /// true while the server waits for a two-factor code (or a trusted device) before it
        /// gives a full session
        /// </summary>
        public bool requireTwoFactorAutentication { get; set; }

        /// <summary>
        /// trusted device token and device id, given by the server when a code is accepted with
        /// the device trusted
        /// </summary>
        public string trustedToken { get; set; } = "";

        /// <summary>
        /// Paired with trustedToken. The two are sent only when both are non-empty, and they are
        /// always replaced together.
        /// </summary>
        public string deviceId { get; set; } = "";

        // Constructor
        public Zimbra() {
            ssl = false;
            protocol = ssl ? "https://" : "http://";
            host = "";
            port = 443;
            username = "";
            password = "";
            preauthKey = "";
            servicePath = "";
            zmAuthToken = "";
            cancelUpload = false;
            proxyHost = "";
        }

        /// <summary>
        /// Signs in during construction. servicePath must be set before getZMAuthToken runs,
        /// because that call posts through request. A failed sign-in leaves zmAuthToken empty
        /// rather than throwing. A reply that asks for a code leaves requireTwoFactorAutentication
        /// true, so both need checking after construction. preauthKey is used only when password is
        /// empty.
        /// </summary>
        public Zimbra(bool ssl, string host, int port, string username, string password, string preauthKey = "", string proxyHost = "") {
            this.ssl = ssl;
            this.protocol = ssl ? "https://" : "http://";
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
            this.preauthKey = preauthKey;
            this.servicePath = protocol + this.host + ":" + this.port + "/service/soap";
            this.proxyHost = proxyHost;
            this.zmAuthToken = getZMAuthToken();
            this.cancelUpload = false;

            // Webmail URLs
            this.webmailUrl = protocol + this.host + ":" + this.port + "/?";
            // Built from the token obtained above, so it carries an empty token when sign-in
            // failed. refreshAuthToken rebuilds it whenever it stores a new token.
            this.webmailUrlAuth = protocol + this.host + ":" + this.port + "/?auth=qp&zauthtoken=" + this.zmAuthToken;
        }

        /// <summary>
        /// Sends one AuthRequest and returns the text of its authToken, or an empty string when
        /// anything fails, including a reply with no authToken element. It also sets
        /// requireTwoFactorAutentication from the reply and stores any trusted token and device id
        /// the reply carries. If the request throws before parsing, the flag keeps its earlier
        /// value.
        /// </summary>
        private string getZMAuthToken(string code = "", string trustedToken = "", string deviceId = "") {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                // Asks for an XML reply, which the XDocument.Parse below depends on.
                strb.Append("<format type=\"xml\"/>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                // A code asks the server to trust this device, so later sign-ins can send the
                // trusted token and device id it gives back instead of a new code.
                strb.Append("<AuthRequest xmlns=\"urn:zimbraAccount\"" + (code != "" ? " deviceTrusted=\"1\"" : "") + ">");
                // SecurityElement.Escape turns &, <, >, double quotes and apostrophes into
                // entities. A user name or password containing them therefore keeps the envelope
                // well-formed.
                strb.Append("<account by=\"name\">" + System.Security.SecurityElement.Escape(this.username) + "</account>");
                // A non-empty password wins. The preauth branch runs only when password is empty,
                // and then the HMAC of preauthKey takes its place.
                if (this.password != "") strb.Append("<password>" + System.Security.SecurityElement.Escape(this.password) + "</password>");
                else {
                    // Milliseconds since 1970 on the local clock, minus the local UTC offset, give
                    // Unix time in milliseconds. For example, at 12:00 local time with an offset
                    // of +02:00, the tick difference reads 12:00 as if it were UTC. Subtracting
                    // 7,200,000 ms brings it back to 10:00 UTC.
                    DateTime Jan1st1970 = new DateTime(1970, 1, 1);
                    DateTime now = DateTime.Now;
                    TimeSpan ts = new TimeSpan(now.Ticks - Jan1st1970.Ticks);
                    TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(now);
                    Int64 ms = (Int64)ts.TotalMilliseconds - (Int64)offset.TotalMilliseconds;
                    string timestamp = ms.ToString();

                    // generateToken signs expires "0" and this same timestamp string. The
                    // attribute values written here and the values put into the signed text have
                    // to stay in step.
                    strb.Append("<preauth timestamp=\"" + timestamp + "\" expires=\"0\">" + this.generateToken(timestamp) + "</preauth>");

                }
                // A code is sent alone. The trusted pair goes out only when there is no code and
                // both of its parts are non-empty, so a call given both a code and a pair sends
                // just the code.
                if (code != "") strb.Append("<twoFactorCode>" + System.Security.SecurityElement.Escape(code) + "</twoFactorCode>");
                else if (trustedToken != "" && deviceId != "") strb.Append("<trustedToken>" + System.Security.SecurityElement.Escape(trustedToken) + "</trustedToken><deviceId>" + System.Security.SecurityElement.Escape(deviceId) + "</deviceId>");
                strb.Append("</AuthRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string auth = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(auth);
                // Matched by local name and the exact text "true". Any other value, or no such
                // element, clears the flag, so every parsed sign-in reply resets it.
                this.requireTwoFactorAutentication = doc.Descendants().Any(p => p.Name.LocalName == "twoFactorAuthRequired" && p.Value == "true");
                XElement trusted = doc.Descendants().FirstOrDefault(p => p.Name.LocalName == "trustedToken");
                XElement device = doc.Descendants().FirstOrDefault(p => p.Name.LocalName == "deviceId");
                // Only a reply holding both elements replaces the stored pair. A reply with
                // neither leaves the earlier pair in place for later sign-ins.
                if (trusted != null && device != null) {
                    this.trustedToken = trusted.Value;
                    this.deviceId = device.Value;
                }
                // First throws when no authToken element is present, and the catch below turns
                // that into an empty string.
                return doc.Descendants().Where(p => p.Name.LocalName == "authToken").First().Value;
            } catch (Exception) {
                return "";
            }
        }

        /// <summary>
        /// Signs in again with no code. It sends the stored trusted pair when both parts are set;
        /// otherwise it sends just the password or preauth. Every WebException handler calls this
        /// form before its one retry.
        /// </summary>
        public bool refreshAuthToken() {
            return this.refreshAuthToken("", this.trustedToken, this.deviceId);
        }

        /// <summary>
        /// Signs in again sending a two-factor code, or a trusted token with its device id. True
        /// only when the answer is a full session.
        /// </summary>
        public bool refreshAuthToken(string code, string trustedToken, string deviceId) {
            // Taken before signing in, because getZMAuthToken rewrites
            // requireTwoFactorAutentication. A full session means a non-empty token with no code
            // pending.
            bool hadSession = this.zmAuthToken != "" && !this.requireTwoFactorAutentication;
            string auth = this.getZMAuthToken(code, trustedToken, deviceId);

            // On a failed sign-in the stored token and the webmail URL stay as they were.
            if (auth == "")
                return false;

            // An answer that still waits for a code is no session: a full one held is kept.
            if (this.requireTwoFactorAutentication && hadSession) {
                // Clearing the flag keeps the held session usable. For example, when a retry
                // refresh from a WebException handler gets a code prompt, it returns false, keeps
                // the old zmAuthToken, and does not leave the object waiting for a code.
                this.requireTwoFactorAutentication = false;
                return false;
            }

            // Reached on a full session, or on a code prompt when no full session was held. In the
            // second case the partial token the server gave is stored and the method returns
            // false, so a later call can send the code with it.
            this.zmAuthToken = auth;
            this.webmailUrlAuth = this.protocol + this.host + ":" + this.port + "/?auth=qp&zauthtoken=" + this.zmAuthToken;
            // An accepted trusted device is the one later retries send.
            if (!this.requireTwoFactorAutentication && trustedToken != "" && deviceId != "") {
                this.trustedToken = trustedToken;
                this.deviceId = deviceId;
            }
            return !this.requireTwoFactorAutentication;
        }

        /// <summary>
        /// Computes the preauth value: the values of the map joined with "|" in key order, hashed
        /// with HMAC-SHA1 keyed by the ASCII bytes of preauthKey, written as lowercase hex. The
        /// keys sort as account, by, expires, timestamp. So for username u@d and timestamp 1000 the
        /// signed text is u@d|name|0|1000, and the result is 40 hex digits. ASCIIEncoding turns any
        /// non-ASCII character into '?'.
        /// </summary>
        private string generateToken(string timestamp) {
            ASCIIEncoding ae = new ASCIIEncoding();
            HMACSHA1 myhmacsha1 = new HMACSHA1(ae.GetBytes(this.preauthKey));
            // The fields of preAuth token should be included in a SortedDictionary
            SortedDictionary<String, String> preauthMap = new SortedDictionary<String, String>();
            preauthMap.Add("account", this.username);
            preauthMap.Add("by", "name");
            preauthMap.Add("expires", "0");
            preauthMap.Add("timestamp", timestamp);

            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, string> e in preauthMap) {
                // The separator goes before every value except the first, so there is no leading
                // or trailing "|".
                if (sb.Length != 0) {
                    sb.Append("|");
                }

                sb.Append(e.Value);
            }

            // Start to generate token by HMACSHA1
            byte[] value = ae.GetBytes(sb.ToString());
            byte[] hash = myhmacsha1.ComputeHash(value);
            sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash) {
                // x2 writes each byte as two lowercase digits, padding where needed; for example,
                // byte 10 becomes 0a. The string stays twice the hash length, 20 bytes giving 40
                // characters.
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }


        #region accounts
        /// <summary>
        /// Seeds the dictionary with fallback values, then overwrites them with every pref the
        /// server returns. Keys the server omits keep their fallback. The requested prefs that have
        /// no fallback appear only if the server returns them. After a second WebException or any
        /// other error, the fallbacks alone come back.
        /// </summary>
        public Dictionary<string, string> getPrefs(bool tryAgainOnError = true) {
            // Default preferences
            Dictionary<string, string> prefs = new Dictionary<string, string>();
            prefs.Add("zimbraPrefIncludeSharedItemsInSearch", "TRUE");
            // The signed-in username stands as the fallback sender display name.
            prefs.Add("zimbraPrefFromDisplay", this.username);
            prefs.Add("zimbraPrefHtmlEditorDefaultFontColor", "#000000");
            prefs.Add("zimbraPrefHtmlEditorDefaultFontFamily", "tahoma,new york,times,serif");
            prefs.Add("zimbraPrefHtmlEditorDefaultFontSize", "12pt");
            prefs.Add("zimbraPrefComposeFormat", "html");

            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                // Each request carries the current zmAuthToken here. Because the retry below
                // rebuilds the whole envelope, it picks up the token that refreshAuthToken just
                // stored.
                strb.Append("<authToken>" + zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<GetPrefsRequest xmlns=\"urn:zimbraAccount\">");
                strb.Append("<pref name=\"zimbraPrefIncludeSharedItemsInSearch\" />");
                strb.Append("<pref name=\"zimbraPrefDefaultSignatureId\" />");
                strb.Append("<pref name=\"zimbraPrefFromDisplay\" />");
                strb.Append("<pref name=\"zimbraPrefHtmlEditorDefaultFontColor\" />");
                strb.Append("<pref name=\"zimbraPrefHtmlEditorDefaultFontFamily\" />");
                strb.Append("<pref name=\"zimbraPrefHtmlEditorDefaultFontSize\" />");
                strb.Append("<pref name=\"zimbraPrefComposeFormat\" />");
                strb.Append("<pref name=\"zimbraPrefMailSendReadReceipts\" />");
                strb.Append("</GetPrefsRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                var lista = doc.Descendants().Where(p => p.Name.LocalName == "pref").ToList();

                // Each pref is keyed by the value of its last attribute. The indexer overwrites,
                // so a key matching a fallback replaces it, and a key returned twice keeps its
                // last value.
                foreach (var e in lista)
                    prefs[e.LastAttribute.Value] = e.Value;

                return prefs;
            } catch (WebException) {
                // One retry with a refreshed token. The nested call passes false, so a second
                // WebException ends in the fallbacks instead of looping.
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getPrefs(false);
                } else
                    return prefs;
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return prefs;
            }
        }

        // List signatures
        public Dictionary<string, Signature> getSignatures(bool tryAgainOnError = true) {
            // Returns the signatures keyed by id, each with its name plus the type and text of its
            // first content element. A signature missing id, name, or a content element with a
            // type attribute throws, and so does a repeated id through Dictionary.Add. Either way
            // the whole call ends in the general catch with an empty dictionary.
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<GetSignaturesRequest xmlns=\"urn:zimbraAccount\">");
                strb.Append("</GetSignaturesRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "signature");

                Dictionary<string, Signature> lstSignatures = new Dictionary<string, Signature>();

                foreach (XElement signElement in elements) {
                    string id = signElement.Attribute("id").Value;
                    Signature s = new Signature();
                    s.name = signElement.Attribute("name").Value;
                    s.type = signElement.Descendants().Where(p => p.Name.LocalName == "content").First().Attribute("type").Value;
                    s.content = signElement.Descendants().Where(p => p.Name.LocalName == "content").First().Value;
                    lstSignatures.Add(signElement.Attribute("id").Value, s);
                }

                return lstSignatures;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getSignatures(false);
                } else
                    return new Dictionary<string, Signature>();
            } catch (Exception) {
                return new Dictionary<string, Signature>();
            }
        }

        #endregion accounts

        #region folders

        /// <summary>
        /// Returns the folders of one view type as a single flat list. Without folderId the whole
        /// tree is requested. Its first link or folder element, the root, is dropped; every later
        /// folder of the right view is added; and every link is loaded by calling this method again
        /// with the link's id and inLink true. In that inner call the first element is the shared
        /// folder itself, and it is kept.
        /// </summary>
        public List<ZFolder> getFolder(string folderId = "", string folderType = "message", bool inLink = false, bool removeChats = true, bool removeTrash = true, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<GetFolderRequest xmlns=\"urn:zimbraMail\">");
                // Asks for the subtree under one folder id. The link recursion below uses it.
                if (folderId != "") strb.Append("<folder l=\"" + folderId + "\" />");
                strb.Append("</GetFolderRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);
                List<ZFolder> folders = new List<ZFolder>();

                // Descendants walks in document order, so the first match is the outermost folder
                // of the reply and nested folders come after their parents.
                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "link" || p.Name.LocalName == "folder");
                bool isFirst = true;
                foreach (XElement xfolder in elements) {
                    if (isFirst) {
                        // The first element is the root; keep it only when loading a shared folder
                        if (inLink) {
                            // Elements with no view attribute pass the filter along with those
                            // whose view equals folderType.
                            if (xfolder.Attribute("view") == null || xfolder.Attribute("view").Value == folderType) {
                                ZFolder folder = new ZFolder();
                                folder.id = xfolder.Attribute("id").Value;
                                // A shared root gets the owner's zid and the remote rid joined as
                                // zid:rid; for example, zid abc and rid 257 give abc:257. If
                                // either attribute is missing, sharedId is not set here.
                                if (xfolder.Attribute("zid") != null && xfolder.Attribute("rid") != null) folder.sharedId = xfolder.Attribute("zid").Value + ":" + xfolder.Attribute("rid").Value;
                                if (xfolder.Attribute("name") != null) folder.name = xfolder.Attribute("name").Value;
                                if (xfolder.Attribute("color") != null) folder.color = xfolder.Attribute("color").Value;
                                if (xfolder.Attribute("rgb") != null) folder.rgb = xfolder.Attribute("rgb").Value;
                                if (xfolder.Attribute("l") != null) folder.l = xfolder.Attribute("l").Value;
                                if (xfolder.Attribute("absFolderPath") != null) folder.path = xfolder.Attribute("absFolderPath").Value;
                                // Int32.Parse throws on a non-numeric count, which ends the whole
                                // call in the general catch with an empty list.
                                if (xfolder.Attribute("u") != null) folder.unreadMessage = Int32.Parse(xfolder.Attribute("u").Value);
                                if (xfolder.Attribute("n") != null) folder.totalMessage = Int32.Parse(xfolder.Attribute("n").Value);
                                if (xfolder.Attribute("view") != null) folder.type = xfolder.Attribute("view").Value;
                                // This branch runs only when inLink is true, so the root of a
                                // shared folder is marked not local.
                                folder.isLocal = !inLink;

                                // Filtering goes by display name, so any folder named Chats or
                                // Trash is skipped when its flag is on, shared roots included.
                                if (removeChats && folder.name == "Chats") continue;
                                if (removeTrash && folder.name == "Trash") continue;

                                folders.Add(folder);
                            }
                        }

                        isFirst = false;
                    } else {
                        //If its a link load it
                        if (xfolder.Name.LocalName == "link" && !inLink) {
                            if (xfolder.Attribute("view") == null || xfolder.Attribute("view").Value == folderType) {
                                // The nested call uses the default removeChats, removeTrash and
                                // tryAgainOnError values, not this call's. It returns an empty
                                // list when it fails, so one unreachable share leaves the rest of
                                // the list intact.
                                List<ZFolder> sharedFolder = this.getFolder(xfolder.Attribute("id").Value, folderType, true);
                                if (sharedFolder != null)
                                    folders = folders.Concat(sharedFolder).ToList();
                            }
                        } else {
                            if (xfolder.Attribute("view") == null || xfolder.Attribute("view").Value == folderType) {
                                ZFolder folder = new ZFolder();
                                folder.id = xfolder.Attribute("id").Value;
                                // For folders in this branch sharedId is simply the id, so it is
                                // filled for local folders as well as for shared roots that carry
                                // zid and rid.
                                folder.sharedId = xfolder.Attribute("id").Value;
                                if (xfolder.Attribute("name") != null) folder.name = xfolder.Attribute("name").Value;
                                if (xfolder.Attribute("color") != null) folder.color = xfolder.Attribute("color").Value;
                                if (xfolder.Attribute("rgb") != null) folder.rgb = xfolder.Attribute("rgb").Value;
                                if (xfolder.Attribute("l") != null) folder.l = xfolder.Attribute("l").Value;
                                if (xfolder.Attribute("absFolderPath") != null) folder.path = xfolder.Attribute("absFolderPath").Value;
                                if (xfolder.Attribute("u") != null) folder.unreadMessage = Int32.Parse(xfolder.Attribute("u").Value);
                                if (xfolder.Attribute("n") != null) folder.totalMessage = Int32.Parse(xfolder.Attribute("n").Value);
                                if (xfolder.Attribute("view") != null) folder.type = xfolder.Attribute("view").Value;
                                folder.isLocal = !inLink;

                                if (removeChats && folder.name == "Chats") continue;
                                if (removeTrash && folder.name == "Trash") continue;

                                folders.Add(folder);
                            }
                        }
                    }
                }

                return folders;
            } catch (WebException) {
                // Retried with every original argument, inLink included, so a failed shared-folder
                // load is retried as a shared-folder load.
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return getFolder(folderId, folderType, inLink, removeChats, removeTrash, false);
                } else
                    return new List<ZFolder>();
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return new List<ZFolder>();
            }
        }

        #endregion folders

        #region messages

        /// <summary>
        /// Saves the message as a draft and returns the id from the first m element of the reply,
        /// or an empty string on failure. A non-empty tempMsg.id goes out as the id attribute of m;
        /// an empty one is omitted. Participants, attachments and body are written in the same
        /// shape sendMsg uses.
        /// </summary>
        public string saveDraft(ZEmail tempMsg, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<SaveDraftRequest xmlns=\"urn:zimbraMail\">");

                // Message
                string msg = "<m su=\"" + Zimbra.clearHTML(tempMsg.subject) + "\"";
                if (tempMsg.id != "")
                    msg += " id=\"" + tempMsg.id + "\"";
                msg += ">";
                // The subject went through clearHTML, which also escapes double quotes. A subject
                // containing a quote therefore cannot end the su attribute early.
                strb.Append(msg);

                // Participants
                if (tempMsg.participants.Count > 0)
                    foreach (Participant participant in tempMsg.participants)
                        strb.Append("<e a=\"" + System.Security.SecurityElement.Escape(participant.username) + "\" p=\"" + System.Security.SecurityElement.Escape(participant.displayName) + "\" t=\"" + participant.type + "\" />");

                // Attachments
                string setIdAtt = "";

                // Attachments not yet saved are referenced by their upload ids, joined with
                // commas, trailing one included. For example, ids a and b give aid="a,b,".
                foreach (Z_Notifier.Classes.Attachment att in tempMsg.attachments.Where(p => !p.saved))
                    setIdAtt += att.id + ",";

                bool is_attach = false;

                string strAtt = "";
                if (setIdAtt != "") {
                    strAtt += "<attach  aid=\"" + setIdAtt + "\">";
                    is_attach = true;
                } else
                    strAtt = "<attach>";

                // Attachments already saved are referenced by tempMsg.id and their part instead of
                // by an upload id. Both kinds can share the one attach element.
                foreach (Z_Notifier.Classes.Attachment att in tempMsg.attachments.Where(p => p.saved)) {
                    strAtt += "<mp mid=\"" + tempMsg.id + "\" part=\"" + att.part + "\" />";
                    is_attach = true;
                }
                strAtt += "</attach>";
                // The attach element is added only when at least one attachment of either kind
                // exists. With none, the string built above is dropped.
                if (is_attach)
                    strb.Append(strAtt);

                // Content
                if (tempMsg.format == EmailFormat.HTML) {
                    // HTML messages carry the plain and the HTML body as two alternatives. Both
                    // are escaped by clearHTML, so the markup of the html body travels as text
                    // inside content.
                    strb.Append("<mp ct=\"multipart/alternative\">");
                    strb.Append("<mp ct=\"text/plain\">");
                    strb.Append("<content>" + Zimbra.clearHTML(tempMsg.text) + "</content>");
                    strb.Append("</mp>");
                    strb.Append("<mp ct=\"text/html\">");
                    strb.Append("<content>" + Zimbra.clearHTML(tempMsg.html) + "</content>");
                    strb.Append("</mp>");
                    strb.Append("</mp>");
                } else {
                    strb.Append("<mp ct=\"text/plain\">");
                    strb.Append("<content>" + Zimbra.clearHTML(tempMsg.text) + "</content>");
                    strb.Append("</mp>");
                }

                strb.Append("</m>");
                strb.Append("</SaveDraftRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // First throws when the reply has no m element, and the general catch turns that
                // into an empty string.
                return doc.Descendants().Where(p => p.Name.LocalName == "m").First().Attribute("id").Value;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.saveDraft(tempMsg, false);
                } else
                    return "";
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return "";
            }
        }

        /// <summary>
        /// Sends the message and returns true once the reply holds an m element. It returns false
        /// before any network call unless there is at least one t, c or b participant and exactly
        /// one f participant. A participant of type s makes the request run as the f account when
        /// that account differs from the signed-in username.
        /// </summary>
        public bool sendMsg(ZEmail tempMsg, bool tryAgainOnError = true) {
            // If there are no participants to, block and CC
            if (tempMsg.participants.Where(p => (p.type == ParticipantType.t || p.type == ParticipantType.c) || p.type == ParticipantType.b).Count() <= 0) return false;
            // If there are no participants from
            if (tempMsg.participants.Where(p => p.type == ParticipantType.f).Count() != 1) return false;

            try {
                string participantsXml = "";
                string participantUsername = "";
                bool isSendOnBehalfOf = false;
                // Participants
                if (tempMsg.participants.Count > 0)
                    foreach (Participant participant in tempMsg.participants) {
                        // Any s participant marks the send as on behalf of someone. The f address
                        // is remembered for the header below.
                        if (participant.type == ParticipantType.s) isSendOnBehalfOf = true;
                        if (participant.type == ParticipantType.f) participantUsername = participant.username;
                        // t is the enum name of the participant type; for example,
                        // ParticipantType.c is written as t="c".
                        participantsXml += "<e a=\"" + System.Security.SecurityElement.Escape(participant.username) + "\" p=\"" + System.Security.SecurityElement.Escape(participant.displayName) + "\" t=\"" + participant.type + "\" />";
                    }

                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                // The account element in the context switches the request to the f account. It is
                // left out when the f address is the signed-in user, even if an s participant is
                // present.
                if (isSendOnBehalfOf && participantUsername != this.username)
                    strb.Append("<account by=\"name\">" + System.Security.SecurityElement.Escape(participantUsername) + "</account>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<SendMsgRequest xmlns=\"urn:zimbraMail\">");

                // Message
                string msg = "<m su=\"" + Zimbra.clearHTML(tempMsg.subject) + "\"";
                // Priority becomes the f flag: "!" for high, "?" for low, nothing for normal.
                // searchMessage reads the same characters back.
                if (tempMsg.priority == EmailPriority.high)
                    msg += " f=\"!\"";
                else if (tempMsg.priority == EmailPriority.low)
                    msg += " f=\"?\"";

                // A message with an id sends that same value both as id and as did.
                if (tempMsg.id != "")
                    msg += " id=\"" + tempMsg.id + "\" did =\"" + tempMsg.id + "\"";
                msg += ">";
                strb.Append(msg);

                // Participants
                strb.Append(participantsXml);

                // Attachments
                string setIdAtt = "";

                foreach (Z_Notifier.Classes.Attachment att in tempMsg.attachments.Where(p => !p.saved))
                    setIdAtt += att.id + ",";

                bool is_attach = false;

                string strAtt = "";
                if (setIdAtt != "") {
                    strAtt += "<attach  aid=\"" + setIdAtt + "\">";
                    is_attach = true;
                } else
                    strAtt = "<attach>";

                foreach (Z_Notifier.Classes.Attachment att in tempMsg.attachments.Where(p => p.saved)) {
                    strAtt += "<mp mid=\"" + tempMsg.id + "\" part=\"" + att.part + "\" />";
                    is_attach = true;
                }
                strAtt += "</attach>";
                if (is_attach)
                    strb.Append(strAtt);

                // Content
                if (tempMsg.format == EmailFormat.HTML) {
                    strb.Append("<mp ct=\"multipart/alternative\">");
                    strb.Append("<mp ct=\"text/plain\">");
                    strb.Append("<content>" + Zimbra.clearHTML(tempMsg.text) + "</content>");
                    strb.Append("</mp>");
                    strb.Append("<mp ct=\"text/html\">");
                    strb.Append("<content>" + Zimbra.clearHTML(tempMsg.html) + "</content>");
                    strb.Append("</mp>");
                    strb.Append("</mp>");
                } else {
                    strb.Append("<mp ct=\"text/plain\">");
                    strb.Append("<content>" + Zimbra.clearHTML(tempMsg.text) + "</content>");
                    strb.Append("</mp>");
                }

                strb.Append("</m>");
                strb.Append("</SendMsgRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // Only checks that the reply holds an m element. First throws otherwise, and the
                // general catch then returns false.
                doc.Descendants().Where(p => p.Name.LocalName == "m").First();

                return true;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.sendMsg(tempMsg, false);
                } else
                    return false;
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return false;
            }

        }

        /// <summary>
        /// All messages of one folder, read or unread, newest first, with retry on WebException
        /// left on.
        /// </summary>
        public List<ZMessage> searchTemplateMessages(int limit, int offset, string folder) {
            return this.searchMessage(limit, offset, new string[] { folder }, false);
        }

        /// <summary>
        /// Unread messages of the given folders. A non-empty afterDate goes into the query
        /// unchanged as mdate:&gt;afterDate.
        /// </summary>
        public List<ZMessage> searchUnreadMessage(int limit, int offset, string[] folders, string afterDate = "") {
            return this.searchMessage(limit, offset, folders, true, true, afterDate);
        }

        /// <summary>
        /// return a list messages paginated
        /// </summary>
        /// <param name="limit">limit per request</param>
        /// <param name="offset">position to start load messages</param>
        /// <param name="folders">folders to listen messages server</param>
        /// <returns></returns>
        public List<ZMessage> searchMessage(int limit, int offset, string[] folders, bool onlyUnread, bool tryAgainOnError = true, string afterDate = "") {
            try {
                // An empty folder list gives an empty list without a server call.
                if (folders.Length == 0) return new List<ZMessage>();

                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                // dateDesc with offset and limit returns one newest-first page; for example, limit
                // 20 and offset 40 give the third page of 20. needExp and recip are sent with
                // fixed values.
                strb.Append("<SearchRequest xmlns=\"urn:zimbraMail\" sortBy=\"dateDesc\" offset=\"" + offset + "\" limit=\"" + limit + "\" types=\"message\" recip=\"0\" needExp=\"1\">");
                strb.Append("<query>");
                if (onlyUnread) strb.Append("(is:unread)");
                if (afterDate != "") strb.Append("(mdate:>" + afterDate + ")");

                // The folder terms are ORed in one group after the unread and date terms. With
                // onlyUnread, afterDate D and folders 2 and 5, the query reads
                // (is:unread)(mdate:>D) (inid:"2" OR inid:"5").
                string strQuery = " (";
                for (int i = 0; i < folders.Length; i++) {
                    strQuery += "inid:\"" + folders[i] + "\"";
                    if (i < folders.Length - 1) strQuery += " OR ";
                }
                strQuery += ")";

                strb.Append(strQuery);
                strb.Append("</query>");
                strb.Append("</SearchRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                IEnumerable<XElement> messages = doc.Descendants().Where(p => p.Name.LocalName == "m");

                List<ZMessage> result = new List<ZMessage>();
                foreach (XElement msg in messages) {
                    ZMessage zmsg = new ZMessage();
                    // l, id and d must be present. A message without one throws, and the whole
                    // page comes back empty from the general catch.
                    zmsg.folder = msg.Attribute("l").Value;
                    string flags = msg.Attribute("f") != null ? msg.Attribute("f").Value : "";
                    // "!" is tested first, so a flag string holding both characters gives high
                    // priority.
                    zmsg.priority = flags.Contains("!") ? EmailPriority.high : (flags.Contains("?") ? EmailPriority.low : EmailPriority.normal);
                    zmsg.id = msg.Attribute("id").Value;
                    zmsg.date = Int64.Parse(msg.Attribute("d").Value);
                    XElement element = msg.Descendants().Where(n => n.Name.LocalName == "fr").Count() > 0 ? msg.Descendants().Where(n => n.Name.LocalName == "fr").First() : null;
                    zmsg.fragment = element != null ? element.Value : "";

                    element = msg.Descendants().Where(n => n.Name.LocalName == "su").Count() > 0 ? msg.Descendants().Where(n => n.Name.LocalName == "su").First() : null;
                    zmsg.subject = element != null ? element.Value : "";

                    // Only the first e element is read, and it is stored as the f participant.
                    // When the message has none, an f participant with empty address and name is
                    // still added.
                    XElement emailElement = msg.Descendants().Where(n => n.Name.LocalName == "e").FirstOrDefault();
                    string email = "";
                    string name = "";
                    if (emailElement != null) {
                        if (emailElement.Attribute("a") != null) {
                            email = emailElement.Attribute("a").Value;
                        }

                        // The name prefers the p attribute and falls back to d. With neither it
                        // stays empty.
                        if (emailElement.Attribute("p") != null) {
                            name = emailElement.Attribute("p").Value;
                        } else if (emailElement.Attribute("d") != null) {
                            name = emailElement.Attribute("d").Value;
                        }
                    }
                    zmsg.participants.Add(new Participant(email, name, ParticipantType.f));

                    result.Add(zmsg);
                }

                return result;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.searchMessage(limit, offset, folders, onlyUnread, false, afterDate);
                } else
                    return new List<ZMessage>();
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return new List<ZMessage>();
            }
        }

        /// <summary>
        /// Reads one message with its HTML body and returns the subject, every participant, and the
        /// text and html bodies. It gives an empty ZEmail when the reply has no m element or any
        /// step fails.
        /// </summary>
        public ZEmail getMsg(string id, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<GetMsgRequest xmlns=\"urn:zimbraMail\">");
                strb.Append("<m html=\"1\" id=\"" + id + "\"></m>");
                strb.Append("</GetMsgRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());
                // Every dfsrc=" in the raw reply text becomes src=" before parsing, so those
                // attributes reach msg.html under the name src. The replace covers the whole
                // reply, not just the body.
                response = response.Replace("dfsrc=\"", "src=\"");
                XDocument doc = XDocument.Parse(response);

                XElement messages = doc.Descendants().Where(p => p.Name.LocalName == "m").FirstOrDefault();

                if (messages == null) return new ZEmail();

                ZEmail msg = new ZEmail();

                msg.subject = messages.Descendants().Where(n => n.Name.LocalName == "su").Count() > 0 ? messages.Descendants().Where(n => n.Name.LocalName == "su").First().Value : "";

                IEnumerable<XElement> messagesParticipants = messages.Descendants().Where(n => n.Name.LocalName == "e");

                foreach (XElement part in messagesParticipants) {
                    string email = "";
                    string type = "";
                    string name = "";
                    // Missing a, t or p attributes become empty strings.
                    // Participant.getParticipantTypeByName maps the type text.
                    if (part.Attributes("a").Count() != 0) {
                        email = part.Attribute("a").Value;
                    }
                    if (part.Attributes("t").Count() != 0) {
                        type = part.Attribute("t").Value;
                    }
                    if (part.Attributes("p").Count() != 0) {
                        name = part.Attribute("p").Value;
                    }

                    msg.participants.Add(new Participant(email, name, Participant.getParticipantTypeByName(type)));
                }

                IEnumerable<XElement> messagesParts = messages.Descendants().Where(n => n.Name.LocalName == "mp");
                // Parts are scanned in document order and each match overwrites the field, so when
                // there are several text/html or text/plain parts the last one found is kept. A
                // part without a ct attribute throws and empties the whole result.
                foreach (XElement part in messagesParts) {
                    string contentType = part.Attribute("ct").Value;
                    if (contentType == "text/html") {
                        XElement c = part.Descendants().Where(n => n.Name.LocalName == "content").FirstOrDefault();
                        msg.html = c != null ? c.Value : "";
                    } else if (contentType == "text/plain") {
                        XElement c = part.Descendants().Where(n => n.Name.LocalName == "content").FirstOrDefault();
                        msg.text = c != null ? c.Value : "";
                    }
                }

                return msg;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getMsg(id, false);
                } else
                    return new ZEmail();
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return new ZEmail();
            }
        }

        /// <summary>
        /// Deletes the message with the given id through a MsgActionRequest with op delete. It
        /// returns true when the reply holds a MsgActionResponse element, and false otherwise or
        /// after a second WebException.
        /// </summary>
        public bool deleteMsg(string mid, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<MsgActionRequest xmlns=\"urn:zimbraMail\">");
                strb.Append("<action id=\"" + mid + "\" op=\"delete\" />");
                strb.Append("</MsgActionRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // First throws when that element is missing, and the general catch turns that into
                // false.
                XElement messages = doc.Descendants().Where(p => p.Name.LocalName == "MsgActionResponse").First();

                return messages != null;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.deleteMsg(mid, false);
                } else
                    return false;
            } catch (Exception) {
                return false;
            }
        }


        /// <summary>
        /// Identities come first, led by the default one, then IMAP and POP3 data sources, then
        /// send-as and on-behalf-of rights. Each call handles its own failures, so a failing source
        /// just adds nothing.
        /// </summary>
        public List<Personality> getAllPersonalities() {
            List<Personality> personalities = this.getIdentities();
            personalities.AddRange(this.getDataSources());
            personalities.AddRange(this.getAllDelegatedAccounts());
            return personalities;
        }

        /// <summary>
        /// Returns one Personality per identity, filled from its a children named
        /// zimbraPrefFromDisplay, zimbraPrefFromAddress and zimbraPrefIdentityName. The identity
        /// named DEFAULT is moved to the front.
        /// </summary>
        public List<Personality> getIdentities(bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<GetIdentitiesRequest xmlns=\"urn:zimbraAccount\" />");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // Only a check: First throws when the reply lacks GetIdentitiesResponse, and the
                // general catch then returns an empty list.
                XElement result = doc.Descendants().Where(p => p.Name.LocalName == "GetIdentitiesResponse").First();

                List<Personality> personalities = new List<Personality>();

                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "identity");

                foreach (XElement identity in elements) {
                    Personality personality = new Personality();
                    personality.id = identity.Attribute("id").Value;

                    XElement fromDisplayEl = identity.Descendants().Where(p => p.Name.LocalName == "a" && p.Attribute("name").Value == "zimbraPrefFromDisplay").FirstOrDefault();
                    personality.fromDisplay = fromDisplayEl != null ? fromDisplayEl.Value : "";

                    XElement emailEl = identity.Descendants().Where(p => p.Name.LocalName == "a" && p.Attribute("name").Value == "zimbraPrefFromAddress").FirstOrDefault();
                    personality.email = emailEl != null ? emailEl.Value : "";

                    XElement nameEl = identity.Descendants().Where(p => p.Name.LocalName == "a" && p.Attribute("name").Value == "zimbraPrefIdentityName").FirstOrDefault();
                    // The raw name DEFAULT is shown through ZN.getString("DEFAULT"); other names
                    // are kept as given.
                    personality.name = nameEl == null ? "" : (nameEl.Value != "DEFAULT" ? nameEl.Value : ZN.getString("DEFAULT"));

                    // isDefault compares the raw name, not the display text set above, so it still
                    // finds the default identity after the name is replaced.
                    personality.isDefault = nameEl.Value == "DEFAULT";
                    personality.type = personality.isDefault ? PersonalityType.Default : PersonalityType.Identity;
                    personality.completeName = personality.getCompleteName();

                    // Inserting at 0 puts the default first wherever it appears in the reply. With
                    // two DEFAULT entries, the later one ends up first.
                    if (personality.isDefault)
                        personalities.Insert(0, personality);
                    else
                        personalities.Add(personality);
                }

                return personalities;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getIdentities(false);
                } else
                    return new List<Personality>();
            } catch (Exception) {
                return new List<Personality>();
            }
        }

        /// <summary>
        /// Returns IMAP sources followed by POP3 sources as personalities. Missing attributes
        /// become empty strings.
        /// </summary>
        public List<Personality> getDataSources(bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<GetDataSourcesRequest xmlns=\"urn:zimbraMail\" />");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // Only a check: First throws when the reply lacks GetDataSourcesResponse, and the
                // general catch then returns an empty list.
                XElement result = doc.Descendants().Where(p => p.Name.LocalName == "GetDataSourcesResponse").First();

                List<Personality> personalities = new List<Personality>();

                IEnumerable<XElement> imaps = doc.Descendants().Where(p => p.Name.LocalName == "imap");
                foreach (XElement identity in imaps) {
                    Personality personality = new Personality();
                    personality.id = identity.Attribute("id") != null ? identity.Attribute("id").Value : "";
                    personality.name = identity.Attribute("name") != null ? identity.Attribute("name").Value : "";
                    personality.fromDisplay = identity.Attribute("fromDisplay") != null ? identity.Attribute("fromDisplay").Value : "";
                    // The email falls back from emailAddress to username; for example, a source
                    // carrying only username u gets email u.
                    personality.email = identity.Attribute("emailAddress") != null ? identity.Attribute("emailAddress").Value : (identity.Attribute("username") != null ? identity.Attribute("username").Value : "");
                    personality.type = PersonalityType.Imap;
                    personality.completeName = personality.getCompleteName();

                    personalities.Add(personality);
                }

                IEnumerable<XElement> pop3s = doc.Descendants().Where(p => p.Name.LocalName == "pop3");
                foreach (XElement identity in pop3s) {
                    Personality personality = new Personality();
                    personality.id  = identity.Attribute("id") != null ? identity.Attribute("id").Value : "";
                    personality.name  = identity.Attribute("name") != null ? identity.Attribute("name").Value : "";
                    personality.fromDisplay = identity.Attribute("fromDisplay") != null ? identity.Attribute("fromDisplay").Value : "";
                    personality.email  = identity.Attribute("emailAddress") != null ? identity.Attribute("emailAddress").Value : (identity.Attribute("username") != null? identity.Attribute("username").Value : "");
                    personality.type  = PersonalityType.Pop3;
                    personality.completeName = personality.getCompleteName();

                    personalities.Add(personality);
                }
                return personalities;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getDataSources(false);
                } else
                    return new List<Personality>();
            } catch (Exception) {
                return new List<Personality>();
            }
        }

        /// <summary>
        /// Upload and add file in attachments
        /// </summary>
        /// <param name="file">file to upload</param>
        /// <param name="tempEmail">email to save attach</param>
        /// <param name="totalBytes">total bytes uploaded in the write session</param>
        /// <param name="prbar">reference to show progress uploading</param>
        /// <returns></returns>
        public bool uploadFile(string file, ZEmail tempEmail, ref long totalBytes, Telerik.WinControls.UI.RadProgressBar prbar = null, List<Z_Notifier.Classes.Attachment> tempAttList = null, int index = 0, int nFiles = 1) {
            // Posts one file to the upload servlet and, on success, adds an Attachment carrying
            // the returned upload id to tempAttList when one is given, otherwise to
            // tempEmail.attachments. The body streams in 4096-byte chunks while prbar shows this
            // file's share of a batch of nFiles, where index is its zero-based place. totalBytes
            // grows by every byte written. A WebException refreshes the token but is not retried
            // here; both failure paths return false.
            try {
            string fileName = Path.GetFileName(file);
            // Without a bar the progress goes to one that is not shown.
            prbar = prbar ?? new Telerik.WinControls.UI.RadProgressBar();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.protocol + this.host + ":" + this.port + "/service/upload?fmt=extended,raw");
            request.Headers.Add("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
            // The content type comes from the file extension through MimeMapping.
            request.ContentType = System.Web.MimeMapping.GetMimeMapping(fileName);

            // proxy config
            if (this.proxyHost != "") {
                // The second WebProxy argument bypasses the proxy for local addresses, and the
                // process's default credentials are offered to the proxy.
                WebProxy proxy = new WebProxy(this.proxyHost, true) {
                    UseDefaultCredentials = true
                };
                request.Proxy = proxy;
            }

            // The session token goes in a ZM_AUTH_TOKEN cookie scoped to the server root, because
            // this plain POST has no SOAP header to carry it.
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(new Uri(this.protocol + this.host + ":" + this.port + "/"), new Cookie("ZM_AUTH_TOKEN", this.zmAuthToken));
            request.Method = "POST";
            // -1 is Timeout.Infinite, so a large upload is not cut off by the default request
            // timeout.
            request.Timeout = -1;

            FileInfo fileInfo = new FileInfo(file);
            request.ContentLength = fileInfo.Length;

            using (Stream stream = request.GetRequestStream())
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read)) {
            byte[] buffer = new byte[4096];

            // One step per full 4096-byte block plus one. A 10,000-byte file gives 10000 / 4096 =
            // 2, so 3 steps, matching reads of 4096, 4096 and 1808 bytes.
            int totalSteps = Convert.ToInt32(fileInfo.Length / 4096) + 1;
            int read = 0;
            int steps = 0;

            // The loop ends at end of file or when cancelUpload is set. In the cancel case the
            // chunk just read is not written, and the code after the loop still asks for the
            // server's reply.
            while ((read = fs.Read(buffer, 0, buffer.Length)) != 0 && !this.cancelUpload) {
                stream.Write(buffer, 0, read);
                steps++;

                // Each file owns 100 / nFiles percent of the bar. With nFiles 4 and index 1,
                // stepPerFile is 25 and Value2 marks 50 as this file's end. After 2 of 4 steps,
                // Value1 is 0.5 * 25 + 25 = 37.5, stored as 37.
                double stepPerFile = ((100 / (double)nFiles) * index);

                prbar.Value2 = (int)((100 / (double)nFiles) * (index + 1));
                prbar.Value1 = (int)(((float)steps / totalSteps) * (100 / (double)nFiles) + stepPerFile);

                // totalBytes is a ref parameter, so the running count carries across the files of
                // a batch, and the size text shows it.
                totalBytes += read;

                string strTotBytes = "";


                // The size text uses MB above Constants.ONE_MB, KB above Constants.ONE_KB, and raw
                // bytes otherwise, each formatted with N1.
                if (totalBytes > Constants.ONE_MB)
                    strTotBytes = (totalBytes / Constants.ONE_MB).ToString("N1") + "MB";
                else if (totalBytes > Constants.ONE_KB)
                    strTotBytes = (totalBytes / Constants.ONE_KB).ToString("N1") + "KB";
                else
                    strTotBytes = totalBytes + "B";

                // The text shows Value1 as a percent, then index as the number of files already
                // finished out of nFiles, then the running size.
                prbar.Text = prbar.Value1 + "% (" + index + "/" + nFiles + " " + ZN.getString("file_completed") + " - " + strTotBytes + " " + ZN.getString("bytesLoaded") + ")";
                // DoEvents lets the window repaint and handle pending events between chunks while
                // this synchronous loop runs.
                System.Windows.Forms.Application.DoEvents();
                // Value1 reaches 100 only on the final step of the last file in the batch; for
                // example, index 3 of 4 gives 25 + 75. Both values then go back to 0.
                if (prbar.Value1 == 100) {
                    prbar.Value1 = 0;
                    prbar.Value2 = 0;
                }
            }
            }

            // GetResponse throws WebException on an error status, which lands in the handler at
            // the end.
            WebResponse response = request.GetResponse();
            Stream streamResponse = response.GetResponseStream();

            // read the stream response
            StreamReader reader = new StreamReader(streamResponse);
            string jsonresponse = reader.ReadToEnd();
            reader.Close();
            response.Close();

            // The reply is read as plain text. The outer [{ and }] are stripped, the rest is split
            // on commas, and the third field becomes the upload id once its "aid": prefix and
            // every double quote are removed; for example, a third field "aid":"x1" gives x1. A
            // reply with fewer than three fields throws IndexOutOfRangeException, which is handled
            // as a failure.
            jsonresponse = jsonresponse.Replace("[{", "").Replace("}]", "");
            string[] strjsonresponse = jsonresponse.Split(',');
            string attId = strjsonresponse[2].Replace("\"aid\":", "").Replace("\"", "");
            string[] nameParts = fileName.Split('.');
            // The name is the text before the last dot and the extension the piece after it. A
            // name without a dot gets ".file".
            string name = nameParts.Count() < 2 ? fileName : fileName.Substring(0, fileName.LastIndexOf('.'));
            // For example, report.v2.pdf gives name report.v2 and extension pdf, without the dot.
            // Only the no-dot case gets ".file", with its dot.
            string ext = "";
            if (nameParts.Count() < 2)
                ext = ".file";
            else
                ext = nameParts[nameParts.Count() - 1];

            Z_Notifier.Classes.Attachment att = new Z_Notifier.Classes.Attachment(name, ext, attId, index + 2, fileInfo.Length, false, file);
            (tempAttList ?? tempEmail.attachments).Add(att);

            return true;
            } catch(WebException) {
                // Unlike the SOAP methods, this one does not retry. The token is refreshed so a
                // later call uses the new one, and false is returned.
                this.refreshAuthToken();
                return false;
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        #endregion messages

        /// <summary>
        /// Reads one page of account entries from the global address list, via a SearchGalRequest
        /// with an empty name sorted by name, and turns every non-blank address of each entry into
        /// its own Contact. Entries without an address are skipped, and an address already in this
        /// page's list is not added again. One page can therefore yield more or fewer contacts than
        /// limit.
        /// </summary>
        public List<Contact> getGalContacts(int limit, int start = 0, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<SearchGalRequest xmlns=\"urn:zimbraAccount\" name=\"\" sortBy=\"nameAsc\" needIsMember=\"directOnly\" needIsOwner=\"1\" offset=\"" + start + "\" limit=\"" + limit + "\" type=\"account\">");
                strb.Append("</SearchGalRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "cn");

                List<Contact> contacts = new List<Contact>();
                foreach (XElement cn in elements) {
                    // fileAsStr, id and l are required. An entry missing any of them throws, and
                    // the whole page returns empty.
                    string name = cn.Attribute("fileAsStr").Value;
                    string cnId = cn.Attribute("id").Value;
                    string folderId = cn.Attribute("l").Value;
                    List<string> resultEmail = new List<string>();
                    // Addresses are read from a elements whose n is email, email2, email3 and so
                    // on, stopping at the first number not present; an entry with email, email2
                    // and email4 yields only the first two. An a element without an n attribute
                    // throws during the lookup, and the inner catch ends the scan, keeping the
                    // addresses found so far.
                    bool more = true;
                    int i = 1;
                    while (more) {
                        try {
                            IEnumerable<XElement> email = cn.Descendants().Where(p => p.Name.LocalName == "a").Where(p => p.Attribute("n").Value == (i > 1 ? ("email" + i) : "email"));
                            if (email.Count() > 0)
                                resultEmail.Add(email.First().Value);
                            else
                                more = false;
                            i++;
                        } catch (Exception) {
                            more = false;
                        }
                    }

                    string[] emails = resultEmail.ToArray();
                    if (emails.Length == 0) continue;

                    // A folder id containing a colon marks a shared contact, and the id "13" marks
                    // an emailed contact; anything else is personal. The "13" test runs last.
                    ContactType type = ContactType.PersonalContact;
                    if (folderId.Contains(":")) type = ContactType.SharedContact;
                    if (folderId == "13") type = ContactType.EmailedContact;
                    for (i = 0; i < emails.Length; i++) {
                        if (emails[i].Trim() != "") {
                            // SingleOrDefault finds at most one match, because this loop never
                            // adds an address twice. For example, two entries sharing x@y give one
                            // Contact, which keeps the first entry's id and name.
                            Contact tempContact = contacts.SingleOrDefault(p => p.email == emails[i]);
                            if (tempContact == null) {
                                // The display form is "name"<email>; for example, name Ann and
                                // address a@b give "Ann"<a@b>.
                                contacts.Add(new Contact(cnId, name, "\"" + name + "\"<" + emails[i] + ">", emails[i], type));
                            }
                        }
                    }

                }

                return contacts;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getGalContacts(limit, start, false);
                } else
                    return new List<Contact>();
            } catch (Exception) {
                return new List<Contact>();
            }
        }

        /// <summary>
        /// Returns the appointments in the given calendar folders, sorted by date descending. Both
        /// bounds are multiplied by 1000 before they go into calExpandInstStart and
        /// calExpandInstEnd; for example, 1700 becomes 1700000.
        /// </summary>
        public List<Appointment> getAppointments(List<string> folderIds, long startTime, long endTime, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<SearchRequest xmlns=\"urn:zimbraMail\" types=\"appointment\" calExpandInstStart=\"" + startTime * 1000L + "\" calExpandInstEnd=\"" + endTime * 1000L + "\" sortBy=\"dateDesc\" >");
                strb.Append("<query>");

                // Folder ids are ORed; for example, ids 10 and 11 give inid:"10" OR inid:"11". An
                // empty list leaves the query empty.
                for (int i = 0; i < folderIds.Count; i++) {
                    strb.Append("inid:\"" + folderIds[i] + "\"");
                    if (i != folderIds.Count - 1)
                        strb.Append(" OR ");
                }
                strb.Append("</query>");
                strb.Append("</SearchRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // Only a check: First throws when the reply lacks SearchResponse, and the general
                // catch then returns an empty list.
                XElement result = doc.Descendants().Where(p => p.Name.LocalName == "SearchResponse").First();

                List<Appointment> appointments = new List<Appointment>();

                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "appt");

                foreach (XElement appt in elements) {
                    Appointment zappt = new Appointment();
                    // id and name are required, and a missing one throws and empties the whole
                    // result. Duration defaults to 0, and allDay is true only for the value "1".
                    zappt.id = appt.Attribute("id").Value;
                    zappt.name = appt.Attribute("name").Value;
                    zappt.duration = appt.Attribute("dur") != null ? Int64.Parse(appt.Attribute("dur").Value) : 0L;
                    zappt.allDay = appt.Attribute("allDay") != null && appt.Attribute("allDay").Value == "1";

                    XElement or = appt.Descendants().Where(p => p.Name.LocalName == "or").FirstOrDefault();
                    zappt.organizer = or != null ? or.Attribute("a").Value : "";

                    // Only the first inst of each appt element is read, and without one the start
                    // is 0. The alarm likewise comes from the first alarmData and defaults to 0.
                    XElement inst = appt.Descendants().Where(p => p.Name.LocalName == "inst").FirstOrDefault();
                    zappt.startTime = Int64.Parse(inst != null ? inst.Attribute("s").Value : "0");
                    
                    XElement alarmData = appt.Descendants().Where(p => p.Name.LocalName == "alarmData").FirstOrDefault();
                    zappt.alarmTime = Int64.Parse((alarmData != null ? alarmData.Attribute("nextAlarm").Value : "0"));

                    XAttribute loc = appt.Attribute("loc");
                    // A missing location becomes the text "0", not an empty string, while a
                    // missing folder becomes empty.
                    zappt.location = loc != null ? loc.Value : "0";

                    XAttribute l = appt.Attribute("l");
                    zappt.folder = l != null ? l.Value : "";

                    appointments.Add(zappt);
                }

                return appointments;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getAppointments(folderIds, startTime, endTime, false);
                } else
                    return new List<Appointment>();
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return new List<Appointment>();
            }
        }

        /// <summary>
        /// One page of the mailbox's contacts, sorted by name, fetched with a SearchRequest using
        /// the fixed query below. Each entry becomes Contacts exactly as in getGalContacts, with
        /// the same email numbering, type rules and de-duplication within the page.
        /// </summary>
        public List<Contact> getContacts(int limit, int start = 0, bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<SearchRequest xmlns=\"urn:zimbraMail\" sortBy=\"nameAsc\" offset=\"" + start + "\" limit=\"" + limit + "\" types=\"contact\" recip=\"0\">");
                strb.Append("<query>(is:remote OR is:local AND -in:Trash)</query>");
                strb.Append("</SearchRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "cn");

                List<Contact> contacts = new List<Contact>();
                foreach (XElement cn in elements) {
                    string name = cn.Attribute("fileAsStr").Value;
                    string cnId = cn.Attribute("id").Value;
                    string folderId = cn.Attribute("l").Value;
                    List<string> resultEmail = new List<string>();
                    bool more = true;
                    int i = 1;
                    while (more) {
                        try {
                            IEnumerable<XElement> email = cn.Descendants().Where(p => p.Name.LocalName == "a").Where(p => p.Attribute("n").Value == (i > 1 ? ("email" + i) : "email"));
                            if (email.Count() > 0)
                                resultEmail.Add(email.First().Value);
                            else
                                more = false;
                            i++;
                        } catch (Exception) {
                            more = false;
                        }
                    }

                    string[] emails = resultEmail.ToArray();
                    if (emails.Length == 0) continue;

                    ContactType type = ContactType.PersonalContact;
                    if (folderId.Contains(":")) type = ContactType.SharedContact;
                    if (folderId == "13") type = ContactType.EmailedContact;
                    for (i = 0; i < emails.Length; i++) {
                        if (emails[i].Trim() != "") {
                            Contact tempContact = contacts.SingleOrDefault(p => p.email == emails[i]);
                            if (tempContact == null) {
                                contacts.Add(new Contact(cnId, name, "\"" + name + "\"<" + emails[i] + ">", emails[i], type));
                            }
                        }
                    }

                }

                return contacts;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getContacts(limit, start, false);
                } else
                    return new List<Contact>();
            } catch (Exception) {
                return new List<Contact>();
            }
        }

        /// <summary>
        /// Every page of getContacts, limit contacts a page, until a page comes back empty (a page
        /// may hold fewer contacts than limit when entries have no address); an address already
        /// read on an earlier page is not added again.
        /// </summary>
        public List<Contact> getAllContacts(bool tryAgainOnError = true, int limit = 100) {
            return this.readAllPages((start) => this.getContacts(limit, start, tryAgainOnError), limit);
        }

        /// <summary>
        /// Every page of getGalContacts, read as getAllContacts reads getContacts.
        /// </summary>
        public List<Contact> getAllGalContacts(bool tryAgainOnError = true, int limit = 100) {
            return this.readAllPages((start) => this.getGalContacts(limit, start, tryAgainOnError), limit);
        }

        /// <summary>
        /// Calls page with start 0, limit, 2 * limit and so on until a page returns no contacts;
        /// with limit 100 and the third page empty, it stops after the calls at 0, 100 and 200. A
        /// failing page also comes back empty, so an error ends the read with what has been
        /// gathered. A contact is added only if no contact collected so far has its email.
        /// </summary>
        private List<Contact> readAllPages(Func<int, List<Contact>> page, int limit) {
            List<Contact> contacts = new List<Contact>();
            List<Contact> read;
            for (int start = 0; (read = page(start)).Count > 0; start += limit)
                contacts.AddRange(read.Where(c => !contacts.Any(p => p.email == c.email)));
            return contacts;
        }

        /// <summary>
        /// Mailbox size and quota in bytes, as "used" and "total" (0 when there is no quota). An
        /// empty dictionary when the call fails.
        /// </summary>
        public Dictionary<string, long> getQuota(bool tryAgainOnError = true) {
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                // sections mbox,attrs asks GetInfo for the mailbox part and the account
                // attributes, the two places read below.
                strb.Append("<GetInfoRequest xmlns=\"urn:zimbraAccount\" sections=\"mbox,attrs\" />");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                XDocument doc = XDocument.Parse(this.request(strb.ToString()));

                // The string cast gives null for a missing name attribute, so attr elements
                // without one are passed over instead of throwing.
                XElement quota = doc.Descendants().Where(p => p.Name.LocalName == "attr" && (string)p.Attribute("name") == "zimbraMailQuota").FirstOrDefault();
                Dictionary<string, long> result = new Dictionary<string, long>();
                // used is required. Without it First throws, and the empty dictionary comes back.
                result["used"] = Int64.Parse(doc.Descendants().Where(p => p.Name.LocalName == "used").First().Value);
                result["total"] = quota != null ? Int64.Parse(quota.Value) : 0L;
                return result;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getQuota(false);
                } else
                    return new Dictionary<string, long>();
            } catch (Exception) {
                return new Dictionary<string, long>();
            }
        }

        /// <summary>
        /// Asks which accounts and lists the user may send as or on behalf of, and returns one
        /// Personality per target. Its id joins the right and the address, for example sendAs:a@b.
        /// For the send-as rights the name is the target's display name; for the on-behalf-of
        /// rights it is the signed-in username, then the localized onBehalfOf text, then the
        /// display name.
        /// </summary>
        public List<Personality> getAllDelegatedAccounts(bool tryAgainOnError = true) {
            List<Personality> personalities = new List<Personality>();
            try {
                StringBuilder strb = new StringBuilder();
                strb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                strb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">");
                strb.Append("<soap:Header>");
                strb.Append("<context xmlns=\"urn:zimbra\">");
                strb.Append("<format type=\"xml\"/>");
                strb.Append("<authToken>" + this.zmAuthToken + "</authToken>");
                strb.Append("</context>");
                strb.Append("</soap:Header>");
                strb.Append("<soap:Body>");
                strb.Append("<DiscoverRightsRequest xmlns=\"urn:zimbraAccount\" requestId=\"0\">");
                // The right elements carry an empty namespace instead of inheriting
                // urn:zimbraAccount from the request element.
                strb.Append("<right xmlns=\"\">sendAs</right><right xmlns=\"\">sendOnBehalfOf</right><right xmlns=\"\">sendAsDistList</right><right xmlns=\"\">sendOnBehalfOfDistList</right>");
                strb.Append("</DiscoverRightsRequest>");
                strb.Append("</soap:Body>");
                strb.Append("</soap:Envelope>");

                string response = this.request(strb.ToString());

                XDocument doc = XDocument.Parse(response);

                // Every target of every right, each with its right on the enclosing targets.
                IEnumerable<XElement> elements = doc.Descendants().Where(p => p.Name.LocalName == "target");

                foreach (XElement target in elements) {
                    // The right name is read from the target's parent, so every target must sit
                    // directly under an element with a right attribute. Otherwise it throws, and
                    // the list comes back empty.
                    string type = target.Parent.Attribute("right").Value;
                    
                    string name = target.Attribute("d") != null ? target.Attribute("d").Value : "";
                    // Only the addr of the first email element is used. A target without one
                    // throws and empties the result.
                    string email = target.Descendants().Where(p => p.Name.LocalName == "email").FirstOrDefault().Attribute("addr").Value;

                    Personality personality = new Personality();

                    personality.id = type + ":" + email;
                    personality.fromDisplay = "";
                    personality.email = email;
                    personality.name = (type == "sendAs" || type == "sendAsDistList" ? name : this.username + ZN.getString("onBehalfOf") + name);



                    // A right other than the four requested leaves type untouched by this switch.
                    switch (type) {
                        case "sendAs":
                            personality.type = PersonalityType.Account;
                            break;
                        case "sendAsDistList":
                            personality.type = PersonalityType.DList;
                            break;
                        case "sendOnBehalfOf":
                            personality.type = PersonalityType.DelegatedAccount;
                            break;
                        case "sendOnBehalfOfDistList":
                            personality.type = PersonalityType.DelegatedDList;
                            break;
                    }

                    personality.completeName = personality.getCompleteName();
                    
                    personalities.Add(personality);
                }
                return personalities;
            } catch (WebException) {
                if (tryAgainOnError) {
                    this.refreshAuthToken();
                    return this.getAllDelegatedAccounts(false);
                } else
                    return new List<Personality>();
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                return new List<Personality>();
            }
        }

        /// <summary>
        /// Function to format message text properly
        /// </summary>
        /// <param name="s">message</param>
        /// <returns></returns>
        public static string clearHTML(string s) {
            // & is replaced first, so the & inside the entities written by the later replacements
            // is not escaped again; for example, a<b&c gives a&#60;b&#38;c. saveDraft and sendMsg
            // use the result both in the su attribute and in content text.
            return s
                .Replace("&", "&#38;")
                .Replace("<", "&#60;")
                .Replace(">", "&#62;")
                .Replace("'", "&#39;")
                .Replace("\"", "&#34;")
                .Replace("&nbsp;", "&#160;");
        }

        /// <summary>
        /// Posts one SOAP envelope to servicePath and returns the reply body as text.
        /// HttpWebRequest throws WebException on a failed connection or an error status, and that
        /// is the exception the callers' refresh-and-retry paths catch.
        /// </summary>
        public string request(string xml) {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.servicePath);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xml);

            request.ContentType = "text/xml;charset=\"utf-8\"";
            request.Accept = "text/xml";
            request.Method = "POST";
            // ContentLength counts UTF-8 bytes, not characters, so a non-ASCII name or body still
            // matches what is written.
            request.ContentLength = bytes.Length;

            // proxy config
            if (this.proxyHost != "") {
                // Uses the same proxy settings as uploadFile: local addresses bypass the proxy,
                // and default credentials are offered.
                WebProxy proxy = new WebProxy(this.proxyHost, true) {
                    UseDefaultCredentials = true
                };
                request.Proxy = proxy;
            }

            // Disposing the request stream ends the body before GetResponse asks for the reply.
            using (Stream stream = request.GetRequestStream()) {
                stream.Write(bytes, 0, bytes.Length);
            }

            // The response and its reader are both disposed, which releases the connection for the
            // next call.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                return reader.ReadToEnd();
            }
        }
    }
}
