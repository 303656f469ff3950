/*
 * Writes coloured text to the console and puts a timestamp at the start of each line, sending red
 * text to standard error. Each finished line is also kept as a timestamped log entry in a bounded
 * queue, which dequeueLogEntries drains. All state lives in the one singleton behind a single
 * lock.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.PureBaseTools
{
	public class CConsoleLoggingOutput : IConsoleLoggingOutput
	{
		public static CConsoleLoggingOutput singelton { get; } = new CConsoleLoggingOutput();
		public string lastConsoleWrite { get; private set; }
		/// <summary>
		/// Upper bound on queued entries, and the oldest are dropped first; at its default of 0 no
		/// entry is kept.
		/// </summary>
		public int queueSize { get; set; }

		public void write(string a_strText, ConsoleColor a_color = ConsoleColor.Gray)
		{
			writeInternal(a_strText, a_color);
		}

		public TLogEntry[] dequeueLogEntries()
		{
		    lock (m_consoleLock)
		    {
		        TLogEntry[] entries = m_logEntries.ToArray();
		        m_logEntries.Clear();

		        return entries;
		    }
		}



		private CConsoleLoggingOutput()
		{
		}

		private Queue<TLogEntry> m_logEntries = new Queue<TLogEntry>();
		private object m_consoleLock = new object();

		bool m_bIsNewLine = true;
		private string m_strCurrentLine = "";

		private void writeInternal(string a_strText, ConsoleColor a_color)
		{
			lock (m_consoleLock)
			{
				// Text is gathered until it ends with a newline, so write("a") then writeLine("b")
				// gives one entry "ab", coloured with the last call's colour.
				m_strCurrentLine += a_strText;
				if (m_strCurrentLine.EndsWith(Environment.NewLine))
				{
					m_logEntries.Enqueue(new TLogEntry
					{
						logText = m_strCurrentLine.Substring(0, m_strCurrentLine.Length - Environment.NewLine.Length),
						color = a_color,
						logTime = DateTime.Now
					});

					while (m_logEntries.Count > queueSize)
					{
						m_logEntries.Dequeue();
					}
					m_strCurrentLine = "";
				}

				Console.ForegroundColor = a_color;

				if (a_color == ConsoleColor.Red)
				{
					if (m_bIsNewLine)
					{
						Console.Error.Write(DateTime.Now.ToLongTimeString() + " ");
					}
					Console.Error.Write(a_strText);
				}
				else
				{
					if (m_bIsNewLine)
					{
						Console.Write(DateTime.Now.ToLongTimeString() + " ");
					}
					Console.Write(a_strText);
				}
				m_bIsNewLine = false;

				// reset the color
				Console.ResetColor();

				// Only a write that itself ends with a newline updates lastConsoleWrite and makes
				// the next write begin with a timestamp.
				if (a_strText.EndsWith(Environment.NewLine))
				{
					lastConsoleWrite = a_strText.Substring(0, a_strText.Length - Environment.NewLine.Length);
					m_bIsNewLine = true;
				}
			}
		}
		public void writeLine(string a_strText = "", ConsoleColor a_color = ConsoleColor.Gray)
		{
			a_strText += Environment.NewLine;

			writeInternal(a_strText, a_color);

		}
	}
}
