/*
 * Turns link strings of the form "&..." into values, parameters and tree nodes from the current
 * database tables. Symbolic names are first mapped through the optional CLinksTable to raw links.
 * A leading "T" then selects the tree table, and the rest is read as a decimal or "0x" hex ID.
 * Names framed as "&%...%" instead return session values such as user level, version or online
 * mode. Changes to language, user level, version, online mode or the parameter tree are all
 * forwarded as applyDataEvent, so consumers know to re-read their links.
 */
using System;
using System.Linq;

using IXRIRIO.TermResolver;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Globalization;
using IXRIRIO.TurboDataSet;


namespace IXRIRIO.CommonAddOn.LinksTable
{
    public class CLinkResolver:ILinkResolver
    {

        public event EventHandler applyDataEvent;
        
        IBaseDatabase m_database;
        IApplicationRemoteControl m_applicationRemoteControl;
        CLinksTable m_linksTable;

        public CLinkResolver(IBaseDatabase a_database, CLinksTable a_linksTable)
        {
            m_database = a_database;
            // The database must hold an IApplicationRemoteControl under this key; otherwise the
            // cast yields null and the subscriptions below throw.
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_linksTable = a_linksTable;

            // Each of the six source events is re-raised as applyDataEvent with this resolver as
            // sender, so listeners need only one subscription.
            m_applicationRemoteControl.allChangedEvent += (s,e)=> {applyDataEvent?.Invoke(this, EventArgs.Empty);};
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += (s,e) => { applyDataEvent?.Invoke(this, EventArgs.Empty); };
            m_database.languageChangedEvent += (s,e) => { applyDataEvent?.Invoke(this, EventArgs.Empty); };
            m_applicationRemoteControl.isOnlineModeChangedEvent += (s,e) => { applyDataEvent?.Invoke(this, EventArgs.Empty); };
            m_database.userLevelChangedEvent += (s,e) => { applyDataEvent?.Invoke(this, EventArgs.Empty); };
            m_applicationRemoteControl.versionChangedEvent += (s,e) => { applyDataEvent?.Invoke(this, EventArgs.Empty); };
        }

        /// <summary>
        /// Only names beginning with "&amp;" are accepted; anything else falls through to the
        /// ArgumentException at the end. a_lastPropertyValue is used only for
        /// "&amp;%LastPropertyValue%".
        /// </summary>
        public virtual object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            if (a_strVarName.StartsWith("&"))
            {
                if (a_strVarName.StartsWith("&%") && a_strVarName.EndsWith("%"))
                {
                    switch (a_strVarName)
                    {
                        case "&%UserLevel%":
                            return m_database.userLevel;
                        case "&%UserLevelName%":
                            // Finds the position in ids that holds the current user level and
                            // returns the name at the same position, reading ids and names as
                            // parallel arrays.
                            for (int i = 0; i < m_database.currentLevelTable.ids.Length; i++)
                            {
                                if (m_database.currentLevelTable.ids[i] == m_database.userLevel)
                                {
                                    return m_database.currentLevelTable.names[i];
                                }
                            }
                            throw new Exception("Unknown UserLevel!");
                        case "&%Version%":
                            return m_database.versionTable.currentVersionNr;
                        case "&%VersionName%":
                            return m_database.versionTable.currentVersionName;
                        case "&%LastPropertyValue%":
                            return a_lastPropertyValue;
                        case "&%OnlineMode%":
                            return m_applicationRemoteControl.isOnlineMode;
                        default:
                            // An unrecognised "&%...%" name is returned unchanged rather than
                            // rejected.
                            return a_strVarName;
                    }
                }
                else
                {
                    // Every other "&" name is treated as a parameter link; for example "&12.value"
                    // reads column "value" of parameter 12.
                    IBaseTreeNode foundTreeNode;
                    string strParameterName;
                    IBaseParameter p = getIBaseParameterFromLink(a_strVarName, out strParameterName, out foundTreeNode);
                    // The "help" column reads the tree node's help text instead of a parameter
                    // value; foundTreeNode is assigned only for "T" links.
                    if (strParameterName == "help")
                    {
                        return foundTreeNode.help;
                    }
                    else
                    {
                          return convertStringToObject(p.getValue(strParameterName));
                       
                    }
                }
            }
            throw new ArgumentException("Unknown Link:" + a_strVarName);
        }

