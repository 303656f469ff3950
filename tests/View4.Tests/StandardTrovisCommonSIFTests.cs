using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.DemoSCM2;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.StandardTrovisCommonSIF.EventLogging;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace View4.Tests
{
	/// <summary>
	/// Test helper: an object of interface T whose members are the given functions (by method name,
	/// "get_x"/"set_x" for properties); other members return their type's default.
	/// </summary>
	class CStub<T> : RealProxy where T : class
	{
		private readonly Dictionary<string, Func<object[], object>> m_members;

		private CStub(Dictionary<string, Func<object[], object>> a_members) : base(typeof(T))
		{
			m_members = a_members;
		}

		public static T create(Dictionary<string, Func<object[], object>> a_members)
		{
			return (T)new CStub<T>(a_members).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage a_msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)a_msg;
			object[] args = call.Args;
			Func<object[], object> member;
			Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
			object result = null;
			if (m_members.TryGetValue(call.MethodName, out member))
				result = member(args);
			if (returnType == typeof(void))
				result = null;
			else if (result == null && returnType.IsValueType)
				result = Activator.CreateInstance(returnType);
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}

	/// <summary>
	/// Test helper: the kernel side of a SIF (application info with its remote control and
	/// operating mode, its database with the rows of its protocol table) and a device connection
	/// that answers each read from a_device, writing the "$[Write:name=value]$" steps of an ID into
	/// writes.
	/// </summary>
	class CSifHost : IApplicationInfo
	{
		public readonly Dictionary<string, string> communicationParameters = new Dictionary<string, string>();
		public readonly Dictionary<string, string> protocolTableParameters = new Dictionary<string, string>();
		public readonly List<string> writes = new List<string>();
		public readonly List<string> clearedGroups = new List<string>();
		public readonly Dictionary<int, IBaseParameter> parameters = new Dictionary<int, IBaseParameter>();
		public int userLevel;
		private readonly Dictionary<string, Delegate> m_commands = new Dictionary<string, Delegate>();
		private readonly IApplicationControlManagerBase m_remote;

		public CSifHost(Func<string, string> a_device)
		{
			m_remote = CStub<IApplicationControlManagerBase>.create(new Dictionary<string, Func<object[], object>>
			{
				{ "get_invokeObject", a => new CDirectExecuteInvokeWrapper() },
				{ "getCommunicationParamameter", a => communicationParameters.TryGetValue((string)a[0], out string v) ? v : "" },
				{ "registerCommand", a => { m_commands[(string)a[0]] = (Delegate)a[1]; return null; } },
				{ "executeCommand", a => m_commands[(string)a[0]].DynamicInvoke((object[])a[1]) },
			});
			long nTime = 0;
			Func<object[], object> answer = a =>
			{
				foreach (CReadWriteParameter p in (IList<CReadWriteParameter>)a[1])
				{
					string strID = p.id;
					Match m;
					while ((m = Regex.Match(strID, @"^\$\[Write:([^\]]*)\]\$")).Success)
					{
						lock (writes) writes.Add(m.Groups[1].Value);
						strID = strID.Substring(m.Length);
					}
					p.data = a_device(strID);
					p.error = TParameterErrorInfo.NO_ERROR;
					p.timeStamp = Interlocked.Increment(ref nTime);
				}
				return null;
			};
			connection = CStub<IClientConnection>.create(new Dictionary<string, Func<object[], object>>
			{
				{ "readGroupAsync", answer },
				// a cyclic read is answered once
				{ "readGroupCyclicRegister", answer },
				{ "clearGroup", a => { lock (clearedGroups) clearedGroups.Add((string)a[0]); return null; } },
				{ "getAsyncGroupState", a => { a[1] = RWParameterErrorEnum.NO_ERROR; a[2] = (byte)100; return null; } },
			});
			IBaseParameterTable table = CStub<IBaseParameterTable>.create(new Dictionary<string, Func<object[], object>> { { "get_parameters", a => parameters } });
			IBaseSdcTable protocolTable = CStub<IBaseSdcTable>.create(new Dictionary<string, Func<object[], object>> { { "getCommunicationParameterValue", a => protocolTableParameters.TryGetValue((string)a[0], out string v) ? v : null } });
			IBaseMainTable mainTable = CStub<IBaseMainTable>.create(new Dictionary<string, Func<object[], object>> { { "get_currentSdcProtocolTable", a => protocolTable } });
			database = CStub<IBaseDatabase>.create(new Dictionary<string, Func<object[], object>> { { "get_currentParameterTable", a => table }, { "get_currentMainTable", a => mainTable } });
		}

		public IClientConnection connection { get; private set; }
		public IBaseDatabase database { get; private set; }
		public string language => "eng";
		public string applicationTitle => "test";
		public bool isInlineEditRequired => false;
		public IBaseDatabase getDatabase() => database;
		public void setAdditionalValue(string a_strTolken, object a_object) { }

		public object getAdditionalValue(string a_strTolken)
		{
			switch (a_strTolken)
			{
				case "ApplicationRemoteControl":
					return m_remote;
				case "OperatingMode":
					return CStub<IOperatingMode>.create(new Dictionary<string, Func<object[], object>> { { "getUserLevel", a => userLevel } });
				default:
					return null;
			}
		}

		/// <summary>A value parameter that keeps its raw text; its processed text is the raw text.</summary>
		public static IBaseValueParameter parameter(string a_strName = "P")
		{
			Dictionary<string, object> values = new Dictionary<string, object> { { "Value", "0" } };
			return CStub<IBaseValueParameter>.create(new Dictionary<string, Func<object[], object>>
			{
				{ "get_name", a => a_strName },
				{ "get_Value", a => values["Value"] },
				{ "set_Value", a => values["Value"] = a[0] },
				{ "get_intValue", a => int.Parse((string)values["Value"]) },
				{ "set_intValue", a => values["Value"] = a[0].ToString() },
				{ "get_defaultValue", a => "0" },
				{ "get_parameterSource", a => values.TryGetValue("parameterSource", out object s) ? s : TParameterDataSource.None },
				{ "set_parameterSource", a => values["parameterSource"] = a[0] },
				{ "getProcessed", a => values["Value"] },
				{ "getProcessedFromRaw", a => new TConvertInResult((string)a[0]) },
			});
		}
	}

	public class StandardTrovisCommonSIFTests
	{
		public StandardTrovisCommonSIFTests()
		{
			CBaseLanguageResourceManager.provider = new CWindowsBaseResourceManagerProvider();
			CBaseLanguageResourceManager.addLanguagePath(Path.GetDirectoryName(typeof(CBaseSIFDataCore).Assembly.Location));
		}

		static progressDelegate noProgress = (p, e, s) => { };

		/// <summary>
		/// A line SIF as a database describes it: x axis 0..10, one y axis 0..255, one graph of four
		/// points with constant x (0, 1, 2, ...) whose y values are read at block 200 from index 200 on.
		/// </summary>
		static CLineXYSelfReadSIF createLineSif(CSifHost a_host, string a_strGraphName, string a_strDataTypeY)
		{
			CLineXYSelfReadSIF sif = new CLineXYSelfReadSIF();
			sif.setCommunication(a_host.connection);
			sif.create(CTestTreeItem.list("Line", "Line title", 1,
				"Index", "", 0, 10, 0, 10, 1, "%.0f",
				1, "Value", "", 0, 255, 0, 255, 1, "%.0f",
				"comment", 1, 0,
				0,
				1, a_strGraphName, "G1", 0, "0xFF0000FF", "0", 0, 4, "CONST", 0, 1, 200, "LineStart", "LineEnd", "200", a_strDataTypeY, 1), a_host);
			return sif;
		}

		[Fact]
		public void lineSifReadsItsPointsFromTheDemoDeviceAndExportsThem()
		{
			CDemoSCM2 demo = new CDemoSCM2();
			try
			{
				// the demo device's block 200 holds the four y values
				CountdownEvent written = new CountdownEvent(2);
				((ISCM)demo).writeParametersToDeviceAsync("W", new List<CReadWriteParameter> { new CReadWriteParameter { id = "200", data = "0A141E28" } }, (s, e) => written.Signal());
				Assert.True(written.Wait(5000));
				CSifHost host = new CSifHost(strID =>
				{
					CReadWriteParameter p = new CReadWriteParameter { id = strID };
					CountdownEvent read = new CountdownEvent(2);
					((ISCM)demo).readParametersFromDeviceAsync("R", new List<CReadWriteParameter> { p }, (s, e) => read.Signal());
					Assert.True(read.Wait(5000));
					return p.data;
				});
				CLineXYSelfReadSIF sif = createLineSif(host, "Graph¶1", "BYTE");
				sif.updateToSIF(CTestTreeItem.list("Graph 1", "G1", 4, 0, 1, 4, "intel"), host);

				Assert.Equal(100, sif.getReadItemCount());
				Assert.False(sif.read(new List<ITreeItem>(), host, noProgress).hasError);

				Assert.Equal(new[] { "LineStart=200", "LineEnd=203" }, host.writes);
				Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, sif.graphInfos[0].dataCore.graphPoints.Select(p => p.y));
				Assert.Equal(new[] { 0.0, 1.0, 2.0, 3.0 }, sif.graphInfos[0].dataCore.graphPoints.Select(p => p.x));
				Assert.True(sif.checkModified());

				CTurboDataSet dataSet = new CTurboDataSet();
				sif.exportToDataSet(dataSet);
				CTurboDataTable table = dataSet.getTable("Line");
				Assert.Equal(4, table.rowCount);
				Assert.Equal("3", table.getItem(0, 3));
				Assert.Equal("40", table.getItem(1, 3));
			}
			finally
			{
				demo.Dispose();
			}
		}

		[Fact]
		public void lineSifDropsDataOfTheWrongLength()
		{
			CSifHost host = new CSifHost(strID => "0A14");
			CLineXYSelfReadSIF sif = createLineSif(host, "Graph", "WORD");
			sif.updateToSIF(CTestTreeItem.list("Graph", "G1", 3, 0, 1, 2, "intel"), host);
			// three WORD values in chunks of two: the device gives two values for each chunk, four in all
			Assert.False(sif.read(new List<ITreeItem>(), host, noProgress).hasError);
			Assert.Equal(new[] { "LineStart=200", "LineEnd=201", "LineStart=202", "LineEnd=202" }, host.writes);
			Assert.Empty(sif.graphInfos[0].dataCore.graphPoints);
		}

		[Fact]
		public void lineSifReadsOnlineWhileItsViewIsVisibleAndStopsWhenOffline()
		{
			CSifHost host = new CSifHost(strID => strID == "200" ? "0A141E28" : throw new ArgumentException(strID));
			CLineXYSelfReadSIF sif = createLineSif(host, "Graph", "BYTE");
			sif.updateToSIF(CTestTreeItem.list("Graph", "G1", 4, 0, 1, 4, "intel"), host);
			sif.SIFGui = CStub<ILineXYSIF_GUI>.create(new Dictionary<string, Func<object[], object>> { { "get_isVisible", a => true } });

			sif.setOperatingMode(true);
			try
			{
				DateTime end = DateTime.Now.AddSeconds(5);
				while (sif.graphInfos[0].dataCore.graphPoints.Count == 0 && DateTime.Now < end)
					Thread.Sleep(20);
			}
			finally
			{
				sif.setOperatingMode(false);
			}

			Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, sif.graphInfos[0].dataCore.graphPoints.Select(p => p.y));
			int nCleared = host.clearedGroups.Count;
			Thread.Sleep(300);
			// the online thread has ended: it cleared its cyclic group and clears nothing more
			Assert.NotEqual(0, nCleared);
			Assert.Equal(nCleared, host.clearedGroups.Count);
		}

		/// <summary>
		/// A ring of four entries of which six were logged (the slots hold entries 3 to 6), each with
		/// a code (10 * entry, WORD) and a time stamp (900 + 10 * entry, DWORD); the device time is 1000.
		/// </summary>
		static CSifHost eventLoggingDevice(string a_strTotalCounter = "6")
		{
			Dictionary<int, int> memory = new Dictionary<int, int>();
			for (int nEntry = 3; nEntry <= 6; nEntry++)
			{
				memory[100 + (nEntry - 1) % 4] = 10 * nEntry;
				memory[200 + (nEntry - 1) % 4] = 900 + 10 * nEntry;
			}
			CSifHost host = null;
			host = new CSifHost(strID =>
			{
				switch (strID)
				{
					case "EvTotal":
						return a_strTotalCounter;
					case "EvTime":
						return "1000";
					case "EventLoggingReadValues":
						string[] range = host.writes.Skip(host.writes.Count - 2).Select(w => w.Split('=')[1]).ToArray();
						int nFirst = int.Parse(range[0]), nLast = int.Parse(range[1]);
						int nSize = nFirst >= 200 ? 4 : 2;
						return string.Concat(Enumerable.Range(nFirst, nLast - nFirst + 1).Select(i => string.Concat(BitConverter.GetBytes(memory[i]).Take(nSize).Select(b => b.ToString("X2")))));
					default:
						throw new ArgumentException(strID);
				}
			});
			host.communicationParameters["EvMaxRead"] = "4";
			for (int i = 0; i < 4; i++)
			{
				host.parameters[3 << 16 | (100 + i)] = CSifHost.parameter();
				host.parameters[3 << 16 | (200 + i)] = CSifHost.parameter();
			}
			return host;
		}

		static CEventLoggingSif createEventLoggingSif(CSifHost a_host)
		{
			CEventLoggingSif sif = new CEventLoggingSif();
			// as the kernel's SIF wrapper: the language and the update event first, then the connection and the create parameters
			sif.setLanguage(a_host.language);
			sif.WM_UpdateEvent = (a, s) => sif.updateFromSIF(CTestTreeItem.list("Event log"), a_host);
			sif.setCommunication(a_host.connection);
			sif.create(CTestTreeItem.list("EventLog", 3, 4, "EvTotal", "", "EvTime", "EvMaxRead", 2,
				"Code", 100, "WORD", "Processed",
				"Age", 200, "DWORD", "DeltaTime"), a_host);
			return sif;
		}

		[Fact]
		public void eventLoggingReadsTheRingNewestFirstAndExportsIt()
		{
			CSifHost host = eventLoggingDevice();
			CEventLoggingSif sif = createEventLoggingSif(host);
			// the user's level lifts the filter, so every entry is shown
			sif.updateToSIF(CTestTreeItem.list(0), host);

			Assert.Equal(8, sif.getReadItemCount());
			Assert.Equal(0, sif.getWriteItemCount());
			Assert.False(sif.read(new List<ITreeItem>(), host, noProgress).hasError);

			CTurboDataSet dataSet = new CTurboDataSet();
			sif.exportToDataSet(dataSet);
			CTurboDataTable table = dataSet.getTable("EventLog");
			Assert.Equal(4, table.rowCount);
			// entry 6 first; its age is the device time minus its time stamp
			Assert.Equal(new[] { "0", "60", "40" }, Enumerable.Range(0, 3).Select(c => table.getItem(c, 0)));
			Assert.Equal(new[] { "3", "30", "70" }, Enumerable.Range(0, 3).Select(c => table.getItem(c, 3)));
		}

		[Fact]
		public void eventLoggingFilterShowsNoEntriesBelowTheUserLevel()
		{
			CSifHost host = eventLoggingDevice();
			CEventLoggingSif sif = createEventLoggingSif(host);
			sif.updateToSIF(CTestTreeItem.list(2), host);
			Assert.False(sif.read(new List<ITreeItem>(), host, noProgress).hasError);
			Assert.Empty(sif.createEventLoggingItemsList());
			Assert.Equal(EventLoggingStatusBarArbitraryMessages.NoMessages, sif.viewModel.statusBarViewModel.arbitraryEnum);
		}

		[Fact]
		public void eventLoggingReportsACounterItCannotRead()
		{
			// the device answers the total counter with no number
			CSifHost host = eventLoggingDevice("");
			CEventLoggingSif sif = createEventLoggingSif(host);
			sif.updateToSIF(CTestTreeItem.list(0), host);
			TParameterErrorInfo error = sif.read(new List<ITreeItem>(), host, noProgress);
			Assert.Equal(RWParameterErrorEnum.COMMUNICATION_ERROR, error.errorEnum);
			Assert.Equal(EventLoggingStatusBarArbitraryMessages.ReadingError, sif.viewModel.statusBarViewModel.arbitraryEnum);
			Assert.Empty(sif.createEventLoggingItemsList());
		}
	}
}
