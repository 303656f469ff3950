/*
 * Describes one function of a function table: its id, name, file name, call_DEV text and parameter
 * list. Both constructors create the parameter list against the database reached through the
 * table. The copy constructor then has copyFrom replace that list with a separate copy of the
 * source's list, while the strings are assigned directly.
 */
namespace IXRIRIO.TroDatabase
{
    public class CFunction : CTroDBObject
    {
        public override CTroDatabase database
        {
            get
            {
                // Function table, then its parent, then the database; the constructors use the
                // same chain for the parameter list.
                return parent.parent.parent;
            }
        }
        public int id { get; set; } = -1;

        public string name { get; set; } = "";
        private string m_strCall_DEV = "";
        public string fileName { get; set; } = "";

        public CFunction(CFunctionTable a_parent)
        {
            parent = a_parent;
            parameterList = new CFunctionParameterList(a_parent.parent.parent);
        }

        public CFunction(CFunctionTable a_parent, CFunction a_ToCopy)
        {
            parent = a_parent;
            parameterList = new CFunctionParameterList(a_parent.parent.parent);
            copyFrom(a_ToCopy);
        }

        public void copyFrom(CFunction a_ToCopy)
        {
            this.id = a_ToCopy.id;
            this.name = a_ToCopy.name;
            this.fileName = a_ToCopy.fileName;
            this.parameterList = new CFunctionParameterList(a_ToCopy.parameterList);
            this.m_strCall_DEV = a_ToCopy.m_strCall_DEV;
        }

        public CFunctionTable parent { get; set; }

        public CFunctionParameterList parameterList { get; set; }

        public string call_DEV
        {
            get
            {
                return m_strCall_DEV;
            }
            set
            {
                m_strCall_DEV = value;
            }
        }
    }
}
