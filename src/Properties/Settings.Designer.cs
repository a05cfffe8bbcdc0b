// Settings behind Classes/Config.cs: one user-scoped entry per public Config property, same name
// and default, read when the registry has no value. licenseServer is the vendor server's base URL.
namespace Z_Notifier.Properties {
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

		public static Settings Default {
			get { return defaultInstance; }
		}

		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("https://license-server.example/")]
		public string licenseServer {
			get { return ((string)(this["licenseServer"])); }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("appointment.wav")]
		public string appointmentSound {
			get { return ((string)(this["appointmentSound"])); }
			set { this["appointmentSound"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool askPassword {
			get { return ((bool)(this["askPassword"])); }
			set { this["askPassword"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool autoClose {
			get { return ((bool)(this["autoClose"])); }
			set { this["autoClose"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("5")]
		public int autoCloseDelay {
			get { return ((int)(this["autoCloseDelay"])); }
			set { this["autoCloseDelay"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool developer {
			get { return ((bool)(this["developer"])); }
			set { this["developer"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string deviceId {
			get { return ((string)(this["deviceId"])); }
			set { this["deviceId"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool enableAppointments {
			get { return ((bool)(this["enableAppointments"])); }
			set { this["enableAppointments"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool enableOnStart {
			get { return ((bool)(this["enableOnStart"])); }
			set { this["enableOnStart"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool enableTemplate {
			get { return ((bool)(this["enableTemplate"])); }
			set { this["enableTemplate"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string host {
			get { return ((string)(this["host"])); }
			set { this["host"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("60")]
		public int interval {
			get { return ((int)(this["interval"])); }
			set { this["interval"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0")]
		public long lastRead {
			get { return ((long)(this["lastRead"])); }
			set { this["lastRead"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("light.wav")]
		public string messageSound {
			get { return ((string)(this["messageSound"])); }
			set { this["messageSound"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool openDraft {
			get { return ((bool)(this["openDraft"])); }
			set { this["openDraft"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string password {
			get { return ((string)(this["password"])); }
			set { this["password"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("443")]
		public int port {
			get { return ((int)(this["port"])); }
			set { this["port"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string proxyHost {
			get { return ((string)(this["proxyHost"])); }
			set { this["proxyHost"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string selectedBrowser {
			get { return ((string)(this["selectedBrowser"])); }
			set { this["selectedBrowser"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool ssl {
			get { return ((bool)(this["ssl"])); }
			set { this["ssl"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string trustedToken {
			get { return ((string)(this["trustedToken"])); }
			set { this["trustedToken"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool undoSendEnabled {
			get { return ((bool)(this["undoSendEnabled"])); }
			set { this["undoSendEnabled"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("10")]
		public int undoSendSeconds {
			get { return ((int)(this["undoSendSeconds"])); }
			set { this["undoSendSeconds"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string username {
			get { return ((string)(this["username"])); }
			set { this["username"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string templateFolder {
			get { return ((string)(this["templateFolder"])); }
			set { this["templateFolder"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("it-IT")]
		public string currentCulture {
			get { return ((string)(this["currentCulture"])); }
			set { this["currentCulture"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool showErrorNotification {
			get { return ((bool)(this["showErrorNotification"])); }
			set { this["showErrorNotification"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool upgradeRequired {
			get { return ((bool)(this["upgradeRequired"])); }
			set { this["upgradeRequired"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string messageLogo {
			get { return ((string)(this["messageLogo"])); }
			set { this["messageLogo"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string alertLogo {
			get { return ((string)(this["alertLogo"])); }
			set { this["alertLogo"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool enableSounds {
			get { return ((bool)(this["enableSounds"])); }
			set { this["enableSounds"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string preauthKey {
			get { return ((string)(this["preauthKey"])); }
			set { this["preauthKey"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool preventSetDefaultMapi {
			get { return ((bool)(this["preventSetDefaultMapi"])); }
			set { this["preventSetDefaultMapi"] = value; }
		}

		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool deleteTmpFiles {
			get { return ((bool)(this["deleteTmpFiles"])); }
			set { this["deleteTmpFiles"] = value; }
		}
	}
}
