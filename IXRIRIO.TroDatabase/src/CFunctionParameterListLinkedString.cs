/*
 * Wraps a value that is either a single function argument or a whole argument list, with a flag
 * that says which one is active. How a token is read depends on
 * database._STATIC.isVersion42OrNewer. When the flag is set, the token becomes one
 * CFunctionLinkedString. When it is not set, the token is parsed as a comma-separated list, and
 * the value falls back to a single argument when fewer than two arguments come out. ToString,
 * saveTolken and getComment dispatch on the flag, and the property setters change it.
 */
using System;
using System.Linq;

namespace IXRIRIO.TroDatabase
{
    public class CFunctionParameterListLinkedString : CTroDBObject
    {
        private CFunctionParameterList m_functionParameterList;
        private CFunctionLinkedString  m_functionLinkedString;
        //-----------------------------------
        public
        CFunctionParameterListLinkedString(CTroDatabase a_parent, lstring.Source a_source)
        {
            parent = a_parent;

            m_functionLinkedString = new CFunctionLinkedString(a_parent, a_source);
            m_functionParameterList = new CFunctionParameterList(a_parent);
        }
        //-----------------------------------
        public
        CFunctionParameterListLinkedString(string a_strToken, CLanguageTable a_LanguageTable, lstring.Source a_source, bool a_bInVersionTable=false)
        {
            // Both parts exist before parse runs, so the inactive one is an empty object rather
            // than null.
            m_functionLinkedString = new CFunctionLinkedString("", a_LanguageTable, a_source);
            m_functionParameterList = new CFunctionParameterList(a_LanguageTable.parent);

            // parent must be assigned before parse, because parse reads the version flag through
            // database, which returns parent.
            parent = a_LanguageTable.parent;
            parse(a_strToken, a_LanguageTable, a_bInVersionTable, a_source);
        }
        //-----------------------------------
        public
        CFunctionParameterListLinkedString(CFunctionParameterListLinkedString a_ToCopy)
        {
            parent = a_ToCopy.parent;
            m_functionParameterList = new CFunctionParameterList(a_ToCopy.m_functionParameterList);
            m_functionLinkedString = new CFunctionLinkedString(a_ToCopy.m_functionLinkedString);
            // The flag is copied explicitly because the fields above are assigned directly and
            // bypass the property setters that would set it.
            isFunctionParameterList = a_ToCopy.isFunctionParameterList;
        }
        //-----------------------------------
        public
        CTroDatabase parent { get; }
        //-----------------------------------
        public
        bool isFunctionParameterList { get; private set; }
        //-----------------------------------
        public
        CFunctionParameterList functionParameterList
        {
            get
            {
                return m_functionParameterList;
            }
            set
            {
                m_functionParameterList = value;

                isFunctionParameterList = true;
            }
        }
        //-----------------------------------
        public
        CFunctionLinkedString functionLinkedString
        {
            get
            {
                return m_functionLinkedString;
            }
            set
            {
                m_functionLinkedString = value;

                isFunctionParameterList = false;
            }
        }
        //-----------------------------------
        private  
        void parse(string a_strToken, CLanguageTable a_LanguageTable, bool a_bInVersionTable, lstring.Source a_source)
        {
            if(database._STATIC.isVersion42OrNewer)
            {
                // Assigning through the property setter clears isFunctionParameterList.
                functionLinkedString = new CFunctionLinkedString(a_strToken, a_LanguageTable, a_source, null, a_bInVersionTable);
                return;
            }

            functionParameterList = new CFunctionParameterList(a_strToken, a_LanguageTable);
            isFunctionParameterList = true;
            // Fewer than two arguments is not treated as a list. With one argument, a copy of it
            // becomes the single value. With none, the empty value built by the constructor stays
            // in place.
            if(functionParameterList.parameters.Count < 2)
                isFunctionParameterList = false;

            if(functionParameterList.parameters.Count == 1)
                functionLinkedString = new CFunctionLinkedString(functionParameterList.parameters[0]);
        }
        //-----------------------------------
        public
        override
        string ToString()
        {
            if(isFunctionParameterList)
                return functionParameterList.ToString();
            else
                return functionLinkedString.ToString();
        }
        //-----------------------------------
        public
        override
        CTroDatabase database
        {
            get
            {
                return parent;
            }
        }
        //--------------------------------------------------
        public
        string saveTolken(CLanguageTable a_LanguageTable)
        {
            if(isFunctionParameterList)
            {
                return functionParameterList.saveTolken(a_LanguageTable);
            }
            else
            {
                string strToken = functionLinkedString.saveTolken(a_LanguageTable);
                // Older databases read this text as an argument list, so a single value that
                // contains a comma is quoted to stay one argument; a,b is written as "a,b".
                if(!database._STATIC.isVersion42OrNewer)
                    if(strToken.Contains(","))
                        strToken = "\"" + strToken + "\"";
                return strToken;
            }
        }
        //--------------------------------------------------
        public
        string getComment()
        {
            // A list has no comment of its own, so an empty string is returned instead of null.
            if(isFunctionParameterList)
                return "";
            else
                return functionLinkedString.getComment();
        }
    }
}
