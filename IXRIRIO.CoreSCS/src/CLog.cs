/*
 * Keeps log entries in memory under a lock, with a capped size. getLog hands the collected list to
 * the caller and starts a new one.
 */
using System.Collections.Generic;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
	public struct TLogEntry
	{
		public string source { get; set; }
		public string message { get; set; }
		public int priority { get; set; }
	}

	public class CLog : ILogging
	{
		List<TLogEntry> m_log = new List<TLogEntry>();

		public void addLogLine(string a_strSource, string a_strMessage, int a_nPriority)
		{
			lock (this)
			{
				const int cnMaxLogEntries = 0x7ffe; // 2 bytes -2

				// At 0x7ffe (32766) entries, one overflow marker is added. Further lines are
				// dropped until getLog swaps the list.
				if (m_log.Count == cnMaxLogEntries)
				{
					m_log.Add(new TLogEntry() { message = "Log overflow!", priority = 0 });
				}
				else if (m_log.Count > cnMaxLogEntries)
					return; 
				else
					m_log.Add(new TLogEntry() { source = a_strSource, message = a_strMessage, priority = a_nPriority });
			}
		}

		public IList<TLogEntry> getLog()
		{
			IList<TLogEntry> retValue = null;
			lock (this)
			{
				// The caller receives the old list itself, and later lines go to the new list.
				retValue = m_log;
				m_log = new List<TLogEntry>();
			}
			return retValue;
		}
	}
}
