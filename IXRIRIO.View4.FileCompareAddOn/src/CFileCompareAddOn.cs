using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.FileCompareAddOn
{
	/// <summary>
	/// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. Its menu item
	/// compares .tro files, and its list view column shows the values of the compared files.
	/// </summary>
	public class CFileCompareAddOn : ITV4AddOn
	{
		private CFileCompareMenuItem m_menuItem;

		public CFileCompareAddOn()
		{
			m_menuItem = new CFileCompareMenuItem(this);
		}

		internal CTroFileComparer comparer { get; private set; }

		public IList<IAddOnWindow> addOnWindows
		{
			get
			{
				return null;
			}
		}

		public IList<IAddOnMenuItem> addOnMenuItems
		{
			get
			{
				return new IAddOnMenuItem[] { m_menuItem };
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
				return new IAddOnListViewColumn[] { comparer };
			}
		}

		public void setDatabase(IBaseDatabase a_database)
		{
			comparer = new CTroFileComparer(a_database);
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
	}
}
