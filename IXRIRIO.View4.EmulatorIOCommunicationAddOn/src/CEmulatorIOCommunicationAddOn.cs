using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
	/// <summary>
	/// This class implements the <see cref="IXRIRIO.TV4Interfaces.ITV4AddOn"/> interface. It provides the
	/// window that connects to emulator IO servers and shows their IOs as parameters.
	/// </summary>
	public class CEmulatorIOCommunicationAddOn : ITV4AddOn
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

		/// <summary>
		/// The window reads "ParameterStartID" from these settings when the add-on starts.
		/// </summary>
		public void setOtherSettings(Dictionary<string, string> a_otherSettings)
		{
			m_window.otherSettings = a_otherSettings;
		}

		public void startAddOn()
		{
			m_window.startAddOn();
		}

		public void startAddOnsCompleted()
		{
		}

		private CEmulatorIOCommunicationAddOnWindow m_window = new CEmulatorIOCommunicationAddOnWindow();
	}
}
