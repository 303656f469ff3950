/*
 * Adds a search feature to the host through ITV4AddOn. It contributes only two toolbar items, a
 * text box and a button, and no windows or menu items. The constructor links the button to the
 * text item, which wires the button's click and enabled state. setDatabase passes the database on
 * to both items. The remaining hooks do nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SearchAddOn
{
	/// <summary>
	/// This is the add-on main class deriving from the respective interface.
	/// </summary>
	public class CSearchAddOn : ITV4AddOn
	{
		#region Private variables.

		private CSearchAddOnTextToolbarItem m_toolbarTextItem = new CSearchAddOnTextToolbarItem();
		private CSearchAddOnButtonToolbarItem m_toolbarButtonItem = new CSearchAddOnButtonToolbarItem();

		#endregion

		#region Constructor.

        public CSearchAddOn()
	    {
	        // The text item uses this reference when its text box initializes, so it must be set
	        // before the box is shown.
	        m_toolbarTextItem.searchAddOnButton = m_toolbarButtonItem;
	    }
        #endregion

        #region Interface ITV4AddOn.

        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                // A new empty array is returned on each get.
                IAddOnWindow[] arrReturnValue = {  };
                return arrReturnValue;
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                IAddOnMenuItem[] arrReturnValue = {  };
                return arrReturnValue;
            }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
		{
			get
			{
				// Both items report the same toolBarName, so they belong to one toolbar; their
				// order values are 101 and 100.
				IAddOnToolBarItem[] arrReturnValue = { m_toolbarButtonItem, m_toolbarTextItem };
                return arrReturnValue;
			}
		}

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                // This returns null rather than an empty array.
                return null;
            }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
			// The text item takes its remote control, message box provider and title from this
			// database.
			m_toolbarTextItem.setDatabase(a_database);
            m_toolbarButtonItem.setDatabase(a_database);
        }

		public void setOtherSettings( Dictionary<string, string> a_otherSettings )
		{
		}

		public void startAddOn()
		{
		}

		public void startAddOnsCompleted()
		{
		}

		#endregion
		
	}
}
