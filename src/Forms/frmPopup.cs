using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Z_Notifier.Classes;
using Z_Notifier.Forms;

namespace Z_Notifier {
	/// <summary>
	/// The notifier: owns the tray icon and its menu, polls the chosen folders and calendars, and
	/// is itself the new-mail popup. It stays hidden until there is new mail to show. With
	/// arguments it only opens the compose window and ends the program when that closes.
	/// </summary>
	public class frmPopup : Form {
		private static string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\";
		/// <summary>
		/// False until new mail is shown, so Program's Show() does not bring up an empty popup.
		/// </summary>
		private bool allowShow = false;
		private bool exiting = false;
		private Timer pollTimer;
		private Timer closeTimer;
		private PictureBox picLogo;
		private Panel pnlMessages;
		/// <summary>
		/// Alarms already shown, as id|alarmTime; a moved alarm shows again.
		/// </summary>
		private HashSet<string> alarmed = new HashSet<string>();

		public frmPopup(string[] args) {
			Text = ZN.getString("popupTitle");
			Icon = Properties.Resources.trayIcon;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			BackColor = Color.White;
			FormClosing += frmPopup_FormClosing;

			if (args != null) {
				frmCompose compose = frmCompose.fromArgs(args);
				compose.FormClosed += (s, e) => exitProgram();
				compose.Show();
				return;
			}

			picLogo = new PictureBox { Location = new Point(10, 10), Size = new Size(Constants.maxWidthLogo, Constants.maxHeightLogo), SizeMode = PictureBoxSizeMode.Zoom };
			picLogo.Image = logo(ZN.config.messageLogo, ZN.serverMessageLogo, Properties.Resources.trayIcon_3);
			pnlMessages = new Panel { Name = "pnlMessages", Location = new Point(Constants.maxWidthLogo + 20, 5), Width = 280 };
			Controls.AddRange(new Control[] { picLogo, pnlMessages });
			ClientSize = new Size(pnlMessages.Right + 5, Constants.maxHeightLogo + 20);

			closeTimer = new Timer();
			closeTimer.Tick += (s, e) => { closeTimer.Stop(); Hide(); };

			loadCaches();
			createTrayIcon();

			pollTimer = new Timer { Interval = Math.Max(1, ZN.config.interval) * 1000 };
			pollTimer.Tick += (s, e) => checkMail();
			pollTimer.Start();
			Application.ApplicationExit += application_ApplicationExit;
			checkMail();
		}

		protected override void SetVisibleCore(bool value) {
			base.SetVisibleCore(value && allowShow);
		}

		private void frmPopup_FormClosing(object sender, FormClosingEventArgs e) {
			if (!exiting && e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				Hide();
			}
		}

		/// <summary>
		/// Polling ends with the message loop: Mono neither closes this window while it is hidden
		/// nor stops its timers when the loop ends.
		/// </summary>
		private void application_ApplicationExit(object sender, EventArgs e) {
			Application.ApplicationExit -= application_ApplicationExit;
			pollTimer.Stop();
			closeTimer.Stop();
		}

		private void exitProgram() {
			exiting = true;
			if (ZN.trayIcon != null) {
				ZN.trayIcon.Visible = false;
			}
			Application.Exit();
		}

		/// <summary>
		/// The caches the settings trees and the polling read: folders of both views, the chosen
		/// ids, and the templates.
		/// </summary>
		private void loadCaches() {
			ZN.mailboxFolders = ZN.zimbra.getFolder("", "message");
			ZN.apptFolders = ZN.zimbra.getFolder("", "appointment");
			ZN.folderIds = loadFolderIds(appFolder + "folders", "2");
			ZN.apptFoldersIds = loadFolderIds(appFolder + "apptFolders", "10");
			if (ZN.config.enableTemplate) {
				ZN.templates = ZN.zimbra.searchTemplateMessages(25, 0, ZN.config.templateFolder);
			}
		}

		/// <summary>
		/// Reads a list FrmSettings saved (a serialized string such as "2;5;"); without the file,
		/// or when it cannot be read, the list is the fallback folder alone.
		/// </summary>
		internal static List<string> loadFolderIds(string path, string fallback) {
			try {
				if (File.Exists(path)) {
					using (Stream stream = File.OpenRead(path)) {
						string ids = (string)new BinaryFormatter().Deserialize(stream);
						return ids.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
					}
				}
			} catch (Exception) {
			}
			return new List<string> { fallback };
		}

