/*
 * Contract for tables that load from and save to a CTurboDataSet, using a CLanguageTable.
 */
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
	public interface ITroTable
	{
		void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName);
		void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain);
	}
}
