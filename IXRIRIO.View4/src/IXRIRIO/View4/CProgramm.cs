using System.Runtime.CompilerServices;
using IXRIRIO.TrovisView4Logic;

[assembly: InternalsVisibleTo("View4.Tests")]

namespace IXRIRIO.View4
{
	/// <summary>
	/// What the program holds for code all over it: the command line it was started with and the
	/// kernel the main window created for the chosen module.
	/// </summary>
	static class CProgramm
	{
		public static CCommandLineParser commandLine { get; set; }

		public static string moduleFullKey { get; set; }

		public static CTV4ApplicationControlManager applicationControlManager { get; set; }

		public static CTV4BaseDatabase database
		{
			get { return applicationControlManager == null ? null : applicationControlManager.database; }
		}
	}
}
