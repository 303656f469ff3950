/*
 * User table queries for one parameter: names from a name column over a range, all icon indices,
 * and the numeric value of one row in a value column.
 */
namespace IXRIRIO.CoreObjects
{
	public interface IBaseUserTable
	{
		string[] getCurrentNameColumn(int a_nParameterID, string a_strValueColumnName, string a_strNameColumnName, string a_strRange);

		int[] getAllIcons(int a_nParameterID);

		double getValueForIndex(int a_nParameterID, string a_strValueColumnName, int a_nRowIndex);
	}
}
