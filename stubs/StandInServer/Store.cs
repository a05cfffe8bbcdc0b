// Stand-in for the Zimbra server and the vendor's licence/config/update servers, for local runs
// and tests. This file: the in-memory mailbox state, loaded from the data file (mailbox.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace StandInServer {
    public class Addr {
        public string A, P, T;
        public Addr(string a, string p, string t) { A = a; P = p ?? ""; T = t; }
    }

    public class Att {
        public string Name, Ct;
        public byte[] Data;
    }

    public class Msg {
        public int Id;
        public string Folder, Flags = "", Subject = "", Text = "", Html = "";
        public long Date;
        public bool Unread;
        public List<Addr> Addrs = new List<Addr>();
        public List<Att> Atts = new List<Att>();
        /// <summary>
        /// Size counts only the UTF-8 bytes of subject, text and HTML plus the raw attachment
        /// bytes, while a Zimbra server reports the size of the whole stored MIME message, headers
        /// and encodings included.
        /// </summary>
        public long Size {
            get { return Encoding.UTF8.GetByteCount(Subject + Text + Html) + Atts.Sum(a => (long)a.Data.Length); }
        }
    }

    public class Folder {
        public string Id, Name, Parent, View, Color, Rgb;
        public string Owner, Rid;   // set for a link to another account's shared folder
        public bool IsLink { get { return Owner != null; } }
    }

    public class Contact {
        public int Id;
        public string Folder, Name;
        public List<string> Emails = new List<string>();
    }

    public class Appt {
        public int Id, AlarmMinutes = -1;
        public string Folder, Name, Loc, Organizer;
        public long Start, Dur;
        public bool AllDay;
    }

    public class Account {
        public string Id, Name, Password, Display;
        public long Quota;
        public bool TwoFactor;
        public List<string> Codes = new List<string>();
        public List<KeyValuePair<string, string>> Trusted = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> Prefs = new Dictionary<string, string>();
        public List<XElement> Signatures, Identities, DataSources;
        public List<KeyValuePair<string, string>> Rights = new List<KeyValuePair<string, string>>();   // right -> target account
        public List<Folder> Folders = new List<Folder>();
        public List<Msg> Msgs = new List<Msg>();
        public List<Contact> Contacts = new List<Contact>();
        public List<Appt> Appts = new List<Appt>();
        public string Domain { get { return Name.Substring(Name.IndexOf('@') + 1); } }
        public Folder GetFolder(string id) { return Folders.FirstOrDefault(f => f.Id == id); }
    }

    public class Store {
        public string Domain, PreauthKey;
        public List<Account> Accounts = new List<Account>();
        public List<XElement> Gal, Configs;
        int lastId;

        public int NewId() { return ++lastId; }
        public Account ByName(string name) { return Accounts.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)); }
        public Account ById(string id) { return Accounts.FirstOrDefault(a => a.Id == id); }

        static string S(XElement e, string name, string def = null) {
            var a = e.Attribute(name);
            return a != null ? a.Value : def;
        }

        static long L(XElement e, string name, long def = 0) {
            var a = e.Attribute(name);
            return a != null ? long.Parse(a.Value) : def;
        }

        int Id(XElement e) {
            int id = (int)L(e, "id", 0);
            if (id == 0) return NewId();
            lastId = Math.Max(lastId, id);
            return id;
        }

        // Times in the file are relative to "now" (the server's start): minutesAgo, startMinutes.
        public Store(string file, long now) {
            var root = XDocument.Load(file).Root;
            lastId = 1000;
            var dom = root.Element("domain");
            Domain = S(dom, "name");
            PreauthKey = S(dom, "preauthKey");
            Gal = root.Elements("gal").ToList();
            Configs = root.Elements("config").ToList();
            foreach (var x in root.Elements("account")) {
                var a = new Account {
                    Id = S(x, "id"), Name = S(x, "name"), Password = S(x, "password"), Display = S(x, "display", ""),
                    Quota = L(x, "quota"), TwoFactor = S(x, "twoFactor") == "1",
                    Signatures = x.Elements("signature").ToList(), Identities = x.Elements("identity").ToList(),
                    DataSources = x.Elements("imap").Concat(x.Elements("pop3")).ToList()
                };
                a.Codes.AddRange(S(x, "codes", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                foreach (var p in x.Elements("pref")) a.Prefs[S(p, "name")] = p.Value;
                foreach (var r in x.Elements("right")) a.Rights.Add(new KeyValuePair<string, string>(S(r, "right"), S(r, "target")));
                a.Folders.Add(new Folder { Id = "1", Name = "USER_ROOT" });
                LoadFolders(a, x, "1");
                foreach (var m in x.Elements("m")) a.Msgs.Add(LoadMsg(m, now));
                foreach (var c in x.Elements("cn")) {
                    var cn = new Contact { Id = Id(c), Folder = S(c, "l"), Name = S(c, "name") };
                    cn.Emails.AddRange(c.Elements("email").Select(e => e.Value));
                    a.Contacts.Add(cn);
                }
                foreach (var p in x.Elements("appt"))
                    a.Appts.Add(new Appt {
                        Id = Id(p), Folder = S(p, "l"), Name = S(p, "name"), Loc = S(p, "loc", ""), Organizer = S(p, "organizer", a.Name),
                        Start = now + L(p, "startMinutes") * 60000, Dur = L(p, "durationMinutes", 60) * 60000,
                        AlarmMinutes = (int)L(p, "alarmMinutes", -1), AllDay = S(p, "allDay") == "1"
                    });
                Accounts.Add(a);
            }
        }

        void LoadFolders(Account a, XElement parent, string parentId) {
            foreach (var x in parent.Elements().Where(e => e.Name == "folder" || e.Name == "link")) {
                var f = new Folder {
                    Id = S(x, "id"), Name = S(x, "name"), Parent = parentId, View = S(x, "view", "message"),
                    Color = S(x, "color"), Rgb = S(x, "rgb"), Owner = S(x, "owner"), Rid = S(x, "rid")
                };
                int n;
                if (int.TryParse(f.Id, out n)) lastId = Math.Max(lastId, n);
                a.Folders.Add(f);
                LoadFolders(a, x, f.Id);
            }
        }

        Msg LoadMsg(XElement x, long now) {
            var m = new Msg {
                Id = Id(x), Folder = S(x, "l"), Date = now - L(x, "minutesAgo") * 60000, Unread = S(x, "unread") == "1",
                Flags = S(x, "f", ""), Subject = S(x, "su", ""),
                Text = (string)x.Element("text") ?? "", Html = (string)x.Element("html") ?? ""
            };
            foreach (var e in x.Elements("e")) m.Addrs.Add(new Addr(S(e, "a"), S(e, "p"), S(e, "t")));
            foreach (var e in x.Elements("att"))
                m.Atts.Add(new Att { Name = S(e, "name"), Ct = S(e, "ct", "application/octet-stream"), Data = Encoding.UTF8.GetBytes(e.Value) });
            return m;
        }
    }
}
