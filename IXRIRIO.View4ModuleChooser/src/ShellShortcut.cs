using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RenveRel.Samples.ShellLink
{
	/// <summary>
	/// A shell link (.lnk) file: the values are set, then Save writes the file through the shell's
	/// link object.
	/// </summary>
	public class ShellShortcut
	{
		private readonly string m_strLinkPath;

		public ShellShortcut(string a_strLinkPath)
		{
			m_strLinkPath = a_strLinkPath;
		}

		public string Path { get; set; }
		public string Arguments { get; set; }
		public string WorkingDirectory { get; set; }
		public string Description { get; set; }

		public void Save()
		{
			IShellLinkW link = (IShellLinkW)new CShellLink();
			try
			{
				link.SetPath(Path ?? "");
				link.SetArguments(Arguments ?? "");
				link.SetWorkingDirectory(WorkingDirectory ?? "");
				link.SetDescription(Description ?? "");
				((IPersistFile)link).Save(m_strLinkPath, true);
			}
			finally
			{
				Marshal.ReleaseComObject(link);
			}
		}

		[ComImport]
		[Guid("00021401-0000-0000-C000-000000000046")]
		private class CShellLink
		{
		}

		/// <summary>
		/// The shell's link interface; the members stand in vtable order.
		/// </summary>
		[ComImport]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		[Guid("000214F9-0000-0000-C000-000000000046")]
		private interface IShellLinkW
		{
			void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
			void GetIDList(out IntPtr ppidl);
			void SetIDList(IntPtr pidl);
			void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
			void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
			void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
			void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
			void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
			void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
			void GetHotkey(out short pwHotkey);
			void SetHotkey(short wHotkey);
			void GetShowCmd(out int piShowCmd);
			void SetShowCmd(int iShowCmd);
			void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
			void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
			void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
			void Resolve(IntPtr hwnd, uint fFlags);
			void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
		}
	}
}
