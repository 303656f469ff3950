/*
 * WPF window whose content is built from its XAML markup when the constructor runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisE71Functions
{
	/// <summary>
	/// Interaktionslogik für CDistrictHeatingManualLevelDialog.xaml
	/// </summary>
	public partial class CDistrictHeatingManualLevelDialog : Window
	{
		public CDistrictHeatingManualLevelDialog()
		{
			// Named XAML elements stay null until this call returns.
			this.InitializeComponent();
		}
	}
}
