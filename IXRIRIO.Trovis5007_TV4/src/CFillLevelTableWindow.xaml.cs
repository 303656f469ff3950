using Microsoft.Win32;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5007_TV4
{
	/// <summary>
	/// Table with container type based fill level information.
	/// </summary>
	/// <remarks>
	/// The table shows the volume for a defined fill level information. Based on the reference fill level,
	/// information about the differential pressure and possible output values are added.
	/// </remarks>
	public partial class CFillLevelTableWindow : Window
	{
		#region Public Data Members

		/// <summary>
		/// Indexed by the integer value of the medium's unit enum, so the order here must match
		/// that enum's order.
		/// </summary>
		internal readonly string[] UNITS = { "%", "kg", "Nm³", "L", "ft³", "lbs" };

		#endregion

		#region Public Class Attributes

		/// <summary>
		/// One displayed or saved row of the fill level table; all values are stored unformatted
		/// and formatted only by the bindings or the save routine.
		/// </summary>
		public class CFillLevelDataRow
		{
			#region Public Attributes

			public string itemID { get; set; }

			public double height { get; set; }

			public double capacity { get; set; }

			public double fillingCapacity { get; set; }

			public double dp100 { get; set; }

			public double current { get; set; }

			#endregion
		}

		#endregion

		#region Public Properties

		public double containerHs { get; set; }

		#endregion

		#region Public Class Methods

		/// <summary>
		/// Translation runs after InitializeComponent so the named controls exist; DataContext is
		/// the window itself so the ListView binds to fillLevelDataList.
		/// </summary>
		internal CFillLevelTableWindow(CContainer a_container, CMedium a_medium, CContainerSystem a_containerSystem, IXRIRIO.StandardTrovis5007_TV4.Characteristics.CCharacteristic a_characteristic, double a_fReferenceHeight)
		{
			this.InitializeComponent();
			this.Icon = Application.Current.MainWindow.Icon;
			CStaticLanguage.rm.translateControl(this);

			this.DataContext = this;

			this.m_container = a_container;
			this.m_medium = a_medium;
			this.m_containerSystem = a_containerSystem;
			this.m_characteristic = a_characteristic;
			this.containerHs = 0;

			this.referenceHeight = a_fReferenceHeight;
		}

		#endregion

		#region Private Event Handler

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The filling capacity header is built at load time because its unit suffix depends on
			// the medium and is not in the translated resources.
			this.m_ctrlDataTableFillingCapacityGridViewColumnHeader.Content =
				CMediaResources.languageStrings[
					"strDataTableFillingCapacityGridViewColumnHeader"]
				+ " [" + UNITS[(int)m_medium.unit] + ']';

			this.loadVolumeFromHeight();
		}

		private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.DefaultExt = ".txt";
			dlg.FileName = CMediaResources.languageStrings["strFillLevelTableFile"];
			dlg.Filter = CMediaResources.languageStrings["strFillLevelTableFilters"];

			// Show save file dialog box
			Nullable<bool> result = dlg.ShowDialog();

			// Process save file dialog box results
			if (result == true)
			{
				// Save document
				using (StreamWriter output = File.CreateText(dlg.FileName))
				{
					string line;

					// header to adjust considering the 0%,MCN case. Can also be SCN case.
					if (fillLevelDataList.Count == m_characteristic.gridPointCount)
						line = CMediaResources.languageStrings["m_ctrlDataTableIDGridViewColumnHeader.Content.Text"];
					else
						line = "%";
					line += ";" + CMediaResources.languageStrings["m_ctrlDataTableHeightGridViewColumnHeader.Content.Text"];
					line += ";" + CMediaResources.languageStrings["m_ctrlDataTableCapacityGridViewColumnHeader.Content.Text"];
					line += ";" + CMediaResources.languageStrings["strDataTableFillingCapacityGridViewColumnHeader"] 
						+ " [" + m_medium.unit.ToString() + "]";
					line += ";" + CMediaResources.languageStrings["m_ctrlDataTableDP100GridViewColumnHeader.Content.Text"];
					line += ";" + CMediaResources.languageStrings["m_ctrlDataTableCurrentGridViewColumnHeader.Content.Text"];
					output.WriteLine(line);

					foreach (var row in fillLevelDataList)
					{
						// Values are formatted with the current culture and separated by
						// semicolons, so a comma decimal separator does not clash with the field
						// separator.
						line = row.itemID;
						line += ";" + row.height.ToString("0.000");
						line += ";" + row.capacity.ToString("0.000");
						line += ";" + row.fillingCapacity.ToString("0.000");
						line += ";" + row.dp100.ToString("0.");
						line += ";" + row.current.ToString("0.00");
						output.WriteLine(line);
					}
				}
			}
		}

		private void m_ctrlVolumeFromHeight_Click(object sender, RoutedEventArgs e)
		{
			m_ctrlDataTableIDGridViewColumnHeader.Content = CMediaResources.languageStrings["m_ctrlDataTableIDGridViewColumnHeader.Content.Text"];
			this.loadVolumeFromHeight();
		}

		private void m_ctrlPercentOfHeight_Click(object sender, RoutedEventArgs e)
		{
			m_ctrlDataTableIDGridViewColumnHeader.Content = "%(h)";
			this.loadPercentOfHeight();
		}

		private void m_ctrlPercentOfVolume_Click(object sender, RoutedEventArgs e)
		{
			m_ctrlDataTableIDGridViewColumnHeader.Content = "%(V)";
			this.loadPercentOfVolume();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Loads the percent of reference height.
		/// </summary>
		private void loadPercentOfHeight()
		{
			// selected fill level
			double fillLevel = 0;

			fillLevelDataList.Clear();

			// The return value is discarded; the call appears to be kept for its effect on the
			// container before the loop.
			this.m_container.getVolumeForLevel(this.referenceHeight);

			// Ten rows, 10% to 100% of the last grid point's level; e.g. a last level of 4 m gives
			// 0.4, 0.8 … 4.0 m.
			for (int idx = 10; idx <= 100; idx = idx + 10)
			{
				// The last grid point is taken as the full height, so gridPointCount must be at
				// least one.
				fillLevel = m_characteristic.gridPoints[m_characteristic.gridPointCount - 1].level * idx / 100;
				this.addItem(idx.ToString(), fillLevel, m_container.getVolumeForLevel(fillLevel));
			}
		}

		/// <summary>
		/// Loads the percent of reference volume.
		/// </summary>
		private void loadPercentOfVolume()
		{
			// selected volume percentage
			double volumePercent = 0;

			double volume;

			fillLevelDataList.Clear();

			this.m_container.getVolumeForLevel(this.referenceHeight);

			// base volume
			volume = m_characteristic.gridPoints[m_characteristic.gridPointCount - 1].volume;

			// Same ten steps as for height, but on the last grid point's volume, with the level
			// looked up from each volume.
			for (int idx = 10; idx <= 100; idx = idx + 10)
			{
				volumePercent = volume * idx / 100;
				this.addItem(idx.ToString(), this.m_container.getLevelForVolume(volumePercent), volumePercent);
			}
		}

		/// <summary>
		/// Loads the volume from reference height.
		/// </summary>
		private void loadVolumeFromHeight()
		{
			fillLevelDataList.Clear();
			double volume = m_container.getVolumeForLevel(this.referenceHeight);

			// to remove the double conversion in the addItem
			volume = volume * this.m_medium.shrinkFactor * this.m_medium.shrinkFactor * this.m_medium.shrinkFactor;

			for (int i = 0; i < this.m_characteristic.gridPointCount; i++)
			{
				string id = (i + 1).ToString();

				// The last grid point is always labelled MCN, even when it also equals the
				// reference height.
				if (i == m_characteristic.gridPointCount - 1)
					id += " (MCN)";
				else if (m_characteristic.gridPoints[i].level == referenceHeight)
					id += " (SCN)";
				// Outside Disk mode an extra SCN row is inserted before the first grid point above
				// the reference height, so it appears in level order; an exact match is labelled
				// on the grid point instead.
				if (m_containerSystem.nominalCapacity != ENominalCapacity.MAX &&
					 i > 0 && m_characteristic.gridPoints[i - 1].level < referenceHeight && referenceHeight < m_characteristic.gridPoints[i].level)
					// workaround for not present Camps
				{
					this.addItem("SCN", referenceHeight, volume);
				}

				this.addItem(id, this.m_characteristic.gridPoints[i].level
					, this.m_characteristic.gridPoints[i].volume);
			}

		}

		/// <summary>
		/// Adds an item to the fillLevelDataList.
		/// </summary>
		/// <param name="a_strID"> Item ID</param>
		/// <param name="a_fHeight"> Fill level height</param>
		/// <param name="a_fVolume"> Volume</param>
		private void addItem(string a_strID, double a_fHeight, double a_fVolume)
		{
			CFillLevelDataRow row = new CFillLevelDataRow();
			row = new CFillLevelDataRow();
			row.itemID = a_strID;
			row.height = a_fHeight;
			row.capacity = a_fVolume;
			// nominal capacity volume
			double kg = m_medium.getCapacityNominalForVolume(a_fVolume);
			// Converts the nominal capacity into the medium's selected unit, scaled against
			// referenceEndValue.
			double den = m_medium.convertFromCubicMetersToUnit(kg, m_medium.unit, m_medium.referenceEndValue);
			row.fillingCapacity = den;
			row.dp100 = this.m_containerSystem.calculateDifferentialPressure(a_fHeight, this.m_container, this.m_medium);
			double ref_volume = m_container.getVolumeForLevel(this.referenceHeight)*m_medium.shrinkFactor * m_medium.shrinkFactor * m_medium.shrinkFactor;
			// Disk mode scales the current to the last grid point's volume, others to the
			// shrink-corrected reference volume.
			double MaxVolume= m_containerSystem.nominalCapacity == ENominalCapacity.MAX ? m_characteristic.gridPoints[m_characteristic.gridPointCount-1].volume : ref_volume;
			// Maps 0..MaxVolume onto 4..20 mA; e.g. half of MaxVolume gives 0.5 * 16 + 4 = 12 mA.
			// A zero MaxVolume yields infinity or NaN.
			row.current = a_fVolume / MaxVolume  * 16.0 + 4.0;
			this.fillLevelDataList.Add(row);
		}

		#endregion

		#region Public Data Member

		// volume reference
		public static double volumeMediumRef { get; set; }

		CCharacteristic m_characteristic;

		CContainer m_container;

		CContainerSystem m_containerSystem;

		CMedium m_medium;

		/// <summary>
		/// Reference fill level height given into the measuring range input fields.
		/// </summary>
		private double referenceHeight { get; set; }

		#endregion

		#region Properties

		/// <summary>
		/// The default collection in the metadata is one instance shared by all windows of this
		/// type; each load clears and refills it.
		/// </summary>
		public static DependencyProperty fillLevelDataListProperty =
			DependencyProperty.Register("fillLevelDataList", typeof(ObservableCollection<CFillLevelDataRow>),
				typeof(CFillLevelTableWindow), new FrameworkPropertyMetadata(new ObservableCollection<CFillLevelDataRow>()));

		public ObservableCollection<CFillLevelDataRow> fillLevelDataList
		{
			get { return (ObservableCollection<CFillLevelDataRow>)GetValue(fillLevelDataListProperty); }
			set { SetValue(fillLevelDataListProperty, value); }
		}

		#endregion

	}

	/// <summary>
	/// Chooses decimals from volumeMediumRef rather than the value itself: 1000 or more gives 0,
	/// 100 or more 1, 10 or more 2, else 3.
	/// </summary>
	class CFormatFillingLevelNumberConverter : System.Windows.Data.IValueConverter
	{
		#region Public Methods

		/// <summary>
		/// Formats the double to a string with decimals corresponding to the volume value.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				// For values entered as text, 
				// convert 37,5 into 37.5.
				if (value is string)
				{
					// A comma is turned into a point before invariant parsing, so "37,5" parses as
					// 37.5; strings holding thousand separators will not parse.
					value = double.Parse((value as string).Replace(",", "."), CultureInfo.InvariantCulture);
				}

				// Format lower volumes with more decimals.
				if (CFillLevelTableWindow.volumeMediumRef >= 1000)
					return ((double)value).ToString("0.", CultureInfo.InvariantCulture);
				else if (CFillLevelTableWindow.volumeMediumRef >= 100)
					return ((double)value).ToString("0.0", CultureInfo.InvariantCulture);
				else if (CFillLevelTableWindow.volumeMediumRef >= 10)
					return ((double)value).ToString("0.00", CultureInfo.InvariantCulture);
				else
					return ((double)value).ToString("0.000", CultureInfo.InvariantCulture);
			}
			else
			{
				// No conversion is performed
				return System.Windows.Data.Binding.DoNothing;
			}
		}

		/// <summary>
		/// Converts back from formatted string to non-formatted string.
		/// </summary>
		/// <remarks>
		/// The conversion back is performed to get the language dependent decimal point character in the formatted string.
		/// E.g. for US language, the comma is replaced by a point, so it can be parsed into a number.
		/// </remarks>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returns a string, not a number; value must not be null.
			return value.ToString().Replace( ',', '.' );
		}
		#endregion
	}
}
