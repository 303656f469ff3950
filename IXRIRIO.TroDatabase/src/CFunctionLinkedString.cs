/*
 * Holds one function argument that is either a function call or a linked string, keeping both
 * parts plus a flag that says which one is active. Parsing first tries the token as a function. If
 * that fails, the token becomes a linked string and an empty function description is still created
 * beside it; otherwise an empty linked string is made. ToString, saveTolken, toStringWithIDs and
 * getComment all dispatch on the flag, and the property setters switch it whenever a part is
 * replaced.
 */
namespace IXRIRIO.TroDatabase
{
    public class CFunctionLinkedString : CTroDBObject
    {
        private CFunctionDesc m_function;
        private CLinkedString m_linkedString;
        string m_strComment;
        //---------------------------
        public
        CFunctionLinkedString(CTroDatabase a_parent, lstring.Source a_source)
        {
            parent = a_parent;

            // Both parts are filled here, but isFunction keeps its default false, so this object
            // reads as an empty linked string.
            m_function = CFunctionDesc.getFunctionDesc("", a_parent._LANGUAGE, true);
            m_linkedString = new CLinkedString(a_parent, a_source);
        }
        //---------------------------
        public
        CFunctionLinkedString(string a_strToken, CLanguageTable a_LanguageTable, lstring.Source a_source, string a_strComment=null, bool a_bInVersionTable=false)
        {
            this.parent = a_LanguageTable.parent;
            m_strComment = a_strComment;
            // parent must be set before parse, because the function branch of parse passes it to
            // the new linked string.
            parse(a_strToken, a_LanguageTable, a_bInVersionTable, a_source);
        }
        //---------------------------
        public
        CFunctionLinkedString(CFunctionLinkedString a_ToCopy)
        {
            this.parent         = a_ToCopy.parent;
            this.isFunction     = a_ToCopy.isFunction;
            // New part objects are built from the source's parts through their copy constructors
            // instead of sharing the source's references.
            this.m_function     = new CFunctionDesc(a_ToCopy.m_function);
            this.m_linkedString = new CLinkedString(a_ToCopy.m_linkedString);
            this.m_strComment   =   a_ToCopy.m_strComment;
        }
        //---------------------------
        public
        CTroDatabase parent { get; }
        //---------------------------
        public
        bool        isFunction {get; private set;}
        //---------------------------
        public
        CFunctionDesc function
        {
            get
            {
                    return m_function;
            }
            set
            {
                    // Assigning a function makes it the active part; the old linked string stays
                    // in its field but the dispatching methods no longer use it.
                    isFunction = true;
                    m_function = value;
            }
        }
        //---------------------------
        public
        CLinkedString linkedString
        {
            get
            {
                   return m_linkedString; 
            }
            set
            {
                    // Assigning a linked string makes it the active part; the function description
                    // stays in its field but is ignored while the flag is false.
                    isFunction = false;
                    m_linkedString = value;
            }
        }
        //---------------------------
        public
        override
        CTroDatabase database
        {
            get
            {
               return parent;
            }
        }
        //---------------------------
        public
        void parse(string a_strToken, CLanguageTable a_LanguageTable, bool a_bInVersionTable, lstring.Source a_source)
        {
            // A null result means the token is not a function call, and the flag is derived from
            // exactly that.
            m_function = CFunctionDesc.getFunctionDesc(a_strToken, a_LanguageTable, false);

            isFunction = m_function != null;

            if(!isFunction)
            {
                m_linkedString = new CLinkedString(a_strToken, a_LanguageTable, a_source, a_bInVersionTable);
                // The function slot is refilled with an empty description so that it does not stay
                // null after the failed lookup.
                m_function = CFunctionDesc.getFunctionDesc("", a_LanguageTable, true);
                return;
            }

            m_linkedString = new CLinkedString(parent, a_source);
        }
        //---------------------------
        public
        override
        string ToString()
        {
            if(isFunction)
                return m_function.ToString();
            else
                return m_linkedString.ToString();
        }
        //---------------------------
        public
        string saveTolken(CLanguageTable a_LanguageTable)
        {
            if(isFunction)
                return m_function.saveTolken(a_LanguageTable);
            else
                return m_linkedString.saveTolken(a_LanguageTable);
        }
        //---------------------------
        public
        string getComment()
        {
            // The stored comment is used only for functions, links and invariant strings; for any
            // other linked string the string's own comment is returned even when one was stored.
            if(m_strComment != null )
                if(isFunction || linkedString.isLink || linkedString.lstring.isInvariant)
                    return m_strComment;

            if(isFunction)
                return function.getComment();
            else
                return linkedString.getComment();
        }
        //--------------------------------------------------
        internal
        string toStringWithIDs()
        {
            if(isFunction)
                return m_function.toStringWithIDs();
            else
                return m_linkedString.toStringWithIDs();
        }
    }
}
