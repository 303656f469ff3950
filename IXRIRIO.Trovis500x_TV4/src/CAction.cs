/*
 * Shows a dialog that tabulates a container's fill levels, volumes, filling capacities, dp100
 * values and 4 to 20 scaled currents, and can save that table as a semicolon-separated text file.
 * showFillLevelTable builds the container, characteristic, container system and medium from the
 * tree parameters, initialises them in order, and opens CFillLevelTableWindow modally. The window
 * refills one shared observable row list from three views: grid points, percent of height or
 * percent of volume. Every row goes through addItem, which derives the dependent columns. A value
 * converter formats numbers with a decimal count chosen by the static volumeMediumRef.
 */
using IXRIRIO.Trovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using IXRIRIO.CoreObjects;
using Microsoft.Win32;
using System.IO;

namespace IXRIRIO.Trovis500x_TV4
{
    /// <summary>
    /// Class to have a reference inside XAML-file.
    /// </summary>
    public class CAction
    {
        /// <summary>
        /// Shows the fill level table window.
        /// </summary>
        /// <param name="a_parameters">The parameters.</param>
        /// <param name="a_applicationInfo">The application information.</param>
        /// <param name="a_delayedOperations">The delayed operations.</param>
        /// <returns></returns>
        public static CSimpleEditActionResult showFillLevelTable
        (
            IList<ITreeItem> a_parameters,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperations
        )
        {
            // The language is set before any window or resource string is created, so the
            // translated texts below come out in the application's language.
            Trovis5007_TV4.CStaticLanguage.rm.setLanguage(a_applicationInfo.language);
            
            // fileVersion is passed by reference through all four factory calls, so each call sees
            // whatever version an earlier call left in it.
            int fileVersion = 0;

            CContainer container = CMediaFactory.createContainerFromData(a_parameters, ref fileVersion);
            CCharacteristic characteristic = CMediaFactory.createCharacteristicFromData(a_parameters, ref fileVersion);
            CContainerSystem containerSystem = CMediaFactory.createContainerSystemFromData(a_parameters, ref fileVersion);
            CMedium medium = CMediaFactory.createMediumFromData(a_parameters, ref fileVersion, EMediumFlags.NONE);
            // The container is initialised from the characteristic's grid points before the
            // medium, because medium.init takes the already initialised container.
            container.init(characteristic.gridPoints);
            medium.init(container, containerSystem);

            // The container's permissible height becomes the window's reference height, which
            // places the SCN row and sets the non-MAX reference volume.
            double referenceHeight = container.permissibleHeight;

            // Object initialisers run after the constructor, so containerHs ends up as the
            // measuring line height even though the constructor sets it to 0.
            CFillLevelTableWindow l_translationWindow =
                new CFillLevelTableWindow(container, medium, containerSystem, characteristic, referenceHeight)
            {
                Owner = Application.Current.MainWindow,
                containerHs = container.measuringLineHeight
            };

            // ShowDialog blocks until the window closes, and the action then always reports true.
            l_translationWindow.ShowDialog();

            return (CSimpleEditActionResult)true;
        }
    }

    /// <summary>
    /// One row of fillLevelDataList, filled only by addItem and written out line by line when the
    /// table is saved.
    /// </summary>
    public class CFillLevelDataRow
    {
        public string itemID { get; set; }
        public double height { get; set; }
        public double capacity { get; set; }
        public double fillingCapacity { get; set; }
        public double dp100 { get; set; }
        public double current { get; set; }
    }

    /// <summary>
    /// CFillLevelTableWindow
    /// </summary>
    public partial class CFillLevelTableWindow
    {
        // Member variables
        private readonly CCharacteristic m_characteristic;
        /// <summary>
        /// These model objects are shared by reference with the caller and are read on every reload
        /// of the table.
        /// </summary>
        private readonly CContainer m_container;
        private readonly CContainerSystem m_containerSystem;
        private readonly CMedium m_medium;

        public double containerHs { get; set; }
        /// <summary>
        /// Static, so the number converter can read it without a window reference; its size picks
        /// how many decimals the converter shows.
        /// </summary>
        public static double volumeMediumRef { get; set; }
        private double referenceHeight { get; set; }

