using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	/// <summary>
	/// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It provides a tree-view component.
	/// </summary>
	public class CCommonTreeAddOn : ITV4AddOn
	{
        public CCommonTreeAddOn() : this(new CCommonTreeControl())
        {
        }

        /// <summary>
        /// For an add-on that shows another tree in the same way (the user tree).
        /// </summary>
        protected CCommonTreeAddOn(CCommonBaseTreeControl a_treeControl)
        {
            m_treeControl = a_treeControl;
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.addOnWindows"/>
        /// </summary>
        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                // Each read builds a new one-element array, but it always wraps the same control
                // instance, so every caller gets the one panel.
                return new IAddOnWindow[] {m_treeControl};
            }
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.addOnMenuItems"/>
        /// </summary>
        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // This add-on contributes no menu items; null is returned rather than an empty
                // list.
                return null;
            }
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.addOnToolBarItems"/>
        /// </summary>
        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.addOnListViewColumns"/>
        /// </summary>
        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.setDatabase"/>
        /// </summary>
        public void setDatabase(IBaseDatabase a_database)
        {
            // The control subscribes to the flash event while it receives the database, so no
            // highlight requests are handled before this call.
            m_treeControl.setDatabase(a_database);
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.setOtherSettings"/>
        /// </summary>
        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.startAddOn"/>
        /// </summary>
        public void startAddOn()
        {
        }

        /// <summary>
        /// see <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn.startAddOnsCompleted"/>
        /// </summary>
        public void startAddOnsCompleted()
        { }

	    /// <summary>
	    /// Created together with the add-on, so the window list has a control even before
	    /// setDatabase is called.
	    /// </summary>
	    private CCommonBaseTreeControl m_treeControl;
	}

}
