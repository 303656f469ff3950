/*
 * Keeps a list of parameter links and finds one by its name and group together.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    public class CBaseObjectParameterTable : IBaseObjectParameterTable
    {
        public CBaseObjectParameterTable()
        {
            // Created empty, so links can be added right away.
            links = new List<IBaseObjectParameterLink>();
        }

        #region IBaseObjectParameterTable Members
        public IList<IBaseObjectParameterLink> links
        {
            get;
            private set;
        }

        public IBaseObjectParameterLink getLink(string a_strName, string a_strGroup)
        {
            // First throws InvalidOperationException when no link matches both group and name;
            // with duplicates the earliest one in the list wins.
            return links.First<IBaseObjectParameterLink>(bopl =>
            {
                return bopl.groupName == a_strGroup && bopl.name == a_strName;
            });
        }
        #endregion
    }
}
