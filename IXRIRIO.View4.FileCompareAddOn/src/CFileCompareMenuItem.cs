using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.FileCompareAddOn
{
	/// <summary>
	/// Menu entry under the options menu item. It opens the dialog that chooses what to compare.
	/// </summary>
	internal class CFileCompareMenuItem : IAddOnMenuItem
	{
		private MenuItem m_ctrlMenuItem = new MenuItem() { Name = "m_ctrlFileCompareMenuItem", Header = "File compare..." };
		private CFileCompareAddOn m_addOn;

		internal CFileCompareMenuItem(CFileCompareAddOn a_addOn)
		{
			m_addOn = a_addOn;
			m_ctrlMenuItem.Click += m_ctrlMenuItem_Click;
		}

		private void m_ctrlMenuItem_Click(object sender, RoutedEventArgs e)
		{
			CSelectFileCompareActionDialog dlg = new CSelectFileCompareActionDialog();
			dlg.comparer = m_addOn.comparer;
			dlg.Owner = Application.Current.MainWindow;
			dlg.ShowDialog();
		}

		public string parentMenuItemName
		{
			get { return "m_ctrlOptionMenuItem"; }
		}

		public string nextName
		{
			get { return null; }
		}

		public int nextOffset
		{
			get { return 0; }
		}

		public int order
		{
			get { return 4000; }
		}

		public object menuItem
		{
			get { return m_ctrlMenuItem; }
		}
	}
}
