using System;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// A span of whole seconds, as the time span dialog edits it.
	/// </summary>
	public class CTimeSpan
	{
		public CTimeSpan()
		{
		}

		public CTimeSpan(long a_nTotalSeconds)
		{
			totalSeconds = a_nTotalSeconds;
		}

		public long totalSeconds { get; set; }

		/// <summary>e.g. 93784 seconds give "1.02:03:04".</summary>
		public override string ToString()
		{
			return TimeSpan.FromSeconds(totalSeconds).ToString();
		}
	}
}
