using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.GenericSCM2
{
	/// <summary>
	/// A communication module (SCM): one device driver that the core SCS loads by type name and
	/// shares between all clients that use the same device link.
	/// </summary>
	public interface ISCM
	{
		/// <summary>
		/// Name of the module, e.g. "Demo"
		/// </summary>
		string moduleName { get; }

		/// <summary>
		/// The connection (port) the module uses, one of getPossibleConnections
		/// </summary>
		string connection { get; set; }

		/// <summary>
		/// Language of the texts the module returns
		/// </summary>
		string language { get; set; }

		/// <summary>
		/// Where the module writes its log lines
		/// </summary>
		ILogging log { get; set; }

		void connectToDevice();

		void disconnectFromDevice();

		bool isDeviceConnected();

		IList<CConnectionInfo> getPossibleConnections();

		void setCommunicationParameter(string a_strParameterName, string a_strParameterValue);

		string getCommunicationParameter(string a_strParameterName);

		IList<string> getCommunicationParameterNames();

		bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet);

		/// <summary>
		/// Reads the list in the background; a_strActionName is handed back in every progress report.
		/// </summary>
		void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate);

		/// <summary>
		/// Writes the list in the background; a_strActionName is handed back in every progress report.
		/// </summary>
		void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate);

		/// <summary>
		/// Sets the list that the module keeps reading cyclically until the next call.
		/// </summary>
		void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList);
	}
}
