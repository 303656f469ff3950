/*
 * Turns a tree node's parameter data source into a localized tooltip string through the language
 * manager's string table. Directory and separator nodes return before any parameter is read. For
 * parameters, the source value is matched exactly against single sources and against four pairs of
 * File with one other source, each with its own string key. Any other value, including wider
 * combinations, falls to the default and gives an empty string.
 */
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
            // Separators also return early, before the cast below, so only the remaining node
            // types have their parameter read.
            if (a_treeNode.treeItemType == CoreObjects.TTreeItemTypes.Separator) {
                return "";
            }

            // Only parameter nodes reach this point, so the parameter cast applies only to them.
            switch (((TV4Interfaces.ITV4Parameter)a_treeNode.treeItemParameter).parameterSource) {
                // None gives the same empty string as the default, so a parameter with no source
                // shows no tooltip text.
                case CoreObjects.TParameterDataSource.None:
                    return "";
                case CoreObjects.TParameterDataSource.Device:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromDevice");
                case CoreObjects.TParameterDataSource.Edit:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromEdit");
                case CoreObjects.TParameterDataSource.File:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFile");
                case CoreObjects.TParameterDataSource.Memopen:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromMemopen");
                case CoreObjects.TParameterDataSource.IO:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromIO");
                // Combined cases match only that exact pair of values; for example Device|File
                // gets the file-and-device string, while Device|Edit|File matches no case and
                // reaches the default.
                case CoreObjects.TParameterDataSource.Device | CoreObjects.TParameterDataSource.File:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndDevice");
                case CoreObjects.TParameterDataSource.Memopen | CoreObjects.TParameterDataSource.File: 
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndMemopen");
                case CoreObjects.TParameterDataSource.IO | CoreObjects.TParameterDataSource.File:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndIO");
                case CoreObjects.TParameterDataSource.Edit | CoreObjects.TParameterDataSource.File:
                    return CTV4LanguageManager.languageManager.getString("strDataSourceFromFileAndEdit");
                default:
                    return "";
            }
        }

        #endregion
    }
}
