using System.Diagnostics;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// high resolution timer based on a Stopwatch
	/// </summary>
	public class CPerformanceCounter
	{
		/// <summary>
		/// constructor
		/// </summary>
		public CPerformanceCounter()
		{
		}
		/// <summary>
		/// get the absolute time in milliseconds
		/// </summary>
		/// <returns>absolute time in ms</returns>
		public static long getAbsoluteMS()
		{
			// Ticks are divided by ticks per unit, e.g. a 10 MHz Stopwatch gives 10000 ticks per
			// ms.
			return (long)(m_stopWatch.ElapsedTicks / m_fFrequencyMS);
		}
		/// <summary>
		/// get the absoulte time unterms of microseconds
		/// </summary>
		/// <returns>time passed in us</returns>
		public static long getAbsoluteUS()
		{
			return (long)(m_stopWatch.ElapsedTicks / m_fFrequencyUS);
		}

		/// <summary>
		/// get the absolute time in terms of nanoseconds
		/// </summary>
		/// <returns>time passed in ns</returns>
		public static long getAbsoluteNS()
		{
			return (long)(m_stopWatch.ElapsedTicks / m_fFrequencyNS);
		}

		/// <summary>
		/// start measureing
		/// </summary>
		public void start()
		{
			// set offset to zero
			m_nEndMSOffset = 0;
			// Offsets must be zero while measuring, otherwise the calibration below would subtract
			// itself.
			m_nEndUSOffset = 0;
			m_nEndNSOffset = 0;

			// set start time
			m_nStart = m_stopWatch.ElapsedTicks;
			// measure end time and set the result as end offset
			m_nEndMSOffset = this.endms();
			// set start time
			m_nStart = m_stopWatch.ElapsedTicks;
			// measure end time and set the result as end offset
			m_nEndUSOffset = this.endus();
			// set start time
			m_nStart = m_stopWatch.ElapsedTicks;
			// measure end time and set the result as end offset
			m_nEndNSOffset = this.endns();
			// set start time
			m_nStart = m_stopWatch.ElapsedTicks;
		}
		/// <summary>
		/// end measureing
		/// </summary>
		/// <returns>time passed in ms</returns>
		public long endms()
		{
			// Can be negative right after start, because the calibration offset can exceed the
			// elapsed time.
			return (long)((m_stopWatch.ElapsedTicks - m_nStart) / m_fFrequencyMS) - m_nEndMSOffset;
		}
		/// <summary>
		/// end measureing
		/// </summary>
		/// <returns>time passed in us</returns>
		public long endus()
		{
			return (long)((m_stopWatch.ElapsedTicks - m_nStart) / m_fFrequencyUS) - m_nEndUSOffset;
		}

		/// <summary>
		/// end measureing
		/// </summary>
		/// <returns>time passed in ns</returns>
		public long endns()
		{
			return (long)((m_stopWatch.ElapsedTicks - m_nStart) / m_fFrequencyNS) - m_nEndNSOffset;
		}

		// offsets of timestamps
		private long m_nEndMSOffset;
		private long m_nEndUSOffset;
		private long m_nEndNSOffset;
		// start
		private long m_nStart;

		// frequency in ms
		static double m_fFrequencyMS;
		// frequency in us
		static double m_fFrequencyUS;
		// frequency in ns
		static double m_fFrequencyNS;

		// stopWatch
		static Stopwatch m_stopWatch;

		// static constructor
		static CPerformanceCounter()
		{
			// One stopwatch shared by all instances, so every counter measures on the same
			// timeline.
			m_stopWatch = new Stopwatch();
			m_stopWatch.Start();

			m_fFrequencyMS = (double)Stopwatch.Frequency / 1000.0;
			m_fFrequencyUS = (double)Stopwatch.Frequency / 1000000.0;
			m_fFrequencyNS = (double)Stopwatch.Frequency / 1000000000.0;

			// Spins until at least 1 ms has elapsed, so the first static call is delayed by about
			// a millisecond.
			while (0 >= getAbsoluteMS())
			{
			};
		}
	}
}
