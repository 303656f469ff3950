/*
 * A WPF window that builds a fill-level table from a container's level data and a medium, shows
 * it, and can save it as semicolon-separated text. The constructor only stores the container,
 * medium and reference height. Loading the window, and each of the three view buttons, runs one
 * load method. That method clears the shared row list and refills it through addItem, which
 * derives the filled amount, pressure difference and current for each height/volume pair. A
 * separate value converter chooses how many decimals to display from the static volumeMediumRef.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Interaction logic for CFillLevelTableWindow.xaml
    /// </summary>
    public partial class CFillLevelTableWindow : Window
    {
    /// <summary>
    /// Supplies the 16-row Line table, read as [i,0] height and [i,1] volume, with row 15 treated
    /// as the top (MCN) row, plus the GetFilling/GetFillingHeight lookups.
    /// </summary>
    private CContainer m_container;
    
     /// <summary>
     /// Adds a height term to dp100 in addItem; the constructor starts it at 0.
     /// </summary>
     public double containerHs
    {
        get;set;
    }

    private CMedium m_medium;

    /// <summary>
    /// Static, so every window instance and the number converter share one value, which sets the
    /// displayed decimals.
    /// </summary>
    public static double volumeMediumRef
    {
        get;
        set;
    }

    /// <summary>
    /// Fixes the medium factor used for every row, the volume that maps to current 20 for non-MCN
    /// containers, and where SCN is tagged or inserted.
    /// </summary>
    private double referenceHeight { get; set; }

    /// <summary>
    /// Load methods clear this list and addItem appends to it; being observable, each change
    /// reaches the bound view.
    /// </summary>
    public ObservableCollection<CFillLevelDataRow> fillLevelDataList
    {
        get { return (ObservableCollection<CFillLevelDataRow>)GetValue(fillLevelDataListProperty); }
        set { SetValue(fillLevelDataListProperty, value); }
    }

    public static DependencyProperty fillLevelDataListProperty = DependencyProperty.Register("fillLevelDataList", typeof(ObservableCollection<CFillLevelDataRow>), typeof(CFillLevelTableWindow), new FrameworkPropertyMetadata(new ObservableCollection<CFillLevelDataRow>()));

    /// <summary>
    /// Stores the inputs only; the rows are built in Window_Loaded, once the column header can
    /// carry the medium's gas unit.
    /// </summary>
    internal CFillLevelTableWindow(CContainer a_container, CMedium a_medium, double a_fReferenceHeight)
        {
            this.InitializeComponent();
            // Needs Application.Current.MainWindow to be set, otherwise this line throws.
            this.Icon = Application.Current.MainWindow.Icon;
            
            CStaticLanguage.rm.translateControl(this);

            // Lets XAML bindings resolve this window's own properties.
            this.DataContext = this;

            this.m_container = a_container;
            this.m_medium = a_medium;
            this.containerHs = 0;
            this.referenceHeight = a_fReferenceHeight;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.m_ctrlDataTableFillingCapacityGridViewColumnHeader.Content = CStaticLanguage.rm.getString("strDataTableFillingCapacityGridViewColumnHeader") + " [" + this.m_medium.gasUnit + "]";
            this.loadVolumeFromHeight();
        }

        /// <summary>
        /// Turns one height/volume pair into a row and appends it; the medium factor passed in is
        /// computed once per table by the caller.
        /// </summary>
        private void addItem(string a_strID, double a_fHeight, double a_fVolume, double a_fMediumMF)
        {
            CFillLevelDataRow item = new CFillLevelDataRow();
            item = new CFillLevelDataRow();
            item.itemID = a_strID;
            item.height = a_fHeight;
            item.capacity = a_fVolume;
            // Volume is scaled by SFactor cubed and the medium factor, e.g. volume 2, SFactor 1,
            // factor 0.5 gives 1.
            double fillingCapacity = a_fVolume * this.m_medium.getSFactor() * this.m_medium.getSFactor() * this.m_medium.getSFactor() * a_fMediumMF;
            item.fillingCapacity = fillingCapacity;
            // 9.80665 is standard gravity, so the added term is Hs × density difference × g ×
            // SFactor / 100.
            item.dp100 = this.m_medium.GetDP(a_fHeight, this.m_container.GetH()) + this.containerHs * (this.m_medium.RRho_FL - this.m_medium.RRho_GL) * 9.80665 * this.m_medium.getSFactor() / 100.0;

            double fillingMlcncapacity = this.m_container.GetFilling(this.referenceHeight);
            // For MCN containers the reference is the top-row volume, otherwise the volume at
            // referenceHeight; a zero reference makes current infinite or NaN.
            double fillingMlcncapacityRef = this.m_container.IsMCN() ? this.m_container.Line[15, 1] : fillingMlcncapacity;
        
            // Maps volume linearly so zero gives 4 and the reference gives 20, e.g. volume 5 with
            // reference 10 gives 12.
            item.current = a_fVolume / fillingMlcncapacityRef * 16.0 + 4.0;
            this.fillLevelDataList.Add(item);
        }

        /// <summary>
        /// Writes a header line and then one line per shown row; nothing is written if the dialog
        /// is cancelled.
        /// </summary>
        private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.DefaultExt = ".txt";
            saveFileDialog.FileName = CStaticLanguage.rm.getString("strFillLevelTableFile");
            saveFileDialog.Filter = CStaticLanguage.rm.getString("strFillLevelTableFilters");

                    
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // CreateText overwrites an existing file, and the using block closes it even if a
                // write throws.
                using (System.IO.StreamWriter w = System.IO.File.CreateText(saveFileDialog.FileName))
                {
                            string strLine;
                            // Only the volume-from-height table without an inserted SCN row has 16
                            // rows and gets the ID header; percentage tables (10 rows) and 17-row
                            // tables start with "%".
                            if (this.fillLevelDataList.Count == 16)
                            {
                                strLine = CStaticLanguage.rm.getString("m_ctrlDataTableIDGridViewColumnHeader.Content.Text");
                            }
                            else
                            {
                                strLine = "%";
                            }
                            strLine += ";" + CStaticLanguage.rm.getString("m_ctrlDataTableHeightGridViewColumnHeader.Content.Text");
                            strLine += ";" + CStaticLanguage.rm.getString("m_ctrlDataTableCapacityGridViewColumnHeader.Content.Text");
                            strLine += ";" + CStaticLanguage.rm.getString("strDataTableFillingCapacityGridViewColumnHeader") + " [" + this.m_medium.gasUnit + "]";
                            strLine += ";" + CStaticLanguage.rm.getString("m_ctrlDataTableDP100GridViewColumnHeader.Content.Text");
                            strLine += ";" + CStaticLanguage.rm.getString("m_ctrlDataTableCurrentGridViewColumnHeader.Content.Text");
                            w.WriteLine(strLine);
                    
                            foreach (CFillLevelDataRow row in this.fillLevelDataList)
                            {
                                // ToString here uses the current culture, so the decimal separator
                                // follows system settings: three decimals for height and volume,
                                // none for dp100, two for current.
                                strLine = row.itemID;
                                strLine += ";" + row.height.ToString("0.000");
                                strLine += ";" + row.capacity.ToString("0.000");
                                strLine += ";" + row.fillingCapacity.ToString("0.000");
                                strLine += ";" + row.dp100.ToString("0.");
                                strLine += ";" + row.current.ToString("0.00");
                                w.WriteLine(strLine);
                            }
                }
            }

        }

        /// <summary>
        /// Restores the ID header that the percentage buttons overwrite.
        /// </summary>
        private void m_ctrlVolumeFromHeight_Click(object sender, RoutedEventArgs e)
        {
            this.m_ctrlDataTableIDGridViewColumnHeader.Content = CStaticLanguage.rm.getString("m_ctrlDataTableIDGridViewColumnHeader.Content.Text");
            this.loadVolumeFromHeight();
        }

        private void m_ctrlPercentOfHeight_Click(object sender, RoutedEventArgs e)
        {
            this.m_ctrlDataTableIDGridViewColumnHeader.Content = "%(h)";
            this.loadPercentOfHeight();
        }

        private void m_ctrlPercentOfVolume_Click(object sender, RoutedEventArgs e)
        {
            this.m_ctrlDataTableIDGridViewColumnHeader.Content = "%(V)";
            this.loadPercentOfVolume();
        }

        /// <summary>
        /// Ten rows at 10%…100% of the top-row height, each volume taken from GetFilling; e.g. top
        /// height 8 gives heights 0.8, 1.6 … 8.
        /// </summary>
        private void loadPercentOfHeight()
        {
            this.fillLevelDataList.Clear();
            
            // The reference filling is scaled by SFactor cubed before GetMF, as addItem scales
            // each row's volume.
            double fillingMlcncapacity = this.m_container.GetFilling(this.referenceHeight) * this.m_medium.getSFactor() * this.m_medium.getSFactor() * this.m_medium.getSFactor();
            double currentMf = this.m_medium.GetMF(fillingMlcncapacity);

            for (int i = 10; i <= 100; i += 10)
            {
                string strID = i.ToString();
                double height = this.m_container.Line[15, 0] * i / 100.0;
                double volume = this.m_container.GetFilling(height);
                this.addItem(strID, height, volume, currentMf);
            }
        }

        /// <summary>
        /// Ten rows at 10%…100% of the top-row volume, each height found by GetFillingHeight.
        /// </summary>
        private void loadPercentOfVolume()
        {
            this.fillLevelDataList.Clear();
            
            double fillingMlcncapacity = this.m_container.GetFilling(this.referenceHeight) * this.m_medium.getSFactor() * this.m_medium.getSFactor() * this.m_medium.getSFactor();
            double currentMf = this.m_medium.GetMF(fillingMlcncapacity);

            for (int i = 10; i <= 100; i += 10)
            {
                string strID = i.ToString();
                double volume = this.m_container.Line[15, 1] * i / 100.0;
                double height = this.m_container.GetFillingHeight(volume);
                this.addItem(strID, height, volume, currentMf);
            }            
        }

        /// <summary>
        /// Lists the 16 Line rows with IDs 1 to 16, tagging MCN and SCN rows and, for non-MCN
        /// containers, inserting an SCN row at the reference height.
        /// </summary>
        private void loadVolumeFromHeight()
        {
            this.fillLevelDataList.Clear();

            double fillingMlcncapacity = this.m_container.GetFilling(this.referenceHeight) * this.m_medium.getSFactor() * this.m_medium.getSFactor() * this.m_medium.getSFactor();
            double currentMf = this.m_medium.GetMF(fillingMlcncapacity);

            for (int i = 0; i < 16; i++)
            {
                string strID = (i + 1).ToString();
                // Row 16 gets only the MCN tag, even if its height equals the reference.
                if(i == 15)
                {
                    strID += " (MCN)";
                }
                else if(this.m_container.Line[i, 0] == this.referenceHeight)
                {
                    strID += " (SCN)";
                }
                
                // i > 0 keeps Line[i-1] in range; a reference below the first row, above the last,
                // or equal to a row inserts nothing. E.g. heights 1.0 and 1.5 with reference 1.2
                // insert SCN between rows 1 and 2.
                if (!this.m_container.IsMCN() && i > 0 && this.m_container.Line[i - 1, 0] < this.referenceHeight && this.referenceHeight < this.m_container.Line[i, 0])
                {
                    this.addItem("SCN", this.referenceHeight, this.m_container.GetFilling(this.referenceHeight), currentMf);
                }
                this.addItem(strID, this.m_container.Line[i, 0], this.m_container.Line[i, 1], currentMf);
            }

        }

    }

    
    /// <summary>
    /// Converter to format double value.
    /// </summary>
    class CFormatFillingLevelNumberConverter : IValueConverter
    {

        #region IValueConverter Member

        /// <summary>
        /// Chooses decimals from volumeMediumRef: at least 1000 gives none, 100 one, 10 two,
        /// otherwise three; e.g. 12.3456 with ref 150 shows 12.3. Non-string values must be boxed
        /// doubles or the cast throws.
        /// </summary>
        public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            if (value is string)
            {
                // A comma is accepted as the decimal point; text that is still not a number makes
                // Parse throw.
                value = double.Parse(value.ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            }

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

        /// <summary>
        /// Returns a string with commas turned into points, not a double; a null value throws.
        /// </summary>
        public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            return value.ToString().Replace(',', '.');
        }

        #endregion
    }

}
