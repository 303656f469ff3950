using System.Diagnostics;
using System.Windows;
using IXRIRIO.Common.Controls;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.Common.TypeExtensions
{
	///	<summary>
	///		Provides type extensions for simple tasks directly related to the <see cref="Window" /> type.
	///	</summary>
	public static class CWindowTypeExtensions
	{
		///	<summary>
		///		Enriches the titlestring of the <see cref="Window" />.
		///		This method adds the assemblies version and a BETA notice to the titlestring if necessary (in debug or release).
		///		Release versions do not get the notice.
		///	</summary>
		///	
		///	<param name="a_ctrlWindow" type="Window">
		///		Window to enrich.
		///	</param>
		[DebuggerStepThrough]
		public static void enrichTitle(this Window a_ctrlWindow)
		{
			a_ctrlWindow.enrichTitle(2, true);
		}

		///	<summary>
		///		Enriches the titlestring of the <see cref="Window" />.
		///		This method adds the assemblies version and a BETA notice to the titlestring if necessary (in debug or release).
		///		Release versions do not get the notice.
		///	</summary>
		///	
		///	<param name="a_ctrlWindow" type="Window">
		///		Window to enrich.
		///	</param>
		///	
		///	<param name="a_nVersionFieldCount" type="int">
		///		Number of fields of the assemblie version which should be added to the title.
		///	</param>
		[DebuggerStepThrough]
		public static void enrichTitle(this Window a_ctrlWindow, int a_nVersionFieldCount)
		{
			a_ctrlWindow.enrichTitle(a_nVersionFieldCount, true);
		}
		
		///	<summary>
		///		Enriches the titlestring of the <see cref="Window" />.
		///		This method adds the assemblies version and a BETA notice (if desired) to the titlestring if necessary (in debug or release).
		///		Release versions do not get the notice.
		///	</summary>
		///	
		///	<param name="a_ctrlWindow" type="Window">
		///		Window to enrich.
		///	</param>
		///	
		///	<param name="a_nVersionFieldCount" type="int">
		///		Number of fields of the assemblie version which should be added to the title.
		///	</param>
		/// 
		///	<param name="a_bShowBetaVersionNote">
		///		True if the beta version note should be shown.
		///	</param>
		public static void enrichTitle(this Window a_ctrlWindow, int a_nVersionFieldCount, bool a_bShowBetaVersionNote)
		{
			// The version is appended on every call, so calling this twice repeats the suffix.
			a_ctrlWindow.Title += " " + (a_ctrlWindow.GetType().Assembly.GetName().Version.ToString( a_nVersionFieldCount ));

			// The note is added only when the caller allows it and the app domain is marked as
			// beta.
			if((a_bShowBetaVersionNote) && (BetaVersionAttribute.isBetaAppDomain()))
			{
				a_ctrlWindow.Title += " BETA";
			}
		}
		
		///	<summary>
		///		This method loads the position and size from the application configuration file reserved for this window.
		///	</summary>
		///	
		///	<param name="a_guid"> ID of the window </param>
		public static void loadPositionAndSizeFromAppConfig(this Window a_ctrlWindow, System.Guid a_guid)
		{
			// For an unknown guid this creates and saves a default entry of 640 by 480 at left and
			// top -1.
			var windowInfo = CWindowManager.getWindowInfo(a_guid);
			a_ctrlWindow.Height = windowInfo.height;
			a_ctrlWindow.Width = windowInfo.width;

			// Both coordinates below zero act as a marker for no saved position, so the window is
			// centred.
			if(windowInfo.left < 0 &&
			   windowInfo.top < 0)
			{
				a_ctrlWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			else
			{
				a_ctrlWindow.WindowStartupLocation = WindowStartupLocation.Manual;

				// A coordinate of zero or less keeps its default; only positive values are
				// applied.
				if(windowInfo.left > 0)
				{
					a_ctrlWindow.Left = windowInfo.left;                    
				}
				if(windowInfo.top > 0)
				{
					a_ctrlWindow.Top = windowInfo.top;
				}
			}

			// The state is applied after loading, so a maximized window still has the saved normal
			// size to restore to.
			a_ctrlWindow.Loaded += (sender, e) =>
			                           {
				                           a_ctrlWindow.WindowState = windowInfo.state;
			                           };
		}

		/// <summary>
		/// Must run on the UI thread while the window's sizes are still valid, for example while it
		/// is closing.
		/// </summary>
		public static void savePositionAndSizeToAppConfig(this Window a_ctrlWindow, System.Guid a_guid)
		{
			var windowInfo = CWindowManager.getWindowInfo(a_guid);

			// Actual sizes are stored, because Width and Height may be NaN under automatic sizing.
			// A maximized or minimized window stores its restore bounds instead.
			bool bNormal = a_ctrlWindow.WindowState == WindowState.Normal;
			windowInfo.height = bNormal ? a_ctrlWindow.ActualHeight : a_ctrlWindow.RestoreBounds.Height;
			windowInfo.left = bNormal ? a_ctrlWindow.Left : a_ctrlWindow.RestoreBounds.Left;
			windowInfo.state = a_ctrlWindow.WindowState;
			windowInfo.top = bNormal ? a_ctrlWindow.Top : a_ctrlWindow.RestoreBounds.Top;
			windowInfo.width = bNormal ? a_ctrlWindow.ActualWidth : a_ctrlWindow.RestoreBounds.Width;

			// Persists the entries of every window, not only this one.
			CWindowManager.save();
		}
	}
}
