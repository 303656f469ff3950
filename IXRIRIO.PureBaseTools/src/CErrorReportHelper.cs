/*
 * Builds a plain-text error report for an exception, with blank lines between the sections. The
 * report holds the exception chain and facts about the environment. It then lists the loaded
 * assemblies with their file dates, beta marks and source revisions, the modules of this process
 * and the names of all running processes. It ends with the exception's own ToString output.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Linq;

namespace IXRIRIO.PureBaseTools
{
	public static class CErrorReportHelper
	{
		/// <summary>
		/// Recurses through InnerException, so each nested exception adds its own type, message and
		/// stack block; the stack part is left out when StackTrace is null.
		/// </summary>
		private static string addExceptionText(Exception a_Exception)
		{
			string strErrorReport = "Exception: " + a_Exception.GetType().FullName + Environment.NewLine + Environment.NewLine;
			strErrorReport += "Message: " + a_Exception.Message + Environment.NewLine + Environment.NewLine;
			if (a_Exception.StackTrace != null)
				strErrorReport += "Call Stack: " + Environment.NewLine + a_Exception.StackTrace.ToString() + Environment.NewLine + Environment.NewLine + Environment.NewLine;
			if (null != a_Exception.InnerException)
				strErrorReport += "Inner Exception:" + Environment.NewLine + addExceptionText(a_Exception.InnerException) + Environment.NewLine + Environment.NewLine;

			return strErrorReport;
		}
		public static string generateErrorReport(Exception a_Exception)
		{
			string strErrorReport = "Exception in application:" + Assembly.GetEntryAssembly().GetName().Name + Environment.NewLine + Environment.NewLine;

			strErrorReport += addExceptionText(a_Exception);

			strErrorReport += "OS: " + Environment.OSVersion.VersionString + Environment.NewLine + Environment.NewLine;
			strErrorReport += "Current Path: " + Environment.CurrentDirectory + Environment.NewLine + Environment.NewLine;
			// A pointer is 8 bytes in a 64-bit process and 4 in a 32-bit one.
			bool is64BitProcess = (IntPtr.Size == 8);
			string strBit = " (32 Bit)";
			if (is64BitProcess)
				strBit = " (64 Bit)";
			strErrorReport += ".NET Runtime: " + Environment.Version + strBit + Environment.NewLine + Environment.NewLine;
			strErrorReport += "Executable Path: " + Assembly.GetEntryAssembly().CodeBase + Environment.NewLine + Environment.NewLine;
			strErrorReport += "Product Version: " + Assembly.GetEntryAssembly().GetName().Version + Environment.NewLine + Environment.NewLine;

			strErrorReport += "Command line: " + Environment.CommandLine + Environment.NewLine + Environment.NewLine;

			strErrorReport += Environment.NewLine + ".NET - Assemblies:" + Environment.NewLine + Environment.NewLine;
			// collect .net assembly versions
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Any failure while describing one assembly drops only that assembly's line, and
				// the loop carries on.
				try
				{
					String strAssemblyInfo = assembly.ToString();
					string strLocalPath = assembly.CodeBase.Substring(8).Replace("/", "\\");
					if (File.Exists(strLocalPath))
					{
						FileInfo fileInfo = new FileInfo(strLocalPath);
						DateTime time = fileInfo.LastWriteTime;
						strAssemblyInfo += ", Date=" + time.Date.ToShortDateString();
					}
					if (BetaVersionAttribute.isAssemblyBeta(assembly))
						strAssemblyInfo = "BETA - " + strAssemblyInfo;
					var customAttributes = assembly.GetCustomAttributes(typeof(SourceCodeRevisionAttribute), false);
					if (customAttributes.Length > 0)
					{
						SourceCodeRevisionAttribute sourceRev = (SourceCodeRevisionAttribute)customAttributes[0];
						strAssemblyInfo += "(Source Code Rev.:" + sourceRev.sourceCodeRevInfo + ")";
					}
					strErrorReport += strAssemblyInfo + Environment.NewLine;
				}
				catch
				{
				}
			}
			strErrorReport += Environment.NewLine + "Process Modules:" + Environment.NewLine + Environment.NewLine;

			foreach (ProcessModule module in Process.GetCurrentProcess().Modules)
			{
				strErrorReport += module.FileName;
				// When reading FileVersionInfo throws for a module, its line holds only the file
				// name.
				try
				{
					strErrorReport += ":" + module.FileVersionInfo;
				}
				catch
				{ }
				strErrorReport += Environment.NewLine + Environment.NewLine;
			}

			strErrorReport += Environment.NewLine + "Processes:" + Environment.NewLine + Environment.NewLine;

			foreach (string process in Process.GetProcesses().Select(p => p.ProcessName))
			{
				strErrorReport += process + Environment.NewLine;
			}

			strErrorReport += Environment.NewLine + Environment.NewLine;

			strErrorReport += a_Exception.ToString();


			return strErrorReport;
		}
	}
}
