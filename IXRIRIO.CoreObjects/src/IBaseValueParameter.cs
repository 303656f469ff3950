/*
 * Numeric parameter with a format conversion string, step width, decimal places, and range text
 * with or without the unit.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IBaseValueParameter : IBaseParameter, ITreeItem
	{
		string formatConversion { get; }

		double stepWidth { get; }

		string getProcessedRangeString();

		string getProcessedRangeString(bool a_bIncludeUnit);

		int getDecimalPlaces();
	}
}
