using System;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// The state of a running device test, as the window shows it.
	/// </summary>
	public class CProgressEventArgs : EventArgs
	{
		public CProgressEventArgs(string a_strProgressText)
		{
			progressText = a_strProgressText;
		}

		public string progressText { get; private set; }
	}
}
