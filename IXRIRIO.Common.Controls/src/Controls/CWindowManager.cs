/*
 * Keeps each window's position, size and state, keyed by a Guid, in one application setting
 * string. The static constructor splits that setting on "||" and parses each piece with
 * CWindowInfo.parse. getWindowInfo returns the cached entry, or creates a default one and saves it
 * at once. save joins every entry's ToString with "||" and writes the setting back. Callers change
 * an entry through its internal setters and then call save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.Common.Controls.Properties;


namespace IXRIRIO.Common.Controls
{
	public static class CWindowManager
	{
		#region static members

		private static Dictionary<Guid, CWindowInfo> m_windowsInfo;

		private const string SEPARATOR = "||";

		static CWindowManager()
		{
			m_windowsInfo = new Dictionary<Guid, CWindowInfo>();

			var	tempArray = Settings.Default.WindowsInfo.Split(new[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

			foreach(var sourceString in tempArray)
			{
				var windowInfo = CWindowInfo.parse(sourceString);
				// Dictionary.Add throws if the stored setting holds the same guid twice, so such a
				// setting makes the static constructor fail.
				m_windowsInfo.Add(windowInfo.guid, windowInfo);
			}
		}

		public static CWindowInfo getWindowInfo(Guid a_windowGuid)
		{
			if(m_windowsInfo.ContainsKey(a_windowGuid))
			{
				return m_windowsInfo[a_windowGuid];
			}
			var newWindowInfo = new CWindowInfo(a_windowGuid);
			m_windowsInfo.Add(a_windowGuid, newWindowInfo);
			// A new entry is persisted straight away, so the setting lists it even before any
			// bounds are stored for it.
			save();
			return newWindowInfo;
		}

		public static void save()
		{
			var	windowsInfoAsString = String.Empty;

			foreach(var wi in m_windowsInfo.Values)
			{
				if(windowsInfoAsString != String.Empty)
				{
					windowsInfoAsString += SEPARATOR;
				}
				windowsInfoAsString += wi.ToString();
			}

			var settings = Settings.Default;
			settings.WindowsInfo = windowsInfoAsString;
			settings.Save();
		}
		#endregion
	}

	public class CWindowInfo
	{
		#region private members

		private const string SEPARATOR = "|";

		#endregion

		#region public properties
		public Guid guid { get; private set; }

		public double height { get; internal set; }

		public double left { get; internal set; }

		public WindowState state { get; internal set; }

		public double top { get; internal set; }

		public double width { get; internal set; }
		#endregion

		#region constructors

		/// <summary>
		/// Left and top of -1 mark "no stored position"; loadPositionAndSizeFromAppConfig then
		/// centers the window on screen.
		/// </summary>
		public CWindowInfo(Guid a_guid)
			: this(a_guid, 480, 640, -1, -1, WindowState.Normal)
		{

		}

		public CWindowInfo(Guid a_guid, double a_height, double a_width, double a_left, double a_top)
			: this(a_guid, a_height, a_width, a_left, a_top, WindowState.Normal)
		{

		}

		public CWindowInfo(Guid a_guid, double a_height, double a_width, double a_left, double a_top, WindowState a_state)
		{
			guid = a_guid;
			height = a_height;
			width = a_width;
			left = a_left;
			top = a_top;
			state = a_state;
		}

		#endregion
		
		#region static methods

		/// <summary>
		///     Parses a string and returns a new CWindowInfo object
		/// </summary>
		/// <param name="a_sourceString"></param>
		public static CWindowInfo parse(string a_sourceString)
		{
			// Expects the six fields in ToString order: guid, height, width, left, top, state.
			// Fewer fields throw on indexing.
			string[] tempArray = a_sourceString.Split(new[] { SEPARATOR }, StringSplitOptions.None);
			Guid guid = new Guid(tempArray[0]);
			double height = Double.Parse(tempArray[1]);
			double width = Double.Parse(tempArray[2]);
			double left = Double.Parse(tempArray[3]);
			double top = Double.Parse(tempArray[4]);
			WindowState state = (WindowState)Enum.Parse(typeof(WindowState), tempArray[5], true);

			return new CWindowInfo(guid, height, width, left, top, state);
		}
		#endregion

		public override string ToString()
		{
			// Index 0 is the separator, so a default entry ends in "|480|640|-1|-1|Normal".
			return String.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}", SEPARATOR, guid, height, width, left, top, state);
		}
	}
}
