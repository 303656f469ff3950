/*
 * Read-only record tying an ID, a name and a group name to the parameter table that owns it; the
 * constructor sets every value, and the private setters keep code outside the class from changing
 * them.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    public class CBaseObjectParameterLink: IBaseObjectParameterLink
    {
        public CBaseObjectParameterLink(int a_nID, string a_strName, string a_strGroupName, IBaseObjectParameterTable a_parent)
        {
            id = a_nID;
            name = a_strName;
            groupName = a_strGroupName;
            parent = a_parent;
        }

        #region IBaseObjectParameterLink Members

        public int id
        {
            get;
            private set;
        }

        public string name
        {
            get;
            private set;
        }

        public string groupName
        {
            get;
            private set;
        }

        public IBaseObjectParameterTable parent
        {
            get;
            private set;
        }

        #endregion
    }
}
