/*
 * Holds the application's shared static values: theme colors, logo size bounds, byte-size units, a
 * folder color palette, the selectable languages and popup limits.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Z_Notifier.Classes {
	public static class Constants {
		/// <summary>
		/// Four arguments mean alpha comes first, so this orange is slightly transparent (246 of
		/// 255).
		/// </summary>
		public static Color zimbraOrange = Color.FromArgb(246,241,91,36);
		public static Color zimbraBlue = Color.FromArgb(0,135,195);
		public static Color zimbraLightBlue = Color.FromArgb(50, 0, 135, 195);
		public static Color zimbraGreen = Color.FromArgb(60, 179, 113);

		public const int maxWidthLogo = 100;
		public const int maxHeightLogo = 75;

		public const double ONE_KB = 1024;
		/// <summary>
		/// ONE_MB is 1024 × 1024 and ONE_GB is 1024 × 1024 × 1024, so a byte count divided by them
		/// gives binary units.
		/// </summary>
		public const double ONE_MB = 1048576;
		public const double ONE_GB = 1073741824;

		/// <summary>
		/// Keys are the strings "0" to "9" and values are hex RGB strings.
		/// </summary>
		public static Dictionary<string, string> colorCodes = new Dictionary<string, string>() {
				{"0","#909090"},{"1","#69a2ef"},{"2","#5aebeb"},{"3","#77cca4"},{"4","#bf92e4"},
				{"5","#e55f5f"},{"6","#e6e82f"},{"7","#ea8cc2"},{"8","#b1b1b1"},{"9","#fbc775"}
		};

		/// <summary>
		/// Keys are culture names of the same form that Config.currentCulture stores.
		/// </summary>
		public static Dictionary<string, string> languages = new Dictionary<string, string> {
			{"it-IT","Italiano"}, {"en-US","English"}, {"fr-FR","Français"}, {"de-DE","Deutsch"}, {"es-ES","Español"}
		};

		public const string applicationKey = "YOUR_APPLICATION_KEY";

		public const int maxPopupFolders = 10;
		public const int maxPopup = 3;
	}
}
