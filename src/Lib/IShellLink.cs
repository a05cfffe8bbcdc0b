using System;

using System.Text;

using System.Runtime.InteropServices;



namespace Z_Notifier.Lib
{



	#region ShellLinkCOM Components



	#region COM Interface IShellLink [ShellLinkCOM]

	/// <summary>
	/// COM import of the shell link interface, matched to its interface identifier.
	/// </summary>
	[ComImport]

	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

	[Guid("000214F9-0000-0000-C000-000000000046")]

	internal interface IShellLink

	{



		/// <summary>
		/// Output buffers such as pszFile must be pre-sized StringBuilders, with their capacity
		/// passed as the length argument.
		/// </summary>
		void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, out IntPtr pfd, int fFlags);

		void GetIDList(out IntPtr ppidl);

		void SetIDList(IntPtr pidl);

		void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);

		void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

		void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);

		void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

		void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);

		void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

		void GetHotkey(out short pwHotkey);

		void SetHotkey(short wHotkey);

		void GetShowCmd(out int piShowCmd);

		void SetShowCmd(int iShowCmd);

		void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);

		void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

		void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);

		/// <summary>
		/// hwnd and fFlags are passed straight to the shell when resolving the link target.
		/// </summary>
		void Resolve(IntPtr hwnd, int fFlags);

		void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);



	};

	#endregion



	#endregion

#if !MONO
	/// <summary>
	/// The shell's link object, created through COM and used through IShellLink and IPersistFile.
	/// </summary>
	[ComImport]
	[Guid("00021401-0000-0000-C000-000000000046")]
	internal class ShellLink
	{
	}
#endif

}
