/*
 * Holds a cursor name; ToString returns that name unchanged.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public class CCursor
    {
        public CCursor(String a_strName)
        {
            name = a_strName;
        }

        public String name { get; private set; }

        public override string ToString()
        {
            return name;
        }
    }
}
