/*
 * Holds program-wide state in static fields, such as settings, the Zimbra client, folder id lists,
 * cached contacts, folders, preferences and license flags, and offers helpers used across the
 * program. Localized strings are looked up in a resource manager using the culture from config.
 * Images move between Base64 text and Bitmaps, optionally scaled to a width through resizeImage.
 * Objects are saved to text files as a byte count, a colon and the Base64 of their BinaryFormatter
 * form, which deserialize reads back. base64ToImage, imageToBase64, getActiveDirectoryUsername,
 * serialize and deserialize catch failures and return null, an empty string or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices.AccountManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.Resources;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Z_Notifier.Forms;
using Z_Notifier.Classes;

namespace Z_Notifier {
    public static class ZN {
        public static Config config = new Config(false);
        public static frmPopup mainForm;
        public static NotifyIcon trayIcon;
        public static Zimbra zimbra = new Zimbra();
        public static List<string> folderIds = new List<string>();
        public static List<string> apptFoldersIds = new List<string>();
        public static List<ZMessage> templates = new List<ZMessage> { };
        /// <summary>
        /// Resources are read from the "Z_Notifier.znotifier" resource set in the assembly that
        /// contains FrmSettings.
        /// </summary>
        static ResourceManager localization = new ResourceManager("Z_Notifier.znotifier", typeof(FrmSettings).Assembly);
        public static string codename = "";
        public static List<Contact> contacts = null;
        public static List<ZFolder> mailboxFolders = null;
        public static List<ZFolder> apptFolders = null;
        public static Dictionary<string, string> userPrefs = null;
        public static Dictionary<string, Signature> userSignatures = null;
        public static List<Personality> personalities = null;
        public static int licenseDaysLeft = 0;
        public static bool licenseTrial = true;
        public static bool firstLoad = true;
        public static bool checkUpdate = true;
        public static string serverMessageLogo;
		public static string serverAlertLogo;
    
        /// <summary>
        /// Null or empty keys return "" without a lookup. Other keys are resolved for
        /// config.currentCulture, and a key with no resource gives null.
        /// </summary>
        public static string getString(string s) {
            if (String.IsNullOrEmpty(s)) {
                return "";
            }
            else return localization.GetString(s, config.currentCulture);
        }

        public static void openWebmail(string p = "") {
            // Calls zimbra.refreshAuthToken before webmailUrlAuth is read, and p is appended to
            // that URL.
            zimbra.refreshAuthToken("", ZN.config.trustedToken, ZN.config.deviceId);
            // An empty selectedBrowser hands the URL to the system's default handler. Otherwise
            // the chosen browser is started with the URL as its argument.
            if (config.selectedBrowser != "")
            {
                System.Diagnostics.Process.Start(config.selectedBrowser, zimbra.webmailUrlAuth + p);
            }
            else
            {
                System.Diagnostics.Process.Start(zimbra.webmailUrlAuth + p);
            }
        }

        /// <summary>
        /// The caller owns and disposes the returned Bitmap. The source image is not changed, and
        /// the aspect ratio is not kept unless the width and height passed in keep it.
        /// </summary>
        public static Bitmap resizeImage(Image image, int width, int height) {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using(var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality   = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode    = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode        = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode      = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using(var wrapMode = new ImageAttributes())
                {
                    // Mirrored tiling keeps pixels beyond the source edge from being blended into
                    // the border, which would otherwise leave a faint halo when scaling.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
        
        public static Image base64ToImage(string base64String, int maxWidth = 0) {
			try {
				byte[] imageBytes = Convert.FromBase64String(base64String);
                using (var ms = new MemoryStream(imageBytes, 0, imageBytes.Length))
                using (Image image = Image.FromStream(ms, true))
                {
                    if(maxWidth > 0) {
                        // The height keeps the aspect ratio and is truncated by integer division.
                        // For example, a 400x300 image with maxWidth 200 becomes 200x150. A width
                        // of 0 throws, and the catch returns null.
                        int newHeight = image.Height*maxWidth/image.Width;
                        return resizeImage(image, maxWidth, newHeight);
                    }
                    // A copy: the decoded image needs its stream, which closes here.
                    return new Bitmap(image);
                }
			} catch {
				// Bad Base64, undecodable image data or a failed resize all end here as null.
				return null;
			}
        }

        public static string imageToBase64(Image image, int maxWidth = 0) {
            try {
                using (MemoryStream m = new MemoryStream()) {
                    if(maxWidth > 0) {
                        // Scaling uses the same proportional formula as base64ToImage. The result
                        // replaces the local reference only, so the caller's image is never
                        // resized or disposed.
                        int newHeight = image.Height*maxWidth/image.Width;
                        image = resizeImage(image, maxWidth, newHeight);
                    }
                    image.Save(m, ImageFormat.Png);
                    // Only the scaled copy made in this method is disposed.
                    if(maxWidth > 0) image.Dispose();
                    byte[] imageBytes = m.ToArray();
                    string base64String = Convert.ToBase64String(imageBytes);
                    return base64String;
                }
			} catch {
				return "";
			}
        }

        public static string getActiveDirectoryUsername() {
            try {
                // Any failure, such as the machine not being on a domain, returns "". An account
                // with no email address yields null.
                using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
                using (UserPrincipal p = UserPrincipal.Current)
                    return p.EmailAddress;
            }
            catch (Exception) {
                return "";
            }
        }

        /// <summary>
        /// Writes obj to path; false when it could not be serialized or written.
        /// </summary>
        public static bool serialize(object obj, string path) {
            try {
                MemoryStream m = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(m, obj);

                // The length written before the colon is buffer.Length. deserialize uses that
                // value as the stream length.
                byte[] buffer = m.GetBuffer();
                string content = buffer.Length + ":" +
                    Convert.ToBase64String(buffer, 0, buffer.Length, Base64FormattingOptions.None);
                File.WriteAllText(path, content);
                return true;
            }
            catch {
                return false;
            }
        }

        public static object deserialize(string path) {
            try {
                string content = File.ReadAllText(path);
                int index = content.IndexOf(':');
                // The text before the first colon must be a decimal byte count. A missing colon or
                // a bad number throws, and the method returns null.
                int length = Convert.ToInt32(content.Substring(0, index));
                byte[] buffer = Convert.FromBase64String(content.Substring(index + 1));
                MemoryStream m = new MemoryStream(buffer, 0, length);
                BinaryFormatter bf = new BinaryFormatter();
                return bf.Deserialize(m);
            }
            catch(Exception) {
                // Failed reads, bad formats and deserialization errors all return null, so callers
                // must check for null before casting the result.
                return null;
            }
        }
    }
}
