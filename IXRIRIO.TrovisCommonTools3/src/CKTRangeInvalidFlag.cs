using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonTools3
{
    public static class CKTRangeInvalidFlag
    {
        #region private Fields
        /// <summary>
        /// Flags are keyed by tree item instance and kept for the process lifetime, so entries are
        /// never removed.
        /// </summary>
        private static Dictionary<ITreeItem, bool> m_flagDict = new Dictionary<ITreeItem, bool>();
        #endregion
        #region Public Methods

        /// <summary>
        /// The CKTLogicClass is used for Extension-Methods in order to set/get the KTFlag from a ItreeItem
        /// </summary>
        public static class CKTLogicClass
        {
            /// <summary>
            /// Test-Method to define Preassign, Postassign and a GetValue-Function for a ITreeItem, register this    
            /// extension-method in the .csp File of a Sms-cmg under the Element: PubDefs->UseExtTechMethod
            /// </summary>
            /// <param name="a_data">the List of all ITreeItems from a single export group (UDO)</param>
            /// <param name="a_applicationInfo">the ApplicationInfo object, containing infos about the current user language and application
            ///  in which the export group currently operates. <seealso cref="IXRIRIO.CoreObjects.IApplicationInfo"/></param>
            /// <returns>true if Method is successfull</returns>
            public static bool eineKTPrePostIrgendwasMethode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
            {
                // this block has no logical use, just as a test:

                a_data[0].setKTFlag(false);
                // Item 1 is flagged here, but the range check only reads the flag of item 0.
                a_data[1].setKTFlag(true);

                // this block IS used:
                // getting the format correct for coding, while playing aroung with various values in the UI
                a_data[0].parameterFlags &= ~TParameterFlags.CmgReadWrite;
                // Read/write and required are cleared before read-only is set, so item 0 ends up
                // with only the read-only access flag.
                a_data[0].parameterFlags &= ~TParameterFlags.CmgRequired;
                // change the existing dialog into a Kt only editable dialog ...
                a_data[0].parameterFlags |= TParameterFlags.CmgReadOnly;
                // and do the same for dialogs not part of the export group, but only part of the cmg, therefore needing access via
                // data [1] for changes, but also access via data [0] for KT-reasing, and the defining of the flag:
                // yes, flag defining must be done outside of this method, because method may fail from time to time -> KTInvalid-Range 
                // -> no flag change, thus, method would stop in a neverending loop
                a_data[1].parameterFlags |= TParameterFlags.CmgReadWrite;
                // Item 1 gets the inverse: read/write and required are set and read-only is
                // cleared.
                a_data[1].parameterFlags |= TParameterFlags.CmgRequired;
                // .. and set the dialogs not belonging to export group editable 
                a_data[1].parameterFlags &= ~TParameterFlags.CmgReadOnly;
                return true;
            }
        }

        /// <summary>
        /// Extension-Method for setting the KTFlag of a single ITreeItem.
        /// <seealso cref = "IXRIRIO.CoreObjects.ITreeItem" />
        /// <seealso cref="#checkKTRangeWithFlag" >
        /// This Method uses the Methods registered in the 
        /// .csp File of the SMS-project (! NOT the UDO.csp file of the cmg, 
        /// since the User can ignore this file without knowing about the additional features)
        /// Element "PubDefs"-> Element "UseExtTechMethod" for example, regsiter this Method via:
        /// <UseExtTechMethod RootType = "DN"
        /// FileClass="*.unit"
        /// DisplayName="CKT Logic"
        /// AssemblyFile="Kt_Test.dll"
        /// ClassName="CKT_range_invalid_flag_test+CKTLogicClass"
        /// Method="eineKTPrePostIrgendwasMethode"
        /// IncludeFile=""
        /// Type="Library"
        /// Disabled="false" />
        /// one for the PreAssign-Method, and one for the PostAssign-Method
        /// It is up to the user of this library-Methods to check, if he uses it, and sets SmpControlPreDef with the
        /// corrct Pre- or PostAssignMethodes
        /// In case that it is not valid, your library methods throwing 
        /// exceptions, or returning false, the minimum or maximum value of the affected data for export will
        /// be used in TBase or THost for uploading or downloading
        /// 
        ///    </seealso>         /// </summary>
        /// <param name="a_treeItem">ITreeItem to set flag</param>
        /// <param name="a_bSet">true or false</param>
        public static void setKTFlag(this ITreeItem a_treeItem, bool a_bSet)
        {
            // Setting the flag again overwrites the earlier value instead of adding an entry.
            m_flagDict[a_treeItem] = a_bSet;
        }

        /// <summary>
        /// Method for formatStringKTRange = "checkKTRangeWithFlag"
        /// <seealso cref = "#setKTFlag(IXRIRIO.CoreObjects.ITreeItem, bool)" />
        /// This Method must be registered in the 
        /// .csp File of the SMS-project (! NOT the UDO.csp file of the cmg, 
        /// since the User can ignore this file without knowing about the additional features)
        /// Element "PubDefs"-> Element MetaDefMethod", via:
        /// <MetaDefMethod RootType = "All"
        ///    FileClass="udo"
        ///    DisplayName="CKT Logic"
        ///    AssemblyFile="Kt_Test.dll"
        ///    ClassName="CKT_range_invalid_flag_test"
        ///    Method="checkKTRangeWithFlag"
        ///    IncludeFile=""
        ///    Type="Library"
        ///    Disabled="false" />
        ///    </seealso>
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string checkKTRangeWithFlag(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // An item that was never flagged counts as unflagged.
            if (m_flagDict.ContainsKey(a_data[0]) && m_flagDict[a_data[0]])
            {
                // When flagged, the range collapses to the current value, "v..v", using round-trip
                // format and the invariant culture so it reads back exactly; e.g. 2.5 gives
                // "2.5..2.5".
                return a_data[0].doubleValue.ToString("r", CultureInfo.InvariantCulture) + ".." + a_data[0].doubleValue.ToString("r", CultureInfo.InvariantCulture);
            }
            // Otherwise item 1's text is returned unchanged as the range.
            return a_data[1].Value;
        }
        #endregion
    }
}
