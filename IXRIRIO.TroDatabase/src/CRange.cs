/*
 * Describes the allowed values of a parameter, in one of two forms chosen by the parameter's
 * class. For the STRING and ACTION classes it is a set of permitted characters, kept sorted and
 * free of duplicates, or the marker %UTF%. For other classes it is a begin..end pair of
 * function-linked strings, or a single expression when isCompleteFunction is set. parse turns
 * stored text into this state, and ToString and saveTolken write it back, compressing runs of
 * characters into a..z form. The class test reads parent.Class, so parent must be set before
 * parse, isString or the copy constructor's branch runs.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
    public class CRange : CTroDBObject
    {
        #region ITroDBObject Methods

        /// <summary>
        /// The database is four levels above the parameter, the same object used to build the empty
        /// begin and end strings.
        /// </summary>
        public override CTroDatabase database
        {
            get
            {
                return parent.parent.parent.parent;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The character set is only used when the range belongs to a string class.
        /// </summary>
        private List<char> m_Chars = new List<char>();

        public enum StringType
        {
            ASCII,
            UTF
        }

        private CRange.StringType m_stringType;

        #endregion

        #region Constructor / CopyConstructor

        /// <summary>
        /// A new range is ASCII with empty begin and end strings and is marked complete, so
        /// ToString returns the begin string alone.
        /// </summary>
        public CRange(IParameter a_parent)
        {
            parent = a_parent;
            beginString = new CFunctionLinkedString(a_parent.parent.parent.parent, lstring.Source.ParameterRange);
            endString = new CFunctionLinkedString(a_parent.parent.parent.parent, lstring.Source.ParameterRange);
            isCompleteFunction = true;
            m_stringType = StringType.ASCII;
        }

        /// <summary>
        /// parent is assigned first because isString reads the parent's class. The string branch
        /// copies the characters one by one and creates fresh empty begin and end strings; the
        /// other branch copies begin and end and leaves the character list empty.
        /// </summary>
        public CRange(IParameter a_parent, CRange a_RangeToCopy)
        {
            parent = a_parent;
            if (isString)
            {
                foreach (var stringChar in a_RangeToCopy.m_Chars)
                {
                    m_Chars.Add(stringChar);
                }
                beginString = new CFunctionLinkedString(a_parent.parent.parent.parent, lstring.Source.ParameterRange);
                endString = new CFunctionLinkedString(a_parent.parent.parent.parent, lstring.Source.ParameterRange);
                m_stringType = a_RangeToCopy.m_stringType;

            }
            else
            {
                beginString = new CFunctionLinkedString(a_RangeToCopy.beginString);
                endString = new CFunctionLinkedString(a_RangeToCopy.endString);
                isCompleteFunction = a_RangeToCopy.isCompleteFunction;
            }
        }

        #endregion

        #region CopyConstructor Helper Methods

        /// <summary>
        /// The class is read through the parent on every access, so changing the parent's class
        /// changes which branch parse, ToString and saveTolken take.
        /// </summary>
        private CClass.CLASSES type
        {
            get { return parent.Class.classtype; }
        }

        public IParameter parent
        {
            get;
            set;
        }


        public void parse(string a_strValue, CLanguageTable a_LanguageTable)
        {
            // Empty input resets the range: string ranges clear their characters and go back to
            // ASCII, and other ranges get empty begin and end strings marked complete.
            if (a_strValue == "")
            {
                if (isString)
                {
                    m_Chars.Clear();
                    m_stringType = StringType.ASCII;
                    return;
                }
                beginString = new CFunctionLinkedString(parent.parent.parent.parent, lstring.Source.ParameterRange);
                endString = new CFunctionLinkedString(parent.parent.parent.parent, lstring.Source.ParameterRange);
                isCompleteFunction = true;
                return;
            }
            isCompleteFunction = false;

            if (isString)
            {
                m_Chars.Clear();
                // Only the exact text %UTF% selects UTF, which leaves the character list empty.
                if (a_strValue == "%UTF%")
                {
                    m_stringType = StringType.UTF;
                    return;
                }
                m_stringType = StringType.ASCII;
                int i = 0;
                while (i < a_strValue.Length)
                {
                    // A ".." counts only when a character follows it. For "a..c", at i=1 the test
                    // 1<2 holds, so b and c are added after the a already stored, and i jumps to
                    // 4. In "a.." the dots are taken as literal characters.
                    if (i < a_strValue.Length - 2
                        && a_strValue.Substring(i, 2) == "..")
                    {
                        if (i == 0)
                        {
                            throw new Exception("Range hat eine ungültige Angabe. Darf nicht mit .. Anfangen.");
                        }
                        char cFrom = a_strValue[i - 1];
                        char cTo = a_strValue[i + 2];
                        // Equal endpoints are allowed: "a..a" adds nothing beyond the a already
                        // stored.
                        if (cFrom > cTo)
                        {
                            throw new Exception("Range läuft rückwärts.");
                        }
                        for (char c = (char)(cFrom + 1); c <= cTo; c++)
                        {
                            m_Chars.Add(c);
                        }
                        i = i + 3;
                    }
                    else
                    {
                        char c = a_strValue[i];
                        i++;
                        m_Chars.Add(c);
                    }
                }

                // sort
                m_Chars.Sort();
                // remove double Entry
                for (int u = 1; u < m_Chars.Count; u++)
                {
                    // After sorting, each duplicate is removed and u steps back, so the same
                    // position is checked again: "aab" becomes a, b.
                    if (m_Chars[u] == m_Chars[u - 1])
                    {
                        m_Chars.RemoveAt(u);
                        u--;
                    }
                }
            }
            else
            {
                // Only VALUE ranges are split into begin..end. Other classes keep the whole text
                // as one expression.
                if (type == CClass.CLASSES.VALUE)
                {
                    if (a_strValue.Length == 0)
                    {
                        beginString = new CFunctionLinkedString(parent.parent.parent.parent, lstring.Source.ParameterRange);
                        endString = new CFunctionLinkedString(parent.parent.parent.parent, lstring.Source.ParameterRange);
                        return;
                    }
                    // The split index is the first ".." outside parentheses, or -1 when there is
                    // none.
                    int nSplitIndex = getRangeSplit(a_strValue);
                    if (nSplitIndex < 0)
                    {
                        // With no top-level "..", the whole text is one expression held in
                        // beginString and marked complete.
                        isCompleteFunction = true;
                        beginString = new CFunctionLinkedString(a_strValue, a_LanguageTable, lstring.Source.ParameterRange);
                        endString = new CFunctionLinkedString(parent.parent.parent.parent, lstring.Source.ParameterRange);
                        // A single value that is plain invariant text, neither a function nor a
                        // link, is dropped, leaving beginString empty while the range stays marked
                        // complete.
                        if (!beginString.isFunction && !beginString.linkedString.isLink && beginString.linkedString.lstring.isInvariant)
                        {
                            beginString = new CFunctionLinkedString(parent.parent.parent.parent, lstring.Source.ParameterRange);
                        }
                    }
                    else
                    {
                        // The text is split around the two dots: "1..10" gives a begin of "1" and
                        // an end of "10".
                        beginString = new CFunctionLinkedString(a_strValue.Substring(0, nSplitIndex), a_LanguageTable, lstring.Source.ParameterRange);
                        endString = new CFunctionLinkedString(a_strValue.Substring(nSplitIndex + 2), a_LanguageTable, lstring.Source.ParameterRange);
                    }
                }
                else
                {
                    // Other classes store the whole text in beginString; endString keeps whatever
                    // value it held before.
                    isCompleteFunction = true;
                    beginString = new CFunctionLinkedString(a_strValue, a_LanguageTable, lstring.Source.ParameterRange);
                }
            }
        }

        /// <summary>
        /// Parentheses are tracked by depth so that dots inside a function call do not split the
        /// range: "f(1..2)..5" returns 7, which gives a begin of "f(1..2)" and an end of "5". The
        /// loop stops one character before the end, so reading i+1 stays in range.
        /// </summary>
        private static int getRangeSplit(string a_strValue)
        {
            int nSplitIndex = -1;
            int nBraceCounter = 0;
            for (int i = 0; i < a_strValue.Length - 1; i++)
            {
                if (a_strValue[i] == '(')
                {
                    nBraceCounter++;
                }
                if (a_strValue[i] == ')')
                {
                    nBraceCounter--;
                }
                if (a_strValue[i] == '.' && a_strValue[i + 1] == '.')
                {
                    if (nBraceCounter == 0)
                    {
                        nSplitIndex = i;
                        break;
                    }
                }
            }
            return nSplitIndex;
        }

        #endregion

        #region Load / Save

        /// <summary>
        /// String ranges are written as runs: a,b,c,e becomes "a..ce", and a,b,d becomes "abd"
        /// because a two-character run in the middle is written out. A run that ends the list
        /// always gets "..", so a,b becomes "a..b"; both forms parse back to the same set.
        /// </summary>
        public override string ToString()
        {
            string strValue = "";
            if (isString)
            {
                if (m_stringType == StringType.UTF)
                {
                    return ("%UTF%");
                }
                bool restart = true;
                int nRangeFrom = -1;
                int i = 0;
                while (i < m_Chars.Count)
                {
                    var current = m_Chars[i];
                    if (restart)
                    {
                        strValue += current;
                        nRangeFrom = i;
                        restart = false;
                        i++;
                    }
                    else
                    {
                        var prev = m_Chars[i - 1];
                        if (current == prev + 1
                            && i < m_Chars.Count)
                        {
                            i++;
                            if (i == m_Chars.Count)
                            {
                                strValue += ".." + current;
                                break;
                            }
                            continue;
                        }
                        // More than two places past the run's start means the run covers at least
                        // three characters, so it is closed with ".." and its last character.
                        if (i > (nRangeFrom + 2))
                        {
                            strValue += ".." + prev;
                        }
                        else
                        {
                            if (i > (nRangeFrom + 1))
                            {
                                strValue += prev;
                            }
                        }
                        // i is not advanced, so the character that broke the run starts the next
                        // run on the next pass.
                        restart = true;
                    }
                }
            }
            else
            {
                // Non-string ranges use the plain text of the function-linked strings; saveTolken
                // serialises them through the language table instead.
                if (isCompleteFunction)
                {
                    return beginString.ToString();
                }
                strValue = beginString + ".." + endString;
            }
            return strValue;
        }

        public bool isString
        {
            get
            {
                return type == CClass.CLASSES.STRING
                    || type == CClass.CLASSES.ACTION;
            }
        }

        public bool isCompleteFunction
        {
            get;
            set;
        }

        public CFunctionLinkedString beginString
        {
            get;
            set;
        }

        public CFunctionLinkedString endString
        {
            get;
            set;
        }

        public CRange.StringType stringType
        {
            get
            {
                return m_stringType;
            }
            set
            {
                m_stringType = value;
            }
        }

        /// <summary>
        /// String ranges have no language-dependent parts, so their saved form is the ToString
        /// output. Other ranges save each side through the language table and join them with "..",
        /// the form that getRangeSplit splits again in parse.
        /// </summary>
        public string saveTolken(CLanguageTable a_LanguageTable)
        {
            if (isString)
            {
                return this.ToString();
            }
            if (isCompleteFunction)
            {
                return beginString.saveTolken(a_LanguageTable);
            }

            return beginString.saveTolken(a_LanguageTable) + ".." + endString.saveTolken(a_LanguageTable);
        }

        #endregion
    }
}