		private void createTrayIcon() {
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.Add(menuItem("mnuOpenWebmail", (s, e) => ZN.openWebmail("")));
			menu.Items.Add(menuItem("mnuNewMessage", (s, e) => new frmCompose().Show()));
			if (ZN.config.enableTemplate) {
				ToolStripMenuItem templates = menuItem("tpgTemplate", null);
				foreach (ZMessage template in ZN.templates) {
					ToolStripMenuItem item = new ToolStripMenuItem(template.subject);
					item.Click += (s, e) => guard(() => {
						frmCompose compose = frmCompose.fromTemplate(template);
						if (compose != null) {
							compose.Show();
						}
					});
					templates.DropDownItems.Add(item);
				}
				menu.Items.Add(templates);
			}
			menu.Items.Add(menuItem("frmSettings", (s, e) => new FrmSettings().Show()));
			menu.Items.Add(menuItem("frmAbout", (s, e) => new frmAbout().Show()));
			if (ZN.config.developer) {
				ToolStripMenuItem diagnostics = menuItem("mnuDiagnostics", null);
				diagnostics.DropDownItems.AddRange(new ToolStripItem[] {
					debugItem("mnuGetContacts", DebugFunctions.getContacts),
					debugItem("mnuGetIdentities", DebugFunctions.getIdentities),
					debugItem("mnuGetSignatures", DebugFunctions.getSignatures),
					debugItem("mnuGetPref", DebugFunctions.getPref),
					debugItem("mnuGetQuota", DebugFunctions.getQuota),
					debugItem("mnuGetFolders", DebugFunctions.getFolders),
					debugItem("mnuGetEmails", DebugFunctions.getEmails),
					debugItem("mnuGetAppointments", DebugFunctions.getAppointments)
				});
				menu.Items.Add(diagnostics);
			}
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add(menuItem("mnuExit", (s, e) => exitProgram()));

			ZN.trayIcon = new NotifyIcon();
			ZN.trayIcon.Icon = Properties.Resources.trayIcon;
			ZN.trayIcon.Text = ZN.getString("appName");
			ZN.trayIcon.ContextMenuStrip = menu;
			ZN.trayIcon.DoubleClick += (s, e) => guard(() => ZN.openWebmail(""));
			ZN.trayIcon.Visible = true;
		}

		/// <summary>
		/// A menu item named and labelled by its string key; a failure in its action is reported
		/// like the other windows do.
		/// </summary>
		private ToolStripMenuItem menuItem(string key, EventHandler click) {
			ToolStripMenuItem item = new ToolStripMenuItem(ZN.getString(key)) { Name = key };
			if (click != null) {
				item.Click += (s, e) => guard(() => click(s, e));
			}
			return item;
		}

		private ToolStripMenuItem debugItem(string key, EventHandler handler) {
			ToolStripMenuItem item = new ToolStripMenuItem(ZN.getString(key)) { Name = key };
			item.Click += handler;
			return item;
		}

		private static void guard(Action action) {
			try {
				action();
			} catch (Exception ex) {
				Lib.ErrorNotificationPopup.Show(ex);
			}
		}

		/// <summary>
		/// Unread messages dated after lastRead, newest first.
		/// </summary>
		internal static List<ZMessage> newMessages(List<ZMessage> unread, long lastRead) {
			return unread.Where(m => m.date > lastRead).OrderByDescending(m => m.date).ToList();
		}

		/// <summary>
		/// An alarm is due once its time has come, once per id and alarm time.
		/// </summary>
		internal static bool alarmDue(Appointment appt, long nowMs, ICollection<string> alarmed) {
			return appt.alarmTime > 0 && appt.alarmTime <= nowMs && !alarmed.Contains(appt.id + "|" + appt.alarmTime);
		}

		/// <summary>
		/// One poll: new mail of the chosen folders, then the calendar alarms. The timer calls it
		/// every interval seconds.
		/// </summary>
		internal void checkMail() {
			try {
				List<ZMessage> unread = new List<ZMessage>();
				List<ZMessage> page;
				int limit = 1000;
				int offset = 0;
				do {
					page = ZN.zimbra.searchUnreadMessage(limit, offset, ZN.folderIds.ToArray());
					unread.AddRange(page);
					offset += limit;
				} while (page.Count == limit);

				List<ZMessage> news = newMessages(unread, ZN.config.lastRead);
				if (news.Count > 0) {
					ZN.config.lastRead = news[0].date;
					ZN.config.Save();
					showMessages(news.Take(Constants.maxPopup).ToList());
				}
				if (ZN.config.enableAppointments) {
					checkAppointments();
				}
			} catch (Exception ex) {
				if (ZN.config.showErrorNotification && ZN.trayIcon != null) {
					ZN.trayIcon.ShowBalloonTip(5000, ZN.getString("appName"), ZN.getString("pollError") + " " + ex.Message, ToolTipIcon.Error);
				}
			}
		}

		private void checkAppointments() {
			if (ZN.apptFoldersIds.Count == 0) {
				return;
			}
			long nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			long now = nowMs / 1000;
			foreach (Appointment appt in ZN.zimbra.getAppointments(ZN.apptFoldersIds, now, now + 86400)) {
				if (alarmDue(appt, nowMs, alarmed)) {
					alarmed.Add(appt.id + "|" + appt.alarmTime);
					showAlarm(new frmAlarm(appt, logo(ZN.config.alertLogo, ZN.serverAlertLogo, Properties.Resources.dummyAlarm)));
					playSound(ZN.config.appointmentSound);
				}
			}
		}

