using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonTools3.EditLineDialog
{
	/// <summary>
	/// The line editor embedded in the application's view, with its title and OK and Cancel
	/// buttons; Shown is raised each time it becomes visible.
	/// </summary>
	public class CEditLineEmbeddedDialog : UserControl
	{
		private readonly TextBlock m_ctrlTitle = new TextBlock() { FontSize = 14, Margin = new Thickness(5) };

		public event EventHandler OkButtonClicked;
		public event EventHandler CancelButtonClicked;
		public event EventHandler Shown;

		public CEditLineEmbeddedDialog(IApplicationInfo a_info, string a_strXAxisName, string a_strYAxisName, IList<ITreeItem> a_data)
		{
			editLineUserControl.xAxe.axeName = a_strXAxisName;
			editLineUserControl.yAxe.axeName = a_strYAxisName;

			COKButton ctrlOK = new COKButton() { Margin = new Thickness(5) };
			ctrlOK.Click += (s, e) => OkButtonClicked?.Invoke(this, EventArgs.Empty);
			CCancelButton ctrlCancel = new CCancelButton() { Margin = new Thickness(5) };
			ctrlCancel.Click += (s, e) => CancelButtonClicked?.Invoke(this, EventArgs.Empty);
			StackPanel ctrlButtons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			ctrlButtons.Children.Add(ctrlOK);
			ctrlButtons.Children.Add(ctrlCancel);

			DockPanel panel = new DockPanel();
			DockPanel.SetDock(m_ctrlTitle, Dock.Top);
			DockPanel.SetDock(ctrlButtons, Dock.Bottom);
			panel.Children.Add(m_ctrlTitle);
			panel.Children.Add(ctrlButtons);
			panel.Children.Add(editLineUserControl);
			Content = panel;

			IsVisibleChanged += (s, e) =>
			{
				if ((bool)e.NewValue)
					Shown?.Invoke(this, EventArgs.Empty);
			};
		}

		public string title
		{
			get { return m_ctrlTitle.Text; }
			set { m_ctrlTitle.Text = value; }
		}

		public CEditLineUserControl editLineUserControl { get; } = new CEditLineUserControl();
	}
}
