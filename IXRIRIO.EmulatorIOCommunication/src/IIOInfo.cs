/*
 * Contract for one IO's description and value, shared by client and server.
 */
namespace IXRIRIO.EmulatorIOCommunication
{
	public interface IIOInfo
	{
		byte decimalPlaces { get; set; }
		bool isInput { get; set; }
		double max { get; set; }
		double min { get; set; }
		string name { get; set; }
		string unit { get; set; }
		double Value { get; set; }
	}
}
