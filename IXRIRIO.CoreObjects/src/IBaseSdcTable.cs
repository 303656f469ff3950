/*
 * One SDC protocol: library, protocol name, number, data source, hidden state, address parameter,
 * and whether the address is shown in the info bar. Named communication settings are read by name.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IBaseSdcTable
	{
		string[] getCommunicationParameterNames();

		string getCommunicationParameterValue(string a_strParameterName);

		string library { get; }

		string protocolName { get; }

		int sdcNr { get; }

		string dataSource { get; }

		bool hidden { get; }

		IBaseParameter address { get; }

		bool addressInfobar { get; }
	}
}
