/*
 * Immutable status record holding a message, its severity, an identifying Guid and the object it
 * came from.
 */
using System;
using System.Diagnostics;

namespace IXRIRIO.Common
{
	[DebuggerDisplay("{Text}, {Severity}, {Guid}, {Source}")]
	public class StatusInfo {
		public string Text { get; }
		public StatusSeverity Severity { get; }
		public Guid Guid { get; }
		public object Source { get; }

		/// <summary>
		/// Throws ArgumentNullException when a_source is null; the text is stored as given, even if
		/// null.
		/// </summary>
		public StatusInfo(string a_text, StatusSeverity a_severity, Guid a_guid, object a_source)
			=> (Guid, Severity, Source, Text)
				= (a_guid, a_severity, a_source ?? throw new ArgumentNullException(), a_text);
	}
}
