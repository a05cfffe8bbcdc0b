/*
 * Exercises the Zimbra client class against TestEnv's server, which loads its data from
 * mailbox.xml. It covers sign-in by password, preauth key, proxy and two-factor code, then token
 * renewal, prefs, folders, searches, drafts, sending and uploads. It also covers identities,
 * contacts, paging, appointments, quota, the config and licence lookups, the diagnostics handlers
 * and two helpers. Most tests open a fresh session through TestEnv.SignIn and refer to mailbox
 * items by their ids, such as "257" or "300". Tests that send mail give each message a unique
 * subject through mail() and delete what they receive, since all tests share one server and
 * mailbox and run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telerik.WinControls.UI;
using Xunit;
using Z_Notifier.Classes;
using Z_Notifier.Lib;

namespace Z_Notifier.Tests {
	/// <summary>The Zimbra class, vendor endpoints and diagnostics against the stand-in.</summary>
	public class ZimbraTests {
		/// <summary>
		/// Accounts on the server. Zid is the prefix of remote item ids such as Zid + ":261".
		/// </summary>
		private const string Zid = "a0000000-0000-4000-8000-000000000003", User = "user@example.test", BossMail = "boss@example.test", Shared = "shared@example.test", TwoFa = "twofa@example.test";
		/// <summary>
		/// Preauth key the server accepts; one test swaps its first character to get a key that
		/// must fail.
		/// </summary>
		private const string Key = "4e2816f16c44fab20ecdee39fb850c3b0bb54d03f1d8e073aaea376a4f407f0c";

		/// <summary>
		/// Participant with an empty display name, of type t unless told otherwise.
		/// </summary>
		private static Participant p(string address, ParticipantType type = ParticipantType.t) => new Participant(address, "", type);

		private static Participant from(string address) => p(address, ParticipantType.f);

		/// <summary>
		/// Appends the first 8 hex digits of a new Guid, so each run's subject is unique and
		/// unread() can match it with Single.
		/// </summary>
		private static ZEmail mail(string subject, params Participant[] participants) {
			ZEmail email = new ZEmail { subject = subject + " " + Guid.NewGuid().ToString("N").Substring(0, 8), text = "Hello" };
			email.participants.AddRange(participants);
			return email;
		}

		/// <summary>
		/// Searches folder "2" for unread mail. Single throws when the subject matches none or more
		/// than one.
		/// </summary>
		private static ZMessage unread(Zimbra z, string subject) => z.searchUnreadMessage(1000, 0, new[] { "2" }).Single(m => m.subject == subject);

		[Fact]
		public void signsInByPasswordAndByPreauthButNotWithAnotherKey() {
			// An empty zmAuthToken means the sign-in failed, so a non-empty one shows the password
			// worked.
			Assert.NotEqual("", TestEnv.SignIn().zmAuthToken);
			// An empty password with a key signs in by preauth. Reading prefs proves the session
			// is real.
			Assert.Equal("Test User", new Zimbra(false, "127.0.0.1", TestEnv.Port, User, "", Key).getPrefs()["zimbraPrefFromDisplay"]);
			Assert.Equal("", new Zimbra(false, "127.0.0.1", TestEnv.Port, User, "", "0" + Key.Substring(1)).zmAuthToken);
		}

		[Fact]
		public async Task theSignInGoesThroughTheProxy() {
			// Listener on a free port acting as the HTTP proxy. It reads only the request line and
			// answers 502, so the sign-in fails but the line is kept.
			TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			var requestLine = proxy.AcceptTcpClientAsync().ContinueWith(t => {
				using (TcpClient c = t.Result) {
					string line = new StreamReader(c.GetStream()).ReadLine();
					byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
					c.GetStream().Write(answer, 0, answer.Length);
					return line;
				}
			});
			new Zimbra(false, "zimbra.test", 7071, User, "secret", "", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
			proxy.Stop();
			// A request sent through a proxy carries the absolute URI, so its request line starts
			// with the full SOAP endpoint.
			Assert.StartsWith("POST http://zimbra.test:7071/service/soap ", await requestLine);
		}

		[Fact]
		public void aTwoFactorCodeGivesASessionAndATrustedDeviceThatSignsInAlone() {
			Zimbra z = TestEnv.SignIn(TwoFa);
			// The password alone leaves the session waiting for a code.
			Assert.True(z.requireTwoFactorAutentication);
			Assert.True(z.refreshAuthToken("333333", "", ""));
			Assert.NotEmpty(z.getQuota());
			// A successful code also yields both a trusted token and a device id.
			Assert.DoesNotContain("", new[] { z.trustedToken, z.deviceId });
			// Program's sign-in by the stored device; it must outlive the token.
			Zimbra device = TestEnv.SignIn(TwoFa);
			Assert.True(device.refreshAuthToken("", z.trustedToken, z.deviceId));
			TestEnv.Server.ExpireTokens();
			Assert.NotEmpty(device.getQuota());
			// A refresh answered by a half session (ZN.openWebmail's, no stored device) keeps the full one.
			string full = device.zmAuthToken;
			Assert.False(device.refreshAuthToken("", "", ""));
			Assert.Equal(new object[] { full, false }, new object[] { device.zmAuthToken, device.requireTwoFactorAutentication });
		}

		[Fact]
		public void aWrongTwoFactorCodeIsRefusedAndACodeStillRequired() {
			Zimbra z = TestEnv.SignIn(TwoFa);
			// A wrong code returns false, keeps the code requirement, and getQuota gets nothing
			// because there is no session.
			Assert.False(z.refreshAuthToken("000000", "", ""));
			Assert.True(z.requireTwoFactorAutentication);
			Assert.Empty(z.getQuota());
		}

		[Fact]
		public void anExpiredTokenIsRenewedOnceAndTheCallRetried() {
			Zimbra z = TestEnv.SignIn();
			string old = z.zmAuthToken;
			TestEnv.Server.ExpireTokens();
			// With false, the expired token gives an empty result and no new sign-in.
			Assert.Empty(z.getSignatures(false));
			Assert.Equal(old, z.zmAuthToken);
			// The default call signs in again, takes a new token and retries, so the signature is
			// returned.
			Assert.Equal("Work", z.getSignatures()["sig-work"].name);
			Assert.NotEqual(old, z.zmAuthToken);
		}

		[Fact]
		public void prefsAreTheServersAndTheDefaultSignatureIsKeyedById() {
			Zimbra z = TestEnv.SignIn();
			Dictionary<string, string> prefs = z.getPrefs();
			Assert.Equal("arial,helvetica,sans-serif", prefs["zimbraPrefHtmlEditorDefaultFontFamily"]);
			// The default signature id from prefs is a key of the getSignatures dictionary.
			Signature work = z.getSignatures()[prefs["zimbraPrefDefaultSignatureId"]];
			Assert.Equal(new[] { "Work", "text/html", "<p>--<br/>Test User, Example Ltd</p>" }, new[] { work.name, work.type, work.content });
		}

		[Fact]
		public void foldersIncludeTheSharedLinkAndItsSubfolder() {
			List<ZFolder> folders = TestEnv.SignIn().getFolder();
			ZFolder work = folders.Single(f => f.id == "257");
			Assert.Equal(new[] { "Work", "/Inbox/Work", "3", "2" }, new[] { work.name, work.path, work.color, work.l });
			// Trash, Chats and any folder that is not a message folder are left out.
			Assert.DoesNotContain(folders, f => f.name == "Trash" || f.name == "Chats" || f.type != "message");
			ZFolder team = folders.Single(f => f.id == "259");
			// Folder 259 is a link; its sharedId is the remote folder Zid + ":260", and it is not
			// local.
			Assert.Equal(new object[] { "Boss Team", Zid + ":260", false, 1 }, new object[] { team.name, team.sharedId, team.isLocal, team.unreadMessage });
			// The link's subfolder appears under its remote id and is not local.
			Assert.False(folders.Single(f => f.id == Zid + ":261" && f.name == "Projects").isLocal);
		}

		[Fact]
		public void unreadSearchPagesNewestFirstAndFiltersByDate() {
			Zimbra z = TestEnv.SignIn();
			string[] team = { "259", Zid + ":261" };
			List<ZMessage> all = z.searchUnreadMessage(10, 0, team);
			// Newest first.
			Assert.Equal(new[] { "Team meeting moved", "Project kickoff" }, all.Select(m => m.subject));
			// Pages of one: the two in order, then an empty page.
			Assert.Equal(all.Select(m => m.id), new[] { 0, 1, 2 }.SelectMany(offset => z.searchUnreadMessage(1, offset, team)).Select(m => m.id));
			// Filtering by the older message's date leaves only the newer one, so a message dated
			// exactly at the bound is excluded.
			Assert.Equal(all[0].id, z.searchUnreadMessage(10, 0, team, all[1].date.ToString()).Single().id);
			// 302 is read.
			Assert.DoesNotContain(z.searchUnreadMessage(1000, 0, new[] { "2" }), m => m.id == "302");
		}

		[Fact]
		public void templateSearchListsReadMessagesToo() {
			// Message 304 is listed by the template search, and its subject keeps its ${name} tag.
			Assert.Equal("Hello ${name}", TestEnv.SignIn().searchTemplateMessages(100, 0, "258").Single(m => m.id == "304").subject);
		}

		[Fact]
		public void getMsgReadsParticipantsAndBothBodies() {
			ZEmail msg = TestEnv.SignIn().getMsg("300");
			Assert.Equal("Quarterly report", msg.subject);
			// Each participant reads "address type": sender f, then recipient t.
			Assert.Equal(new[] { "boss@example.test f", "user@example.test t" }, msg.participants.Select(x => x.username + " " + x.type));
			Assert.Equal("Please read the attached report before Monday.", msg.text);
			Assert.Contains("<b>attached</b>", msg.html);
		}

		[Fact]
		public void aDraftIsUpdatedUnderItsIdAndDeleted() {
			Zimbra z = TestEnv.SignIn();
			ZEmail draft = mail("Draft", p(BossMail));
			// The first save returns a new id.
			draft.id = z.saveDraft(draft);
			draft.subject += " v2";
			draft.format = EmailFormat.HTML;
			draft.html = "<p>Second</p>";
			// Saving with the id set updates that draft and returns the same id.
			Assert.Equal(draft.id, z.saveDraft(draft));
			ZEmail saved = z.getMsg(draft.id);
			Assert.Equal(new[] { draft.subject, "<p>Second</p>" }, new[] { saved.subject, saved.html });
			Assert.True(z.deleteMsg(draft.id));
			// After deletion getMsg returns an email with an empty subject.
			Assert.Equal("", z.getMsg(draft.id).subject);
		}

		[Fact]
		public void aSentMessageIsInSentAndUnreadForTheLocalRecipient() {
			Zimbra user = TestEnv.SignIn();
			ZEmail email = mail("Status", from(User), p(BossMail));
			email.priority = EmailPriority.low;
			Assert.True(user.sendMsg(email));
			Assert.Contains(user.searchTemplateMessages(1000, 0, "5"), m => m.subject == email.subject);
			Zimbra boss = TestEnv.SignIn(BossMail);
			ZMessage got = unread(boss, email.subject);
			// The recipient sees one participant, the sender, and the low priority carried over.
			Assert.Equal(new object[] { User, EmailPriority.low }, new object[] { got.participants.Single().username, got.priority });
			Assert.True(boss.deleteMsg(got.id));
		}

		[Fact]
		public void sendMsgNeedsARecipientAndExactlyOneSender() {
			Zimbra z = TestEnv.SignIn();
			string token = z.zmAuthToken;
			// Refused cases: no recipient, no sender, and two senders.
			foreach (ZEmail refused in new[] { mail("None", from(User)), mail("Anonymous", p(BossMail)), mail("Twice", from(User), from(Shared), p(BossMail)) })
				Assert.False(z.sendMsg(refused));
			// Nothing was sent: a refused request makes the client sign in again.
			Assert.Equal(token, z.zmAuthToken);
			// On behalf of boss (s: the request targets boss's account), to a Bcc only.
			ZEmail onBehalf = mail("For the boss", from(BossMail), p(User, ParticipantType.s), p(Shared, ParticipantType.b));
			// Participant type s aims the request at the boss's account, and the only recipient is
			// a Bcc.
			Assert.True(z.sendMsg(onBehalf));
			Zimbra shared = TestEnv.SignIn(Shared);
			ZMessage got = unread(shared, onBehalf.subject);
			// The Bcc recipient sees the boss as sender.
			Assert.Equal(BossMail, got.participants.Single().username);
			shared.deleteMsg(got.id);
		}

		[Fact]
		public void anUploadIsSavedInTheDraftAndSentWithIt() {
			Zimbra user = TestEnv.SignIn();
			string file = Path.Combine(Directory.CreateDirectory(TestEnv.AppFolder).FullName, "notes.txt");
			// Writes 23 bytes: "first line\n" is 11 and "second line\n" is 12.
			File.WriteAllText(file, "first line\nsecond line\n");
			ZEmail email = mail("Notes", from(User), p(BossMail));
			long total = 0;
			// The progress bar is a control, so the upload runs on the UI thread.
			TestEnv.Ui(() => {
				RadProgressBar bar = new RadProgressBar();
				Assert.True(user.uploadFile(file, email, ref total, bar, email.attachments));
				Assert.StartsWith("100%", bar.Text);
			});
			Attachment att = email.attachments.Single();
			// The name is split at its extension, the part is 2, it is not yet saved, and the size
			// and the running total passed by ref are both 23.
			Assert.Equal(new object[] { "notes", "txt", 2, false, 23L, 23L }, new object[] { att.filename, att.extension, att.part, att.saved, att.size, total });
			email.id = user.saveDraft(email);
			att.saved = true;
			Assert.True(user.sendMsg(email));
			// Sending the draft removes it, so getMsg finds an empty subject.
			Assert.Equal("", user.getMsg(email.id).subject);
			Zimbra boss = TestEnv.SignIn(BossMail);
			ZMessage got = unread(boss, email.subject);
			// Sends a raw GetMsgRequest with the boss's token to read the server's answer, where
			// the attachment's filename appears.
			string xml = boss.request("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"><soap:Header><context xmlns=\"urn:zimbra\"><authToken>" + boss.zmAuthToken
				+ "</authToken></context></soap:Header><soap:Body><GetMsgRequest xmlns=\"urn:zimbraMail\"><m id=\"" + got.id + "\"/></GetMsgRequest></soap:Body></soap:Envelope>");
			Assert.Contains("filename=\"notes.txt\"", xml);
			boss.deleteMsg(got.id);
		}

		[Fact]
		public void personalitiesAreTheDefaultIdentityFirstThenDataSourcesThenRights() {
			List<Personality> all = TestEnv.SignIn().getAllPersonalities();
			// Order: the default identity, another identity, the IMAP and POP3 data sources, then
			// the accounts reached through rights.
			Assert.Equal(new[] { "Default user@example.test", "Identity sales@example.test", "Imap user@old-imap.test", "Pop3 user@home-pop.test",
				"Account shared@example.test", "DelegatedAccount boss@example.test", "DelegatedAccount shared@example.test" }, all.Select(x => x.type + " " + x.email));
			// A delegated name is the user's address, the localized onBehalfOf text, then the
			// owner's display name.
			Assert.Equal(User + ZN.getString("onBehalfOf") + "The Boss", all[5].name);
		}

		[Fact]
		public void contactsAndGalAreReadAcrossPages() {
			Zimbra z = TestEnv.SignIn();
			// Limit 2 makes six contacts come in three pages.
			List<Contact> contacts = z.getAllContacts(true, limit: 2);
			Assert.Equal(new[] { "alice@partner.test", "alice.home@mail.test", "bob@partner.test", "chris@partner.test", "dave@elsewhere.test", "erin@partner.test" }, contacts.Select(c => c.email));
			Assert.Equal(new[] { "EmailedContact", "SharedContact" }, contacts.Skip(4).Select(c => c.type.ToString()));
			// GAL entries are paged the same way and keep the server's order.
			Assert.Equal(new[] { "carol@partner.test", "room101@example.test", Shared, User, BossMail, TwoFa }, z.getAllGalContacts(true, limit: 2).Select(c => c.email));
		}

		[Fact]
		public void theLastContactPageIsShortAndAnEmptyPageEndsTheRead() {
			Zimbra z = TestEnv.SignIn();
			// Offset 4 with limit 2 leaves one contact, a short page.
			Assert.Equal("erin@partner.test", z.getContacts(2, 4).Single().email);
			Assert.Empty(z.getContacts(2, 6));
			// Limit 5 gives a full page and then a short one; the total is still 6.
			Assert.Equal(6, z.getAllContacts(true, limit: 5).Count);
		}

		[Fact]
		public void appointmentsInTheWindowCarryTheirAlarm() {
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			// Calendar folder "10", from two hours back to three hours ahead.
			List<Appointment> appts = TestEnv.SignIn().getAppointments(new List<string> { "10" }, now - 7200, now + 10800);
			Appointment review = appts.Single(a => a.id == "500");
			Assert.Equal(new object[] { "Project review", "Room 101", BossMail, 3600000L }, new object[] { review.name, review.location, review.organizer, review.duration });
			// The alarm is 15 minutes, 900000 ms, before the start.
			Assert.Equal(review.startTime - 15 * 60000, review.alarmTime);
			// An appointment without an alarm has alarmTime 0.
			Assert.Equal(0, appts.Single(a => a.id == "501").alarmTime);
			// Appointment 502 falls outside the window.
			Assert.DoesNotContain(appts, a => a.id == "502");
		}

		[Fact]
		public void quotaIsUsedOfTotal() {
			Dictionary<string, long> quota = TestEnv.SignIn().getQuota();
			Assert.Equal(10485760L, quota["total"]);
			// Used is between 1 and the total.
			Assert.InRange(quota["used"], 1L, quota["total"]);
		}

		[Fact]
		public void configIsTheServersForAKnownEmailElseTheDefaults() {
			Func<string, string[]> config = email => {
				dynamic c = ZConfig.getConfig(email, TestEnv.Server.BaseUrl);
				return new string[] { c["host"], c["port"], c["ssl"], c["check_update"] };
			};
			Assert.Equal(new[] { "127.0.0.1", TestEnv.Port.ToString(), "0", "0" }, config(User));
			// An unknown address gets the defaults: empty host, port 443, SSL on and update check
			// on.
			Assert.Equal(new[] { "", "443", "1", "1" }, config("nobody@example.test"));
		}

		[Fact]
		public void theLicenceServerRefuses() {
			// The server answers status "error" with message "licenseRefused".
			LicenseResponse license = ZLicense.Check("example.test", "KEY", User, "127.0.0.1", TestEnv.Port.ToString(), "0");
			Assert.Equal(new[] { "error", "licenseRefused" }, new[] { license.status, license.message });
			dynamic check = ZConfig.checkLicense(User);
			Assert.Equal(new[] { "error", "licenseRefused" }, new string[] { check["status"], check["message"] });
		}

		[Fact]
		public void diagnosticsHandlersLogTheirStepsToDebugTxt() {
			TestEnv.Reset();
			ZN.zimbra = TestEnv.SignIn();
			ZN.folderIds = new List<string> { "2", "257" };
			// Every public static method of DebugFunctions is invoked as an event handler with a
			// null sender.
			MethodInfo[] handlers = typeof(DebugFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static);
			List<string> texts = TestEnv.Ui(() => { foreach (MethodInfo handler in handlers) handler.Invoke(null, new object[] { null, EventArgs.Empty }); });
			string log = File.ReadAllText(Path.Combine(TestEnv.AppFolder, "debug.txt"));
			// Only 7 message boxes come from 8 handlers, so one handler shows none.
			Assert.Equal(Enumerable.Repeat("Done. Please read debug.txt", 7), texts);
			foreach (MethodInfo handler in handlers)
				Assert.Contains("[BEGIN] " + handler.Name, log);
			Assert.Equal(8, handlers.Length);
			// Each of the 8 handlers logs one success line.
			Assert.Equal(8, Regex.Matches(log, @"\[END\] Success").Count);
			// The counts match the mailbox: 6 contacts, 6 GAL entries, 7 identities, 1 signature
			// and the quota total.
			foreach (string line in new[] { "Read 6 contacts", "Read 6 GAL contacts", "Read 7 identities", "Read 1 signatures", "/10485760" })
				Assert.Contains(line, log);
		}

		[Fact]
		public void templateTagsAreFoundOnceAndReplaced() {
			string text = "Dear ${name}, order ${order} for ${name}; ${not a tag} $name";
			// Each tag is found once even if repeated. Neither "${not a tag}" nor the brace-less
			// "$name" counts, and sorting makes the result order-free.
			Assert.Equal(new[] { "name", "order" }, TemplateParser.extractTags(text).OrderBy(t => t));
			// Every occurrence of a tag is replaced, and the text that is not a tag stays as it
			// is.
			Assert.Equal("Dear Ann, order 42 for Ann; ${not a tag} $name", TemplateParser.replaceTags(text, new Dictionary<string, string> { { "name", "Ann" }, { "order", "42" } }));
		}

		[Fact]
		public void folderIdsSortNumbersFirstThenNamesIgnoringCase() {
			List<ZFolder> folders = new[] { "zid:261", "257", "Boss", "10", "2", "archive" }.Select(id => new ZFolder { id = id }).ToList();
			folders.Sort(new SemiNumericComparer());
			// Numbers come first in numeric order (2, 10, 257), then names ignoring case, so
			// "archive" precedes "Boss" and "zid:261" sorts as a name.
			Assert.Equal(new[] { "2", "10", "257", "archive", "Boss", "zid:261" }, folders.Select(f => f.id));
		}
	}
}
