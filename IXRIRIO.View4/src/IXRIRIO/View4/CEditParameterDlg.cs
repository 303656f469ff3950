using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The main window's edit of a parameter, which the kernel's edit delegates call: a value or a
	/// text is typed into a text box, a combo's choice is picked from its list. OK sets the
	/// parameter's processed value and gives an OK result; Cancel leaves it and gives Abort (the
	/// kernel then puts back a value it applied before). A toggle combo goes to its next choice
	/// without a dialog.
	/// </summary>
	class CEditParameterDlg : Window
	{
		private readonly TextBox m_ctrlValueTextBox;
		private readonly ListBox m_ctrlChoicesListBox;

		private CEditParameterDlg(string a_strName, string a_strValue, string a_strRange, string[] a_strChoices)
		{
			Title = a_strName;
			MinWidth = 250;
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
			buttons.Children.Add(new COKButton() { Margin = new Thickness(0, 0, 4, 0) });
			buttons.Children.Add(new CCancelButton());

			StackPanel panel = new StackPanel() { Margin = new Thickness(10) };
			panel.Children.Add(new TextBlock() { Text = a_strName });
			if (a_strChoices == null)
			{
				m_ctrlValueTextBox = new TextBox() { Text = a_strValue, Margin = new Thickness(0, 4, 0, 0) };
				panel.Children.Add(m_ctrlValueTextBox);
				if (!string.IsNullOrEmpty(a_strRange))
				{
					panel.Children.Add(new TextBlock() { Text = a_strRange });
				}
				Loaded += (s, e) => { m_ctrlValueTextBox.Focus(); m_ctrlValueTextBox.SelectAll(); };
			}
			else
			{
				m_ctrlChoicesListBox = new ListBox() { ItemsSource = a_strChoices, SelectedItem = a_strValue, MaxHeight = 300, Margin = new Thickness(0, 4, 0, 0) };
				m_ctrlChoicesListBox.MouseDoubleClick += (s, e) => { if (m_ctrlChoicesListBox.SelectedItem != null) DialogResult = true; };
				panel.Children.Add(m_ctrlChoicesListBox);
				Loaded += (s, e) => m_ctrlChoicesListBox.Focus();
			}
			panel.Children.Add(buttons);
			Content = panel;
		}

		/// <summary>
		/// What was entered or picked.
		/// </summary>
		private string value
		{
			get { return m_ctrlValueTextBox != null ? m_ctrlValueTextBox.Text : m_ctrlChoicesListBox.SelectedItem as string; }
		}

		/// <summary>
		/// The edit of a value or text parameter (also the element of an array that the node shows);
		/// a value shows its range and unit below.
		/// </summary>
		public static IEditActionResult edit(Window a_owner, IBaseParameter a_parameter, IBaseTreeNode a_treeNode)
		{
			IBaseParameter parameter = item(a_parameter, a_treeNode);
			IBaseValueParameter valueParameter = parameter as IBaseValueParameter;
			return edit(a_owner, parameter, valueParameter == null ? null : valueParameter.getProcessedRangeString(true), null);
		}

		/// <summary>
		/// The edit of a combo parameter: its choices are the names of its table's rows within its
		/// range.
		/// </summary>
		public static IEditActionResult editCombo(Window a_owner, IBaseComboParameter a_parameter, IBaseTreeNode a_treeNode)
		{
			IBaseComboParameter parameter = (IBaseComboParameter)item(a_parameter, a_treeNode);
			IBaseUserTable table = parameter.getLinkedTable();
			string[] strChoices = table == null ? new string[0] : table.getCurrentNameColumn(parameter.id, parameter.getValueColumn(), parameter.getNameColumn(), parameter.rangeString);
			if (parameter.isToggle && strChoices.Length > 0)
			{
				parameter.setProcessed(strChoices[(Array.IndexOf(strChoices, parameter.getProcessed()) + 1) % strChoices.Length]);
				return (CSimpleEditActionResult)true;
			}
			return edit(a_owner, parameter, null, strChoices);
		}

		private static IBaseParameter item(IBaseParameter a_parameter, IBaseTreeNode a_treeNode)
		{
			return a_treeNode != null && a_treeNode.treeItemParameter != null ? a_treeNode.treeItemParameter : a_parameter;
		}

		/// <summary>
		/// The dialog runs on the window's thread, the value is set on the kernel's (the same one
		/// when the window hands the kernel its invoke object).
		/// </summary>
		private static IEditActionResult edit(Window a_owner, IBaseParameter a_parameter, string a_strRange, string[] a_strChoices)
		{
			string strName = a_parameter.name;
			string strValue = a_parameter.getProcessed();
			string strNewValue = a_owner.Dispatcher.Invoke(() =>
			{
				CEditParameterDlg dlg = new CEditParameterDlg(strName, strValue, a_strRange, a_strChoices) { Owner = a_owner };
				return dlg.ShowDialog() == true ? dlg.value : null;
			});
			if (strNewValue == null)
			{
				return (CSimpleEditActionResult)false;
			}
			a_parameter.setProcessed(strNewValue);
			return (CSimpleEditActionResult)true;
		}
	}
}
