/*
 * Base for read-only configuration files of type T, loaded through TurboDataSetFileBase. Load
 * requires a Common table and hands every table to ProcessTable, which picks a handler by the
 * table name in lower case. Common rows set debugging, log file enabling and log size limits,
 * pushing the log values into CLogFileTraceListener at once. They hand unknown keys to the
 * subclass's ApplyCommonTableEntry. Tracer rows set which message types CTracer records and fill
 * the listener's black and white lists from other tables named in their values.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using IXRIRIO.Common.Diagnostics;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common
{
	public abstract class ConfigFileBase<T> : TurboDataSetFileBase<T> where T : ConfigFileBase<T>, new()
	{
		/// <summary>
		/// Defaults apply when the Common table has no matching row; a value that fails
		/// int.TryParse sets the field to 0 instead.
		/// </summary>
		private int m_maxLogDirectorySizeInMB = 50;

		private int m_maxLogFileSizeInMB = 10;

		private bool m_isDebuggingEnabled;

		private bool m_isLogFileEnabled;

		protected ConfigFileBase()
		{ }

		public bool IsDebuggingEnabled
		{ get { return m_isDebuggingEnabled; } }

		/// <summary>
		/// Setting this also switches CLogFileTraceListener, as loading the islogfileenabled row
		/// does.
		/// </summary>
		public bool IsLogFileEnabled
		{
			get { return m_isLogFileEnabled; }
			set
			{
				m_isLogFileEnabled = value;
				CLogFileTraceListener.setEnabling(m_isLogFileEnabled);
			}
		}

		public int MaxLogDirectorySizeInMB
		{ get { return m_maxLogDirectorySizeInMB; } }

		public int MaxLogFileSizeInMB
		{ get { return m_maxLogFileSizeInMB; } }

		/// <summary>
		/// Returns null when AbsoluteFileName is null or empty. Otherwise it tries base.FileName on
		/// the desktop, then AbsoluteFileName, then base.FileName in AbsoluteFileName's folder.
		/// When AbsoluteFileName has no folder, it uses the calling assembly's folder instead. If
		/// none of these exists, AbsoluteFileName is returned.
		/// </summary>
		public override string FileName
		{
			get
			{
				if (String.IsNullOrEmpty(AbsoluteFileName) == true)
				{
					return null;
				}

				string strFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), base.FileName);
				if (File.Exists(strFileName) == false)
				{
					strFileName = AbsoluteFileName;
					if (File.Exists(strFileName) == false)
					{
						string strPathToThisLibrary = Path.GetDirectoryName(AbsoluteFileName);
						if (String.IsNullOrEmpty(strPathToThisLibrary) == true)
						{
							strPathToThisLibrary = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
						}
						// Removing ten characters drops \bin\Debug, and LastIndexOf drops one more
						// folder, so C:\proj\lib\bin\Debug becomes C:\proj.
						if (strPathToThisLibrary.EndsWith(@"bin\Debug", StringComparison.CurrentCultureIgnoreCase) == true)
						{
							strPathToThisLibrary = strPathToThisLibrary.Remove(strPathToThisLibrary.Length - 10, 10);
							strPathToThisLibrary = strPathToThisLibrary.Remove(strPathToThisLibrary.LastIndexOf(@"\"));
						}
						strFileName = Path.Combine(strPathToThisLibrary, base.FileName);
						if (File.Exists(strFileName) == false)
						{
							return AbsoluteFileName;
						}
					}
				}
				return strFileName;
			}
		}

		protected abstract bool ApplyCommonTableEntry(string a_strKey, string a_strValue);

		/// <summary>
		/// Table order does not matter for the tracer lists, since CreateBlackWhiteList looks up
		/// tables in the whole data set.
		/// </summary>
		protected override void Load(CTurboDataSet a_turboDataSet)
		{
			// Pre-Check
			if (a_turboDataSet.getTable(@"Common") == null)
			{
				throw new Exception("Table 'Common' is missing!");
			}

			// Process
			foreach (CTurboDataTable table in a_turboDataSet.tables)
			{
				ProcessTable(table, a_turboDataSet);
			}

			// Done
			CTracer.traceInfo(@"CConfigFileBase.loadFromFile", @"Config file loaded. Full Name: '" + AbsoluteFileName + @"'");
		}

		protected override void Save(CTurboDataSet a_turboDataSet)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Splits the value at |, dropping empty pieces, and looks up each trimmed name as a table.
		/// The trimmed first column of every row goes into one sorted list, and names without a
		/// table are skipped. Example: TracerBlackList | Extra reads both tables.
		/// </summary>
		private ArrayList CreateBlackWhiteList(CTurboDataSet a_turboDataSet, string a_strTableColumnEntry)
		{
			string[] strBlacklistTableSymbols = a_strTableColumnEntry.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
			ArrayList blacklist = new ArrayList();
			CTurboDataTable blackListTable;
			int nRowCount;
			string[] entries = null;
			string strMethod = null;
			foreach (string symbol in strBlacklistTableSymbols)
			{
				blackListTable = a_turboDataSet.getTable(symbol.Trim());
				if (blackListTable != null)
				{
					nRowCount = blackListTable.getRowCount();
					for (int i = 0; i < nRowCount; i++)
					{
						entries = blackListTable.getRow(i);
						strMethod = entries[0].Trim();
						blacklist.Add(strMethod);
					}
				}
			}
			blacklist.Sort();
			return blacklist;
		}

		/// <summary>
		/// Virtual so a subclass can handle more table names. The two list tables need no work here
		/// because the Tracer table reads them by reference, and any other unknown table only logs
		/// a warning.
		/// </summary>
		protected virtual void ProcessTable(CTurboDataTable a_table, CTurboDataSet a_configTurboDataSet)
		{
			int nRowCount = a_table.getRowCount();
			string[] strValues = null;
			string strKey = null;
			string strValue = null;
			switch (a_table.name.ToLowerInvariant())
			{
				case @"tracerblacklist":
				case @"tracerwhitelist":
					{
						// No Processing needed here!
						break;
					}
				#region Common
				case @"common":
					{
						int nKeyColumn = a_table.indexOfColumn("ID");
						int nValueColumn = a_table.indexOfColumn("Value");

						for (int i = 0; i < nRowCount; i++)
						{
							strValues = a_table.getRow(i);
							// Columns are found by their ID and Value headers, and keys are
							// matched trimmed and lowercased, so IsDebuggingEnabled and
							// isdebuggingenabled are the same option.
							strKey = strValues[nKeyColumn].Trim().ToLowerInvariant();
							strValue = strValues[nValueColumn].Trim();
							switch (strKey)
							{
								case @"isdebuggingenabled":
									{
										// bool.TryParse sets the field to false for anything but
										// true or false in any letter case, so yes disables it.
										bool.TryParse(strValue, out m_isDebuggingEnabled);
										break;
									}
								case @"islogfileenabled":
									{
										bool.TryParse(strValue, out m_isLogFileEnabled);
										CLogFileTraceListener.setEnabling(m_isLogFileEnabled);
										break;
									}
								case @"maxlogdirectorysizeinmb":
									{
										int.TryParse(strValue, out m_maxLogDirectorySizeInMB);
										CLogFileTraceListener.instance.maxLogDirectorySizeInMB = m_maxLogDirectorySizeInMB;
										break;
									}
								case @"maxlogfilesizeinmb":
									{
										int.TryParse(strValue, out m_maxLogFileSizeInMB);
										CLogFileTraceListener.instance.maxLogFileSizeInMB = m_maxLogFileSizeInMB;
										break;
									}
								default:
									{
										if (ApplyCommonTableEntry(strKey, strValue) == false)
										{
											CTracer.traceWarning(@"CConfigFileBase.ProcessTable", @"The '" + strKey + @"' option is not supported!");
										}
										break;
									}
							}
						}
						break;
					}
				#endregion
				#region Tracer
				case @"tracer":
					{
						for (int i = 0; i < nRowCount; i++)
						{
							strValues = a_table.getRow(i);
							// Unlike the Common table, Tracer rows are read by position: first
							// column key, second column value.
							strKey = strValues[0].Trim().ToLower();
							strValue = strValues[1].Trim();
							switch (strKey)
							{
								case @"traceabletypes":
									{
										// The mask is rebuilt from None. Names split at commas or
										// pipes are trimmed and must match an ETracerMessageTypes
										// member exactly, because Enum.IsDefined is
										// case-sensitive. So Error,Warning gives Error|Warning,
										// while error is ignored. All replaces whatever was
										// collected before it.
										CTracer.traceableTypes = ETracerMessageTypes.None;
										string[] strTraceabeTypes = strValues[1].Split(new char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries);
										for (int typeIdx = 0; typeIdx < strTraceabeTypes.Length; typeIdx++)
										{
											strTraceabeTypes[typeIdx] = strTraceabeTypes[typeIdx].Trim();
											if (Enum.IsDefined(typeof(ETracerMessageTypes), strTraceabeTypes[typeIdx]) == true)
											{
												switch ((ETracerMessageTypes)(Enum.Parse(typeof(ETracerMessageTypes), strTraceabeTypes[typeIdx], true)))
												{
													case ETracerMessageTypes.All:
														{
															CTracer.traceableTypes = ETracerMessageTypes.All;
															break;
														}
													case ETracerMessageTypes.Error:
														{
															CTracer.traceableTypes |= ETracerMessageTypes.Error;
															break;
														}
													case ETracerMessageTypes.Exception:
														{
															CTracer.traceableTypes |= ETracerMessageTypes.Exception;
															break;
														}
													case ETracerMessageTypes.Info:
														{
															CTracer.traceableTypes |= ETracerMessageTypes.Info;
															break;
														}
													case ETracerMessageTypes.MethodBegin:
														{
															CTracer.traceableTypes |= ETracerMessageTypes.MethodBegin;
															break;
														}
													case ETracerMessageTypes.MethodEnd:
														{
															CTracer.traceableTypes |= ETracerMessageTypes.MethodEnd;
															break;
														}
													case ETracerMessageTypes.Warning:
														{
															CTracer.traceableTypes |= ETracerMessageTypes.Warning;
															break;
														}
												}
											}
										}
										break;
									}
								case @"tracerblacklist":
									{
										CLogFileTraceListener.instance.blackList = CreateBlackWhiteList(a_configTurboDataSet, strValue);
										break;
									}
								case @"tracerwhitelist":
									{
										CLogFileTraceListener.instance.whiteList = CreateBlackWhiteList(a_configTurboDataSet, strValue);
										break;
									}
								default:
									{
										CTracer.traceWarning(@"CBaseTracerConfiguration.loadFromFile", @"Unknown Tracer entry """ + strKey + @"""!");
										break;
									}
							}
						}
						break;
					}
				#endregion
				default:
					{
						CTracer.traceWarning(@"CConfigFileBase.ProcessTable", @"Unhandled config table '" + a_table.name + @"'!");
						break;
					}
			}
		}
	}
}
