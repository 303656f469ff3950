/*
 * Represents one or several function calls, each a numeric function ID with a parameter list, and
 * converts them to and from the text form "=ID(parameters)", with several calls separated by line
 * breaks. ids and parameterLists are parallel, so entry i of one belongs to entry i of the other,
 * and having no IDs means an empty descriptor. getFunctionDesc parses text, using parseMultiCall
 * when several calls are allowed, and the various ToString variants and saveTolken write the text
 * back out. A static switch lets saveTolken record each descriptor it writes.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
    public class CFunctionDesc : CTroDBObject
    {
        public override CTroDatabase database
        {
            get
            {
                // The parent is the database itself, taken from the language table or from the
                // copied descriptor.
                return parent;
            }
        }
        /// <summary>
        /// True for descriptors created to hold several calls, even while they hold none; it is set
        /// only at construction or by copyFrom.
        /// </summary>
        public bool multiCallFunctionDesc { get; private set; }
        private List<int> m_nID = new List<int>();

        public List<CFunctionParameterList> parameterLists { get; } = new List<CFunctionParameterList>();

        private CFunctionDesc(int a_nID, string a_strParamTolken, CLanguageTable a_languageTable, bool  a_bMultiCallFunctionDesc=false)
        {
            multiCallFunctionDesc = a_bMultiCallFunctionDesc;
            // A negative ID yields an empty descriptor with no ID and no parameter list.
            if (a_nID >= 0)
            {
                m_nID.Add(a_nID);
                parameterLists.Add(new CFunctionParameterList(a_strParamTolken, a_languageTable, lstring.Source.FunctionArgument));
            }
            parent = a_languageTable.parent;
        }

        private CFunctionDesc(IList<int> a_nIDs, IList<string> a_strParamTolken, CLanguageTable a_languageTable)
        {
            multiCallFunctionDesc = true;
            // IDs and tokens are added in matching order, so both inputs must have the same length
            // for indices to line up.
            m_nID.AddRange(a_nIDs);
            foreach(string strParamTolken in a_strParamTolken)
            {
                parameterLists.Add(new CFunctionParameterList(strParamTolken, a_languageTable, lstring.Source.FunctionArgument));
            }
            parent = a_languageTable.parent;
        }

        public CFunctionDesc(CFunctionDesc a_ToCopy)
        {
            copyFrom(a_ToCopy);
        }

        public CFunctionDesc(CTroDatabase a_parent, int a_nId, CFunctionParameterList a_parameterListToCopy)
        {
            parent = a_parent;
            m_nID=new List<int>(){a_nId};
            multiCallFunctionDesc = false;
            // Replaces the lists created by the field initializers with one ID and a copy of the
            // given list.
            parameterLists = new List<CFunctionParameterList>() { new CFunctionParameterList(a_parameterListToCopy) };
        }

        public void copyFrom(CFunctionDesc a_ToCopy)
        {
            parent = a_ToCopy.parent;
            multiCallFunctionDesc = a_ToCopy.multiCallFunctionDesc;
            // Both lists are refilled, and each parameter list is copied, so later edits don't
            // reach the source.
            m_nID.Clear();
            m_nID.AddRange(a_ToCopy.m_nID);
            parameterLists.Clear();
            foreach (CFunctionParameterList parameterList in a_ToCopy.parameterLists)
            { 
                parameterLists.Add(new CFunctionParameterList(parameterList));
            }
        }

        public CTroDatabase parent { get; private set; }

        public static CFunctionDesc getFunctionDesc(string a_strToken, CLanguageTable a_languageTable, bool a_bGenerateEmptyFunction = true)
        {
            return getFunctionDesc(a_strToken, a_languageTable, a_bGenerateEmptyFunction, false);
        }

        private static CFunctionDesc parseMultiCall(string a_strToken, CLanguageTable a_languageTable)
        {
            // Line feeds are removed and the text is split at carriage returns, so both CRLF and a
            // lone CR separate calls while a lone LF does not; blank segments, such as one after a
            // trailing break, are skipped.
            string[] subCalls = a_strToken.Replace("\n","").Split(new char[] { '\r' });
            List<int> IDs = new List<int>(subCalls.Length);
            List<string> parameterTokens = new List<string>(subCalls.Length);
            for (int i = 0; i < subCalls.Length; i++)
            {
                string strToken = subCalls[i];
                strToken = strToken.Trim();
                if(strToken!="")
                {
                    if(!strToken.StartsWith("="))
                    {
                        throw new Exception("Kein Funktionsaufruf bei mehrfacher Aufrufliste.");
                    }
                    // Brackets are counted only outside double-quoted text: for =7("x(") the quote
                    // toggles before the inner '(' and the balance ends at 0.
                    int nBracketBalance=0;
                    bool bInsideString = false;
                    for(int c=0;c<strToken.Length;c++)
                    {
                        if(strToken[c]=='\"')
                        {
                            bInsideString = !bInsideString;
                        }
                        if (!bInsideString)
                        {
                            if (strToken[c] == '(')
                            {
                                ++nBracketBalance;
                            }
                            if (strToken[c] == ')')
                            {
                                --nBracketBalance;
                            }
                        }
                    }
                    if(bInsideString)
                    {
                        throw new Exception("Funktionsaufruf ist falsch formatiert (Anführungszeichen passen nicht)");
                    }
                    if (nBracketBalance != 0)
                    {
                        throw new Exception("Funktionsaufruf ist falsch formatiert (Klammern passen nicht)");
                    }
                    // The ID is the text between '=' and the first '(' and must parse as an
                    // unsigned integer; the parameters lie between that '(' and the last ')'. So
                    // =12(a,b) gives ID 12 and parameters "a,b".
                    int nBracketPos = strToken.IndexOf("(");
                    int nLastBracketPos = strToken.LastIndexOf(")");
                    if (nBracketPos <= 0 || nLastBracketPos <= 0 || nLastBracketPos <= nBracketPos) throw new Exception("Kein Funktionsaufruf bei mehrfacher Aufrufliste.");
                    IDs.Add((int)uint.Parse(strToken.Substring(1, nBracketPos - 1)));
                    parameterTokens.Add(strToken.Substring(nBracketPos + 1, nLastBracketPos - nBracketPos - 1));
                }
            }
            return new CFunctionDesc(IDs,parameterTokens,a_languageTable);
        }
        public static CFunctionDesc getFunctionDesc(string a_strToken, CLanguageTable a_languageTable, bool a_bGenerateEmptyFunction, bool a_bMultiCallFunction)
        {
            // An empty token gives an empty descriptor carrying the requested multi-call flag.
            // With a_bGenerateEmptyFunction false, or with a token not starting with '=', the
            // result is null.
            if (a_strToken == "" && a_bGenerateEmptyFunction)
            {
                return new CFunctionDesc(-1, "",a_languageTable,a_bMultiCallFunction);
            }
            CFunctionDesc newDesc=null;
            if (a_strToken.StartsWith("="))
            {
                int nBracketPos = a_strToken.IndexOf("(");
                int nLastBracketPos = a_strToken.LastIndexOf(")");
                if (nBracketPos > 0 && nLastBracketPos > 0 && nLastBracketPos > nBracketPos)
                {
                    // The leading ID is parsed in both branches, so a non-numeric first ID throws
                    // before parseMultiCall reparses the whole text.
                    int nID =(int)uint.Parse(a_strToken.Substring(1, nBracketPos - 1));
                    if (a_bMultiCallFunction)
                    {
                        newDesc= parseMultiCall(a_strToken, a_languageTable);
                    }
                    else
                    {
                        // Single-call mode treats everything between the first '(' and the last
                        // ')' as one parameter token.
                        newDesc = new CFunctionDesc(nID, a_strToken.Substring(nBracketPos + 1, nLastBracketPos - nBracketPos - 1), a_languageTable, false);
                    }
                }
                else
                {
                    throw new Exception("Funktionsaufruf?");
                }
            }
            return newDesc;
        }

        /// <summary>
        /// An index outside ids throws from the list indexer. The list parsed from the empty token
        /// is replaced by a copy of that call's own list, while an ID of -1 gives an empty
        /// descriptor.
        /// </summary>
        public CFunctionDesc getSingleFunctionFromMultiCall(int a_nIndex)
        {
            CFunctionDesc newDesc = new CFunctionDesc(m_nID[a_nIndex],"",parent._LANGUAGE);
            if (m_nID[a_nIndex] != -1)
            {
                newDesc.parameterLists[0] = new CFunctionParameterList(parameterLists[a_nIndex]);
            }
            return newDesc;
        }
        public IList<int> ids
        {
            get
            {
                // Returns the internal list itself, so changes through it alter the descriptor.
                return m_nID;
            }
        }

        public bool isEmpty
        {
            get
            {
                return m_nID.Count == 0;
            }
        }

        /// <summary>
        /// Escapes CR and LF inside parameters as the two-character sequences \r and \n so each
        /// call stays on one line; IDs [3,5] with parameters "a" and "b" give "=3(a)\r\n=5(b)".
        /// </summary>
        public override string ToString()
        {
            if (m_nID.Count == 0) return "";
            string strRet = "";
            for (int i = 0; i < m_nID.Count; i++)
            {
                string strFunctionName = m_nID[i].ToString();
                if (strRet.Length>0)
                {
                    strRet += "\r\n";
                }
                string strParameter=parameterLists[i].ToString();
                strParameter = strParameter.Replace("\r", "\\r");
                strParameter = strParameter.Replace("\n", "\\n");
                strRet += "=" + strFunctionName + "(" + strParameter+")";
            }
            return strRet;
        }

        /// <summary>
        /// Same layout as ToString, but uses each parameter list's saveTolken output without
        /// escaping.
        /// </summary>
        public string saveTolken(CLanguageTable a_LanguageTable)
        {
            if (m_nID.Count == 0) return "";
            string strRet = "";
            for (int i = 0; i < m_nID.Count; i++)
            {
                if(strRet.Length>0)
                {
                    strRet += "\r\n";
                }
                strRet += "=" + m_nID[i].ToString() + "(" + parameterLists[i].saveTolken(a_LanguageTable) + ")";
                // While logging is on, the descriptor is added to the list once per call it holds,
                // and the dictionary keeps only the first descriptor seen for each ID.
                if(m_bLogSaveTolken)
                {
                    m_loggedFunctionCalls.Add(this);
                    if(!m_loggedFunctionCallsDict.ContainsKey(m_nID[i]))
                    {
                        m_loggedFunctionCallsDict.Add(m_nID[i], this);
                    }
                }
            }
            return strRet;
        }
        /// <summary>
        /// Shared by all descriptors; the logs are not cleared when logging is switched off, so
        /// they stay readable afterwards.
        /// </summary>
        private static bool m_bLogSaveTolken = false;
        private static Dictionary<int,CFunctionDesc> m_loggedFunctionCallsDict=new Dictionary<int, CFunctionDesc>();
        public static IDictionary<int, CFunctionDesc> loggedFunctionCallsDict
        {
            get
            {
                return m_loggedFunctionCallsDict;
            }
        }
        private static List<CFunctionDesc> m_loggedFunctionCalls=new List<CFunctionDesc>();
        public static IList<CFunctionDesc> loggedFunctionCalls
        {
            get
            {
                return m_loggedFunctionCalls;
            }
        }
        public static bool logSaveTolken
        {
            get
            {
                return m_bLogSaveTolken;
            }
            set
            {
                // Only the switch from off to on empties both logs.
                if (value==true && m_bLogSaveTolken==false)
                {
                    loggedFunctionCalls.Clear();
                    loggedFunctionCallsDict.Clear();
                }
                m_bLogSaveTolken = value;
            }
        }

        /// <summary>
        /// Returns one line per call, with that ID's function name looked up in each function table
        /// of the database's version. Tables giving null are skipped, and a name that differs from
        /// the collected text is appended after '/', so tables giving Foo, Foo and Bar yield
        /// "Foo/Bar".
        /// </summary>
        public string getComment()
        {
            string strRet = "";
            foreach (int id in ids)
            {
                string strFunctionName = "";
                foreach (CFunctionTable functionTable in parent._VERSION.FUNCTIONTables)
                {
                    CFunction function = functionTable.functions[id];
                    if (function != null)
                    {
                        if (strFunctionName == "")
                        {
                            strFunctionName = function.name;
                        }
                        else
                        {
                            if (strFunctionName != function.name)
                            {
                                strFunctionName += "/" + function.name;
                            }
                        }
                    }
                }
                if (strRet != "")
                {
                    strRet += "\r\n";
                }
                strRet += strFunctionName;
            }
            return strRet;
        }

        public string toStringWithIDs()
        {
            if (m_nID.Count == 0) return "";
            string strRet = "";
            for (int i = 0; i < m_nID.Count; i++)
            {
                string strFunctionName = m_nID[i].ToString();
                if (strRet.Length > 0)
                {
                    // Unlike ToString, this separates calls with the platform's newline.
                    strRet += System.Environment.NewLine;
                }
                string strParameter = parameterLists[i].toStringWithIDs();
                strParameter = strParameter.Replace("\r", "\\r");
                strParameter = strParameter.Replace("\n", "\\n");
                strRet += "=" + strFunctionName + "(" + strParameter + ")";
            }
            return strRet;
        }

        /// <summary>
        /// Hash and equality both rest on the ToString text. Changing a descriptor changes its
        /// hash, so it must not change while it serves as a dictionary key or set member.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is CFunctionDesc && ((CFunctionDesc)obj).ToString() == ToString();
        }

        /// <summary>
        /// Known IDs are shown by their name cut after the last '.', so "Math.Sum" becomes "Sum";
        /// IDs missing from the table stay numeric.
        /// </summary>
        public string ToString(CFunctionTable a_FunctionTable)
        {
            if (m_nID.Count == 0) return "";
            string strRet = "";
            for(int i=0;i<m_nID.Count;i++)
            { 
                string strFunctionName = m_nID[i].ToString();
                if (a_FunctionTable.functions.ContainsKey(m_nID[i]))
                {
                    strFunctionName=a_FunctionTable.functions[m_nID[i]].name;
                    if (strFunctionName.Contains("."))
                    {
                        strFunctionName = strFunctionName.Substring(strFunctionName.LastIndexOf('.') + 1);
                    }
                }
                if(strRet.Length>0)
                {
                    strRet += "\r\n";
                }
                string strParameter=parameterLists[i].ToString();
                strParameter = strParameter.Replace("\r", "\\r");
                strParameter = strParameter.Replace("\n", "\\n");
                strRet += "=" + strFunctionName + "(" + strParameter+")";
            }
            return strRet;
        }

        /// <summary>
        /// Returns true once any parameter, or any call nested in a function parameter, links to a
        /// local parameter, a group parameter or the caller. Any link target other than the six
        /// listed throws NotSupportedException.
        /// </summary>
        public bool containsCallerDependentLinks()
        {
            foreach(CFunctionParameterList parameterList in parameterLists)
            {
                foreach(CFunctionLinkedString param in parameterList.parameters)
                {
                    // If a function parameter's nested call has no such link, the else branch
                    // still checks that parameter's own linked string.
                    if(param.isFunction && param.function.containsCallerDependentLinks())
                    {
                        return true;
                    }
                    else if(param.linkedString.isLink)
                    {
                        switch(param.linkedString.link.target)
                        {
                            case CLink.TARGET.LOCAL_PARAMETER:
                            case CLink.TARGET.GROUP_PARAMETER:
                            case CLink.TARGET.CALLER:
                                return true;
                            case CLink.TARGET.PARAMETER:
                            case CLink.TARGET.TREE:
                            case CLink.TARGET.VERSION:
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                }
            }
            return false;
       }
    }
}
