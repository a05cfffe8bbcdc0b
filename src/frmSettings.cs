/*
 * Settings window. Load fills the controls from ZN.config. When a session token exists, it also
 * builds three folder trees from the cached mailbox and appointment folder lists; without a token
 * only the account tab remains. Every tab's save button runs saveAll, which calls the per-tab save
 * steps in a fixed order, stops at the first that returns false, and restarts the program only
 * when all succeed. The account step checks the license and, unless the password is asked at
 * start, test-signs-in before writing anything. Folder choices go to files under local app data as
 * semicolon-joined ids.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using SharpUpdate;
using Telerik.WinControls.UI;
using System.Linq;
using Telerik.WinControls;

namespace Z_Notifier {
	public partial class FrmSettings : Form {

		/// <summary>
		/// Culture name picked in the language menu. saveSettings applies it when it is not empty.
		/// </summary>
		private string selectedLanguage = "";
		/// <summary>
		/// Shared by both sound lists. The first two selection changes across the two lists only
		/// increment it and play nothing; later changes preview the chosen file.
		/// </summary>
		int playSound = 0;
		/// <summary>
		/// Clicks on pictureBox1. More than ten turns on developer mode.
		/// </summary>
		int developerClick = 0;
		/// <summary>
		/// Clicks on the first developer-tab button, checked in showGame.
		/// </summary>
		int eggCounter = 0;
		/// <summary>
		/// True when the shown logo is a user-chosen image rather than the server or built-in one.
		/// saveCustomizations stores a logo only when its flag is true.
		/// </summary>
		bool customMessageLogo = false;
		bool customAlertLogo = false;
		/// <summary>
		/// Search text that last selected a node. Together with selectNext, FindRecursive uses it
		/// to step through matches.
		/// </summary>
		private string oldText = "";
		private bool selectNext = false;

		public FrmSettings() {
			try {
				// Initialization errors are shown in a popup instead of propagating to the caller.
				InitializeComponent();
			} catch (Exception e) {
				Lib.ErrorNotificationPopup.Show(e);
			}
		}

		private void frmSettings_FormClosing(object sender, FormClosingEventArgs e) {
			try {
				// With no auth token, closing this window exits the whole program, not just the
				// form. Application.Exit closes this form again (Mono raises this event once more),
				// so that second close only goes on.
				if (ZN.zimbra.zmAuthToken == "" && e.CloseReason != CloseReason.ApplicationExitCall) {
					Application.Exit();
				}
			}catch(Exception ex) {
				Lib.ErrorNotificationPopup.Show(ex);
			}
		}

		/// <summary>
		/// Click handler for each language menu item. The item's Tag holds the culture code set in
		/// Load, and the button text shows the chosen language. Picking the language already shown
		/// changes nothing.
		/// </summary>
		public void setLanguage(object sender, EventArgs e) {
			try {
				string buttonText = ((RadItem)sender).Text;
				if (buttonText != rddbLanguage.Text) {
					selectedLanguage = ((RadElement)sender).Tag.ToString();
					rddbLanguage.Text = buttonText;
				}
			} catch (Exception ex) {
				Lib.ErrorNotificationPopup.Show(ex);
			}
		}

		private void frmSettings_Load(object sender, EventArgs e) {
			try {
				localizeForm();
				this.ActiveControl = txtUsername;

				// The revoke link appears only when both a trusted token and a device id are
				// stored.
				llblRevoke.Visible = ZN.config.trustedToken != "" && ZN.config.deviceId != "";

				RadMenuItem menuItem;
				
				foreach (string languageCode in Classes.Constants.languages.Keys) {
					// The item text is the display name and the second argument, its Tag, is the
					// culture code that setLanguage reads back.
					menuItem = new RadMenuItem(Classes.Constants.languages[languageCode], languageCode);
					menuItem.Click += setLanguage;
					rddbLanguage.Items.Add(menuItem);
					menuItem.Size = new Size(rddbLanguage.Width, menuItem.Size.Height);
				}
				// The saved culture must be a key of the language table. Otherwise the lookup
				// throws and the catch below ends Load early.
				rddbLanguage.Text = Classes.Constants.languages[ZN.config.currentCulture.Name];
				selectedLanguage = ZN.config.currentCulture.Name;

				string activeDirectoryUsername = ZN.getActiveDirectoryUsername();
				// Directory sign-in: the OS username is shown locked, and the password field and
				// label are hidden because preauth needs none.
				if (activeDirectoryUsername != "" && ZN.config.preauthKey != "") {
					txtUsername.Text = activeDirectoryUsername;
					txtPassword.Text = "";
					txtUsername.Enabled = false;
					txtPassword.Visible = false;
					lblPassword.Visible = false;
				} else {
					txtUsername.Text = ZN.config.username;
					txtPassword.Text = ZN.config.password;
				}
				cbxSSL.Checked = ZN.config.ssl;
				cbxAskPassword.Checked = ZN.config.askPassword;
				txtHost.Text = ZN.config.host;
				txtPort.Text = ZN.config.port.ToString();
				txtProxy.Text = ZN.config.proxyHost;
				// The password box is disabled while ask-at-start is checked, the same rule
				// cbxAskPassword_CheckedChanged applies on later changes.
				txtPassword.Enabled = !cbxAskPassword.Checked;
				// A saved value outside the designer ranges (10–600 for the interval, 5–600 for
				// auto-close) makes these assignments throw, and the catch ends Load.
				nupInterval.Value = ZN.config.interval;
				nupAutoCloseDelay.Value = ZN.config.autoCloseDelay;
				cbxAutoClose.Checked = ZN.config.autoClose;

				nupUndoSend.Enabled = ZN.config.undoSendEnabled;
				// Chained assignment: the checkbox gets the saved flag and the dependent controls
				// are enabled to match it.
				txtFindFolders.Enabled = rtvTemplateFolder.Enabled = cbxTemplate.Checked = ZN.config.enableTemplate;
				rddlAppointmentSound.Enabled = rddlMessageSound.Enabled = cbxEnableSounds.Checked = ZN.config.enableSounds;
				rtvApptFoldersTree.Enabled = cbxAppointments.Checked = ZN.config.enableAppointments;

				nupUndoSend.Value = ZN.config.undoSendSeconds;
				cbxUndoSend.Checked = ZN.config.undoSendEnabled;
				txtBrowserPath.Text = ZN.config.selectedBrowser;

				// Without a session token only the account tab can work, because saveAll reads
				// folder trees that are built only in the else branch. The other tabs are removed
				// and the account-only save button replaces the save-all one.
				if (ZN.zimbra.zmAuthToken == "") {
					tabControl1.TabPages.RemoveByKey("tpgUndoSend");
					tabControl1.TabPages.RemoveByKey("tpgTemplate");
					tabControl1.TabPages.RemoveByKey("tpgCheck");
					tabControl1.TabPages.RemoveByKey("tpgCustomize");
					tabControl1.TabPages.RemoveByKey("tpgAppointments");
					tabControl1.TabPages.RemoveByKey("tpgMore");
					btnSave.Hide();
					btnSaveAccount.Show();
				} else {

					// Both sound lists get the same file list. Setting Text selects the saved
					// sound name within it.
					rddlMessageSound.DataSource = getAllSounds();
					rddlMessageSound.Text = ZN.config.messageSound;
					rddlAppointmentSound.DataSource = getAllSounds();
					rddlAppointmentSound.Text = ZN.config.appointmentSound;

					// Example: 30 days left shows today plus 30 days as the expiry date, with the
					// trial text appended for trials; 1825 or more days shows no text. A trial is
					// gold whatever the days; otherwise 15 or fewer days is red and anything else
					// green.
					if (ZN.licenseDaysLeft < 1825) {
						DateTime licenseExpireDateTime = DateTime.Today.AddDays(ZN.licenseDaysLeft);
						lblLicense.Text = ZN.getString("expires") + " " + licenseExpireDateTime.ToShortDateString() + (ZN.licenseTrial ? "("+ZN.getString("trial")+")" : "");
					} else {
						lblLicense.Text = "";
					}
					lblLicense.Visible = true;
					lblLicense.ForeColor = ZN.licenseTrial ? Color.DarkGoldenrod : ZN.licenseDaysLeft <= 15 ? Color.Red : Color.LimeGreen;


					RadTreeNode rootNode = new RadTreeNode();
					rootNode.Text = ZN.getString("mailFolders");
					rootNode.Image = colorIcon(Properties.Resources.folder, new Z_Notifier.Classes.ZFolder());
					// Tag '1' is the parent id that createFolderTree compares with each folder's l
					// value, so folders whose l is '1' become the top level.
					rootNode.Tag = "1";
					rtvFoldersTree.Nodes.Add(rootNode);

					createFolderTree(rtvFoldersTree.Nodes[0], ZN.mailboxFolders);
					// Saved notification folders are checked first, then the root is checked only
					// if all its direct children are. The handler is attached afterwards so these
					// checks do not cascade to subfolders.
					setCheckedFolderIds(rtvFoldersTree.Nodes[0], ZN.folderIds.ToArray());
					rtvFoldersTree.Nodes[0].Checked = rtvFoldersTree.Nodes[0].Nodes.All(n => n.Checked);
					rtvFoldersTree.NodeCheckedChanged += rtvFoldersTree_NodeCheckedChanged;

					RadTreeNode templateRootNode = new RadTreeNode();
					templateRootNode.Text = ZN.getString("mailFolders");
					templateRootNode.Image = colorIcon(Properties.Resources.folder, new Z_Notifier.Classes.ZFolder());
					templateRootNode.Tag = "1";
					rtvTemplateFolder.Nodes.Add(templateRootNode);
					// This handler is attached before the saved template folder is checked further
					// down, so its single-choice rule already applies at that point.
					rtvTemplateFolder.NodeCheckedChanged += rtvTemplateFolder_NodeCheckedChanged;
					createFolderTree(rtvTemplateFolder.Nodes[0], ZN.mailboxFolders);
					
					RadTreeNode apptRootNode = new RadTreeNode();
					apptRootNode.Text = ZN.getString("apptFolders");
					apptRootNode.Image = colorIcon(Properties.Resources.folder, new Z_Notifier.Classes.ZFolder());
					apptRootNode.Tag = "1";
					rtvApptFoldersTree.Nodes.Add(apptRootNode);

					createFolderTree(rtvApptFoldersTree.Nodes[0], ZN.apptFolders);
					setCheckedFolderIds(rtvApptFoldersTree.Nodes[0], ZN.apptFoldersIds.ToArray());
					rtvApptFoldersTree.Nodes[0].Checked = rtvApptFoldersTree.Nodes[0].Nodes.All(n => n.Checked);
					rtvApptFoldersTree.NodeCheckedChanged += rtvApptFoldersTree_NodeCheckedChanged;
					
					if(ZN.config.templateFolder != "") {
						setCheckedFolderIds(rtvTemplateFolder.Nodes[0], new string[] { ZN.config.templateFolder });
					}

					if (ZN.config.developer) {
						addDevelopersTab();
					}

					cbxOpenDraft.Checked = ZN.config.openDraft;
					cbxDeleteTmpFiles.Checked = ZN.config.deleteTmpFiles;

					// Logo shown: the user's own base64 logo if set, otherwise the server's. When
					// the decoder returns null, a built-in image is used.
					picMessageLogo.Image = ZN.base64ToImage(ZN.config.messageLogo != "" ? ZN.config.messageLogo : ZN.serverMessageLogo, Classes.Constants.maxWidthLogo) ?? Properties.Resources.trayIcon_3;
					if (ZN.config.messageLogo != "") {
						customMessageLogo = true;
						llblRemoveMessageLogo.Show();
					}

					picAlertLogo.Image = ZN.base64ToImage(ZN.config.alertLogo != "" ? ZN.config.alertLogo : ZN.serverAlertLogo, Classes.Constants.maxWidthLogo) ?? Properties.Resources.dummyAlarm;
					if (ZN.config.alertLogo != "") {
						customAlertLogo = true;
						llblRemoveAlertLogo.Show();
					}

				}

				ToolTip toolTip = new ToolTip();
				toolTip.AutoPopDelay = 1000;
				toolTip.InitialDelay = 1000;
				toolTip.ReshowDelay = 500;
				toolTip.ShowAlways = true;
				toolTip.SetToolTip(this.pictureBox1, "????");

			} catch (Exception ex) {
				Lib.ErrorNotificationPopup.Show(ex);
			}
		}

		/// <summary>
		/// Sets the captions from the string table by key. The window title also carries the
		/// product version and codename.
		/// </summary>
		private void localizeForm() {
			this.Text = ZN.getString("frmSettings") + " v"+Application.ProductVersion+ " "+ZN.codename;

			lblHost.Text = ZN.getString("lblHost");
			lblPort.Text = ZN.getString("lblPort");
			cbxSSL.Text = ZN.getString("lblUseSSL");
			cbxAskPassword.Text = ZN.getString("cbxAskPassword");
			cbxDeleteTmpFiles.Text = ZN.getString("cbxDeleteTmpFiles");
			cbxOpenDraft.Text = ZN.getString("openDraft");
			lblUsername.Text = ZN.getString("lblUsername");
			lblPassword.Text = ZN.getString("lblPassword");
			lblProxy.Text = ZN.getString("lblProxy");
			lblInterval.Text = ZN.getString("lblInterval");
			lblTemplate.Text = ZN.getString("lblTemplate");
			
			btnSaveAccount.Text = ZN.getString("btnSaveAccount");
			btnSave.Text = ZN.getString("btnSave");
			btnSave2.Text = ZN.getString("btnSave");
			btnSave3.Text = ZN.getString("btnSave");
			btnSave5.Text = ZN.getString("btnSave");
			btnSave6.Text = ZN.getString("btnSave");
			btnSave7.Text = ZN.getString("btnSave");
			btnSave8.Text = ZN.getString("btnSave");

			lblMinSeconds.Text = ZN.getString("lblSeconds");
			lblUndoMinSeconds.Text = ZN.getString("lblUndoMinSeconds");

			cbxUndoSend.Text = ZN.getString("cbxUndoSend");
			cbxTemplate.Text = ZN.getString("cbxTemplate");
			cbxAutoClose.Text = ZN.getString("cbxAutoClose");
			lblAutoCloseDelay.Text = ZN.getString("lblAutoCloseDelay");
			lblUndoSendSeconds.Text = ZN.getString("lblUndoSendSeconds");
			lblSelectLanguage.Text = ZN.getString("lblSelectLanguage");
			this.Icon = Properties.Resources.trayIcon;

			tpgAccount.Text = ZN.getString("tpgAccount");
			tpgUndoSend.Text = ZN.getString("tpgUndoSend");
			tpgCheck.Text = ZN.getString("tpgCheck");
			tpgTemplate.Text = ZN.getString("tpgTemplate");
			tpgMore.Text = ZN.getString("tpgMore");


			tpgAppointments.Text = ZN.getString("tpgAppointments");
			cbxAppointments.Text = ZN.getString("cbxAppointments");

			tpgCustomize.Text = ZN.getString("tpgCustomize");
			cbxEnableSounds.Text = ZN.getString("cbxEnableSounds");
			lblAppointmentSound.Text = ZN.getString("lblAppointmentSound");
			lblMessageSound.Text = ZN.getString("lblMessageSound");
			cbxSelectSubfolders.Text = ZN.getString("cbxSelectSubfolders");
			cbxSelectApptSubfolders.Text = ZN.getString("cbxSelectSubfolders");

			lblSelectBrowser.Text = ZN.getString("lblSelectBrowser");
			btnResetBrowser.Text = ZN.getString("btnResetBrowser");
			btnSelectBrowser.Text = ZN.getString("btnSelectBrowser");
			llblToggleAdvancedSettings.Text =  ZN.getString("show_advanced_settings");
			llblRevoke.Text = ZN.getString("llblRevoke");
			lblMessageLogo.Text = ZN.getString("lblMessageLogo");
			llblRemoveMessageLogo.Text = ZN.getString("llblRemove");
			lblAlertLogo.Text = ZN.getString("lblAlertLogo");
			llblRemoveAlertLogo.Text = ZN.getString("llblRemove");

			lblAlertLogo.Text = ZN.getString("lblAlertLogo");
		}

		/// <summary>
		/// Lists file names, without paths, of the .wav files (extension matched
		/// case-insensitively) in the sounds folder next to the executable. A missing folder or any
		/// IO error yields an empty list.
		/// </summary>
		private List<string> getAllSounds() {
			try {
				List<string> files = Directory.GetFiles(Application.StartupPath + "\\sounds\\", "*.*").Where(n => Path.GetExtension(n).Equals(".wav", StringComparison.OrdinalIgnoreCase)).ToList();
				for (int i = 0; i < files.Count; i++) {
					files[i] = Path.GetFileName(files[i]);
				}
				return files;
			} catch {
				return new List<string>();
			}
		}
		/// <summary>
		/// Recolors a folder icon. The folder's rgb string wins, then its color code mapped through
		/// colorCodes, else the '0' entry. Each pixel with any alpha is replaced by that color, and
		/// fully transparent pixels are kept. Any failure, such as a code not in colorCodes or an
		/// unparsable color, returns the original bitmap.
		/// </summary>
		private Image colorIcon(Bitmap original, Classes.ZFolder mFolder) {
			try {
				string mColor;
				if (mFolder.rgb != null && mFolder.rgb != "") {
					mColor = mFolder.rgb;
				} else if (mFolder.color != null && mFolder.color != "") {
					mColor = Classes.Constants.colorCodes[mFolder.color];
				} else {
					mColor = Classes.Constants.colorCodes["0"];
				}

				Color mColorFmt = System.Drawing.ColorTranslator.FromHtml(mColor);


				Bitmap modified = new Bitmap(original.Width, original.Height);
				Color origPixel;
				for (int x = 0; x < original.Width; x++) {
					for (int y = 0; y < original.Height; y++) {
						origPixel = original.GetPixel(x, y);
						if (origPixel.A > 0) {
							modified.SetPixel(x, y, mColorFmt);
						} else {
							modified.SetPixel(x, y, origPixel);
						}
					}
				}
				return modified;
			}catch {
				return original;
			}
		}
		private void rtvFoldersTree_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e) {
			// When subfolder selection is on, a node's check state is copied to its direct
			// children. Each child's change raises this handler in turn, so the change spreads
			// down the subtree.
			if (cbxSelectSubfolders.Checked) {
				RadTreeNode node = e.Node;
				for (int i = 0; i < node.Nodes.Count; i++) {
					node.Nodes[i].Checked = node.Checked;
				}
			}
		}
		private void rtvApptFoldersTree_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e) {
			// Same cascade as the notification tree, controlled by its own checkbox.
			if (cbxSelectApptSubfolders.Checked) {
				RadTreeNode node = e.Node;
				for (int i = 0; i < node.Nodes.Count; i++) {
					node.Nodes[i].Checked = node.Checked;
				}
			}
		}
		private void rtvTemplateFolder_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e) {
			RadTreeNode node = e.Node;
			// Single-choice rule: checking a node unchecks the other checked nodes, told apart
			// from it by their Tag. Unchecking a node does nothing.
			if (node.Checked) {
				for(int i=0; i<rtvTemplateFolder.CheckedNodes.Count; i++) {
					if(rtvTemplateFolder.CheckedNodes[i].Tag != node.Tag) {
						rtvTemplateFolder.CheckedNodes[i].Checked = false;
					}
				}
			}
		}
		/// <summary>
		/// Depth-first build. Folders whose parent id l equals this node's Tag become its children,
		/// each tagged with its own id and given a recolored icon, and the method recurses into
		/// each. A null list leaves the node empty. A parent is expanded once it gets a child.
		/// </summary>
		private void createFolderTree(RadTreeNode father, List<Z_Notifier.Classes.ZFolder> folders) {
			if (folders != null) {
				foreach (Z_Notifier.Classes.ZFolder folder in folders.Where(f => f.l == (string)father.Tag)) {
					RadTreeNode treeNode = new RadTreeNode();
					treeNode.Text = folder.name;
					treeNode.Tag = folder.id;
					treeNode.Image = colorIcon(Properties.Resources.folder, folder);
					father.Expanded = true;
					father.Nodes.Add(treeNode);
					createFolderTree(treeNode, folders);
				}
			}
		}
		/// <summary>
		/// Returns false, after showing a message, when the username is empty, the license answer
		/// is not 'success' or the test sign-in yields no token. Config fields are written only
		/// after these checks pass.
		/// </summary>
		private bool saveSettings() {
			string username = "";
			string password = "";
			string proxyHost = txtProxy.Text.Trim();
			bool askPassword = cbxAskPassword.Checked;
			bool ssl = cbxSSL.Checked;
			string host = txtHost.Text.Trim();
			// The port falls back to 443 when the text is not an integer, e.g. '' or '80a'.
			int port = int.TryParse(txtPort.Text.Trim(), out port) ? port : 443;

			string activeDirectoryUsername = ZN.getActiveDirectoryUsername();
			if (activeDirectoryUsername != "" && ZN.config.preauthKey != "") {
				username = activeDirectoryUsername;
			} else {
				username = txtUsername.Text.Trim();
				password = txtPassword.Text.Trim();
			}
			
			if (username == "") {
				MessageBox.Show(ZN.getString("invalid_params"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			} else {
				dynamic response = Lib.ZConfig.checkLicense(username, proxyHost);
				if (response["status"] != "success") {
					MessageBox.Show(ZN.getString(response["message"]), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				// The test sign-in runs only when the password is not asked at start.
				if (!askPassword) {
					dynamic serverConfig = Lib.ZConfig.getConfig(username, response["data_url"], proxyHost);
					// Same precedence as at start: a typed host overrides all three values.
					// Otherwise the server config supplies them, with port 443 when its value does
					// not parse.
					bool _ssl = host != "" ? ssl : serverConfig["ssl"] == "1";
					string _host = host != "" ? host : serverConfig["host"];
					int _port = host != "" ? port : (int.TryParse(serverConfig["port"], out _port) ? _port : 443);


					Zimbra tmpZimbra;
					if (activeDirectoryUsername != "" && ZN.config.preauthKey != "") {
						tmpZimbra = new Zimbra(_ssl, _host, _port, username, "", ZN.config.preauthKey, proxyHost);
					} else {
						tmpZimbra = new Zimbra(_ssl, _host, _port, username, password, "", proxyHost);
					}

					if (tmpZimbra.zmAuthToken == "") {
						MessageBox.Show(ZN.getString("zimbraTokenError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}

				// A different user starts from a new Config(true) and loses the saved notification
				// and appointment folder files. The fields below are then written onto that new
				// config.
				if (ZN.config.username != username) {
					ZN.config = new Classes.Config(true);

					string foldersPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\folders";
					if (File.Exists(foldersPath)) File.Delete(foldersPath);
					string apptFoldersPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\apptFolders";
					if (File.Exists(apptFoldersPath)) File.Delete(apptFoldersPath);
				}
				ZN.config.username = username;
				ZN.config.password = password;
				ZN.config.proxyHost = proxyHost;
				ZN.config.askPassword = askPassword;
				ZN.config.ssl = ssl;
				ZN.config.host = host;
				ZN.config.port = port;
				if (selectedLanguage != "") {
					ZN.config.currentCulture = new CultureInfo(selectedLanguage, false);
				}

				ZN.config.Save();
				return true;
				
			}
		}

		private void btnSave_Click(object sender, EventArgs e) {
			saveAll();
		}

		private void cbxUndoSend_CheckedChanged(object sender, EventArgs e) {
			nupUndoSend.Enabled = cbxUndoSend.Checked;
		}

		/// <summary>
		/// Appends the Tag of each checked node in pre-order, each followed by ';'. Example: root
		/// '1' and its child '2' both checked gives '1;2;'.
		/// </summary>
		private void getCheckedFolderIds(RadTreeNode father, ref string ids) {
			if (father.Checked) {
				ids += father.Tag + ";";
			}
			foreach (RadTreeNode node in father.Nodes) {
				getCheckedFolderIds(node, ref ids);
			}
		}

		/// <summary>
		/// Walks the whole subtree and sets each node's check state to whether its Tag is in the
		/// list, so unlisted nodes end up unchecked.
		/// </summary>
		private void setCheckedFolderIds(RadTreeNode father, string[] folders) {
			father.Checked = folders.Contains((string)father.Tag);
			foreach (RadTreeNode child in father.Nodes) {
				setCheckedFolderIds(child, folders);
			}
		}

		private void btnSave3_Click(object sender, EventArgs e) {
			saveAll();
		}

		/// <summary>
		/// The interval is raised to at least 10 s and the auto-close delay to at least 5 s. A
		/// parse failure gives 300 s and 5 s.
		/// </summary>
		private bool saveNotificationFolders() {
			// Notification interval
			int interval = int.TryParse(nupInterval.Value.ToString(), out interval) ? (interval>10 ? interval : 10) : 300;
			int autoCloseDelay = int.TryParse(nupAutoCloseDelay.Value.ToString(), out autoCloseDelay) ? (autoCloseDelay > 5 ? autoCloseDelay : 5) : 5;
			bool autoClose = cbxAutoClose.Checked;

			// Notified folders
			string foldersPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\folders";
			string ids = "";

			// The ids are serialized with BinaryFormatter as one string, replacing any earlier
			// file.
			getCheckedFolderIds(rtvFoldersTree.Nodes[0], ref ids);

			using (Stream stream = File.Open(foldersPath, FileMode.Create)) {
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, ids);
			}
			ZN.config.lastRead = 0;
			ZN.config.interval = interval;
			ZN.config.autoCloseDelay = autoCloseDelay;
			ZN.config.autoClose = autoClose;
			ZN.config.Save();

			return true;
		}

		private void btnSave2_Click(object sender, EventArgs e) {
			saveAll();
		}

		private bool saveUndosend() {
			ZN.config.undoSendEnabled = cbxUndoSend.Checked;
			// The value comes from the 5–60 control. 10 is used only when its text does not parse
			// as an integer.
			ZN.config.undoSendSeconds = int.TryParse(nupUndoSend.Value.ToString(), out int sec) ? sec : 10;
			ZN.config.Save();
			return true;
		}

		private void btnSave5_Click(object sender, EventArgs e) {
			saveAll();
		}

		private bool saveTemplateFolder() {
			// Fails when templates are enabled but no folder is checked. Otherwise it takes the
			// first checked node's id, or empty when none is checked, reloads ZN.templates from
			// that folder through the live session, and stores both choices.
			if (rtvTemplateFolder.CheckedNodes.Count < 1 && cbxTemplate.Checked) {
				MessageBox.Show(ZN.getString("noFolderTemplate"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}else {
				string folderId = "";
				if(rtvTemplateFolder.CheckedNodes.Count > 0) {
					folderId = (string)rtvTemplateFolder.CheckedNodes[0].Tag;
				}
				ZN.templates = ZN.zimbra.searchTemplateMessages(25, 0, folderId);

				ZN.config.enableTemplate = cbxTemplate.Checked;
				ZN.config.templateFolder = folderId;

				ZN.config.Save();
				return true;
			}
		}

		private void cbxTemplate_CheckedChanged(object sender, EventArgs e) {
			txtFindFolders.Enabled = rtvTemplateFolder.Enabled = cbxTemplate.Checked;
		}

		private void pictureBox1_Click(object sender, EventArgs e) {
			developerClick++;
			// The eleventh click turns on developer mode, saves and restarts. After the restart,
			// Load adds the developer tab.
			if(developerClick > 10) {
				MessageBox.Show(ZN.getString("becomeDeveloper"), ZN.getString("info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				ZN.config.developer = true;
				ZN.config.Save();
				Application.Restart();
			}
		}

		/// <summary>
		/// Builds the developer tab in code with three buttons stacked 45 px apart. Disabling
		/// pictureBox1 stops its click counter.
		/// </summary>
		private void addDevelopersTab() {
			TabPage tPage = new TabPage(ZN.getString("tpgDeveloperOptions"));
			tPage.BackColor = Color.White;

			RadButton rButton = new RadButton();
			rButton.Click += showGame;
			rButton.ForeColor = Color.White;
			rButton.Location = new Point(40, 30);
			rButton.Size = new Size(285, 30);
			rButton.Text = "????";
			rButton.BackColor = Classes.Constants.zimbraBlue;
			tPage.Controls.Add(rButton);

			rButton = new RadButton();
			rButton.Click += toggleDeveloperOptions;
			rButton.Text = ZN.getString("enableDeveloperOptions");
			rButton.BackColor = Classes.Constants.zimbraBlue;
			rButton.ForeColor = Color.White;
			rButton.Location = new Point(40, 75);
			rButton.Size = new Size(285, 30);
			tPage.Controls.Add(rButton);

			rButton = new RadButton();
			rButton.Click += resetRegistry;
			rButton.Text = ZN.getString("resetRegistry");
			rButton.BackColor = Classes.Constants.zimbraBlue;
			rButton.ForeColor = Color.White;
			rButton.Location = new Point(40, 120);
			rButton.Size = new Size(285, 30);
			tPage.Controls.Add(rButton);

			tabControl1.TabPages.Add(tPage);
			pictureBox1.Enabled = false;
		}

		private void resetRegistry(object sender, EventArgs e) {
			DialogResult dialogResult = MessageBox.Show(ZN.getString("resetRegistryAlert"), ZN.getString("warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (dialogResult == DialogResult.Yes) {
				// After confirmation: saves a new Config(true), deletes both folder-selection
				// files and restarts.
				ZN.config = new Classes.Config(true);
				ZN.config.Save();

				string foldersPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\folders";
				if (File.Exists(foldersPath)) File.Delete(foldersPath);
				string apptFoldersPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\apptFolders";
				if (File.Exists(apptFoldersPath)) File.Delete(apptFoldersPath);

				Application.Restart();
			}
		}

		private void toggleDeveloperOptions(object sender, EventArgs e) {
			DialogResult dialogResult = MessageBox.Show(ZN.getString("disableDeveloperOptions"), ZN.getString("warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (dialogResult == DialogResult.Yes) {
				ZN.config.developer = false;
				ZN.config.Save();
				Application.Restart();
			}
		}

		private void showGame(object sender, EventArgs e) {
			// Opens frmEaster on the 21st click and then on every 20th. The check runs before the
			// increment, so the counter must already be 20.
			if(eggCounter >= 20) {
				eggCounter = 0;
				frmEaster f = new frmEaster();
				f.ShowDialog();
			}
			eggCounter++;
		}

		private void txtFindFolders_TextChanged(object sender, EventArgs e) {
			try {
				// The search runs on each text change, and any error, such as an empty tree, is
				// ignored.
				FindRecursive(rtvTemplateFolder.Nodes[0]);
			}catch {
			}
		}

		private void txtFindFolders_KeyDown(object sender, KeyEventArgs e) {
			// Enter repeats the search with unchanged text, which moves the selection to the next
			// match.
			if (e.KeyCode == Keys.Return) {
				FindRecursive(rtvTemplateFolder.Nodes[0]);
			}
		}

		/// <summary>
		/// Depth-first search for a node whose text contains the search text, ignoring case. New
		/// text selects the first match. The same text skips matches until it passes the selected
		/// one, then selects the next. Example: matches A, B, C with B selected: A is skipped, B
		/// sets selectNext and C is selected. If the last match is selected, nothing is selected
		/// and selectNext stays true, so the next search picks the first match.
		/// </summary>
		private bool FindRecursive(RadTreeNode treeNode) {
			foreach (RadTreeNode node in treeNode.Nodes) {
				if (node.Text.ToLower().Contains(txtFindFolders.Text.ToLower())) {
					if (txtFindFolders.Text != oldText || selectNext) {
						selectNext = false;
						node.Selected = true;
						oldText = txtFindFolders.Text;
						return true;
					} else {
						if (node.Selected) {
							selectNext = true;
						}
					}
				}
				if (FindRecursive(node)) {
					return true;
				}
			}
			return false;
		}

		private void btnSave6_Click(object sender, EventArgs e) {
			saveAll();
		}

		private bool saveAppointmentFolders() {
			// Notified folders
			string foldersPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Lornenia\\Z-Notifier\\apptFolders";
			string ids = "";

			getCheckedFolderIds(rtvApptFoldersTree.Nodes[0], ref ids);

			using (Stream stream = File.Open(foldersPath, FileMode.Create)) {
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, ids);
			}
			// Same file format as the notification folders, also copied to ZN.apptFoldersIds. The
			// trailing ';' leaves an empty last entry: '5;7;' gives '5', '7', ''.
			ZN.apptFoldersIds = ids.Split(';').ToList();
			ZN.config.enableAppointments = cbxAppointments.Checked;
			ZN.config.Save();

			return true;
		}

		private void cbxAppointments_CheckedChanged(object sender, EventArgs e) {
			rtvApptFoldersTree.Enabled = cbxAppointments.Checked;
		}

		private void cbxEnableSounds_CheckedChanged(object sender, EventArgs e) {
			rddlAppointmentSound.Enabled = rddlMessageSound.Enabled = cbxEnableSounds.Checked;
		}

		private void btnSave7_Click(object sender, EventArgs e) {
			saveAll();
		}

		private bool saveCustomizations() {
			ZN.config.enableSounds = cbxEnableSounds.Checked;
			ZN.config.messageSound = rddlMessageSound.Text;
			ZN.config.appointmentSound = rddlAppointmentSound.Text;
			// A logo is stored as base64 only when the user chose one. Otherwise it is stored
			// empty, so Load falls back to the server or built-in image.
			ZN.config.messageLogo = customMessageLogo ? ZN.imageToBase64(picMessageLogo.Image, Classes.Constants.maxWidthLogo) : "";
			ZN.config.alertLogo = customAlertLogo ? ZN.imageToBase64(picAlertLogo.Image, Classes.Constants.maxWidthLogo) : "";
			ZN.config.Save();
			return true;
		}

		private void saveAll() {
			try {
				// && short-circuits: steps run in order, the first false skips the rest, and
				// earlier steps stay saved. Only a full run restarts. An exception in any step
				// shows a generic error, even after partial saves.
				if (saveSettings() && saveUndosend() && saveNotificationFolders() && saveTemplateFolder() && saveAppointmentFolders() && saveCustomizations() && saveMore()) {
					MessageBox.Show(ZN.getString("settingsSaved"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					Application.Restart();
				}
			} catch (Exception) {
				MessageBox.Show(ZN.getString("settingsError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void rddlMessageSound_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e) {
			try {
				if (playSound > 1) {
					// The sound file is opened from the sounds folder by the selected name, and
					// playback errors are ignored.
					System.Media.SoundPlayer simpleSound = new System.Media.SoundPlayer(Application.StartupPath + "\\sounds\\" + rddlMessageSound.Text);
					simpleSound.Play();
				} else {
					playSound++;
				}
			} catch {
			}
		}

		private void rddlAppointmentSound_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e) {
			try {
				if (playSound > 1) {
					System.Media.SoundPlayer simpleSound = new System.Media.SoundPlayer(Application.StartupPath + "\\sounds\\" + rddlAppointmentSound.Text);
					simpleSound.Play();
				} else {
					playSound++;
				}
			} catch {
			}
		}

		private void btnSave8_Click(object sender, EventArgs e) {
			saveAll();
		}

		private bool saveMore() {
			// An empty browser path is stored as is; btnResetBrowser_Click clears the box to
			// empty.
			ZN.config.selectedBrowser = txtBrowserPath.Text;
			ZN.config.openDraft = cbxOpenDraft.Checked;
			ZN.config.deleteTmpFiles = cbxDeleteTmpFiles.Checked;
			ZN.config.Save();
			return true;
		}

		private void cbxAskPassword_CheckedChanged(object sender, EventArgs e) {
			txtPassword.Enabled = !cbxAskPassword.Checked;
		}

		private void btnSelectBrowser_Click(object sender, EventArgs e) {
			if(openFileDialog.ShowDialog() == DialogResult.OK) {
				txtBrowserPath.Text = openFileDialog.FileName;
			}
		}

		private void btnResetBrowser_Click(object sender, EventArgs e) {
			txtBrowserPath.Text = "";
		}

		private void llblToggleAdvancedSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			panelAdvancedSettings.Visible = !panelAdvancedSettings.Visible;
			llblToggleAdvancedSettings.Text = panelAdvancedSettings.Visible ? ZN.getString("hide_advanced_settings") : ZN.getString("show_advanced_settings");
		}

		private void llblRevoke_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			DialogResult dialogResult = MessageBox.Show(ZN.getString("revoke_device"), ZN.getString("warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (dialogResult == DialogResult.Yes) {
				// With the token and device id cleared, the next start skips the trusted refresh
				// and asks for a two-factor code.
				ZN.config.deviceId = "";
				ZN.config.trustedToken = "";
				ZN.config.Save();
				MessageBox.Show(ZN.getString("revoke_ok"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				llblRevoke.Hide();
			}
		}

		private void picMessageLogo_DoubleClick(object sender, EventArgs e) {
			try {
				if (ofdSelector.ShowDialog() == DialogResult.OK) {
					Image newImage = System.Drawing.Image.FromFile(ofdSelector.FileName);
					// Rejects images narrower than 4:3 (width over height below about 1.333):
					// 1600x900 passes, 300x300 fails. Accepted images are scaled to maxWidthLogo
					// wide with the height kept in proportion. Disposing the loaded image frees
					// the file, while the resized copy is kept.
					if((float)newImage.Width / newImage.Height < 1.333333333f) {
						MessageBox.Show(ZN.getString("imageWrongFormat"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						newImage.Dispose();
						return;
					}
					int newImageHeight = newImage.Height * Classes.Constants.maxWidthLogo / newImage.Width;
					picMessageLogo.Image = ZN.resizeImage(newImage, Classes.Constants.maxWidthLogo, newImageHeight);
					newImage.Dispose();
					customMessageLogo = true;
					llblRemoveMessageLogo.Show();
				}
			}catch {
				MessageBox.Show(ZN.getString("programError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void picAlertLogo_DoubleClick(object sender, EventArgs e) {
			try {
				if (ofdSelector.ShowDialog() == DialogResult.OK) {
					Image newImage = System.Drawing.Image.FromFile(ofdSelector.FileName);
					// Same ratio check and scaling as the message logo.
					if ((float)newImage.Width / newImage.Height < 1.333333333f) {
						MessageBox.Show(ZN.getString("imageWrongFormat"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						newImage.Dispose();
						return;
					}
					int newImageHeight = newImage.Height * Classes.Constants.maxWidthLogo / newImage.Width;
					picAlertLogo.Image = ZN.resizeImage(newImage, Classes.Constants.maxWidthLogo, newImageHeight);
					newImage.Dispose();
					customAlertLogo = true;
					llblRemoveAlertLogo.Show();
				}
			}catch {
				MessageBox.Show(ZN.getString("programError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void llblRemoveMessageLogo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				DialogResult dialogResult = MessageBox.Show(ZN.getString("removeLogo"), ZN.getString("warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (dialogResult == DialogResult.Yes) {
					// Reverts to the server logo or the built-in image. The config changes only
					// when the settings are saved.
					picMessageLogo.Image = ZN.base64ToImage(ZN.serverMessageLogo, Classes.Constants.maxWidthLogo) ?? Properties.Resources.trayIcon_3;
					customMessageLogo = false;
					llblRemoveMessageLogo.Hide();
				}
			}catch {
				MessageBox.Show(ZN.getString("programError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void llblRemoveAlertLogo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			try {
				DialogResult dialogResult = MessageBox.Show(ZN.getString("removeLogo"), ZN.getString("warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (dialogResult == DialogResult.Yes) {
					picAlertLogo.Image = ZN.base64ToImage(ZN.serverAlertLogo, Classes.Constants.maxWidthLogo) ?? Properties.Resources.dummyAlarm;
					customAlertLogo = false;
					llblRemoveAlertLogo.Hide();
				}
			}catch {
				MessageBox.Show(ZN.getString("programError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Account-only save, shown when there is no session. It runs just saveSettings, then
		/// restarts so startup can try to sign in again.
		/// </summary>
		private void btnSaveAccount_Click(object sender, EventArgs e) {
			try {
				// Save configuration
				if (saveSettings()) {
					MessageBox.Show(ZN.getString("settingsSaved"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					Application.Restart();
				}
			} catch {
				MessageBox.Show(ZN.getString("settingsError"), ZN.getString("appName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
