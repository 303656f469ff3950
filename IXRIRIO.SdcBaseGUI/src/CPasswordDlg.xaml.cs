using System;
using System.Windows;

namespace IXRIRIO.SdcBaseGUI
{
	/// <summary>
	/// Asks for the password that the server requests; OK hands it back through password.
	/// </summary>
	public partial class CPasswordDlg : Window
	{
		public CPasswordDlg()
		{
			InitializeComponent();
		}

		public String password
		{
			get { return m_ctrlPasswordBox.Password; }
		}
	}
}
