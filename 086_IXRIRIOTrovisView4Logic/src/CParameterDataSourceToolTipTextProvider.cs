using System;


namespace IXRIRIO.TrovisView4Logic {
    public class CParameterDataSourceToolTipTextProvider {
        #region static methods

        /// <summary>
        /// Returns the localized text for a parameter's data source. Directories, actions and
        /// unknown or unlisted sources get an empty string.
        /// </summary>
        public static string getParameterDataSourceToolTipText(IXRIRIO.CoreObjects.IBaseTreeNode a_treeNode) {
            if (a_treeNode.treeItemType == CoreObjects.TTreeItemTypes.Directory) {
                return "";
            }
            if (a_treeNode.treeItemType == CoreObjects.TTreeItemTypes.Action) {
                return "";
            }

            // Only parameter nodes reach this point, so the parameter cast applies only to them.
            switch (((CoreObjects.IBaseParameter)((TV4Interfaces.ITV4Parameter)a_treeNode.treeItemParameter)).parameterSource) {
                case CoreObjects.TParameterDataSource.unknown:
                    return "";
                case CoreObjects.TParameterDataSource.fieldbus:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromDevice");
                case CoreObjects.TParameterDataSource.edit:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromEdit");
                case CoreObjects.TParameterDataSource.fileTemplate:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFile");
                case CoreObjects.TParameterDataSource.memopen:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromMemopen");
                case CoreObjects.TParameterDataSource.IO:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromIO");
                case CoreObjects.TParameterDataSource.fieldbusAndFile:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndDevice");
                case CoreObjects.TParameterDataSource.memopenAndFile: 
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndMemopen");
                case CoreObjects.TParameterDataSource.IOAndFile:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndIO");
                case CoreObjects.TParameterDataSource.editAndFile:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndEdit");
                default:
                    return "";
            }
        }

        #endregion
    }
}