		/// <summary>
		/// Alarms stack upwards from above the place of the tallest new-mail popup.
		/// </summary>
		internal void showAlarm(frmAlarm alarm) {
			int open = Application.OpenForms.OfType<frmAlarm>().Count();
			int bottom = Screen.PrimaryScreen.WorkingArea.Bottom - 20 - (Height - ClientSize.Height + Constants.maxPopup * 60 + 5);
			alarm.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - alarm.Width - 10, bottom - (alarm.Height + 10) * open - alarm.Height);
			alarm.Show();
		}

		private void showMessages(List<ZMessage> messages) {
			pnlMessages.Controls.Clear();
			int y = 0;
			foreach (ZMessage message in messages) {
				Participant from = message.participants.FirstOrDefault(p => p.type == ParticipantType.f);
				Panel row = new Panel { Name = "msg" + message.id, Location = new Point(0, y), Size = new Size(pnlMessages.Width, 56), Cursor = Cursors.Hand };
				row.Controls.AddRange(new Control[] {
					rowLabel("lblFrom", from == null ? "" : (String.IsNullOrEmpty(from.displayName) ? from.username : from.displayName), 2, new Font(Font, FontStyle.Bold), Constants.zimbraBlue),
					rowLabel("lblSubject", message.subject, 19, Font, ForeColor),
					rowLabel("lblFragment", message.fragment, 36, Font, Color.Gray)
				});
				string id = message.id;
				row.Click += (s, e) => openMessage(id);
				foreach (Control label in row.Controls) {
					label.Click += (s, e) => openMessage(id);
				}
				pnlMessages.Controls.Add(row);
				y += 60;
			}
			pnlMessages.Height = y;
			ClientSize = new Size(ClientSize.Width, Math.Max(Constants.maxHeightLogo + 20, y + 5));
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Location = new Point(area.Right - Width - 10, area.Bottom - Height - 10);

			allowShow = true;
			Show();
			playSound(ZN.config.messageSound);
			closeTimer.Stop();
			if (ZN.config.autoClose) {
				closeTimer.Interval = Math.Max(1, ZN.config.autoCloseDelay) * 1000;
				closeTimer.Start();
			}
		}

		private Label rowLabel(string name, string text, int y, Font font, Color color) {
			return new Label { Name = name, Text = text, Location = new Point(0, y), Size = new Size(pnlMessages.Width, 16), Font = font, ForeColor = color, AutoEllipsis = true, UseMnemonic = false };
		}

		private void openMessage(string id) {
			guard(() => ZN.openWebmail("&app=mail&id=" + id));
		}

		/// <summary>
		/// The configured logo, else the server's, else the built-in one.
		/// </summary>
		internal static Image logo(string configured, string server, Image fallback) {
			Image image = String.IsNullOrEmpty(configured) ? null : ZN.base64ToImage(configured, Constants.maxWidthLogo);
			if (image == null && !String.IsNullOrEmpty(server)) {
				image = ZN.base64ToImage(server, Constants.maxWidthLogo);
			}
			return image ?? fallback;
		}

		internal static void playSound(string sound) {
			if (!ZN.config.enableSounds || String.IsNullOrEmpty(sound)) {
				return;
			}
			try {
				SoundPlayer player = new SoundPlayer(Application.StartupPath + "\\sounds\\" + sound);
				player.Load();
				player.Play();
			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// The alarm of one appointment: name, local start time and location, with the alert logo.
	/// </summary>
	public class frmAlarm : Form {
		public frmAlarm(Appointment appt, Image logo) {
			Text = ZN.getString("alarmTitle");
			Icon = Properties.Resources.trayIcon;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			BackColor = Color.White;
			ClientSize = new Size(Constants.maxWidthLogo + 300, Constants.maxHeightLogo + 20);

			PictureBox picLogo = new PictureBox { Location = new Point(10, 10), Size = new Size(Constants.maxWidthLogo, Constants.maxHeightLogo), SizeMode = PictureBoxSizeMode.Zoom, Image = logo };
			int x = Constants.maxWidthLogo + 20;
			Label lblName = new Label { Name = "lblName", Text = appt.name, Location = new Point(x, 12), Size = new Size(270, 20), Font = new Font(Font, FontStyle.Bold), ForeColor = Constants.zimbraBlue, AutoEllipsis = true, UseMnemonic = false };
			Label lblStart = new Label { Name = "lblStart", Text = ZN.getString("alarmStart") + " " + DateTimeOffset.FromUnixTimeMilliseconds(appt.startTime).LocalDateTime.ToString("g"), Location = new Point(x, 38), Size = new Size(270, 18) };
			// getAppointments stores a missing location as "0".
			Label lblLocation = new Label { Name = "lblLocation", Text = ZN.getString("alarmLocation") + " " + (appt.location == "0" ? "" : appt.location), Location = new Point(x, 60), Size = new Size(270, 18), AutoEllipsis = true, UseMnemonic = false };
			Controls.AddRange(new Control[] { picLogo, lblName, lblStart, lblLocation });
		}
	}
}
