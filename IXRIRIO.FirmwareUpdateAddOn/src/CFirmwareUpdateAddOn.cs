using System.Collections.Generic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It puts the
	/// firmware update wizard into the device menu.
	/// </summary>
	public class CFirmwareUpdateAddOn : ITV4AddOn
	{
		private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("FirmwareUpdateAddOnLanguages.xml");
		private CSeparatorMenuItem m_separatorMenuItem = new CSeparatorMenuItem();
		private CFirmwareUpdateMenuItem m_firmwareUpdateMenuItem;

		public CFirmwareUpdateAddOn()
		{
			m_firmwareUpdateMenuItem = new CFirmwareUpdateMenuItem(m_rm);
		}

		public IList<IAddOnWindow> addOnWindows
		{
			get { return null; }
		}

		public IList<IAddOnMenuItem> addOnMenuItems
		{
			get { return new IAddOnMenuItem[] { m_separatorMenuItem, m_firmwareUpdateMenuItem }; }
		}

		public IList<IAddOnToolBarItem> addOnToolBarItems
		{
			get { return null; }
		}

		public IList<IAddOnListViewColumn> addOnListViewColumns
		{
			get { return null; }
		}

		public void setDatabase(IBaseDatabase a_database)
		{
			m_firmwareUpdateMenuItem.setDatabase(a_database);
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