        /// <summary>
        /// Splits the link at the first dot into an ID part and a column name, resolves the ID part
        /// through the links table, then looks it up. Example: "&amp;Motor.value" with Motor mapped
        /// to "&amp;T0x1A" gives column "value" and tree node 26, whose treeItemParameter is
        /// returned.
        /// </summary>
        public IBaseParameter getIBaseParameterFromLink(string a_strLink, out string a_strColumn, out IBaseTreeNode a_TreeNode)
        {

            a_TreeNode = null;
            string strWork = a_strLink;
            // At least one character must follow the "&", because the first character is dropped
            // below without checking it.
            if (strWork.Length < 2)
            {
                throw new ArgumentException("Invalid Link: " + a_strLink);
            }
            strWork = strWork.Substring(1); // remove &

            string strValue = "";
            a_strColumn = "";
            int nPos = strWork.IndexOf(".");
            // A dot in first position is not taken as a separator, and a link without a dot leaves
            // a_strColumn empty.
            if (nPos > 0)
            {
                strValue = strWork.Substring(0, nPos);
                a_strColumn = strWork.Substring(nPos + 1);
            }
            else
            {
                strValue = strWork;
            }

            strValue = resolveLink(strValue);

            bool bTreeNode = false;
            if (strValue.StartsWith("T"))
            {
                bTreeNode = true;
                strValue = strValue.Substring(1);
            }
            int nID;
            // Hex IDs need the "0x" prefix; anything else must be a decimal int, and text that
            // fails to parse surfaces as FormatException.
            if (strValue.StartsWith("0x"))
            {
                nID = Convert.ToInt32(strValue.Substring(2), 16);
            }
            else
            {
                nID = int.Parse(strValue);
            }

            IBaseParameter pReturnValue;
            if (bTreeNode)
            {
                if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(nID))
                {
                    throw new ArgumentException("Can not find TreeNode ID=" + nID.ToString() + " in current _TREE Table.");
                }
                a_TreeNode = m_database.currentTreeTable.nodeDictionary[nID];
                pReturnValue = a_TreeNode.treeItemParameter;
            }
            else
            {
                if (!m_database.currentParameterTable.parameters.ContainsKey(nID))
                {
                    throw new ArgumentException("Can not find Parameter ID=" + nID.ToString() + " in current _PARAMETER Table.");
                }
                pReturnValue = m_database.currentParameterTable.parameters[nID];
            }
            return pReturnValue;
        }
        /// <summary>
        /// Maps a symbolic name to its raw link without the leading "&amp;". Names not in the
        /// table, and every name when no table was given, pass through unchanged, so plain IDs like
        /// "10" or "T5" still work.
        /// </summary>
        private string resolveLink(string a_strLinkName)
        {
            if (m_linksTable == null) { return a_strLinkName; }
            if (m_linksTable.linksDict.ContainsKey(a_strLinkName))
            {
                return m_linksTable.linksDict[a_strLinkName].link.rawLink.Substring(1);
            }
            else
            {
                return a_strLinkName;
            }
        }

        /// <summary>
        /// returns the most accessible TreeNode with the specified ID
        /// returns null if no parameter TreeNode with specified ID is found
        /// </summary>
        /// <param name="a_strVarName"></param>
        /// <returns></returns>
        public IBaseTreeNode getTreeNodeByName(string a_strVarName)
        {
            // Takes a name without the "&" prefix. Starting from null lets the first matching node
            // win, since null scores -1 and any node scores at least 0.
            IBaseTreeNode currentNode = null;
            string strLinkName = resolveLink(a_strVarName);

            int nID;
            bool bTreeNode = strLinkName.StartsWith("T");
            if (bTreeNode)
            {
                strLinkName = strLinkName.Substring(1);
            }
            if (strLinkName.StartsWith("0x")) { nID = Convert.ToInt32(strLinkName.Substring(2), 16); }
            else { nID = int.Parse(strLinkName); }

            if (bTreeNode)
            {
                // Tree links are read straight from the dictionary, so an unknown ID throws
                // KeyNotFoundException rather than returning null.
                currentNode = m_database.currentTreeTable.nodeDictionary[nID];
            }
            else
            {
                // For a parameter ID, every tree node showing that parameter is scored and the
                // highest is kept; on a tie the earlier node in nodeList stays.
                foreach (IBaseTreeNode foundNode in m_database.currentTreeTable.nodeList.Where(n=>n.treeItemType==TTreeItemTypes.Parameter && n.treeItemParameter.id==nID))
                {
                    int nPossibiliyCounter = getPossiblityValue(foundNode);
                    if (nPossibiliyCounter > getPossiblityValue(currentNode))
                    {
                        currentNode = foundNode;
                    }
                }
            }
            return currentNode;
        }

        /// <summary>
        /// Scores how accessible a node is: -1 for null, 0 for an invisible node, otherwise 1 plus
        /// one each for readable, writeable and not locked. For example, a visible, readable but
        /// locked node scores 2.
        /// </summary>
        private int getPossiblityValue(IBaseTreeNode a_possibleNode)
        {
            if (a_possibleNode == null) return -1;
            if (!a_possibleNode.isItemVisible) { return 0; }
            int nPossibiliyCounter = 1;
            if(a_possibleNode.isItemReadable) nPossibiliyCounter++;
            if(a_possibleNode.isItemWriteable)nPossibiliyCounter++;
            if (!a_possibleNode.isItemLocked) nPossibiliyCounter++;
            return nPossibiliyCounter;
        }

    

        /// <summary>
        /// Converts a string value into a object 
        /// Empty strings will be treated as String.Empty
        /// Numeric Value Strings will be transformed into double values
        /// Other strings will be treated as strings
        /// null will be treated as string.Empty
        /// </summary>
        /// <param name="a_strValue"></param>
        /// <returns></returns>
        private object convertStringToObject(string a_strValue)
        {
            if (a_strValue == null)
                return string.Empty;
            double dValue;
            // Commas become dots and the invariant culture is used, so "3,25" and "3.25" both
            // yield 3.25; an empty string fails to parse and is returned as it is.
            if (double.TryParse(a_strValue.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                return dValue;
            return a_strValue;
        }

    }
}
