using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4;
using Xunit;

namespace View4.Tests
{
	public class Trovis5007_TV4Tests
	{
		// Online mode, then a standing cylinder with flat ends: diameter 2 m, height 5 m,
		// permissible height 2.5 m, and a characteristic of two grid points.
		static System.Collections.Generic.IList<IXRIRIO.CoreObjects.ITreeItem> parameters(EOnlineMode a_mode)
		{
			return CTestTreeItem.list((int)a_mode,
				(int)EKnownParameters.DIAMETER_HEIGHT, (int)EContainerType.VERTICAL_CYLINDER, (int)EContainerBottomShape.FLAT,
				0, 0, 2000, 5000, 0, 0, 2.5, 0, 0, 0,
				2, 0, 0, 0, 0);
		}

		[Fact]
		public void permissibleHeightGivesVolumeAndFillingLimitOffline()
		{
			var data = parameters(EOnlineMode.offline);

			Assert.True(CMain.updateContainerDataByPermissibleHeight(data, null, null));

			Assert.Equal(5 * Math.PI, data[8].doubleValue, 6);
			Assert.Equal(2.5 * Math.PI, data[11].doubleValue, 6);
			Assert.Equal(5000, data[12].doubleValue, 6);
		}

		[Fact]
		public void containerDataStayUnchangedOnline()
		{
			var data = parameters(EOnlineMode.online);

			Assert.False(CMain.updateContainerData(data, null, null));
			Assert.False(CMain.updateContainerDataByPermissibleHeight(data, null, null));

			Assert.Equal(0, data[8].doubleValue);
			Assert.Equal(0, data[11].doubleValue);
		}

		[Fact]
		public void containerDataAndCharacteristicAreComputedOffline()
		{
			var data = parameters(EOnlineMode.offline);

			Assert.True(CMain.updateContainerDataByHeight(data, null, null));

			Assert.Equal(5 * Math.PI, data[8].doubleValue, 6);
			Assert.Equal(500000, data[17].doubleValue, 3);
			Assert.Equal(5 * Math.PI * 1e5, data[18].doubleValue, 3);
		}

		[Fact]
		public void postWriteReportsAFailedWrite()
		{
			IXRIRIO.TV4Interfaces.ErrorEventHandler onError = null;
			var adapter = CStub<IXRIRIO.TV4Interfaces.IEasyCommunicationAdapter>.create(new Dictionary<string, Func<object[], object>>
			{
				{ "add_errorResultEvent", a => onError = (IXRIRIO.TV4Interfaces.ErrorEventHandler)a[0] },
				{ "writeAsync", a => { onError(null, null); return null; } },
			});
			var protocol = CStub<IBaseSdcTable>.create(new Dictionary<string, Func<object[], object>> { { "get_library", a => "SdcSSP5GUI" } });
			var mainTable = CStub<IBaseMainTable>.create(new Dictionary<string, Func<object[], object>> { { "get_currentSdcProtocolTable", a => protocol } });
			var database = CStub<IBaseDatabase>.create(new Dictionary<string, Func<object[], object>> { { "get_currentMainTable", a => mainTable } });
			var info = CStub<IApplicationInfo>.create(new Dictionary<string, Func<object[], object>>
			{
				{ "getDatabase", a => database },
				{ "getAdditionalValue", a => adapter },
			});

			Assert.False(CMainCommunication.globalPostWrite(CTestTreeItem.list(0, "address", "1"), info, null));
		}
	}
}

namespace View4.Tests
{
	using System.IO;
	using System.Linq;
	using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
	using IXRIRIO.StandardTrovis5007_TV4.UserDatabase.Services;
	using IXRIRIO.Trovis5007_TV4.UserDatabase.Services;
	using IXRIRIO.TV4Interfaces;

	public class Trovis5007_TV4UserDatabaseServiceTests
	{
		class CTestDialogService : IDialogService
		{
			public string error;
			public void ShowError(string a_errorMessage, string a_errorHeader = null) { error = a_errorMessage; }
			public void ShowInformation(string a_information, string a_informationHeader = null) { }
			public ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title = null, ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1) { return default(ProviderMessageBoxResultEx); }
			public ProviderMessageBoxResultEx ShowMessageBox(string a_message, string a_title, string a_messageHeader, ProviderMessageBoxButtons a_buttons = ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon a_icon = ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton a_defaultButton = ProviderMessageBoxDefaultButton.Button1) { return default(ProviderMessageBoxResultEx); }
		}

		static CUserDatabaseTankInfo tank(string a_label)
		{
			return new CUserDatabaseTankInfo { label = a_label, mediaId = "7", diameter = 2000, length = 5000, angle = 0, fillingLimit = 95 };
		}

		[Fact]
		public void entriesAreEditedSavedAndLoadedAgain()
		{
			string fileName = Path.Combine(Path.GetTempPath(), "View4Tests_UserDatabaseService.xml");
			try
			{
				CUserDatabaseService service = new CUserDatabaseService(new CTestDialogService());
				Assert.True(service.AddTankInfo(tank("T1")));
				Assert.False(service.AddTankInfo(tank("T1")));
				Assert.True(service.AddTankInfo(tank("T2")));
				Assert.False(service.ReplaceTankInfo(tank("T2"), tank("T1")));
				Assert.True(service.ReplaceTankInfo(tank("T2"), tank("T3")));
				Assert.True(service.DeleteTankInfo(tank("T1")));
				Assert.True(service.IsUserDatabaseModified);

				service.SaveUserDatabaseAs(fileName);

				CUserDatabaseService loaded = new CUserDatabaseService(new CTestDialogService());
				loaded.LoadUserDatabase(fileName);
				Assert.Equal(new[] { "T3" }, loaded.TanksInfo.Select(item => item.label));
				Assert.False(loaded.IsUserDatabaseModified);
				Assert.Equal(fileName, loaded.UserDatabaseFileName);
			}
			finally
			{
				File.Delete(fileName);
			}
		}

		[Fact]
		public void unreadableFileIsReportedAndLeavesTheDatabase()
		{
			CTestDialogService dialogService = new CTestDialogService();
			CUserDatabaseService service = new CUserDatabaseService(dialogService);
			service.AddTankInfo(tank("T1"));

			service.LoadUserDatabase(Path.Combine(Path.GetTempPath(), "View4Tests_missing.xml"));

			Assert.NotNull(dialogService.error);
			Assert.Single(service.TanksInfo);
		}
	}
}
