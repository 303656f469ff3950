/*
 * Represents one row of an object-parameter table: an id, free-text attributes and a reference to
 * the parameter table whose parameters the row applies to. Entries order by id and reach the
 * database through three parent levels.
 */
using System;

namespace IXRIRIO.TroDatabase
{
    public class CObjectParameterEntry : CTroDBObject, IComparable
    {
        public CObjectParameterEntry(int a_nID, CObjectParameterTable a_parent)
        {
            id = a_nID;
            parent = a_parent;
            name = "";
            classIdentifier = "";
            groupName = "";
            aspects = "";
        }

        public override CTroDatabase database
        {
            get { return parent.parent.parent; }
        }

        public int id
        {
            get;
            private set;
        }

        public string name
        {
            get;
            set;
        }

        public string classIdentifier
        {
            get;
            set;
        }

        public string className
        {
            get
            {
                // Requires _PARAMETER to be set and its name to have at least ten characters; e.g.
                // "_PARAMETER_LAMP_" becomes "_LAMP_", then "LAMP", then "CLAMP".
                string a = _PARAMETER.name.Substring(10);
                a = a.Trim('_');
                return ("C" + a);
            }
        }

        public string groupName
        {
            get;
            set;
        }

        public CParameterTable _PARAMETER
        {
            get;
            set;
        }

        public string aspects
        {
            get;
            set;
        }

        public CObjectParameterTable parent
        {
            get;
            private set;
        }

        public int CompareTo(object obj)
        {
            // obj must be a CObjectParameterEntry; ids compare as signed ints.
            return id.CompareTo(((CObjectParameterEntry)obj).id);
        }
    }
}
