/*
 * Dialog for one tank record: identifier, media name, diameter, length, angle, bottom form, two
 * radii and permitted filling level, each a dependency property bound through the window as
 * DataContext. When the caller sets dataTable and isLoadingData before the window loads,
 * Window_Loaded collects every row's identifier into labelItems. Choosing an entry then copies
 * that row into the properties via loadDataRow. saveDataRow goes the other way: it adds any
 * missing columns to a given table, asks before replacing a row with the same identifier, and
 * appends the current values as a new row.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Interaction logic for CTankDataWindow.xaml
    /// </summary>
    public partial class CTankDataWindow : Window
    {
        /// <summary>
        /// These are the table's column names. Loading and saving address cells only through these
        /// constants, so changing one changes which column is read and written.
        /// </summary>
        private const string STR_DB_COL_MEDIA = "Media";
        private const string STR_DB_COL_KENNZEICHEN = "Kennzeichen";
        private const string STR_DB_COL_WINKEL = "Winkel";
        private const string STR_DB_COL_RADIUS_R = "Radius_R";
        private const string STR_DB_COL_RADIUS_RHO = "Radius_rho";
        private const string STR_DB_COL_DURCHMESSER = "Durchmesser";
        private const string STR_DB_COL_LAENGE = "Laenge";
        private const string STR_DB_COL_BODENFORM = "Bodenform";
        private const string STR_DB_COL_ZUL_FUELLGRAD = "Zul_Fuellgrad(%)";

        /// <summary>
        /// Supplies the application title, and under the key "MessageBoxProvider" the message box
        /// used for read errors and for the overwrite prompt.
        /// </summary>
        private IApplicationInfo m_applicationInfo;

        /// <summary>
        /// Source table for Window_Loaded and loadDataRow. If it is null at load time, nothing is
        /// listed or loaded. saveDataRow writes to its own table argument instead.
        /// </summary>
        public CTurboDataTable dataTable {get; set;}

        #region DependencyProperties

        /// <summary>
        /// Record identifier, read from and written to the Kennzeichen column. saveDataRow also
        /// searches for it to detect an existing row.
        /// </summary>
        public static DependencyProperty nameIDProperty =
            DependencyProperty.Register("nameID", typeof(string), typeof(CTankDataWindow), new
                FrameworkPropertyMetadata("MYNAME" /*set default value here*/));

        public String nameID
        {
            get { return (String)GetValue(nameIDProperty); }
            set { SetValue(nameIDProperty, value); }
        }

        /// <summary>
        /// Media name. loadDataRow keeps at most its first 15 characters.
        /// </summary>
        public static DependencyProperty displayNameProperty =
             DependencyProperty.Register("displayName", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("MYNAME" /*set default value here*/));

        public String displayName
        {
            get { return (String)GetValue(displayNameProperty); }
            set { SetValue(displayNameProperty, value); }
        }

        /// <summary>
        /// Diameter, length, angle, radii and filling level are held as strings, so cell text is
        /// copied between table and window without parsing or reformatting.
        /// </summary>
        public static DependencyProperty diameterProperty =
             DependencyProperty.Register("diameter", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("0.0" /*set default value here*/));

        public String diameter
        {
            get { return (String)GetValue(diameterProperty); }
            set { SetValue(diameterProperty, value); }
        }

        public static DependencyProperty lengthProperty =
             DependencyProperty.Register("length", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("0.0" /*set default value here*/));

        public String length
        {
            get { return (String)GetValue(lengthProperty); }
            set { SetValue(lengthProperty, value); }
        }

        public static DependencyProperty angleProperty =
             DependencyProperty.Register("angle", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("0.0" /*set default value here*/));

        public String angle
        {
            get { return (String)GetValue(angleProperty); }
            set { SetValue(angleProperty, value); }
        }

        /// <summary>
        /// Bottom form as an integer. It is the only property parsed on load, and it is written
        /// back through ToString.
        /// </summary>
        public static DependencyProperty bottomProperty =
             DependencyProperty.Register("bottom", typeof(int), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata(0 /*set default value here*/));

        public int bottom
        {
            get { return (int)GetValue(bottomProperty); }
            set { SetValue(bottomProperty, value); }
        }

        public static DependencyProperty bottomRadiusProperty =
             DependencyProperty.Register("bottomRadius", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("0.0" /*set default value here*/));

        public String bottomRadius
        {
            get { return (String)GetValue(bottomRadiusProperty); }
            set { SetValue(bottomRadiusProperty, value); }
        }

        public static DependencyProperty cornerRadiusProperty =
             DependencyProperty.Register("cornerRadius", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("0.0" /*set default value here*/));

        public String cornerRadius
        {
            get { return (String)GetValue(cornerRadiusProperty); }
            set { SetValue(cornerRadiusProperty, value); }
        }

        public static DependencyProperty fillingLevelProperty =
             DependencyProperty.Register("fillingLevel", typeof(string), typeof(CTankDataWindow), new
                 FrameworkPropertyMetadata("0.0" /*set default value here*/));

        public String fillingLevel
        {
            get { return (String)GetValue(fillingLevelProperty); }
            set { SetValue(fillingLevelProperty, value); }
        }

        /// <summary>
        /// One identifier per table row, in row order. A combo box index therefore equals the table
        /// row index that loadDataRow expects.
        /// </summary>
        public static DependencyProperty labelItemsProperty =
            DependencyProperty.Register("labelItems", typeof(IList<string>), typeof(CTankDataWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public IList<string> labelItems
        {
            get { return (IList<string>)GetValue(labelItemsProperty); }
            set { SetValue(labelItemsProperty, value); }
        }

        /// <summary>
        /// Defaults to false. The caller must set it true before the window loads, or Window_Loaded
        /// lists nothing.
        /// </summary>
        public static DependencyProperty isLoadingDataProperty =
            DependencyProperty.Register("isLoadingData", typeof(bool), typeof(CTankDataWindow), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public bool isLoadingData
        {
            get { return (bool)GetValue(isLoadingDataProperty); }
            set { SetValue(isLoadingDataProperty, value); }
        }
        #endregion

        #region METHODS
        public CTankDataWindow(IApplicationInfo a_applicationInfo)
        {
            this.InitializeComponent();
            // obtain the window icon from the main window
            this.Icon = Application.Current.MainWindow.Icon;

            // Translation needs the controls created by InitializeComponent. DataContext = this
            // lets the XAML bind to the properties above.
            CStaticLanguage.rm.translateControl(this);
            
            DataContext = this;

            m_applicationInfo = a_applicationInfo;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // exit method if table pointer is NULL
            if (null == dataTable)
            {
                return;
            }

            if (!isLoadingData)
            {
                return;
            }

            // A fixed-size array sized to the row count, filled slot by slot. If reading a row
            // throws IOException, that slot stays null and the loop goes on with the next row.
            // After the loop, the first entry is selected so the selection handler can fill the
            // fields from row 0.
            labelItems = new string[dataTable.getRowCount()];

            // loop through to collect the IDs...
            for (int row = 0; row < dataTable.getRowCount(); row++)
            {
                // Only IOException is caught. Any other exception from the table leaves both the
                // loop and the handler.
                try
                {
                    string[] rowItem = dataTable.getRow(row);

                    labelItems[row] = rowItem[dataTable.indexOfColumn(STR_DB_COL_KENNZEICHEN)];
                }
                catch (System.IO.IOException ex)
                {
                    // The error text is shown with an OK button only, and listing continues
                    // afterwards.
                    IMessageBoxProvider box = m_applicationInfo.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                    box.Show(ex.Message, m_applicationInfo.applicationTitle,
                        ProviderMessageBoxButtons.OK,
                            ProviderMessageBoxIcon.Question);
                }
            }

            // default selection 
            m_ctrlLabelComboBox.SelectedIndex = 0;

            return;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Load data rows
        /// </summary>
        /// <param name="a_nRowIndex">Curren row</param>
        private void loadDataRow(int a_nRowIndex)
        {
            // exit if the row index lies outside the table
            if (a_nRowIndex < 0 || dataTable.getRowCount() <= a_nRowIndex)
            {
                // This covers SelectedIndex -1 when nothing is selected. In that case every
                // property keeps its previous value.
                return;
            }

            // Properties are set one after another. If an IOException occurs partway through, the
            // properties set before it already hold the new row's values.
            try
            {
                // read the selected row..
                string[] rowItem = dataTable.getRow(a_nRowIndex);

                nameID = rowItem[dataTable.indexOfColumn(STR_DB_COL_KENNZEICHEN)];

                displayName = rowItem[dataTable.indexOfColumn(STR_DB_COL_MEDIA)];

                // Example: a 20-character media name keeps characters 0 to 14. Because saveDataRow
                // writes displayName, saving after loading stores the shortened name.
                if (displayName.Length > 15)
                { 
                    // truncate name to be shown
                    displayName = displayName.Substring(0, 15);
                }

                diameter = rowItem[dataTable.indexOfColumn(STR_DB_COL_DURCHMESSER)];

                length = rowItem[dataTable.indexOfColumn(STR_DB_COL_LAENGE)];

                angle = rowItem[dataTable.indexOfColumn(STR_DB_COL_WINKEL)];

                int nBottom;
                // Bodenform text "2" sets bottom to 2. Text that is not an integer, such as an
                // empty cell, clears the local value, so bottom falls back to its default 0.
                if (int.TryParse(rowItem[dataTable.indexOfColumn(STR_DB_COL_BODENFORM)], out nBottom))
                {
                    bottom = nBottom;
                }
                else
                {
                    ClearValue(bottomProperty);
                }

                bottomRadius = rowItem[dataTable.indexOfColumn(STR_DB_COL_RADIUS_R)];

                cornerRadius = rowItem[dataTable.indexOfColumn(STR_DB_COL_RADIUS_RHO)];

                fillingLevel = rowItem[dataTable.indexOfColumn(STR_DB_COL_ZUL_FUELLGRAD)];
            }
            catch (System.IO.IOException ex)
            {
                // Same OK-only message as in Window_Loaded. Properties assigned before the failure
                // are kept.
                IMessageBoxProvider box = m_applicationInfo.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                box.Show(ex.Message, m_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.OK,
                        ProviderMessageBoxIcon.Question);
            }

            return;
        }

        /// <summary>
        /// The selected index is passed straight through as a row index, which holds because
        /// labelItems mirrors the table's row order.
        /// </summary>
        private void m_ctrlLabelComboBox_SelectionChanged(object sender, 
            SelectionChangedEventArgs e)
        {
            // try to load the row associated with the selected item
            loadDataRow(m_ctrlLabelComboBox.SelectedIndex);
        }

        /// <summary>
        /// Persist the current data row to database table
        /// </summary>
        /// <param name="a_table">Data table to be persisted</param>
        /// <returns>true if the row was written to the table</returns>
        public bool saveDataRow(CTurboDataTable a_table)
        {
            //  ensure the table has all the required columns!
            if (!a_table.containsColumn(STR_DB_COL_KENNZEICHEN))
            {
                // Each missing column is added so the named setItem calls below have a target
                // column. Columns that already exist are left untouched.
                a_table.addColumn(STR_DB_COL_KENNZEICHEN);
            }

            if (!a_table.containsColumn(STR_DB_COL_MEDIA))
            {
                a_table.addColumn(STR_DB_COL_MEDIA);
            }

            if (!a_table.containsColumn(STR_DB_COL_DURCHMESSER))
            {
                a_table.addColumn(STR_DB_COL_DURCHMESSER);
            }

            if (!a_table.containsColumn(STR_DB_COL_LAENGE))
            {
                a_table.addColumn(STR_DB_COL_LAENGE);
            }

            if (!a_table.containsColumn(STR_DB_COL_WINKEL))
            {
                a_table.addColumn(STR_DB_COL_WINKEL);
            }

            if (!a_table.containsColumn(STR_DB_COL_BODENFORM))
            {
                a_table.addColumn(STR_DB_COL_BODENFORM);
            }

            if (!a_table.containsColumn(STR_DB_COL_RADIUS_R))
            {
                a_table.addColumn(STR_DB_COL_RADIUS_R);
            }

            if (!a_table.containsColumn(STR_DB_COL_RADIUS_RHO))
            {
                a_table.addColumn(STR_DB_COL_RADIUS_RHO);
            }

            if (!a_table.containsColumn(STR_DB_COL_ZUL_FUELLGRAD))
            {
                a_table.addColumn(STR_DB_COL_ZUL_FUELLGRAD);
            }

            // before saving, check if the ID already exists...
            bool retVal = true;
            // Searches the Kennzeichen column for nameID. The code treats a negative result as "no
            // row has this identifier".
            int existingRow = a_table.findRowIndex(a_table.indexOfColumn(
                STR_DB_COL_KENNZEICHEN),
                    nameID);

            // if row exists, ask if we want to rewrite row...
            if (existingRow >=0 )
            {
                // The localized text has its $DBITEMNAME$ placeholder replaced by the identifier,
                // then it is shown with Yes and No buttons.
                string stext = CStaticLanguage.rm.getString("strDataOverwrite").Replace(
                        "$DBITEMNAME$", nameID);
                
                ProviderMessageBoxResultEx answer =
                ((IMessageBoxProvider)m_applicationInfo.getAdditionalValue("MessageBoxProvider"))
                    .Show(stext,
                        m_applicationInfo.applicationTitle,
                            ProviderMessageBoxButtons.YesNo,
                                ProviderMessageBoxIcon.Question);

                // Yes deletes the old row before the new one is appended, so the replaced record
                // moves to the end of the table. Any other answer leaves the rows unchanged and
                // makes the method return false, though any columns added above remain.
                if (answer == ProviderMessageBoxResultEx.Yes)
                {
                    // user chose to overwrite existing row..
                    a_table.deleteRow(existingRow);
                }
                else
                {
                    retVal = false;
                }
            }

            // The new row is addressed as getRowCount() - 1, the last row after addRow. Every
            // setItem recomputes this expression, so no rows may be added or removed between these
            // calls.
            if (retVal)
            {
                // add a row
                a_table.addRow();

                a_table.setItem(STR_DB_COL_KENNZEICHEN,
                    a_table.getRowCount() - 1,
                    nameID);

                a_table.setItem(STR_DB_COL_MEDIA,
                    a_table.getRowCount() - 1,
                    displayName);

                a_table.setItem(STR_DB_COL_DURCHMESSER,
                    a_table.getRowCount() - 1,
                    diameter);

                a_table.setItem(STR_DB_COL_LAENGE,
                    a_table.getRowCount() - 1,
                    length);

                a_table.setItem(STR_DB_COL_WINKEL,
                    a_table.getRowCount() - 1,
                    angle);

                // bottom is stored as its integer text; for example, 2 becomes "2".
                a_table.setItem(STR_DB_COL_BODENFORM,
                    a_table.getRowCount() - 1,
                    bottom.ToString());

                a_table.setItem(STR_DB_COL_RADIUS_R,
                    a_table.getRowCount() - 1,
                    bottomRadius);

                a_table.setItem(STR_DB_COL_RADIUS_RHO,
                    a_table.getRowCount() - 1,
                    cornerRadius);

                a_table.setItem(STR_DB_COL_ZUL_FUELLGRAD,
                    a_table.getRowCount() - 1,
                    fillingLevel);
            }

            return retVal;
        }
        #endregion

    }
}
