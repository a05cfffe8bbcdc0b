/*
 * Diagnostic event handlers that each call one ZN.zimbra method and append timestamped lines
 * tagged BEGIN, INFO, ERROR, EXCEPTION or END to debug.txt. Each handler opens the file in append
 * mode for its own run, so earlier runs stay in the file. The fetched data is only counted or
 * listed and then dropped. An exception inside a handler is written to the file as an EXCEPTION
 * line with its message rather than rethrown, and most handlers then tell the user to read the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.DirectoryServices.AccountManagement;
using System.Windows.Forms;
using System.IO;

namespace Z_Notifier.Classes {
	public static class DebugFunctions {

		/// <summary>
		/// Zero-padded fields and a 24-hour clock keep the lines in time order when sorted as text.
		/// </summary>
		private static string dateFormat = "yyyy-MM-dd HH:mm:ss";
		/// <summary>
		/// The Lornenia\Z-Notifier folder must already exist, or opening the writer throws before
		/// the try block.
		/// </summary>
		private static string fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\debug.txt";

		/// <summary>
		/// Reads personal contacts and then GAL contacts into one list; a null result counts as an
		/// error. GAL is read only when the first step succeeds, so a failed first step leaves the
		/// run without any END line.
		/// </summary>
		public static void getContacts(object sender, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getContacts");
					bool error = false;
					List<Contact> contacts = new List<Contact>();
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Start reading contacts");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading contacts");
					List<Contact> tempList = ZN.zimbra.getAllContacts(true);
					if(tempList == null) {
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [ERROR] Error reading contacts");
						error = true;
					} else {
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Read " + tempList.Count + " contacts");
						contacts.AddRange(tempList);
					}
					if(!error) {
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Start reading GAL");
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading  GAL contacts");
						//tutti i contatti
						tempList = ZN.zimbra.getAllGalContacts(true);
						if(tempList == null) {
							sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [ERROR] Error reading GAL contacts");
							error = true;
						} else {
							sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Read " + tempList.Count + " GAL contacts");
							contacts.AddRange(tempList);
						}

						if(!error) {
							sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
						} else {
							sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Error occurs");
						}
					}
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}

			// The message box comes after the using block, so the writer has already been flushed
			// and closed when the user is told to open the file.
			MessageBox.Show("Done. Please read debug.txt");
		}

		public static void getIdentities(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getIdentities");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading identities");
					List<Personality> personalities = ZN.zimbra.getAllPersonalities();
					// A null list throws here, and the exception is written as an EXCEPTION line.
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Read " + personalities.Count + " identities");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}
			MessageBox.Show("Done. Please read debug.txt");
		}

		public static void getSignatures(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getSignatures");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading signatures");
					Dictionary<string, Signature> signatures = ZN.zimbra.getSignatures(true);
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Read " + signatures.Count + " signatures");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}
			MessageBox.Show("Done. Please read debug.txt");
		}

		public static void getPref(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getPref");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading prefs");
					Dictionary<string, string> prefs = ZN.zimbra.getPrefs(true);
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Read " + prefs.Count + " prefs");
					foreach(string key in prefs.Keys) {
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] " + key + " => " + prefs[key]);
					}
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}
			MessageBox.Show("Done. Please read debug.txt");
		}

		public static void getQuota(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getQuota");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading quota");
					Dictionary<string, long> quota = ZN.zimbra.getQuota(true);
					// The dictionary must hold both "used" and "total"; a missing key throws
					// KeyNotFoundException, which is written as an EXCEPTION line.
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Account quota " + quota["used"] + "/" + quota["total"]);
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}
			MessageBox.Show("Done. Please read debug.txt");
		}

		public static void getFolders(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getFolders");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading folders");
					List<ZFolder> folders = ZN.zimbra.getFolder("", "message", false, true, true, true);
					if(folders != null) {
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Read " + folders.Count + " folders");
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
					} else {
						// A null folder list is logged as an error, but an empty list counts as
						// success with a count of 0.
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Error");
					}
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}

			MessageBox.Show("Done. Please read debug.txt");
		}

		/// <summary>
		/// Pages through unread messages in the folders listed in ZN.folderIds, 1000 at a time,
		/// until a page comes back short. For 2500 messages the pages hold 1000, 1000 and 500 at
		/// offsets 0, 1000 and 2000, and the 500 ends the loop. For exactly 2000 messages a third,
		/// empty page is fetched; it logs ERROR and breaks, and the total stays 2000.
		/// </summary>
		public static void getEmails(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getEmails");
					int limit = 1000;
					int offset = 0;
					List<ZMessage> totalEmails = new List<ZMessage>();
					List<ZMessage> emails = new List<ZMessage>();
					do {
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading " + limit + " emails from " + offset);
						emails = ZN.zimbra.searchUnreadMessage(limit, offset, ZN.folderIds.ToArray(), "");
						if(emails != null && emails.Count > 0) {
							sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [info] Read " + emails.Count + " emails");
							totalEmails.AddRange(emails);
						} else {
							sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [ERROR] Error reading emails");
							break;
						}
						offset += limit;
						sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Temp total emails: " + totalEmails.Count);
					} while(emails.Count == limit);
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Total emails: " + totalEmails.Count);
					// A message counts as new only when its date is strictly greater than
					// Config.lastRead; Count() below runs the deferred query.
					var newEmails = totalEmails.Where(p => p.date > ZN.config.lastRead);
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] New emails: " + newEmails.Count());
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}
			MessageBox.Show("Done. Please read debug.txt");
		}

		public static void getAppointments(object source, EventArgs e) {
			using(StreamWriter sw = new StreamWriter(fileName, true)) {
				try {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [BEGIN] getAppointments");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [INFO] Reading appointments");
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [END] Success");
				} catch(Exception er) {
					sw.WriteLine(DateTime.Now.ToString(dateFormat) + " [EXCEPTION] " + er.Message);
				}
			}
		}
	}

}
