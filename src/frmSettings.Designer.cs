namespace Z_Notifier {
	partial class FrmSettings {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSettings));
			this.lblHost = new System.Windows.Forms.Label();
			this.txtHost = new System.Windows.Forms.TextBox();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.cbxSSL = new System.Windows.Forms.CheckBox();
			this.nupInterval = new System.Windows.Forms.NumericUpDown();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.btnSave = new Telerik.WinControls.UI.RadButton();
			this.nupUndoSend = new System.Windows.Forms.NumericUpDown();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpgAccount = new System.Windows.Forms.TabPage();
			this.btnSaveAccount = new Telerik.WinControls.UI.RadButton();
			this.panelAdvancedSettings = new System.Windows.Forms.Panel();
			this.llblRevoke = new System.Windows.Forms.LinkLabel();
			this.lblProxy = new System.Windows.Forms.Label();
			this.cbxAskPassword = new System.Windows.Forms.CheckBox();
			this.txtProxy = new System.Windows.Forms.TextBox();
			this.llblToggleAdvancedSettings = new System.Windows.Forms.LinkLabel();
			this.lblSelectLanguage = new System.Windows.Forms.Label();
			this.rddbLanguage = new Telerik.WinControls.UI.RadDropDownButton();
			this.lblLicense = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.tpgCheck = new System.Windows.Forms.TabPage();
			this.cbxSelectSubfolders = new System.Windows.Forms.CheckBox();
			this.lblAutoCloseDelay = new System.Windows.Forms.Label();
			this.nupAutoCloseDelay = new System.Windows.Forms.NumericUpDown();
			this.cbxAutoClose = new System.Windows.Forms.CheckBox();
			this.rtvFoldersTree = new Telerik.WinControls.UI.RadTreeView();
			this.btnSave3 = new Telerik.WinControls.UI.RadButton();
			this.lblMinSeconds = new System.Windows.Forms.Label();
			this.lblInterval = new System.Windows.Forms.Label();
			this.tpgAppointments = new System.Windows.Forms.TabPage();
			this.cbxSelectApptSubfolders = new System.Windows.Forms.CheckBox();
			this.btnSave6 = new Telerik.WinControls.UI.RadButton();
			this.rtvApptFoldersTree = new Telerik.WinControls.UI.RadTreeView();
			this.cbxAppointments = new System.Windows.Forms.CheckBox();
			this.tpgUndoSend = new System.Windows.Forms.TabPage();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnSave2 = new Telerik.WinControls.UI.RadButton();
			this.lblUndoMinSeconds = new System.Windows.Forms.Label();
			this.lblUndoSendSeconds = new System.Windows.Forms.Label();
			this.cbxUndoSend = new System.Windows.Forms.CheckBox();
			this.tpgTemplate = new System.Windows.Forms.TabPage();
			this.txtFindFolders = new Telerik.WinControls.UI.RadTextBox();
			this.cbxTemplate = new System.Windows.Forms.CheckBox();
			this.lblTemplate = new System.Windows.Forms.Label();
			this.btnSave5 = new Telerik.WinControls.UI.RadButton();
			this.rtvTemplateFolder = new Telerik.WinControls.UI.RadTreeView();
			this.tpgCustomize = new System.Windows.Forms.TabPage();
			this.llblRemoveAlertLogo = new System.Windows.Forms.LinkLabel();
			this.llblRemoveMessageLogo = new System.Windows.Forms.LinkLabel();
			this.picAlertLogo = new System.Windows.Forms.PictureBox();
			this.picMessageLogo = new System.Windows.Forms.PictureBox();
			this.lblAlertLogo = new System.Windows.Forms.Label();
			this.lblMessageLogo = new System.Windows.Forms.Label();
			this.lblAppointmentSound = new System.Windows.Forms.Label();
			this.lblMessageSound = new System.Windows.Forms.Label();
			this.rddlAppointmentSound = new Telerik.WinControls.UI.RadDropDownList();
			this.rddlMessageSound = new Telerik.WinControls.UI.RadDropDownList();
			this.btnSave7 = new Telerik.WinControls.UI.RadButton();
			this.cbxEnableSounds = new System.Windows.Forms.CheckBox();
			this.tpgMore = new System.Windows.Forms.TabPage();
			this.btnResetBrowser = new Telerik.WinControls.UI.RadButton();
			this.lblSelectBrowser = new System.Windows.Forms.Label();
			this.txtBrowserPath = new Telerik.WinControls.UI.RadTextBox();
			this.btnSelectBrowser = new Telerik.WinControls.UI.RadButton();
			this.cbxOpenDraft = new System.Windows.Forms.CheckBox();
			this.btnSave8 = new Telerik.WinControls.UI.RadButton();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.windows8Theme1 = new Telerik.WinControls.Themes.Windows8Theme();
			this.windows7Theme1 = new Telerik.WinControls.Themes.Windows7Theme();
			this.office2013LightTheme1 = new Telerik.WinControls.Themes.Office2013LightTheme();
			this.visualStudio2012LightTheme1 = new Telerik.WinControls.Themes.VisualStudio2012LightTheme();
			this.ofdSelector = new System.Windows.Forms.OpenFileDialog();
			this.cbxDeleteTmpFiles = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.nupInterval)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nupUndoSend)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tpgAccount.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnSaveAccount)).BeginInit();
			this.panelAdvancedSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rddbLanguage)).BeginInit();
			this.tpgCheck.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nupAutoCloseDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rtvFoldersTree)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave3)).BeginInit();
			this.tpgAppointments.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnSave6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rtvApptFoldersTree)).BeginInit();
			this.tpgUndoSend.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave2)).BeginInit();
			this.tpgTemplate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtFindFolders)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rtvTemplateFolder)).BeginInit();
			this.tpgCustomize.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picAlertLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picMessageLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rddlAppointmentSound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rddlMessageSound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave7)).BeginInit();
			this.tpgMore.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnResetBrowser)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtBrowserPath)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSelectBrowser)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave8)).BeginInit();
			this.SuspendLayout();
			// 
			// lblHost
			// 
			resources.ApplyResources(this.lblHost, "lblHost");
			this.lblHost.Name = "lblHost";
			// 
			// txtHost
			// 
			resources.ApplyResources(this.txtHost, "txtHost");
			this.txtHost.Name = "txtHost";
			// 
			// txtUsername
			// 
			resources.ApplyResources(this.txtUsername, "txtUsername");
			this.txtUsername.Name = "txtUsername";
			// 
			// lblUsername
			// 
			resources.ApplyResources(this.lblUsername, "lblUsername");
			this.lblUsername.Name = "lblUsername";
			// 
			// txtPassword
			// 
			resources.ApplyResources(this.txtPassword, "txtPassword");
			this.txtPassword.Name = "txtPassword";
			// 
			// cbxSSL
			// 
			resources.ApplyResources(this.cbxSSL, "cbxSSL");
			this.cbxSSL.Name = "cbxSSL";
			this.cbxSSL.UseVisualStyleBackColor = true;
			// 
			// nupInterval
			// 
			resources.ApplyResources(this.nupInterval, "nupInterval");
			this.nupInterval.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
			this.nupInterval.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			this.nupInterval.Name = "nupInterval";
			this.nupInterval.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// lblPort
			// 
			resources.ApplyResources(this.lblPort, "lblPort");
			this.lblPort.Name = "lblPort";
			// 
			// txtPort
			// 
			resources.ApplyResources(this.txtPort, "txtPort");
			this.txtPort.Name = "txtPort";
			// 
			// btnSave
			// 
			this.btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave, "btnSave");
			this.btnSave.Name = "btnSave";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// nupUndoSend
			// 
			resources.ApplyResources(this.nupUndoSend, "nupUndoSend");
			this.nupUndoSend.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
			this.nupUndoSend.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
			this.nupUndoSend.Name = "nupUndoSend";
			this.nupUndoSend.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tpgAccount);
			this.tabControl1.Controls.Add(this.tpgCheck);
			this.tabControl1.Controls.Add(this.tpgAppointments);
			this.tabControl1.Controls.Add(this.tpgUndoSend);
			this.tabControl1.Controls.Add(this.tpgTemplate);
			this.tabControl1.Controls.Add(this.tpgCustomize);
			this.tabControl1.Controls.Add(this.tpgMore);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tpgAccount
			// 
			this.tpgAccount.Controls.Add(this.btnSaveAccount);
			this.tpgAccount.Controls.Add(this.panelAdvancedSettings);
			this.tpgAccount.Controls.Add(this.llblToggleAdvancedSettings);
			this.tpgAccount.Controls.Add(this.lblSelectLanguage);
			this.tpgAccount.Controls.Add(this.rddbLanguage);
			this.tpgAccount.Controls.Add(this.lblLicense);
			this.tpgAccount.Controls.Add(this.txtPassword);
			this.tpgAccount.Controls.Add(this.btnSave);
			this.tpgAccount.Controls.Add(this.lblUsername);
			this.tpgAccount.Controls.Add(this.txtUsername);
			this.tpgAccount.Controls.Add(this.lblPassword);
			resources.ApplyResources(this.tpgAccount, "tpgAccount");
			this.tpgAccount.Name = "tpgAccount";
			this.tpgAccount.UseVisualStyleBackColor = true;
			// 
			// btnSaveAccount
			// 
			this.btnSaveAccount.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSaveAccount.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSaveAccount, "btnSaveAccount");
			this.btnSaveAccount.Name = "btnSaveAccount";
			this.btnSaveAccount.Click += new System.EventHandler(this.btnSaveAccount_Click);
			// 
			// panelAdvancedSettings
			// 
			this.panelAdvancedSettings.Controls.Add(this.llblRevoke);
			this.panelAdvancedSettings.Controls.Add(this.cbxSSL);
			this.panelAdvancedSettings.Controls.Add(this.lblProxy);
			this.panelAdvancedSettings.Controls.Add(this.cbxAskPassword);
			this.panelAdvancedSettings.Controls.Add(this.txtPort);
			this.panelAdvancedSettings.Controls.Add(this.lblPort);
			this.panelAdvancedSettings.Controls.Add(this.txtHost);
			this.panelAdvancedSettings.Controls.Add(this.lblHost);
			this.panelAdvancedSettings.Controls.Add(this.txtProxy);
			resources.ApplyResources(this.panelAdvancedSettings, "panelAdvancedSettings");
			this.panelAdvancedSettings.Name = "panelAdvancedSettings";
			// 
			// llblRevoke
			// 
			resources.ApplyResources(this.llblRevoke, "llblRevoke");
			this.llblRevoke.Name = "llblRevoke";
			this.llblRevoke.TabStop = true;
			this.llblRevoke.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblRevoke_LinkClicked);
			// 
			// lblProxy
			// 
			resources.ApplyResources(this.lblProxy, "lblProxy");
			this.lblProxy.Name = "lblProxy";
			// 
			// cbxAskPassword
			// 
			resources.ApplyResources(this.cbxAskPassword, "cbxAskPassword");
			this.cbxAskPassword.Name = "cbxAskPassword";
			this.cbxAskPassword.UseVisualStyleBackColor = true;
			this.cbxAskPassword.CheckedChanged += new System.EventHandler(this.cbxAskPassword_CheckedChanged);
			// 
			// txtProxy
			// 
			resources.ApplyResources(this.txtProxy, "txtProxy");
			this.txtProxy.Name = "txtProxy";
			// 
			// llblToggleAdvancedSettings
			// 
			resources.ApplyResources(this.llblToggleAdvancedSettings, "llblToggleAdvancedSettings");
			this.llblToggleAdvancedSettings.Name = "llblToggleAdvancedSettings";
			this.llblToggleAdvancedSettings.TabStop = true;
			this.llblToggleAdvancedSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblToggleAdvancedSettings_LinkClicked);
			// 
			// lblSelectLanguage
			// 
			resources.ApplyResources(this.lblSelectLanguage, "lblSelectLanguage");
			this.lblSelectLanguage.Name = "lblSelectLanguage";
			// 
			// rddbLanguage
			// 
			this.rddbLanguage.BackColor = System.Drawing.Color.White;
			this.rddbLanguage.Cursor = System.Windows.Forms.Cursors.Default;
			this.rddbLanguage.ForeColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.rddbLanguage, "rddbLanguage");
			this.rddbLanguage.Name = "rddbLanguage";
			this.rddbLanguage.ThemeName = "VisualStudio2012Light";
			// 
			// lblLicense
			// 
			resources.ApplyResources(this.lblLicense, "lblLicense");
			this.lblLicense.ForeColor = System.Drawing.Color.LimeGreen;
			this.lblLicense.Name = "lblLicense";
			// 
			// lblPassword
			// 
			resources.ApplyResources(this.lblPassword, "lblPassword");
			this.lblPassword.Name = "lblPassword";
			// 
			// tpgCheck
			// 
			this.tpgCheck.Controls.Add(this.cbxSelectSubfolders);
			this.tpgCheck.Controls.Add(this.lblAutoCloseDelay);
			this.tpgCheck.Controls.Add(this.nupAutoCloseDelay);
			this.tpgCheck.Controls.Add(this.cbxAutoClose);
			this.tpgCheck.Controls.Add(this.rtvFoldersTree);
			this.tpgCheck.Controls.Add(this.btnSave3);
			this.tpgCheck.Controls.Add(this.lblMinSeconds);
			this.tpgCheck.Controls.Add(this.lblInterval);
			this.tpgCheck.Controls.Add(this.nupInterval);
			resources.ApplyResources(this.tpgCheck, "tpgCheck");
			this.tpgCheck.Name = "tpgCheck";
			this.tpgCheck.UseVisualStyleBackColor = true;
			// 
			// cbxSelectSubfolders
			// 
			resources.ApplyResources(this.cbxSelectSubfolders, "cbxSelectSubfolders");
			this.cbxSelectSubfolders.Checked = true;
			this.cbxSelectSubfolders.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbxSelectSubfolders.Name = "cbxSelectSubfolders";
			this.cbxSelectSubfolders.UseVisualStyleBackColor = true;
			// 
			// lblAutoCloseDelay
			// 
			resources.ApplyResources(this.lblAutoCloseDelay, "lblAutoCloseDelay");
			this.lblAutoCloseDelay.Name = "lblAutoCloseDelay";
			// 
			// nupAutoCloseDelay
			// 
			resources.ApplyResources(this.nupAutoCloseDelay, "nupAutoCloseDelay");
			this.nupAutoCloseDelay.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
			this.nupAutoCloseDelay.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
			this.nupAutoCloseDelay.Name = "nupAutoCloseDelay";
			this.nupAutoCloseDelay.Value = new decimal(new int[] { 5, 0, 0, 0 });
			// 
			// cbxAutoClose
			// 
			resources.ApplyResources(this.cbxAutoClose, "cbxAutoClose");
			this.cbxAutoClose.Name = "cbxAutoClose";
			this.cbxAutoClose.UseVisualStyleBackColor = true;
			// 
			// rtvFoldersTree
			// 
			this.rtvFoldersTree.AllowPlusMinusAnimation = true;
			this.rtvFoldersTree.AutoCheckChildNodes = false;
			this.rtvFoldersTree.BackColor = System.Drawing.Color.Transparent;
			this.rtvFoldersTree.CheckBoxes = true;
			this.rtvFoldersTree.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.rtvFoldersTree, "rtvFoldersTree");
			this.rtvFoldersTree.ForeColor = System.Drawing.Color.Black;
			this.rtvFoldersTree.MultiSelect = true;
			this.rtvFoldersTree.Name = "rtvFoldersTree";
			this.rtvFoldersTree.SpacingBetweenNodes = -1;
			this.rtvFoldersTree.ThemeName = "Windows8";
			// 
			// btnSave3
			// 
			this.btnSave3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave3.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave3, "btnSave3");
			this.btnSave3.Name = "btnSave3";
			this.btnSave3.Click += new System.EventHandler(this.btnSave3_Click);
			// 
			// lblMinSeconds
			// 
			resources.ApplyResources(this.lblMinSeconds, "lblMinSeconds");
			this.lblMinSeconds.Name = "lblMinSeconds";
			// 
			// lblInterval
			// 
			resources.ApplyResources(this.lblInterval, "lblInterval");
			this.lblInterval.Name = "lblInterval";
			// 
			// tpgAppointments
			// 
			this.tpgAppointments.Controls.Add(this.cbxSelectApptSubfolders);
			this.tpgAppointments.Controls.Add(this.btnSave6);
			this.tpgAppointments.Controls.Add(this.rtvApptFoldersTree);
			this.tpgAppointments.Controls.Add(this.cbxAppointments);
			resources.ApplyResources(this.tpgAppointments, "tpgAppointments");
			this.tpgAppointments.Name = "tpgAppointments";
			this.tpgAppointments.UseVisualStyleBackColor = true;
			// 
			// cbxSelectApptSubfolders
			// 
			resources.ApplyResources(this.cbxSelectApptSubfolders, "cbxSelectApptSubfolders");
			this.cbxSelectApptSubfolders.Checked = true;
			this.cbxSelectApptSubfolders.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbxSelectApptSubfolders.Name = "cbxSelectApptSubfolders";
			this.cbxSelectApptSubfolders.UseVisualStyleBackColor = true;
			// 
			// btnSave6
			// 
			this.btnSave6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave6.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave6, "btnSave6");
			this.btnSave6.Name = "btnSave6";
			this.btnSave6.Click += new System.EventHandler(this.btnSave6_Click);
			// 
			// rtvApptFoldersTree
			// 
			this.rtvApptFoldersTree.AllowPlusMinusAnimation = true;
			this.rtvApptFoldersTree.AutoCheckChildNodes = false;
			this.rtvApptFoldersTree.BackColor = System.Drawing.Color.Transparent;
			this.rtvApptFoldersTree.CheckBoxes = true;
			this.rtvApptFoldersTree.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.rtvApptFoldersTree, "rtvApptFoldersTree");
			this.rtvApptFoldersTree.ForeColor = System.Drawing.Color.Black;
			this.rtvApptFoldersTree.MultiSelect = true;
			this.rtvApptFoldersTree.Name = "rtvApptFoldersTree";
			this.rtvApptFoldersTree.SpacingBetweenNodes = -1;
			this.rtvApptFoldersTree.ThemeName = "Windows8";
			// 
			// cbxAppointments
			// 
			resources.ApplyResources(this.cbxAppointments, "cbxAppointments");
			this.cbxAppointments.Name = "cbxAppointments";
			this.cbxAppointments.UseVisualStyleBackColor = true;
			this.cbxAppointments.CheckedChanged += new System.EventHandler(this.cbxAppointments_CheckedChanged);
			// 
			// tpgUndoSend
			// 
			this.tpgUndoSend.Controls.Add(this.pictureBox1);
			this.tpgUndoSend.Controls.Add(this.btnSave2);
			this.tpgUndoSend.Controls.Add(this.lblUndoMinSeconds);
			this.tpgUndoSend.Controls.Add(this.lblUndoSendSeconds);
			this.tpgUndoSend.Controls.Add(this.cbxUndoSend);
			this.tpgUndoSend.Controls.Add(this.nupUndoSend);
			resources.ApplyResources(this.tpgUndoSend, "tpgUndoSend");
			this.tpgUndoSend.Name = "tpgUndoSend";
			this.tpgUndoSend.UseVisualStyleBackColor = true;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// btnSave2
			// 
			this.btnSave2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave2.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave2, "btnSave2");
			this.btnSave2.Name = "btnSave2";
			this.btnSave2.Click += new System.EventHandler(this.btnSave2_Click);
			// 
			// lblUndoMinSeconds
			// 
			resources.ApplyResources(this.lblUndoMinSeconds, "lblUndoMinSeconds");
			this.lblUndoMinSeconds.Name = "lblUndoMinSeconds";
			// 
			// lblUndoSendSeconds
			// 
			resources.ApplyResources(this.lblUndoSendSeconds, "lblUndoSendSeconds");
			this.lblUndoSendSeconds.Name = "lblUndoSendSeconds";
			// 
			// cbxUndoSend
			// 
			resources.ApplyResources(this.cbxUndoSend, "cbxUndoSend");
			this.cbxUndoSend.Name = "cbxUndoSend";
			this.cbxUndoSend.UseVisualStyleBackColor = true;
			this.cbxUndoSend.CheckedChanged += new System.EventHandler(this.cbxUndoSend_CheckedChanged);
			// 
			// tpgTemplate
			// 
			this.tpgTemplate.Controls.Add(this.txtFindFolders);
			this.tpgTemplate.Controls.Add(this.cbxTemplate);
			this.tpgTemplate.Controls.Add(this.lblTemplate);
			this.tpgTemplate.Controls.Add(this.btnSave5);
			this.tpgTemplate.Controls.Add(this.rtvTemplateFolder);
			resources.ApplyResources(this.tpgTemplate, "tpgTemplate");
			this.tpgTemplate.Name = "tpgTemplate";
			this.tpgTemplate.UseVisualStyleBackColor = true;
			// 
			// txtFindFolders
			// 
			resources.ApplyResources(this.txtFindFolders, "txtFindFolders");
			this.txtFindFolders.Name = "txtFindFolders";
			this.txtFindFolders.ThemeName = "Windows8";
			this.txtFindFolders.TextChanged += new System.EventHandler(this.txtFindFolders_TextChanged);
			this.txtFindFolders.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFindFolders_KeyDown);
			// 
			// cbxTemplate
			// 
			resources.ApplyResources(this.cbxTemplate, "cbxTemplate");
			this.cbxTemplate.Name = "cbxTemplate";
			this.cbxTemplate.UseVisualStyleBackColor = true;
			this.cbxTemplate.CheckedChanged += new System.EventHandler(this.cbxTemplate_CheckedChanged);
			// 
			// lblTemplate
			// 
			resources.ApplyResources(this.lblTemplate, "lblTemplate");
			this.lblTemplate.Name = "lblTemplate";
			// 
			// btnSave5
			// 
			this.btnSave5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave5.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave5, "btnSave5");
			this.btnSave5.Name = "btnSave5";
			this.btnSave5.Click += new System.EventHandler(this.btnSave5_Click);
			// 
			// rtvTemplateFolder
			// 
			this.rtvTemplateFolder.AllowPlusMinusAnimation = true;
			this.rtvTemplateFolder.BackColor = System.Drawing.Color.Transparent;
			this.rtvTemplateFolder.CheckBoxes = true;
			this.rtvTemplateFolder.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.rtvTemplateFolder, "rtvTemplateFolder");
			this.rtvTemplateFolder.ForeColor = System.Drawing.Color.Black;
			this.rtvTemplateFolder.Name = "rtvTemplateFolder";
			this.rtvTemplateFolder.SpacingBetweenNodes = -1;
			this.rtvTemplateFolder.ThemeName = "Windows8";
			// 
			// tpgCustomize
			// 
			this.tpgCustomize.Controls.Add(this.llblRemoveAlertLogo);
			this.tpgCustomize.Controls.Add(this.llblRemoveMessageLogo);
			this.tpgCustomize.Controls.Add(this.picAlertLogo);
			this.tpgCustomize.Controls.Add(this.picMessageLogo);
			this.tpgCustomize.Controls.Add(this.lblAlertLogo);
			this.tpgCustomize.Controls.Add(this.lblMessageLogo);
			this.tpgCustomize.Controls.Add(this.lblAppointmentSound);
			this.tpgCustomize.Controls.Add(this.lblMessageSound);
			this.tpgCustomize.Controls.Add(this.rddlAppointmentSound);
			this.tpgCustomize.Controls.Add(this.rddlMessageSound);
			this.tpgCustomize.Controls.Add(this.btnSave7);
			this.tpgCustomize.Controls.Add(this.cbxEnableSounds);
			resources.ApplyResources(this.tpgCustomize, "tpgCustomize");
			this.tpgCustomize.Name = "tpgCustomize";
			this.tpgCustomize.UseVisualStyleBackColor = true;
			// 
			// llblRemoveAlertLogo
			// 
			resources.ApplyResources(this.llblRemoveAlertLogo, "llblRemoveAlertLogo");
			this.llblRemoveAlertLogo.Name = "llblRemoveAlertLogo";
			this.llblRemoveAlertLogo.TabStop = true;
			this.llblRemoveAlertLogo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblRemoveAlertLogo_LinkClicked);
			// 
			// llblRemoveMessageLogo
			// 
			resources.ApplyResources(this.llblRemoveMessageLogo, "llblRemoveMessageLogo");
			this.llblRemoveMessageLogo.Name = "llblRemoveMessageLogo";
			this.llblRemoveMessageLogo.TabStop = true;
			this.llblRemoveMessageLogo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblRemoveMessageLogo_LinkClicked);
			// 
			// picAlertLogo
			// 
			resources.ApplyResources(this.picAlertLogo, "picAlertLogo");
			this.picAlertLogo.BackColor = System.Drawing.Color.Transparent;
			this.picAlertLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picAlertLogo.Name = "picAlertLogo";
			this.picAlertLogo.TabStop = false;
			this.picAlertLogo.DoubleClick += new System.EventHandler(this.picAlertLogo_DoubleClick);
			// 
			// picMessageLogo
			// 
			resources.ApplyResources(this.picMessageLogo, "picMessageLogo");
			this.picMessageLogo.BackColor = System.Drawing.Color.Transparent;
			this.picMessageLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picMessageLogo.Name = "picMessageLogo";
			this.picMessageLogo.TabStop = false;
			this.picMessageLogo.DoubleClick += new System.EventHandler(this.picMessageLogo_DoubleClick);
			// 
			// lblAlertLogo
			// 
			resources.ApplyResources(this.lblAlertLogo, "lblAlertLogo");
			this.lblAlertLogo.Name = "lblAlertLogo";
			// 
			// lblMessageLogo
			// 
			resources.ApplyResources(this.lblMessageLogo, "lblMessageLogo");
			this.lblMessageLogo.Name = "lblMessageLogo";
			// 
			// lblAppointmentSound
			// 
			resources.ApplyResources(this.lblAppointmentSound, "lblAppointmentSound");
			this.lblAppointmentSound.Name = "lblAppointmentSound";
			// 
			// lblMessageSound
			// 
			resources.ApplyResources(this.lblMessageSound, "lblMessageSound");
			this.lblMessageSound.Name = "lblMessageSound";
			// 
			// rddlAppointmentSound
			// 
			this.rddlAppointmentSound.DropDownAnimationEnabled = false;
			resources.ApplyResources(this.rddlAppointmentSound, "rddlAppointmentSound");
			this.rddlAppointmentSound.Name = "rddlAppointmentSound";
			this.rddlAppointmentSound.ThemeName = "VisualStudio2012Light";
			this.rddlAppointmentSound.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.rddlAppointmentSound_SelectedIndexChanged);
			// 
			// rddlMessageSound
			// 
			this.rddlMessageSound.DropDownAnimationEnabled = false;
			resources.ApplyResources(this.rddlMessageSound, "rddlMessageSound");
			this.rddlMessageSound.Name = "rddlMessageSound";
			this.rddlMessageSound.ThemeName = "VisualStudio2012Light";
			this.rddlMessageSound.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.rddlMessageSound_SelectedIndexChanged);
			// 
			// btnSave7
			// 
			this.btnSave7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave7.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave7, "btnSave7");
			this.btnSave7.Name = "btnSave7";
			this.btnSave7.Click += new System.EventHandler(this.btnSave7_Click);
			// 
			// cbxEnableSounds
			// 
			resources.ApplyResources(this.cbxEnableSounds, "cbxEnableSounds");
			this.cbxEnableSounds.Name = "cbxEnableSounds";
			this.cbxEnableSounds.UseVisualStyleBackColor = true;
			this.cbxEnableSounds.CheckedChanged += new System.EventHandler(this.cbxEnableSounds_CheckedChanged);
			// 
			// tpgMore
			// 
			this.tpgMore.Controls.Add(this.cbxDeleteTmpFiles);
			this.tpgMore.Controls.Add(this.btnResetBrowser);
			this.tpgMore.Controls.Add(this.lblSelectBrowser);
			this.tpgMore.Controls.Add(this.txtBrowserPath);
			this.tpgMore.Controls.Add(this.btnSelectBrowser);
			this.tpgMore.Controls.Add(this.cbxOpenDraft);
			this.tpgMore.Controls.Add(this.btnSave8);
			resources.ApplyResources(this.tpgMore, "tpgMore");
			this.tpgMore.Name = "tpgMore";
			this.tpgMore.UseVisualStyleBackColor = true;
			// 
			// btnResetBrowser
			// 
			this.btnResetBrowser.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(91)))), ((int)(((byte)(36)))));
			this.btnResetBrowser.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnResetBrowser, "btnResetBrowser");
			this.btnResetBrowser.Name = "btnResetBrowser";
			this.btnResetBrowser.Click += new System.EventHandler(this.btnResetBrowser_Click);
			// 
			// lblSelectBrowser
			// 
			resources.ApplyResources(this.lblSelectBrowser, "lblSelectBrowser");
			this.lblSelectBrowser.Name = "lblSelectBrowser";
			// 
			// txtBrowserPath
			// 
			resources.ApplyResources(this.txtBrowserPath, "txtBrowserPath");
			this.txtBrowserPath.Name = "txtBrowserPath";
			this.txtBrowserPath.ThemeName = "Windows8";
			// 
			// btnSelectBrowser
			// 
			this.btnSelectBrowser.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSelectBrowser.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSelectBrowser, "btnSelectBrowser");
			this.btnSelectBrowser.Name = "btnSelectBrowser";
			this.btnSelectBrowser.Click += new System.EventHandler(this.btnSelectBrowser_Click);
			// 
			// cbxOpenDraft
			// 
			resources.ApplyResources(this.cbxOpenDraft, "cbxOpenDraft");
			this.cbxOpenDraft.Name = "cbxOpenDraft";
			this.cbxOpenDraft.UseVisualStyleBackColor = true;
			// 
			// btnSave8
			// 
			this.btnSave8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(135)))), ((int)(((byte)(195)))));
			this.btnSave8.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.btnSave8, "btnSave8");
			this.btnSave8.Name = "btnSave8";
			this.btnSave8.Click += new System.EventHandler(this.btnSave8_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.ReadOnlyChecked = true;
			// 
			// ofdSelector
			// 
			resources.ApplyResources(this.ofdSelector, "ofdSelector");
			this.ofdSelector.ReadOnlyChecked = true;
			this.ofdSelector.RestoreDirectory = true;
			// 
			// cbxDeleteTmpFiles
			// 
			resources.ApplyResources(this.cbxDeleteTmpFiles, "cbxDeleteTmpFiles");
			this.cbxDeleteTmpFiles.Name = "cbxDeleteTmpFiles";
			this.cbxDeleteTmpFiles.UseVisualStyleBackColor = true;
			// 
			// FrmSettings
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.Name = "FrmSettings";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSettings_FormClosing);
			this.Load += new System.EventHandler(this.frmSettings_Load);
			((System.ComponentModel.ISupportInitialize)(this.nupInterval)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nupUndoSend)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tpgAccount.ResumeLayout(false);
			this.tpgAccount.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnSaveAccount)).EndInit();
			this.panelAdvancedSettings.ResumeLayout(false);
			this.panelAdvancedSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.rddbLanguage)).EndInit();
			this.tpgCheck.ResumeLayout(false);
			this.tpgCheck.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nupAutoCloseDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rtvFoldersTree)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave3)).EndInit();
			this.tpgAppointments.ResumeLayout(false);
			this.tpgAppointments.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnSave6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rtvApptFoldersTree)).EndInit();
			this.tpgUndoSend.ResumeLayout(false);
			this.tpgUndoSend.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave2)).EndInit();
			this.tpgTemplate.ResumeLayout(false);
			this.tpgTemplate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtFindFolders)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rtvTemplateFolder)).EndInit();
			this.tpgCustomize.ResumeLayout(false);
			this.tpgCustomize.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picAlertLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picMessageLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rddlAppointmentSound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rddlMessageSound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave7)).EndInit();
			this.tpgMore.ResumeLayout(false);
			this.tpgMore.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnResetBrowser)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtBrowserPath)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSelectBrowser)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnSave8)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Label lblHost;
		private System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.CheckBox cbxSSL;
		private System.Windows.Forms.NumericUpDown nupInterval;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtPort;
		private Telerik.WinControls.UI.RadButton btnSave;
		private System.Windows.Forms.NumericUpDown nupUndoSend;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tpgAccount;
		private System.Windows.Forms.TabPage tpgUndoSend;
		private System.Windows.Forms.TabPage tpgCheck;
		private System.Windows.Forms.CheckBox cbxUndoSend;
		private System.Windows.Forms.Label lblMinSeconds;
		private System.Windows.Forms.Label lblInterval;
		private System.Windows.Forms.Label lblUndoSendSeconds;
		private System.Windows.Forms.Label lblUndoMinSeconds;
		private Telerik.WinControls.UI.RadButton btnSave2;
		private Telerik.WinControls.UI.RadButton btnSave3;
		private Telerik.WinControls.UI.RadTreeView rtvFoldersTree;
		private System.Windows.Forms.TabPage tpgTemplate;
		private Telerik.WinControls.UI.RadButton btnSave5;
		private Telerik.WinControls.UI.RadTreeView rtvTemplateFolder;
		private System.Windows.Forms.Label lblTemplate;
		private System.Windows.Forms.CheckBox cbxTemplate;
		private System.Windows.Forms.PictureBox pictureBox1;
		private Telerik.WinControls.UI.RadTextBox txtFindFolders;
		private System.Windows.Forms.TabPage tpgAppointments;
		private Telerik.WinControls.UI.RadTreeView rtvApptFoldersTree;
		private System.Windows.Forms.CheckBox cbxAppointments;
		private Telerik.WinControls.UI.RadButton btnSave6;
		private System.Windows.Forms.TabPage tpgCustomize;
		private System.Windows.Forms.Label lblAppointmentSound;
		private System.Windows.Forms.Label lblMessageSound;
		private Telerik.WinControls.UI.RadDropDownList rddlAppointmentSound;
		private Telerik.WinControls.UI.RadDropDownList rddlMessageSound;
		private Telerik.WinControls.UI.RadButton btnSave7;
		private System.Windows.Forms.CheckBox cbxEnableSounds;
		private System.Windows.Forms.Label lblAutoCloseDelay;
		private System.Windows.Forms.NumericUpDown nupAutoCloseDelay;
		private System.Windows.Forms.CheckBox cbxAutoClose;
		private System.Windows.Forms.Label lblLicense;
		private System.Windows.Forms.Label lblSelectLanguage;
		private Telerik.WinControls.UI.RadDropDownButton rddbLanguage;
		private System.Windows.Forms.TextBox txtProxy;
		private System.Windows.Forms.Label lblProxy;
		private System.Windows.Forms.CheckBox cbxSelectSubfolders;
		private System.Windows.Forms.CheckBox cbxSelectApptSubfolders;
		private System.Windows.Forms.TabPage tpgMore;
		private Telerik.WinControls.UI.RadButton btnSave8;
		private System.Windows.Forms.CheckBox cbxOpenDraft;
		private System.Windows.Forms.CheckBox cbxAskPassword;
		private Telerik.WinControls.UI.RadButton btnSelectBrowser;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private Telerik.WinControls.UI.RadTextBox txtBrowserPath;
		private Telerik.WinControls.UI.RadButton btnResetBrowser;
		private System.Windows.Forms.Label lblSelectBrowser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.LinkLabel llblToggleAdvancedSettings;
		private System.Windows.Forms.Panel panelAdvancedSettings;
		private Telerik.WinControls.Themes.Windows8Theme windows8Theme1;
		private Telerik.WinControls.Themes.Windows7Theme windows7Theme1;
		private Telerik.WinControls.Themes.Office2013LightTheme office2013LightTheme1;
		private Telerik.WinControls.Themes.VisualStudio2012LightTheme visualStudio2012LightTheme1;
		private System.Windows.Forms.LinkLabel llblRevoke;
		private System.Windows.Forms.PictureBox picMessageLogo;
		private System.Windows.Forms.Label lblMessageLogo;
		private System.Windows.Forms.OpenFileDialog ofdSelector;
		private System.Windows.Forms.LinkLabel llblRemoveMessageLogo;
		private System.Windows.Forms.LinkLabel llblRemoveAlertLogo;
		private System.Windows.Forms.PictureBox picAlertLogo;
		private System.Windows.Forms.Label lblAlertLogo;
		private Telerik.WinControls.UI.RadButton btnSaveAccount;
		private System.Windows.Forms.CheckBox cbxDeleteTmpFiles;
	}
}
