/*
 * Keeps a directory entry's four access flags (open, read, write, individual) and converts them to
 * and from a letter token such as "ORW". Parsing looks for each letter anywhere in the token, and
 * ToString writes the letters back in the fixed order O, R, W, I.
 */
using System;

namespace IXRIRIO.TroDatabase
{
    public class CDirectoryState : CTroDBObject
    {
        public override CTroDatabase database
        {
            get
            {
                // Goes from entry to table to database.
                return parent.parent.parent;
            }
        }
        public CDirectoryState(CDirectoryEntry a_parent)
        {
            parent = a_parent;
        }
        public CDirectoryState(CDirectoryEntry a_parent, CDirectoryState a_StateToCopy)
        {
            parent = a_parent;
            open = a_StateToCopy.open;
            read = a_StateToCopy.read;
            m_bWrite = a_StateToCopy.m_bWrite;
            individual = a_StateToCopy.individual;
        }

        /// <summary>
        /// Case-sensitive and order-free: "WRO" sets open, read and write and leaves individual
        /// false. An E or X anywhere throws, and other letters are ignored.
        /// </summary>
        public CDirectoryState(CDirectoryEntry a_parent, string a_strToken)
        {
            parent = a_parent;
            open = a_strToken.IndexOf("O") >= 0;
            read = a_strToken.IndexOf("R") >= 0;
            m_bWrite = a_strToken.IndexOf("W") >= 0;
            if (a_strToken.IndexOf("E") >= 0 || a_strToken.IndexOf("X") >= 0)
            {
                throw new Exception("Executeflag bei Directory Eintrag");
            }
            individual = a_strToken.IndexOf("I") >= 0;
        }

        public CDirectoryEntry parent { get; set; }

        public bool open { get; set; }

        public bool read { get; set; }

        private bool m_bWrite;
        public bool write
        {
            get
            {
                return m_bWrite;
            }
            set
            {
                m_bWrite = value;
            }
        }

        public bool individual { get; set; }

        public override string ToString()
        {
            // Because the order is fixed, a state parsed from "WRO" prints as "ORW"; with every
            // flag false the result is an empty string.
            string strRet = "";
            if (open) strRet += "O";
            if (read) strRet += "R";
            if (m_bWrite) strRet += "W";
            if (individual) strRet += "I";
            return strRet;
        }
    }
}
