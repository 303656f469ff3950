using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It provides the
	/// window that tests listed parameters against the device.
	/// </summary>
	public class CTestDeviceAddOn : ITV4AddOn
	{
		public IList<IAddOnWindow> addOnWindows
		{
			get
			{
				return new IAddOnWindow[] { m_window };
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
			m_window.setDatabase(a_database);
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

		private CTestDeviceWindow m_window = new CTestDeviceWindow();
	}
}
