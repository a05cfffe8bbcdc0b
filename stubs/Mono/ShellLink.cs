// Stand-in for the Windows shell's link object (a COM class Mono cannot create): it implements
// IShellLink and IPersistFile and on Save writes the link file as text, with its target,
// arguments, working directory and description.
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Z_Notifier.Lib {
	internal class ShellLink : IShellLink, IPersistFile {
		private string path = "", description = "", workingDirectory = "", arguments = "", iconPath = "", fileName = null;
		private short hotkey;
		private int showCmd = 1, iconIndex;

		public void GetPath(StringBuilder pszFile, int cchMaxPath, out IntPtr pfd, int fFlags) { pszFile.Append(path); pfd = IntPtr.Zero; }
		public void GetIDList(out IntPtr ppidl) { ppidl = IntPtr.Zero; }
		public void SetIDList(IntPtr pidl) { }
		public void GetDescription(StringBuilder pszName, int cchMaxName) { pszName.Append(description); }
		public void SetDescription(string pszName) { description = pszName; }
		public void GetWorkingDirectory(StringBuilder pszDir, int cchMaxPath) { pszDir.Append(workingDirectory); }
		public void SetWorkingDirectory(string pszDir) { workingDirectory = pszDir; }
		public void GetArguments(StringBuilder pszArgs, int cchMaxPath) { pszArgs.Append(arguments); }
		public void SetArguments(string pszArgs) { arguments = pszArgs; }
		public void GetHotkey(out short pwHotkey) { pwHotkey = hotkey; }
		public void SetHotkey(short wHotkey) { hotkey = wHotkey; }
		public void GetShowCmd(out int piShowCmd) { piShowCmd = showCmd; }
		public void SetShowCmd(int iShowCmd) { showCmd = iShowCmd; }
		public void GetIconLocation(StringBuilder pszIconPath, int cchIconPath, out int piIcon) { pszIconPath.Append(iconPath); piIcon = iconIndex; }
		public void SetIconLocation(string pszIconPath, int iIcon) { iconPath = pszIconPath; iconIndex = iIcon; }
		public void SetRelativePath(string pszPathRel, int dwReserved) { }
		public void Resolve(IntPtr hwnd, int fFlags) { }
		public void SetPath(string pszFile) { path = pszFile; }

		public void GetClassID(out Guid pClassID) { pClassID = new Guid("00021401-0000-0000-C000-000000000046"); }
		public int IsDirty() { return 0; }
		/// <summary>
		/// Load only keeps the name for GetCurFile and reads nothing from the file, so the link's
		/// fields stay as they were; the shell's link object reads the target, arguments and other
		/// fields from the saved link.
		/// </summary>
		public void Load(string pszFileName, int dwMode) { fileName = pszFileName; }
		public void Save(string pszFileName, bool fRemember) {
			File.WriteAllText(pszFileName, "Target=" + path + "\nArguments=" + arguments + "\nWorkingDirectory=" + workingDirectory + "\nDescription=" + description + "\n");
			if (fRemember) fileName = pszFileName;
		}
		public void SaveCompleted(string pszFileName) { }
		public void GetCurFile(out string ppszFileName) { ppszFileName = fileName; }
	}
}
