using System;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// One completed console line as kept by CConsoleLoggingOutput.
	/// </summary>
	public struct TLogEntry
	{
		public string logText { get; set; }
		public ConsoleColor color { get; set; }
		public DateTime logTime { get; set; }
	}

	/// <summary>
	/// Console writer that keeps its last completed lines.
	/// </summary>
	public interface IConsoleLoggingOutput
	{
		string lastConsoleWrite { get; }
		int queueSize { get; set; }
		void write(string a_strText, ConsoleColor a_color = ConsoleColor.Gray);
		void writeLine(string a_strText = "", ConsoleColor a_color = ConsoleColor.Gray);
		TLogEntry[] dequeueLogEntries();
	}
}