        /// <summary>
        /// The default collection in the metadata is a single instance, so every window that never
        /// assigns the property reads, clears and fills that same collection.
        /// </summary>
        public static DependencyProperty fillLevelDataListProperty = DependencyProperty.Register
                ("fillLevelDataList", typeof(System.Collections.ObjectModel.ObservableCollection<CFillLevelDataRow>)
                    , typeof(CFillLevelTableWindow), new FrameworkPropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<CFillLevelDataRow>()));

        public System.Collections.ObjectModel.ObservableCollection<CFillLevelDataRow> fillLevelDataList
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<CFillLevelDataRow>)GetValue(fillLevelDataListProperty); }
            set { SetValue(fillLevelDataListProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFillLevelTableWindow"/> class.
        /// </summary>
        internal CFillLevelTableWindow(                
                 CContainer a_container, 
                 CMedium a_medium, 
                 CContainerSystem a_containerSystem,
                 CCharacteristic a_characteristic,
                 double a_fReferenceHeight)
        {
            // The control fields used by the event handlers exist only after InitializeComponent,
            // so it must come first.
            this.InitializeComponent();

            // This needs Application.Current.MainWindow to be set, or the icon lookup throws.
            this.Icon = System.Windows.Application.Current.MainWindow.Icon;

            // let window make local translation of its controls
            Trovis5007_TV4.CStaticLanguage.rm.translateControl(this);

            // set the window/textboxes up to use the information from our local parameters
            this.DataContext = this;

            // INIT
            m_container = a_container;
            m_medium = a_medium;
            m_containerSystem = a_containerSystem;
            m_characteristic = a_characteristic;
            // Bindings resolve against the window's own properties, such as fillLevelDataList,
            // because DataContext is the window itself.
            this.containerHs = 0;

            this.referenceHeight = a_fReferenceHeight;
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The unit label is looked up in UNITS by the integer value of the medium's unit, so
            // the array order must match that enum.
            m_ctrlDataTableFillingCapacityGridViewColumnHeader.Content =
                CMediaResources.languageStrings["strDataTableFillingCapacityGridViewColumnHeader"] 
                + " [" + CTrovis500xConstants.UNITS[(int)m_medium.unit] + "]";

            // The grid-point view is the one shown when the window opens.
            loadVolumeFromHeight();
        }

        /// <summary>
        /// add Item
        /// </summary>
        private void addItem(string a_strID, double a_fHeight, double a_fVolume)
        {
            // Builds one row. Capacity is the raw volume, and fillingCapacity is the medium's
            // nominal capacity for that volume converted into the medium's unit.
            CFillLevelDataRow l_row = new CFillLevelDataRow();
            l_row = new CFillLevelDataRow();
            l_row.itemID = a_strID;
            l_row.height = a_fHeight;
            l_row.capacity = a_fVolume;
            double l_fCapacityNominal = m_medium.getCapacityNominalForVolume(a_fVolume);
            double l_fFillingCapacity = m_medium.convertFromCubicMetersToUnit(l_fCapacityNominal, m_medium.unit, m_medium.referenceEndValue);
            l_row.fillingCapacity = l_fFillingCapacity;
            l_row.dp100 = m_containerSystem.calculateDifferentialPressure(a_fHeight, m_container, m_medium);

            // The volume at the reference height is scaled by the shrink factor three times, that
            // is by its cube.
            double l_fVolumeNorm = m_container.getVolumeForLevel(referenceHeight) * m_medium.shrinkFactor * m_medium.shrinkFactor * m_medium.shrinkFactor;
            
            // With MAX nominal capacity the reference is the last grid point's volume; otherwise
            // it is the scaled volume at the reference height.
            double l_fReferenceVolume = m_containerSystem.nominalCapacity == ENominalCapacity.MAX ? m_characteristic.gridPoints[m_characteristic.gridPointCount - 1].volume : l_fVolumeNorm;
            // Maps the volume linearly onto 4 to 20: for volume 5 and reference volume 10 the
            // result is 5/10*16+4 = 12, and the reference volume itself gives 20.
            l_row.current = (a_fVolume / l_fReferenceVolume) * 16 + 4;

            fillLevelDataList.Add(l_row);
        }

        /// <summary>
        /// Handles the Click event of the m_ctrlSaveButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a save dialog; the file is written only if the user confirms it.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.FileName = CMediaResources.languageStrings["strFillLevelTableFile"];
            dlg.Filter = CMediaResources.languageStrings["strFillLevelTableFilters"];

            if (dlg.ShowDialog() == true)
            {
                // File.CreateText overwrites an existing file, and the using block flushes and
                // closes the file even if writing fails.
                using (StreamWriter outputFile = File.CreateText(dlg.FileName))
                {
                    string l_strLine;
                    // The first header column uses the ID label when the row count equals the grid
                    // point count, and "%" otherwise.
                    if (fillLevelDataList.Count == m_characteristic.gridPointCount)
                    {
                        l_strLine = StandardTrovis5007_TV4.CMediaResources.languageStrings["m_ctrlDataTableIDGridViewColumnHeader.Content.Text"];
                    }
                    else
                    {
                        l_strLine = "%";
                    }
                    l_strLine += ";" + StandardTrovis5007_TV4.CMediaResources.languageStrings["m_ctrlDataTableHeightGridViewColumnHeader.Content.Text"];
                    l_strLine += ";" + StandardTrovis5007_TV4.CMediaResources.languageStrings["m_ctrlDataTableCapacityGridViewColumnHeader.Content.Text"];
                    // Here the unit is written from the enum's own text rather than from UNITS, so
                    // this header can differ from the on-screen column header.
                    l_strLine += ";" + CMediaResources.languageStrings["strDataTableFillingCapacityGridViewColumnHeader"] + " [" + m_medium.unit + "]";
                    l_strLine += ";" + StandardTrovis5007_TV4.CMediaResources.languageStrings["m_ctrlDataTableDP100GridViewColumnHeader.Content.Text"];
                    l_strLine += ";" + StandardTrovis5007_TV4.CMediaResources.languageStrings["m_ctrlDataTableCurrentGridViewColumnHeader.Content.Text"];
                    outputFile.WriteLine(l_strLine);

                    foreach (CFillLevelDataRow row in fillLevelDataList)
                    {
                        // Numbers are formatted with the current culture, so the decimal separator
                        // in the file follows the system settings. dp100 has no decimals and
                        // current has two.
                        l_strLine = row.itemID;
                        l_strLine += ";" + row.height.ToString("0.000");
                        l_strLine += ";" + row.capacity.ToString("0.000");
                        l_strLine += ";" + row.fillingCapacity.ToString("0.000");
                        l_strLine += ";" + row.dp100.ToString("0.");
                        l_strLine += ";" + row.current.ToString("0.00");
                        outputFile.WriteLine(l_strLine);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the m_ctrlVolumeFromHeight control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void m_ctrlVolumeFromHeight_Click(object sender, RoutedEventArgs e)
        {
            // Each view button relabels the ID column and then rebuilds the whole list.
            this.m_ctrlDataTableIDGridViewColumnHeader.Content = StandardTrovis5007_TV4.CMediaResources.languageStrings["m_ctrlDataTableIDGridViewColumnHeader.Content.Text"];
            loadVolumeFromHeight();
        }

        /// <summary>
        /// Handles the Click event of the m_ctrlPercentOfHeight control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void m_ctrlPercentOfHeight_Click(object sender, RoutedEventArgs e)
        {
            this.m_ctrlDataTableIDGridViewColumnHeader.Content = "%(h)";
            loadPercentOfHeight();
        }

        /// <summary>
        /// Handles the Click event of the m_ctrlPercentOfVolume control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void m_ctrlPercentOfVolume_Click(object sender, RoutedEventArgs e)
        {
            this.m_ctrlDataTableIDGridViewColumnHeader.Content = "%(V)";
            loadPercentOfVolume();
        }

        /// <summary>
        /// load Percent Of Height
        /// </summary>
        private void loadPercentOfHeight()
        {
            // Produces ten rows at 10, 20, …, 100 percent of the last grid point's level; for a
            // last level of 4, i = 30 gives height 1.2.
            fillLevelDataList.Clear();

            double l_fVolumeNorm = m_container.getVolumeForLevel(referenceHeight) * m_medium.shrinkFactor * m_medium.shrinkFactor * m_medium.shrinkFactor;
            for (int i = 10; i <= 100; i += 10)
            {
                string l_strID = i.ToString();
                double l_fHeight = m_characteristic.gridPoints[m_characteristic.gridPointCount - 1].level * i / 100;

                // add item
                addItem(l_strID, l_fHeight, m_container.getVolumeForLevel(l_fHeight));
            }
        }

        /// <summary>
        /// load Percent Of Volume
        /// </summary>
        private void loadPercentOfVolume()
        {
            // Produces ten rows at 10 to 100 percent of the last grid point's volume and then
            // looks up the matching level in the container. For a last volume of 50, i = 40 gives
            // volume 20.
            fillLevelDataList.Clear();

            double l_fVolumeNorm = m_container.getVolumeForLevel(referenceHeight) * m_medium.shrinkFactor * m_medium.shrinkFactor * m_medium.shrinkFactor;
            for (int i = 10; i <= 100; i += 10)
            {
                string l_strID = i.ToString();
                double l_fVolume = m_characteristic.gridPoints[m_characteristic.gridPointCount - 1].volume * i / 100;

                // add item
                addItem(l_strID, m_container.getLevelForVolume(l_fVolume), l_fVolume);
            }
        }

        /// <summary>
        /// load Volume From Height
        /// </summary>
        private void loadVolumeFromHeight()
        {
            // Produces one row per grid point, numbered from 1, plus at most one extra SCN row.
            fillLevelDataList.Clear();

            double l_fVolumeNorm = m_container.getVolumeForLevel(referenceHeight) * m_medium.shrinkFactor * m_medium.shrinkFactor * m_medium.shrinkFactor;

            for (int i = 0; i < m_characteristic.gridPointCount; i++)
            {
                string l_strID = (i + 1).ToString();
                // The last point is tagged " (MCN)", and that tag takes precedence. Any other
                // point whose level equals the reference height exactly is tagged " (SCN)".
                if (i == m_characteristic.gridPointCount - 1)
                {
                    l_strID += " (MCN)";
                }
                else if (m_characteristic.gridPoints[i].level == referenceHeight)
                {
                    l_strID += " (SCN)";
                }

                // When nominal capacity is not MAX and the reference height lies strictly between
                // two grid levels, an SCN row is inserted before the higher point. With levels 1,
                // 2, 3 and reference height 2.5 the rows are 1, 2, SCN, 3 (MCN). An exact match
                // adds no extra row.
                if (m_containerSystem.nominalCapacity != ENominalCapacity.MAX && i > 0
                    && m_characteristic.gridPoints[i - 1].level < referenceHeight && referenceHeight < m_characteristic.gridPoints[i].level)
                {
                    // add item
                    addItem("SCN", referenceHeight, l_fVolumeNorm);
                }

                // add item
                addItem(l_strID, m_characteristic.gridPoints[i].level, m_characteristic.gridPoints[i].volume);
            }
        }
    }

    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal class CFormatFillingLevelNumberConverter : IValueConverter
    {
        /// <summary>
        /// Formats a number with 0 to 3 decimals, chosen by the size of volumeMediumRef.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // A null value leaves the binding target unchanged.
                return Binding.DoNothing;
            }

            if (value is string)
            {
                // Strings are parsed with a comma treated as the decimal point. Values that are
                // not strings must already be boxed doubles for the casts below.
                value = double.Parse(value.ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            }

            // The thresholds are checked from largest to smallest. For volumeMediumRef 250, 12.345
            // becomes "12.3", and for 5 it becomes "12.345".
            if (CFillLevelTableWindow.volumeMediumRef >= 1000)
            {
                return ((double)value).ToString("0.", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (CFillLevelTableWindow.volumeMediumRef >= 100)
            {
                return ((double)value).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (CFillLevelTableWindow.volumeMediumRef >= 10)
            {
                return ((double)value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                return ((double)value).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back returns a string with every comma turned into a dot, not a parsed
            // number.
            return value.ToString().Replace(',', '.');
        }
    }

    internal class CTrovis500xConstants
    {
        /// <summary>
        /// Indexed by the integer value of the medium's unit, so this holds six labels in enum
        /// order.
        /// </summary>
        internal static readonly string[] UNITS = { "%", "kg", "Nm³", "L", "ft³", "lbs" };
    }
}
