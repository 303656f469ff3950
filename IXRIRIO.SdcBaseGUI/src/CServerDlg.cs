/*
 * Holds a server address and port, checking the port when it is set, and reads and writes the
 * local versus TCP/IP choice through two radio buttons rather than a field.
 */
using System;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using System.Windows.Controls;

namespace IXRIRIO.SdcBaseGUI
{
	/// <summary>
	/// Interaction logic for CServerDlg.xaml
	/// </summary>
	public partial class CServerDlg : Window
	{
		public enum TConnectionMethod
		{
			local,
			tcpip,
		}

		private CWPFLanguageResourceManager m_rm;

		private string m_strServerAddress = "127.0.0.1";
		private Int32 m_nServerPort = 56000;

		/// <summary>
		/// The resource manager must not be null; it is kept so the port setter can fetch its error
		/// text.
		/// </summary>
		public CServerDlg(CWPFLanguageResourceManager a_rm)
		{
			InitializeComponent();

			a_rm.translateControl(this);

			m_rm = a_rm;
			this.Title = m_rm.getString("CServerForm");

			// Setting DataContext to the dialog itself lets XAML bindings reach serverAddress and
			// serverPort directly.
			this.DataContext = this;
		}

        public TConnectionMethod connectionMethod
        {
            get
            {
                // IsChecked is a nullable bool, so an unchecked or indeterminate local button
                // reports tcpip.
                if (m_ctrlLocalRadioButton.IsChecked == true)
                {
                    return CServerDlg.TConnectionMethod.local;
                }
                else
                {
                    return CServerDlg.TConnectionMethod.tcpip;
                }
            }
            set
            {
                // Any value other than the two enum members leaves both buttons unchanged.
                switch (value)
                {
                    case CServerDlg.TConnectionMethod.local:
                        m_ctrlLocalRadioButton.IsChecked = true;
                        break;
                    case CServerDlg.TConnectionMethod.tcpip:
                        m_ctrlTCPIPRadioButton.IsChecked = true;
                        break;
                }
            }
        }

		public String serverAddress
		{
			get { return m_strServerAddress; }
			set { m_strServerAddress = value; }
		}

        public Int32 serverPort
		{
			get { return m_nServerPort; }
			set
			{
				// Only ports 1 through 65535 are accepted; 0 or 65536, for example, throws with
				// the localized message and keeps the previous port.
				if (value <= 0)
				{
                    throw new Exception(m_rm.getString("strPortError"));
				}
				if (value >= 65536)
				{
					throw new Exception(m_rm.getString("strPortError"));
				}
                m_nServerPort = value;
			}
		}

	}
}
