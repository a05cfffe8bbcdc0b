/*
 * Loads the application's settings into this object's public properties by reflection and writes
 * them back with Save, using one per-user registry key as the store. For each property the
 * constructor reads the registry value of the same name, falls back to the matching property of
 * Settings.Default when the registry has none, and converts the value by the property's type:
 * bool, int, long, CultureInfo, or otherwise string. Passing reset as true skips all loading, so
 * only the initializers' defaults apply. A failure on one property is swallowed and leaves that
 * property at its default.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Z_Notifier.Properties;

namespace Z_Notifier.Classes {
	public class Config {
		public Config(bool reset = false) {
			if(!reset) {
				// GetProperties returns only public properties, so every auto-property in the
				// region below takes part, and each property name is also its registry value name.
				PropertyInfo[] props = GetType().GetProperties();
				foreach(PropertyInfo prop in props) {
					try {
						// The default argument is null, so a missing value and a missing key both
						// lead to the Settings fallback below.
						object registryValue = Registry.GetValue(CONFIG_ROOT_PATH, prop.Name, null);
						if(registryValue != null) {
							if(prop.PropertyType == typeof(bool)) {
								// Save stores bools as 1 or 0, and Convert.ToBoolean turns 1 into
								// true and 0 into false.
								prop.SetValue(this, Convert.ToBoolean(registryValue));
							} else if(prop.PropertyType == typeof(int)) {
								prop.SetValue(this, Convert.ToInt32(registryValue));
							} else if(prop.PropertyType == typeof(long)) {
								prop.SetValue(this, Convert.ToInt64(registryValue));
							} else if(prop.PropertyType == typeof(CultureInfo)) {
								// The stored value is the culture name, for example "it-IT", and
								// false turns off user overrides of that culture's formats.
								prop.SetValue(this, new CultureInfo(registryValue.ToString(), false));
							} else {
								// Only the password is decrypted; this mirrors the encryption done
								// in Save. A value saved Base64-encoded by an earlier version is
								// still read.
								if(prop.Name == "password") {
									try {
										// A value that is not valid Base64 throws FormatException
										// rather than CryptographicException, so it skips the
										// Base64 fallback and reaches the outer catch, leaving the
										// password empty.
										prop.SetValue(this, Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(registryValue.ToString()), null, DataProtectionScope.CurrentUser)));
									} catch(CryptographicException) {
										prop.SetValue(this, Base64Utils.Base64Decode(registryValue.ToString()));
									}
								}else {
									prop.SetValue(this, registryValue.ToString());
								}
							}
						} else {
							//se sono qui il valore non è presente su registro, leggo dal config
							object value = Settings.Default.GetType().GetProperty(prop.Name).GetValue(Settings.Default);
							if(value != null) {
								if(prop.PropertyType == typeof(bool)) {
									prop.SetValue(this, Convert.ToBoolean(value));
								} else if(prop.PropertyType == typeof(int)) {
									prop.SetValue(this, Convert.ToInt32(value));
								} else if(prop.PropertyType == typeof(long)) {
									prop.SetValue(this, Convert.ToInt64(value));
								} else if(prop.PropertyType == typeof(CultureInfo)) {
									prop.SetValue(this, new CultureInfo(value.ToString(), false));
								} else {
									prop.SetValue(this, value.ToString());
								}
							}
						}
					} catch(Exception) {
						//catch tutti gli errori di sintassi dei valori da settare
					}
				}
			}
		}

		/// <summary>
		/// Writes every public property to the same key, and Registry.SetValue creates the key if
		/// it is missing; there is no catch, so an exception stops the loop and later properties
		/// are not written.
		/// </summary>
		public void Save() {
			PropertyInfo[] props = GetType().GetProperties();
			foreach(PropertyInfo prop in props) {
				object value = prop.GetValue(this);
				if(value.GetType() == typeof(bool)) {
					// Bools are written as 1 or 0 so the constructor's Convert.ToBoolean can read
					// them back.
					Registry.SetValue(CONFIG_ROOT_PATH, prop.Name, ((bool)value) ? 1 : 0);
				} else {
					if(prop.Name == "password") {
						// The password is encrypted for the current user (DPAPI), then Base64-encoded.
						Registry.SetValue(CONFIG_ROOT_PATH, prop.Name, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value.ToString()), null, DataProtectionScope.CurrentUser)));
					} else {
						Registry.SetValue(CONFIG_ROOT_PATH, prop.Name, value);
					}					
				}
			}
		}

		/// <summary>
		/// A full path including the hive, which is the form the static Registry.GetValue and
		/// SetValue calls take.
		/// </summary>
		private const String CONFIG_ROOT_PATH = "HKEY_CURRENT_USER\\SOFTWARE\\Lornenia\\Z-Notifier";
		#region New configs
		/// <summary>
		/// Renaming a property here changes its registry value name and its Settings lookup, so
		/// values stored under the old name are no longer read.
		/// </summary>
		public String appointmentSound { get; set; } = "appointment.wav";
		public bool askPassword { get; set; } = false;
		public bool autoClose { get; set; } = true;
		public int autoCloseDelay { get; set; } = 5;
		public bool developer { get; set; } = false;
		public String deviceId { get; set; } = "";
		public bool enableAppointments { get; set; } = true;
		public bool enableOnStart { get; set; } = true;
		public bool enableTemplate { get; set; } = false;
		public String host { get; set; } = "";
		public int interval { get; set; } = 60;
		public long lastRead { get; set; } = 0;
		public String messageSound { get; set; } = "light.wav";
		public bool openDraft { get; set; } = false;
		public String password { get; set; } = "";
		public int port { get; set; } = 443;
		public String proxyHost { get; set; } = "";
		public String selectedBrowser { get; set; } = "";
		public bool ssl { get; set; } = true;
		public String trustedToken { get; set; } = "";
		public bool undoSendEnabled { get; set; } = false;
		public int undoSendSeconds { get; set; } = 10;
		public String username { get; set; } = "";
		public String templateFolder { get; set; } = "";
		public CultureInfo currentCulture { get; set; } = new CultureInfo("it-IT", false);
		public bool showErrorNotification { get; set; } = false;
		public bool upgradeRequired { get; set; } = false;
		public String messageLogo { get; set; } = "";
		public String alertLogo { get; set; } = "";
		public bool enableSounds { get; set; } = true;
        public String preauthKey { get; set; } = "";
        public bool preventSetDefaultMapi { get; set; } = false;
        public bool deleteTmpFiles { get; set; } = false;
        #endregion New configs
    }
}
