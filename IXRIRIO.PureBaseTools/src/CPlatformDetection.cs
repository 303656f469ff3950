using System;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Tells on which platform the process runs, for the callers that use Windows-only calls.
	/// </summary>
	public static class CPlatformDetection
	{
		public static bool IsWindows { get; } = Environment.OSVersion.Platform == PlatformID.Win32NT;

		/// <summary>
		/// True inside a UWP app container; this .NET Framework build never runs there.
		/// </summary>
		public static bool IsUap { get; } = false;
	}
}
