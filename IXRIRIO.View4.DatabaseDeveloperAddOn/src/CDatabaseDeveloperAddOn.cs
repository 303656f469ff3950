using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It provides the
    /// three windows for database developers: parameter info, tree info and the developer window.
    /// </summary>
    public class CDatabaseDeveloperAddOn : ITV4AddOn
    {
        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                return new IAddOnWindow[] { m_parameterInfoControl, m_treeInfoControl, m_devInfoControl };
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                return null;
            }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return null;
            }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_parameterInfoControl.setDatabase(a_database);
            m_treeInfoControl.setDatabase(a_database);
            m_devInfoControl.setDatabase(a_database);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }

        private CParameterInfoControl m_parameterInfoControl = new CParameterInfoControl();
        private CTreeInfoControl m_treeInfoControl = new CTreeInfoControl();
        private CDevInfoControl m_devInfoControl = new CDevInfoControl();
    }
}
