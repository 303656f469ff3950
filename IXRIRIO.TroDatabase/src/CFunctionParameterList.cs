/*
 * Holds an ordered list of function arguments and converts it to and from a comma-separated token.
 * parse splits the token into raw pieces, handling double-quoted literals and =-expressions with
 * nested parentheses, then turns each piece into a CFunctionLinkedString. ToString, saveTolken and
 * toStringWithIDs rebuild the text in the same layout, quoting invariant literals that contain a
 * comma so that a later parse reads them back as one piece. Equals compares two lists argument by
 * argument on their structure rather than on their text.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
    public class CFunctionParameterList : CTroDBObject
    {
        private CTroDatabase m_parent;
        public override CTroDatabase database{get{ return m_parent;}}
        /// <summary>
        /// Order matters here: Equals pairs arguments by index, and the output methods write them
        /// in list order.
        /// </summary>
        public List<CFunctionLinkedString> parameters { get; } = new List<CFunctionLinkedString>();
        //-----------------------------------
        public
        CFunctionParameterList(CTroDatabase a_parent)
        {
            m_parent = a_parent;
        }
        //---------------------------
        public
        CFunctionParameterList(CFunctionParameterList a_ToCopy)
        {
            m_parent = a_ToCopy.m_parent;

            parameters.Clear();
            // Each argument is rebuilt through the CFunctionLinkedString copy constructor, so the
            // two lists hold separate argument objects.
            for (int i = 0; i < a_ToCopy.parameters.Count; ++i)
                this.parameters.Add(new CFunctionLinkedString(a_ToCopy.parameters[i]));
        }
        //-----------------------------------
        public
        CFunctionParameterList(string a_strToken, CLanguageTable a_LanguageTable, lstring.Source a_source=lstring.Source.FunctionArgument)
        {
            m_parent = a_LanguageTable.parent;
            parse(a_strToken, a_LanguageTable, a_source);
        }
        //-----------------------------------
        public
        void parse(string a_strToken, CLanguageTable a_LanguageTable, lstring.Source a_source)
        {
            // An empty token means no arguments at all, not one empty argument.
            if(a_strToken.Length==0)
            {
                parameters.Clear();
                return;
            }

            List<string> tokens = new List<string>();
            // i is advanced inside each case, and each case also consumes the comma that ends its
            // piece, so the next pass starts at the next argument.
            for(int i=0; i<a_strToken.Length;)
            {
                switch(a_strToken[i])
                {
                    case '"':
                    
                        // A quoted literal runs to the next double quote; its content, with the
                        // quotes removed and any commas kept, becomes one argument.
                        int endOfLitral  = a_strToken.IndexOf('"', i+1);

                        if(endOfLitral <= 0)
                            throw new FormatException("Diese Stringformatierung ist nicht erlaubt");

                        tokens.Add(a_strToken.Substring(i+1, endOfLitral-i-1)); 

                        // Jumps past the closing quote and the comma expected after it; for
                        // "a,b",c the piece is a,b and i lands on c.
                        i = endOfLitral+2;
                        break;
                    case ',':
                        {
                            // A comma where an argument should start means that argument is empty;
                            // for a,,b the middle piece is the empty string.
                            tokens.Add(""); i++;
                        }
                        break; 
                    case '=':
                        // An argument starting with = is read as an expression up to the
                        // parenthesis that closes the first open one, so commas inside nested
                        // calls stay part of it.
                        int openCount=0;
                        bool tokenClosed = false;
                        int iBeginOfToken = i;

                        while(i < a_strToken.Length && !tokenClosed)
                        {
                            switch(a_strToken[i])
                            {
                                // Quoted text inside the expression is skipped whole, so
                                // parentheses or commas in it are not counted.
                                case '"':
                                    int iEnd = a_strToken.IndexOf('"', i+1);
                                    if(iEnd < 0)
                                        throw new FormatException("Diese Stringformatierung ist nicht erlaubt");
                                    i = iEnd + 1;
                                    break;
                                case '(':
                                    openCount ++;
                                    i++;
                                    break;

                                case ')':
                                    // Only the parenthesis that brings the depth from one back to
                                    // zero ends the expression; for =f(g(x),y),z the piece is
                                    // =f(g(x),y) and z follows as its own argument.
                                    if(openCount==1)
                                        tokenClosed = true;
                                    openCount --;
                                    i++;
                                    break;
                                default:
                                    i++;
                                    break;
                            }
                        }
                        // An expression with no balancing closing parenthesis, including one with
                        // no parentheses at all, is rejected.
                        if(!tokenClosed)
                            throw new FormatException("Diese Stringformatierung ist nicht erlaubt");

                        tokens.Add(a_strToken.Substring(iBeginOfToken,  i-iBeginOfToken));

                        // Skips the comma that follows the closing parenthesis.
                        i++;
                        break;
                    default:
                        // A plain argument runs to the next comma, or to the end of the token when
                        // no comma is left.
                        int index = a_strToken.IndexOf(',', i);
                        if(index < 0)
                        {
                            tokens.Add(a_strToken.Substring(i));
                            i = a_strToken.Length;
                        }
                        else
                        {
                            tokens.Add(a_strToken.Substring(i, index-i));
                            i = index + 1 ;
                        }
                        break;
                }
            }
 
            // The loop consumes a trailing comma without recording the empty argument after it, so
            // that argument is added here; a, yields a and an empty piece.
            if (a_strToken.EndsWith(","))
                tokens.Add("");
          
            // Every piece, empty ones included, becomes an argument parsed against the language
            // table with the same source.
            parameters.Clear();
            for (int i = 0; i < tokens.Count; ++i)
                parameters.Add(new CFunctionLinkedString(tokens[i], a_LanguageTable, a_source));
        }
        //-----------------------------------
        public
        override
        string ToString()
        {
            string strToken= "";

            int index=0;
            foreach(CFunctionLinkedString param in parameters)
            {
                string paramStr = param.ToString();

                // Quotes are added only for plain invariant strings whose text contains a comma;
                // functions and links are written unquoted.
                bool needQuotes = !param.isFunction && !param.linkedString.isLink && param.linkedString.lstring.isInvariant && paramStr.Contains(",");

                if(needQuotes)
                    strToken += "\"";

                strToken += paramStr;

                if(needQuotes)
                    strToken += "\"";

                index++;
                // Commas are written between arguments only, never after the last one.
                if(index < parameters.Count)
                    strToken+=",";
            }

            return strToken;
        }
        //--------------------------------------------------
        public
        string saveTolken(CLanguageTable a_LanguageTable)
        {
            string strToken= "";

            int index=0;
            foreach(CFunctionLinkedString param in parameters)
            {
                // Same layout as ToString, but each argument contributes its save token, with the
                // same comma quoting that parse expects.
                string paramStr = param.saveTolken(a_LanguageTable);

                bool needQuotes = !param.isFunction && 
                                  !param.linkedString.isLink && 
                                   param.linkedString.lstring.isInvariant && 
                                   paramStr.Contains(",");

                if(needQuotes)
                    strToken += "\"";

                strToken += paramStr;

                if(needQuotes)
                    strToken += "\"";

                index ++;
                if(index < parameters.Count)
                    strToken+=",";
            }

            return strToken;
        }
        //--------------------------------------------------
        public
        override
        bool Equals(object obj)
        {
            if(!(obj is CFunctionParameterList))
                return false;

            CFunctionParameterList otherList = (CFunctionParameterList)obj;

            if(otherList.parameters.Count != this.parameters.Count)
                return false;

            for(int i=0; i < otherList.parameters.Count ; ++i)
            {
                // Arguments must agree in kind at each index; two functions match only if both are
                // empty, or if they share the first id and their first parameter lists compare
                // equal through this method recursively.
                if(otherList.parameters[i].isFunction)
                {
                    if(!this.parameters[i].isFunction)
                        return false;
                    if(otherList.parameters[i].function.isEmpty != this.parameters[i].function.isEmpty)
                        return false;
                    if(!otherList.parameters[i].function.isEmpty)
                    {
                        if(otherList.parameters[i].function.ids[0] != this.parameters[i].function.ids[0])
                            return false;

                        if(!otherList.parameters[i].function.parameterLists[0].Equals(
                            this.parameters[i].function.parameterLists[0]))
                            return false;
                    }
                }
                else
                {
                    // Linked strings must both be links or both be plain strings; links are
                    // compared field by field in compareLinks, plain strings with lstring.Equals.
                    // Stored comments play no part in the comparison.
                    if(otherList.parameters[i].linkedString.isLink != this.parameters[i].linkedString.isLink)
                        return false;

                    if(otherList.parameters[i].linkedString.isLink)
                    {
                        if(!compareLinks(otherList.parameters[i].linkedString.link, this.parameters[i].linkedString.link))
                            return false;
                    }
                    else
                    {
                        if(!otherList.parameters[i].linkedString.lstring.Equals(
                            this.parameters[i].linkedString.lstring))
                           return false;
                    }
                }
            }

            return true;
        }
        public override int GetHashCode()
        {
            return parameters.GetHashCode();
        }
        //--------------------------------------------------
        private
        bool compareLinks(CLink a_l1, CLink a_l2)
        {
            if (a_l1.column != a_l2.column)
                return false;
            if (a_l1.linkedID != a_l2.linkedID)
                return false;
            if (a_l1.negativLink != a_l2.negativLink)
                return false;
            if (a_l1.target != a_l2.target)
                return false;
               
            return true;
        }
        //--------------------------------------------------
        internal
        string toStringWithIDs()
        {
            string strToken= "";

            int index=0;
            foreach(CFunctionLinkedString param in parameters)
            {
                // Same layout as ToString, but each argument contributes its text with IDs.
                string paramStr = param.toStringWithIDs();

                bool needQuotes = !param.isFunction && !param.linkedString.isLink && param.linkedString.lstring.isInvariant && paramStr.Contains(",");

                if(needQuotes)
                    strToken += "\"";

                strToken += paramStr;

                if(needQuotes)
                    strToken += "\"";

                index++;
                if(index < parameters.Count)
                    strToken+=",";
            }

            return strToken;
        }
    }
}
