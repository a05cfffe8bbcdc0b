// Stand-in for the Zimbra server and the vendor's licence/config/update servers, for local runs
// and tests. This file: the SOAP service at /service/soap (the requests the tray client sends).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandInServer {
    public partial class Server {
        static readonly XNamespace SoapNs = "http://www.w3.org/2003/05/soap-envelope";
        /// <summary>
        /// Lifetime is only reported in the AuthResponse. SessionAccount never checks a token's
        /// age, so a token here never expires. The real server rejects a token once its lifetime
        /// has passed.
        /// </summary>
        const long Lifetime = 172800000;

        class Fault : Exception {
            public readonly string Code;
            public Fault(string code, string reason) : base(reason) { Code = code; }
        }

        static XAttribute At(string name, object value) { return value == null ? null : new XAttribute(name, value); }
        static string A(XElement e, string name) { return e == null ? null : (string)e.Attribute(name); }
        static XElement Child(XElement e, string local) { return e == null ? null : e.Elements().FirstOrDefault(x => x.Name.LocalName == local); }
        static IEnumerable<XElement> Children(XElement e, string local) { return e.Elements().Where(x => x.Name.LocalName == local); }
        static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
        static int Int(string s, int def) { int v; return int.TryParse(s, out v) ? v : def; }

        string Soap(string text, out int status) {
            XElement resp;
            try {
                var doc = XDocument.Parse(text);
                var ctx = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "context");
                var body = doc.Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                string name = body.Name.LocalName;
                if (!name.EndsWith("Request")) throw new Fault("service.UNKNOWN_DOCUMENT", "unknown document: " + name);
                resp = new XElement(name.Substring(0, name.Length - 7) + "Response");
                if (name == "AuthRequest") {
                    Auth(body, resp);
                } else {
                    var me = SessionAccount(ctx);
                    Dispatch(name, body, resp, me, ActingAccount(me, ctx));
                }
                foreach (var e in resp.DescendantsAndSelf().Where(e => e.Name.Namespace == XNamespace.None))
                    e.Name = body.Name.Namespace + e.Name.LocalName;
                status = 200;
            } catch (Fault f) {
                status = 500;
                resp = FaultEl(f.Code, f.Message);
            } catch (Exception e) {
                status = 500;
                resp = FaultEl("service.FAILURE", e.Message);
            }
            return new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XElement(SoapNs + "Body", resp)).ToString(SaveOptions.DisableFormatting);
        }

        static XElement FaultEl(string code, string reason) {
            XNamespace z = "urn:zimbra";
            return new XElement(SoapNs + "Fault",
                new XElement(SoapNs + "Code", new XElement(SoapNs + "Value", code == "service.FAILURE" ? "soap:Receiver" : "soap:Sender")),
                new XElement(SoapNs + "Reason", new XElement(SoapNs + "Text", reason)),
                new XElement(SoapNs + "Detail", new XElement(z + "Error", new XElement(z + "Code", code))));
        }

        void Dispatch(string name, XElement req, XElement resp, Account me, Account acting) {
            switch (name) {
                case "GetPrefsRequest":
                    var names = Children(req, "pref").Select(p => A(p, "name")).ToList();
                    foreach (var kv in acting.Prefs.Where(kv => names.Count == 0 || names.Contains(kv.Key)))
                        resp.Add(new XElement("pref", At("name", kv.Key), kv.Value));
                    break;
                case "GetSignaturesRequest":
                    foreach (var s in acting.Signatures)
                        resp.Add(new XElement("signature", At("id", A(s, "id")), At("name", A(s, "name")),
                            new XElement("content", At("type", A(s, "type") ?? "text/plain"), s.Value)));
                    break;
                case "GetIdentitiesRequest":
                    foreach (var i in acting.Identities)
                        resp.Add(new XElement("identity", At("id", A(i, "id")),
                            new XElement("a", At("name", "zimbraPrefIdentityName"), A(i, "name")),
                            new XElement("a", At("name", "zimbraPrefFromAddress"), A(i, "from") ?? acting.Name),
                            new XElement("a", At("name", "zimbraPrefFromDisplay"), A(i, "display") ?? acting.Display)));
                    break;
                case "GetDataSourcesRequest":
                    foreach (var d in acting.DataSources)
                        resp.Add(new XElement(d.Name.LocalName, d.Attributes()));
                    break;
                case "DiscoverRightsRequest":
                    var wanted = Children(req, "right").Select(r => r.Value.Trim()).ToList();
                    // One targets element per right, holding all its targets.
                    foreach (var g in acting.Rights.Where(r => wanted.Count == 0 || wanted.Contains(r.Key)).GroupBy(r => r.Key))
                        resp.Add(new XElement("targets", At("right", g.Key), g.Select(r => new XElement("target",
                            At("d", store.ByName(r.Value)?.Display ?? r.Value), new XElement("email", At("addr", r.Value))))));
                    break;
                case "GetInfoRequest":
                    // Only the name, the bytes used and the quota attribute are returned. The real
                    // server's GetInfoResponse also carries the account's prefs, identities,
                    // signatures and many more attributes.
                    resp.Add(new XElement("name", acting.Name), new XElement("used", acting.Msgs.Sum(m => m.Size)),
                        new XElement("attrs", new XElement("attr", At("name", "zimbraMailQuota"), acting.Quota)));
                    break;
                case "GetFolderRequest":
                    GetFolder(acting, Child(req, "folder"), resp);
                    break;
                case "SearchRequest":
                    Search(acting, req, resp);
                    break;
                case "SearchGalRequest":
                    SearchGal(acting, req, resp);
                    break;
                case "GetMsgRequest":
                    string id = A(Child(req, "m"), "id") ?? "";
                    Account owner;
                    var msg = FindMsg(acting, id, out owner);
                    if (msg == null) throw new Fault("mail.NO_SUCH_MSG", "no such message: " + id);
                    resp.Add(MsgFull(acting, owner, msg));
                    break;
                case "SaveDraftRequest":
                    SaveDraft(me, acting, Child(req, "m"), resp);
                    break;
                case "SendMsgRequest":
                    SendMsg(me, acting, Child(req, "m"), resp);
                    break;
                case "MsgActionRequest":
                    MsgAction(acting, Child(req, "action"), resp);
                    break;
                default:
                    throw new Fault("service.UNKNOWN_DOCUMENT", "unknown document: " + name);
            }
        }

        // ---- authentication ----

        void Auth(XElement req, XElement resp) {
            var accEl = Child(req, "account");
            string user = accEl == null ? "" : accEl.Value.Trim();
            var acct = store.ByName(user.Contains("@") ? user : user + "@" + store.Domain);
            var pw = Child(req, "password");
            var pre = Child(req, "preauth");
            bool ok = acct != null && (pw != null ? pw.Value == acct.Password
                : pre != null && acct.Domain == store.Domain && PreauthOk(user, A(accEl, "by") ?? "name", pre));
            if (!ok) throw new Fault("account.AUTH_FAILED", "authentication failed for [" + user + "]");

            bool full = !acct.TwoFactor;
            string code = (string)Child(req, "twoFactorCode"), trusted = (string)Child(req, "trustedToken"), device = (string)Child(req, "deviceId");
            KeyValuePair<string, string>? pair = null;
            if (!full && trusted != null && acct.Trusted.Any(p => p.Key == trusted && p.Value == device)) {
                full = true;
            } else if (!full && !string.IsNullOrEmpty(code)) {
                // Only codes held in the account's Codes list are accepted here, and each works
                // once. Unlike the real server, no time-based code from an authenticator app is
                // ever checked.
                if (!acct.Codes.Remove(code.Trim())) throw new Fault("account.TWO_FACTOR_AUTH_FAILED", "invalid two-factor code");
                full = true;
                if (A(req, "deviceTrusted") == "1") {
                    pair = new KeyValuePair<string, string>(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString());
                    acct.Trusted.Add(pair.Value);
                }
            }
            string token = NewToken();
            tokens[token] = new Session { Acct = acct, Temp = !full };
            resp.Add(new XElement("authToken", token), new XElement("lifetime", Lifetime));
            if (!full) resp.Add(new XElement("twoFactorAuthRequired", "true"));
            if (pair != null) resp.Add(new XElement("trustedToken", pair.Value.Key), new XElement("deviceId", pair.Value.Value));
        }

        static string NewToken() { return "0_" + Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"); }

        // HMAC-SHA1 (key: the domain's preauth key) over account|by|expires|timestamp, within 5 minutes.
        bool PreauthOk(string account, string by, XElement pre) {
            string ts = A(pre, "timestamp") ?? "", expires = A(pre, "expires") ?? "0";
            long t;
            // Here the expires value only enters the hash. The real server also uses a nonzero
            // expires value to set when the resulting auth token lapses, and 0 to mean the
            // account's default lifetime.
            if (string.IsNullOrEmpty(store.PreauthKey) || !long.TryParse(ts, out t) || Math.Abs(Now() - t) > 5 * 60000) return false;
            using (var h = new HMACSHA1(Encoding.ASCII.GetBytes(store.PreauthKey))) {
                var hash = h.ComputeHash(Encoding.ASCII.GetBytes(account + "|" + by + "|" + expires + "|" + ts));
                return string.Concat(hash.Select(b => b.ToString("x2"))) == pre.Value.Trim().ToLowerInvariant();
            }
        }

        Account SessionAccount(XElement ctx) {
            string t = (string)Child(ctx, "authToken");
            if (string.IsNullOrEmpty(t)) throw new Fault("service.AUTH_REQUIRED", "no valid authtoken present");
            Session s;
            if (!tokens.TryGetValue(t.Trim(), out s) || s.Temp) throw new Fault("service.AUTH_EXPIRED", "auth credentials have expired");
            return s.Acct;
        }

        // <account by="name"> in the header: act on that account, if a send right allows it.
        Account ActingAccount(Account me, XElement ctx) {
            var a = Child(ctx, "account");
            if (a == null || Same(a.Value.Trim(), me.Name)) return me;
            var target = store.ByName(a.Value.Trim());
            if (target == null) throw new Fault("account.NO_SUCH_ACCOUNT", "no such account: " + a.Value);
            if (!me.Rights.Any(r => (r.Key == "sendAs" || r.Key == "sendOnBehalfOf") && Same(r.Value, target.Name)))
                throw new Fault("service.PERM_DENIED", "permission denied: cannot access account " + target.Name);
            return target;
        }

        // ---- folders and ids ----
        // Items of another account's shared folder are named "zid:id" (zid = the owner's account id).

        static string Ref(Account me, Account owner, object id) { return owner == me ? id.ToString() : owner.Id + ":" + id; }

        static bool Under(Account owner, string id, string root) {
            for (var f = owner.GetFolder(id); f != null; f = owner.GetFolder(f.Parent))
                if (f.Id == root) return true;
            return false;
        }

        bool CanSee(Account me, Account owner, string folderId) {
            return me == owner || me.Folders.Any(l => l.IsLink && Same(l.Owner, owner.Name) && Under(owner, folderId, l.Rid));
        }

        // A folder id as the client knows it: local id, link id (the owner's shared folder) or "zid:rid".
        Folder Resolve(Account me, string id, out Account owner) {
            owner = me;
            int c = id.IndexOf(':');
            Folder f;
            if (c > 0) {
                owner = store.ById(id.Substring(0, c));
                f = owner == null ? null : owner.GetFolder(id.Substring(c + 1));
                if (f != null && !CanSee(me, owner, f.Id)) f = null;
            } else {
                f = me.GetFolder(id);
                if (f != null && f.IsLink) {
                    owner = store.ByName(f.Owner);
                    f = owner == null ? null : owner.GetFolder(f.Rid);
                }
            }
            if (f == null) throw new Fault("mail.NO_SUCH_FOLDER", "no such folder id: " + id);
            return f;
        }

        Msg FindMsg(Account me, string id, out Account owner) {
            owner = me;
            int c = id.IndexOf(':');
            if (c > 0) {
                owner = store.ById(id.Substring(0, c));
                id = id.Substring(c + 1);
            }
            var o = owner;
            var m = o == null ? null : o.Msgs.FirstOrDefault(x => x.Id.ToString() == id);
            return m != null && CanSee(me, o, m.Folder) ? m : null;
        }

        static string PathOf(Account a, Folder f) {
            string p = "";
            for (; f != null && f.Id != "1"; f = a.GetFolder(f.Parent)) p = "/" + f.Name + p;
            return p == "" ? "/" : p;
        }

        XElement FolderEl(Account me, Account owner, Folder f, string id, string l, string path) {
            Account src = f.IsLink ? store.ByName(f.Owner) : owner;
            string srcId = f.IsLink ? f.Rid : f.Id;
            var x = new XElement(f.IsLink ? "link" : "folder", At("id", id), At("name", f.Name), At("l", l), At("view", f.View),
                At("color", f.Color), At("rgb", f.Rgb), At("absFolderPath", path));
            if (src != null && src.GetFolder(srcId) != null)
                x.Add(At("u", src.Msgs.Count(m => m.Folder == srcId && m.Unread)),
                    At("n", src.Msgs.Count(m => m.Folder == srcId) + src.Contacts.Count(c => c.Folder == srcId) + src.Appts.Count(a => a.Folder == srcId)));
            if (f.IsLink && src != null) x.Add(At("zid", src.Id), At("rid", f.Rid), At("owner", src.Name));
            if (!f.IsLink)
                foreach (var c in owner.Folders.Where(c => c.Parent == f.Id))
                    x.Add(FolderEl(me, owner, c, Ref(me, owner, c.Id), id, (path == "/" ? "" : path) + "/" + c.Name));
            return x;
        }

        void GetFolder(Account me, XElement req, XElement resp) {
            string l = A(req, "l");
            if (string.IsNullOrEmpty(l)) l = "1";
            var link = me.GetFolder(l);
            if (link != null && link.IsLink) {
                // The link as root (zid, rid), then the owner's subfolders named "zid:id".
                var x = FolderEl(me, me, link, link.Id, link.Parent, PathOf(me, link));
                Account owner = store.ByName(link.Owner);
                var shared = owner == null ? null : owner.GetFolder(link.Rid);
                if (shared == null) throw new Fault("mail.NO_SUCH_FOLDER", "shared folder not found: " + l);
                foreach (var c in owner.Folders.Where(c => c.Parent == shared.Id))
                    x.Add(FolderEl(me, owner, c, Ref(me, owner, c.Id), link.Id, PathOf(me, link) + "/" + c.Name));
                resp.Add(x);
            } else {
                Account owner;
                var f = Resolve(me, l, out owner);
                resp.Add(FolderEl(me, owner, f, Ref(me, owner, f.Id), f.Parent == null ? null : Ref(me, owner, f.Parent), PathOf(owner, f)));
            }
        }

        // ---- search ----

        // The folders a search covers: the inid:"X" ones of the query, else every folder of the view (no Trash/Junk).
        List<Tuple<Account, string>> Scope(Account me, string query, string view) {
            var ids = Regex.Matches(query, "inid:\"?([^\"\\s)]+)\"?").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            if (ids.Count == 0) ids = me.Folders.Where(f => f.View == view && f.Id != "3" && f.Id != "4").Select(f => f.Id).ToList();
            var res = new List<Tuple<Account, string>>();
            foreach (var id in ids) {
                Account owner;
                var f = Resolve(me, id, out owner);
                res.Add(Tuple.Create(owner, f.Id));
            }
            return res.Distinct().ToList();
        }

        void Search(Account me, XElement req, XElement resp) {
            string types = A(req, "types") ?? "message", q = (string)Child(req, "query") ?? "";
            int offset = Int(A(req, "offset"), 0), limit = Int(A(req, "limit"), 100);
            var scope = Scope(me, q, types);
            List<XElement> hits;
            if (types == "message") {
                // Of the search language, this stub honours only is:unread, mdate:> and the inid:
                // terms that Scope reads. Any other term, such as free text or from:, is ignored
                // here. The real server filters on all of them.
                bool unread = q.Contains("is:unread");
                var md = Regex.Match(q, @"mdate:>(\d+)");
                long after = md.Success ? long.Parse(md.Groups[1].Value) : long.MinValue;
                var found = scope.SelectMany(s => s.Item1.Msgs.Where(m => m.Folder == s.Item2 && (!unread || m.Unread) && m.Date > after)
                    .Select(m => new { o = s.Item1, m }));
                found = A(req, "sortBy") == "dateAsc" ? found.OrderBy(h => h.m.Date) : found.OrderByDescending(h => h.m.Date);
                hits = found.Select(h => {
                    var from = h.m.Addrs.FirstOrDefault(a => a.T == "f");
                    string frag = h.m.Text != "" ? h.m.Text : Regex.Replace(h.m.Html, "<[^>]*>", "");
                    return new XElement("m", At("id", Ref(me, h.o, h.m.Id)), At("l", Ref(me, h.o, h.m.Folder)), At("d", h.m.Date), At("f", Flags(h.m)),
                        from == null ? null : new XElement("e", At("a", from.A), At("p", from.P), At("t", "f")),
                        new XElement("su", h.m.Subject), new XElement("fr", frag.Length > 100 ? frag.Substring(0, 100) : frag));
                }).ToList();
            } else if (types == "appointment") {
                long start = long.Parse(A(req, "calExpandInstStart") ?? "0"), end = long.Parse(A(req, "calExpandInstEnd") ?? long.MaxValue.ToString());
                hits = scope.SelectMany(s => s.Item1.Appts.Where(a => a.Folder == s.Item2 && a.Start < end && a.Start + Math.Max(a.Dur, 1) > start)
                    .Select(a => new { o = s.Item1, a })).OrderBy(h => h.a.Start).Select(h => new XElement("appt",
                        At("id", Ref(me, h.o, h.a.Id)), At("name", h.a.Name), At("l", Ref(me, h.o, h.a.Folder)), At("dur", h.a.Dur),
                        At("allDay", h.a.AllDay ? "1" : null), At("loc", h.a.Loc), new XElement("or", At("a", h.a.Organizer)),
                        new XElement("inst", At("s", h.a.Start)),
                        h.a.AlarmMinutes < 0 ? null : new XElement("alarmData", At("nextAlarm", h.a.Start - h.a.AlarmMinutes * 60000L)))).ToList();
            } else if (types == "contact") {
                hits = scope.SelectMany(s => s.Item1.Contacts.Where(c => c.Folder == s.Item2).Select(c => new { o = s.Item1, c }))
                    .OrderBy(h => h.c.Name, StringComparer.OrdinalIgnoreCase).Select(h => new XElement("cn",
                        At("id", Ref(me, h.o, h.c.Id)), At("l", Ref(me, h.o, h.c.Folder)), At("fileAsStr", h.c.Name),
                        h.c.Emails.Select((e, i) => new XElement("a", At("n", i == 0 ? "email" : "email" + (i + 1)), e)))).ToList();
            } else {
                throw new Fault("service.INVALID_REQUEST", "unsupported search types: " + types);
            }
            Page(resp, hits, offset, limit);
        }

        static void Page(XElement resp, List<XElement> hits, int offset, int limit) {
            resp.Add(At("offset", offset), At("more", hits.Count > offset + limit ? "1" : "0"), hits.Skip(offset).Take(limit));
        }

        static string Flags(Msg m) {
            string f = (m.Unread ? "u" : "") + (m.Atts.Count > 0 ? "a" : "") + m.Flags;
            return f == "" ? null : f;
        }

        void SearchGal(Account me, XElement req, XElement resp) {
            string name = A(req, "name") ?? "";
            var all = store.Accounts.Where(a => a.Domain == me.Domain).Select(a => new[] { a.Id, a.Display != "" ? a.Display : a.Name, a.Name })
                .Concat(store.Gal.Select(g => new[] { A(g, "id"), A(g, "name"), A(g, "email") }));
            var hits = all.Where(e => e[1].IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 || e[2].IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(e => e[1], StringComparer.OrdinalIgnoreCase)
                .Select(e => new XElement("cn", At("id", e[0]), At("l", ""), At("fileAsStr", e[1]), new XElement("a", At("n", "email"), e[2]))).ToList();
            Page(resp, hits, Int(A(req, "offset"), 0), Int(A(req, "limit"), 100));
        }

        // ---- messages ----

        static XElement Part(string ct, string part, string content) {
            return new XElement("mp", At("ct", ct), At("part", part), new XElement("content", content));
        }

        // Body parts as Zimbra numbers them: attachments are parts 2, 3, ... of a multipart/mixed.
        XElement MsgFull(Account me, Account owner, Msg m) {
            bool mixed = m.Atts.Count > 0;
            XElement body = m.Html == "" ? Part("text/plain", "1", m.Text)
                : new XElement("mp", At("ct", "multipart/alternative"), At("part", mixed ? "1" : "TEXT"),
                    Part("text/plain", mixed ? "1.1" : "1", m.Text), Part("text/html", mixed ? "1.2" : "2", m.Html));
            if (mixed)
                body = new XElement("mp", At("ct", "multipart/mixed"), At("part", "TEXT"), body,
                    m.Atts.Select((a, i) => new XElement("mp", At("ct", a.Ct), At("part", i + 2), At("filename", a.Name), At("s", a.Data.Length), At("cd", "attachment"))));
            return new XElement("m", At("id", Ref(me, owner, m.Id)), At("l", Ref(me, owner, m.Folder)), At("d", m.Date), At("f", Flags(m)),
                m.Addrs.Select(a => new XElement("e", At("a", a.A), At("p", a.P), At("t", a.T))), new XElement("su", m.Subject), body);
        }

        // A message from a SaveDraft/SendMsg <m>: addresses, uploads (aid), parts of a saved draft, body.
        Msg Build(Account me, XElement x) {
            if (x == null) throw new Fault("service.INVALID_REQUEST", "missing m");
            var m = new Msg { Subject = A(x, "su") ?? "", Flags = A(x, "f") ?? "", Date = Now() };
            m.Addrs.AddRange(Children(x, "e").Select(e => new Addr(A(e, "a"), A(e, "p"), A(e, "t") ?? "t")));
            var attach = Child(x, "attach");
            foreach (var aid in (A(attach, "aid") ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "")) {
                Upload u;
                if (!uploads.TryGetValue(aid, out u) || u.Owner != me) throw new Fault("mail.NO_SUCH_UPLOAD", "no such upload: " + aid);
                m.Atts.Add(u.Att);
            }
            if (attach != null)
                foreach (var mp in Children(attach, "mp")) {
                    Account o;
                    var src = FindMsg(me, A(mp, "mid") ?? "", out o);
                    int part = Int(A(mp, "part"), 0);
                    if (src == null || part < 2 || part - 2 >= src.Atts.Count) throw new Fault("mail.NO_SUCH_PART", "no such part: " + A(mp, "mid") + "/" + A(mp, "part"));
                    m.Atts.Add(src.Atts[part - 2]);
                }
            var body = Child(x, "mp");
            if (body != null)
                foreach (var p in body.DescendantsAndSelf().Where(e => e.Name.LocalName == "mp")) {
                    if (A(p, "ct") == "text/plain") m.Text = (string)Child(p, "content") ?? "";
                    if (A(p, "ct") == "text/html") m.Html = (string)Child(p, "content") ?? "";
                }
            return m;
        }

        void SaveDraft(Account me, Account acting, XElement x, XElement resp) {
            var m = Build(me, x);
            m.Folder = "6";
            string id = A(x, "id");
            var old = string.IsNullOrEmpty(id) ? null : acting.Msgs.FirstOrDefault(d => d.Id.ToString() == id && d.Folder == "6");
            if (!string.IsNullOrEmpty(id) && old == null) throw new Fault("mail.NO_SUCH_MSG", "no such draft: " + id);
            if (old != null) {
                m.Id = old.Id;
                acting.Msgs[acting.Msgs.IndexOf(old)] = m;
            } else {
                m.Id = store.NewId();
                acting.Msgs.Add(m);
            }
            resp.Add(new XElement("m", At("id", m.Id), At("l", "6")));
        }

        bool MaySendAs(Account a, string addr) {
            return Same(addr, a.Name) || a.Identities.Any(i => Same(A(i, "from"), addr)) || a.DataSources.Any(d => Same(A(d, "emailAddress"), addr))
                || a.Rights.Any(r => r.Key == "sendAs" && Same(r.Value, addr));
        }

        void SendMsg(Account me, Account acting, XElement x, XElement resp) {
            var m = Build(me, x);
            var rcpt = m.Addrs.Where(a => a.T == "t" || a.T == "c" || a.T == "b").ToList();
            if (rcpt.Count == 0) throw new Fault("mail.SEND_FAILURE", "no recipients");
            var from = m.Addrs.FirstOrDefault(a => a.T == "f");
            if (from == null) m.Addrs.Insert(0, new Addr(acting.Name, acting.Display, "f"));
            else if (!MaySendAs(acting, from.A)) throw new Fault("service.PERM_DENIED", "permission denied: cannot send as " + from.A);
            string did = A(x, "did") ?? A(x, "id");
            if (!string.IsNullOrEmpty(did))
                foreach (var a in new[] { me, acting }) a.Msgs.RemoveAll(d => d.Id.ToString() == did && d.Folder == "6");
            m.Id = store.NewId();
            m.Folder = "5";
            acting.Msgs.Add(m);
            // Delivery only goes into accounts held in the store, and other recipients get
            // nothing. No mail leaves the process, unlike the real server, which hands outgoing
            // mail to its mail transfer agent.
            foreach (var to in rcpt.Select(r => store.ByName(r.A)).Where(r => r != null).Distinct())
                to.Msgs.Add(new Msg {
                    Id = store.NewId(), Folder = "2", Unread = true, Date = m.Date, Flags = m.Flags, Subject = m.Subject, Text = m.Text, Html = m.Html,
                    Addrs = m.Addrs.Where(a => a.T != "b").ToList(), Atts = m.Atts.ToList()
                });
            resp.Add(new XElement("m", At("id", m.Id)));
        }

        void MsgAction(Account me, XElement action, XElement resp) {
            string ids = A(action, "id") ?? "", op = A(action, "op") ?? "";
            // Only delete, read and !read are handled, and any other op faults. The real server
            // also accepts ops such as move, flag, tag and trash.
            if (op != "delete" && op != "read" && op != "!read") throw new Fault("service.INVALID_REQUEST", "unsupported op: " + op);
            foreach (var id in ids.Split(',')) {
                Account owner;
                var m = FindMsg(me, id.Trim(), out owner);
                if (m == null) throw new Fault("mail.NO_SUCH_MSG", "no such message: " + id);
                if (op == "delete") owner.Msgs.Remove(m);
                else m.Unread = op == "!read";
            }
            resp.Add(new XElement("action", At("id", ids), At("op", op)));
        }
    }
}
