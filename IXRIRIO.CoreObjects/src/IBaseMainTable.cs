/*
 * Global settings and hooks: alarm and online modes, tree dependency switch, precision, help lists
 * and icon file names. It also holds the version data and the SDC protocol tables with the current
 * index and its event. globalPreWrite and globalPostWrite receive the whole list of parameters
 * being written together with the pending delayed operations.
 */
namespace IXRIRIO.CoreObjects
{
	using System.Collections.Generic;

	public interface IBaseMainTable
	{
		bool alarmSystem { get; }

		int currentSdcGlobalIndex { get; }

		IBaseSdcTable currentSdcProtocolTable { get; }

		IBaseParameter[] fileNameParameters { get; }

		string getIconFilename(int a_nID);

		IActionResult globalPostWrite(IList<IBaseParameter> a_parameterList, IList<IDelayedOperation> a_delayedOperations);

		IActionResult globalPreWrite(IList<IBaseParameter> a_parameterList, IList<IDelayedOperation> a_delayedOperations);

		void globalValidate();

		string[] helpFiles { get; }

		string[] helpNames { get; }

		string[] helpGroups { get; }

		void infobarView();

		string invalidVersion { get; }

		bool onlineModus { get; }

		bool autoTreeDep
		{
			get;
			set;
		}

		double precision { get; }

		IBaseParameter versionParameter { get; }

		IBaseSdcTable[] sdcProtcolTables { get; }
		int sdcCurrentProtocolIndex { get; set; }
		event System.EventHandler sdcCurrentProtocolIndexChanged;
	}
}
