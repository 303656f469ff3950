using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.IGfWPF
{
	/// <summary>
	/// The tool bar of a CIGfWPF. Its x lock fixes the window of the x axes while it is checked.
	/// </summary>
	public class CIGfToolBar : ToolBar
	{
		private readonly CIGfWPF m_hostingIGfWPF;
		private readonly ToggleButton m_xLockButton = new ToggleButton() { Content = "X" };

		public CIGfToolBar(CIGfWPF a_hostingIGfWPF)
		{
			m_hostingIGfWPF = a_hostingIGfWPF;
			m_xLockButton.Checked += (s, e) => setXScrollMode(TAxeScrollMode.Fixed);
			m_xLockButton.Unchecked += (s, e) => setXScrollMode(TAxeScrollMode.__none);
			Items.Add(m_xLockButton);
		}

		public bool isXLockVisible
		{
			get { return m_xLockButton.Visibility == Visibility.Visible; }
			set { m_xLockButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}

		private void setXScrollMode(TAxeScrollMode a_mode)
		{
			foreach (CXAxe axe in m_hostingIGfWPF.XAxes)
				axe.axeScrollMode = a_mode;
		}
	}
}
