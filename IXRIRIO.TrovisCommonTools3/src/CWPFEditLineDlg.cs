using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisCommonTools3.EditLineDialog;

namespace IXRIRIO.TrovisCommonTools3
{
	/// <summary>
	/// The line editor as a dialog of its own; OK closes it with DialogResult true.
	/// </summary>
	public class CWPFEditLineDlg : Window
	{
		public CWPFEditLineDlg(IApplicationInfo a_info, string a_strXAxisName, string a_strYAxisName)
		{
			SizeToContent = SizeToContent.WidthAndHeight;
			editLineUserControl.xAxe.axeName = a_strXAxisName;
			editLineUserControl.yAxe.axeName = a_strYAxisName;

			COKButton ctrlOK = new COKButton() { Margin = new Thickness(5), IsDefault = true };
			ctrlOK.Click += (s, e) => DialogResult = true;
			CCancelButton ctrlCancel = new CCancelButton() { Margin = new Thickness(5), IsCancel = true };
			StackPanel ctrlButtons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			ctrlButtons.Children.Add(ctrlOK);
			ctrlButtons.Children.Add(ctrlCancel);

			DockPanel panel = new DockPanel();
			DockPanel.SetDock(ctrlButtons, Dock.Bottom);
			panel.Children.Add(ctrlButtons);
			panel.Children.Add(editLineUserControl);
			Content = panel;
		}

		public CEditLineUserControl editLineUserControl { get; } = new CEditLineUserControl();
	}
}
