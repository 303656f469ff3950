/*
 * Resolves variable values for the wizard. Names starting with "&" go to the base link resolver,
 * and any other name is looked up as a choice table whose currentValue is returned.
 */
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.TWizard.DataModel;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.TWizard
{
    public class CTWizardLinkResolver : CLinkResolver
    {
        /// <summary>
        /// Empty after construction, and this class only reads it, so tables must be added under
        /// their names before any lookup.
        /// </summary>
        internal Dictionary<string, CChoiceTable> choiseTableDict { get; private set; }

        public CTWizardLinkResolver(IBaseDatabase a_database, CLinksTable a_linksTable) : base(a_database, a_linksTable)
        {
            choiseTableDict = new Dictionary<string, CChoiceTable>();
        }

        public override object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if (a_strVarName.StartsWith("&") == false)
            {
                return getChoiceTable(a_strVarName).currentValue;
            }
            else
            {
                return base.getCurrentValueAsObject(a_strVarName, a_lastPropertyValue);
            }
        }

        CChoiceTable getChoiceTable(string a_strTableName)
        {
            if (choiseTableDict.ContainsKey(a_strTableName) == false)
            {
                // A missing table is reported as a file format error rather than as a
                // KeyNotFoundException.
                throw new FileFormatException("Unable to find the Choice-Table:" + a_strTableName);
            }

            return choiseTableDict[a_strTableName];
        }
    }
}
