// Strongly typed access to Properties/Resources.resx (blank placeholder art).
namespace Z_Notifier.Properties {
	internal class Resources {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null) {
					resourceMan = new global::System.Resources.ResourceManager("Z_Notifier.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Drawing.Bitmap folder {
			get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("folder"))); }
		}

		internal static global::System.Drawing.Icon trayIcon {
			get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("trayIcon"))); }
		}

		internal static global::System.Drawing.Bitmap trayIcon_3 {
			get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("trayIcon_3"))); }
		}

		internal static global::System.Drawing.Bitmap dummyAlarm {
			get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dummyAlarm"))); }
		}
	}
}
