/*
 * Holds application-wide state as public static fields that any code reads and writes directly:
 * form handles, a localized-string lookup, cached account data, settings and mail/template state.
 * Cache collections start as null, while the mail-state lists start empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Windows.Forms;
using Z_Notifier.Classes;

namespace Z_Notifier
{
    public static class SharedObjects
    {
        // Form handlers
        public static frmPopup mainForm;
        public static NotifyIcon trayIcon;

        // Localization
        static ResourceManager localization = new ResourceManager("Z_Notifier.znotifier", typeof(FrmSettings).Assembly);
        public static CultureInfo currentCulture = CultureInfo.CurrentCulture;
        /// <summary>
        /// Looks the key up in the embedded resources using currentCulture as it stands at call
        /// time; a key with no entry returns null.
        /// </summary>
        public static string getString(string s)
        {
            return localization.GetString(s, currentCulture);
        }

        public static bool undoSendEnabled = false;
        public static int undoSendSeconds=5;

        // Cache objects
        public static List<Contact> contacts = null;
        /// <summary>
        /// These caches stay null until filled, so readers must check for null before use.
        /// </summary>
        public static List<ZFolder> mailboxFolders = null;
        public static List<ZFolder> apptFolders = null;
        public static Dictionary<String, String> userPrefs = null;
        public static Dictionary<String, Signature> userSignatures = null;
        public static List<Personality> personalities = null;
        public static bool firstLoad = true;

        // Settings
        public static int interval = 300;
        public static string licenseKey = "";        
        public static int licenseDaysLeft = 0;
        public static string licenseDomain = "";
        /// <summary>
        /// These flags are strings, not bools, and both start as "1".
        /// </summary>
        public static string licenseTrial = "1";
        public static string checkUpdatesOnStart = "1";

        // Mail and templates
        public static Zimbra zAccount = new Zimbra();
        public static long lastRead = 0;
        /// <summary>
        /// Initialized empty rather than null, so callers can add to them without checking first.
        /// </summary>
        public static List<string> folderIds = new List<string>();
        public static List<string> apptFoldersIds = new List<string>();
        public static List<ZMessage> templates = new List<ZMessage>();
        public static bool enableTemplate = false;
        public static bool enableAppointments = false;        
    }
}
