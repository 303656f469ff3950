/*
 * Measures elapsed wall-clock time since construction with DateTime.Now, either from the start or
 * from the previous measurement.
 */
using System;
using System.Diagnostics;

namespace IXRIRIO.Common
{
	public sealed class CStopWatch
	{
		#region Types
		public enum IntermediateTimeSpanModes
		{
			RelativeToStartDateTime,
			RelativeToLastIntermediateDateTime
		}

		#endregion

		#region Members

		private DateTime m_lastIntermediateDateTime = DateTime.MinValue;

		private DateTime m_startDateTime = DateTime.MinValue;

		#endregion

		#region Implementation

		public CStopWatch()
		{
			m_startDateTime = DateTime.Now;
			m_lastIntermediateDateTime = m_startDateTime;
		}

		[DebuggerStepThrough]
		public TimeSpan getIntermediateTimeSpan()
		{
			return getIntermediateTimeSpan(IntermediateTimeSpanModes.RelativeToStartDateTime);
		}

		/// <summary>
		/// Every call moves the last-measurement mark to now, whichever mode is used. Started at 0
		/// s, a start-relative call at 5 s returns 5 s, and a following last-relative call at 8 s
		/// returns 3 s.
		/// </summary>
		public TimeSpan getIntermediateTimeSpan(IntermediateTimeSpanModes a_intermediateTimeSpanMode)
		{
			DateTime now = DateTime.Now;
			TimeSpan timeDifference = TimeSpan.MinValue;
			if (a_intermediateTimeSpanMode == IntermediateTimeSpanModes.RelativeToStartDateTime)
			{
				timeDifference = now - m_startDateTime;
			}
			else
			{
				timeDifference = now - m_lastIntermediateDateTime;
			}
			m_lastIntermediateDateTime = now;
			return timeDifference;
		}

		#endregion
	}
}
