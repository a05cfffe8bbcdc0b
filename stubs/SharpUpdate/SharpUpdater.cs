// Stand-in for the SharpUpdate library (no registry serves it). The feed is an XML file:
// <sharpUpdate><update appId="..."><version>1.2.0.0</version><url>...</url><md5>...</md5>
// </update></sharpUpdate>, url relative to the feed.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Linq;

namespace SharpUpdate {
	/// <summary>
	/// What the updater needs to know of the program it updates.
	/// </summary>
	public interface ISharpUpdatable {
		string ApplicationID { get; }
		Assembly ApplicationAssembly { get; }
		Uri UpdateXmlLocation { get; }
	}

	public class SharpUpdater {
		private readonly ISharpUpdatable applicationInfo;
		private XElement update;

		public SharpUpdater(ISharpUpdatable applicationInfo) {
			this.applicationInfo = applicationInfo;
		}

		/// <summary>
		/// True when the feed names a newer version of this application than the running one;
		/// false for the same or an older version, or when the feed cannot be read.
		/// </summary>
		public bool CheckUpdate() {
			try {
				XDocument feed;
				using (WebClient client = new WebClient()) {
					feed = XDocument.Parse(client.DownloadString(applicationInfo.UpdateXmlLocation));
				}
				update = feed.Descendants("update").FirstOrDefault(u => (string)u.Attribute("appId") == applicationInfo.ApplicationID);
				return update != null && new Version((string)update.Element("version")) > applicationInfo.ApplicationAssembly.GetName().Version;
			} catch (Exception) {
				update = null;
				return false;
			}
		}

		/// <summary>
		/// Installs the update found by CheckUpdate in place of the program and restarts it.
		/// </summary>
		public void DoUpdate() {
			if (Install(applicationInfo.ApplicationAssembly.Location)) {
				Application.Restart();
			}
		}

		/// <summary>
		/// Downloads the file the feed names, checks its MD5 and puts it at target; the old file is
		/// kept beside it as target.old. False when there is no update or the download is wrong.
		/// </summary>
		public bool Install(string target) {
			if (update == null) return false;
			string temp = Path.GetTempFileName();
			try {
				using (WebClient client = new WebClient()) {
					client.DownloadFile(new Uri(applicationInfo.UpdateXmlLocation, (string)update.Element("url")), temp);
				}
				string md5;
				using (MD5 hasher = MD5.Create())
				using (FileStream fs = File.OpenRead(temp)) {
					md5 = BitConverter.ToString(hasher.ComputeHash(fs)).Replace("-", "");
				}
				if (!md5.Equals(((string)update.Element("md5")).Trim(), StringComparison.OrdinalIgnoreCase)) return false;
				if (File.Exists(target + ".old")) File.Delete(target + ".old");
				File.Move(target, target + ".old");
				File.Move(temp, target);
				return true;
			} catch (Exception) {
				return false;
			} finally {
				if (File.Exists(temp)) File.Delete(temp);
			}
		}
	}
}
