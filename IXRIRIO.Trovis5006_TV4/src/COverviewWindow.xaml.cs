/*
 * WPF window that shows tag, flow and option texts, a nine-row gas table filled through
 * setMediumData, and a combo box of measuring cell ranges checked against minDP100 and maxDP100.
 * Every displayed value is a dependency property, bound with the window as its own DataContext. On
 * load it hooks the communication adapter's result and error events and either reads the cell
 * range asynchronously by cellRangeSspID or, when that ID is empty, evaluates cellRange at once.
 * Both event handlers end in fillMeasuringRange, which fills rangeItems and colours the info area.
 * Window_Closing cancels itself while m_bReadCommandInQueue is set, and the next handler then
 * calls Close instead of updating the range.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Globalization;

using IXRIRIO.CoreObjects;

using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;

using IXRIRIO.TV4Interfaces;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5006_TV4
{
    public partial class COverviewWindow : Window
    {
        /// <summary>
        /// The string properties default to placeholder texts such as "MYNAME", which stay visible
        /// until a caller assigns real values.
        /// </summary>
        public static DependencyProperty TAGTextProperty = DependencyProperty.Register("TAGText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty TAGNameProperty = DependencyProperty.Register("TAGName", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty flowMediumNameProperty = DependencyProperty.Register("flowMediumName", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowMediumUnitProperty = DependencyProperty.Register("flowMediumUnit", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty flowMCNProperty = DependencyProperty.Register("flowMCN", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowDP0Property = DependencyProperty.Register("flowDP0", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowDP100Property = DependencyProperty.Register("flowDP100", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty flowPTankProperty = DependencyProperty.Register("flowPTank", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty legendText1Property = DependencyProperty.Register("legendText1", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYLEGENDTEXT1"));
        public static DependencyProperty legendValue1Property = DependencyProperty.Register("legendValue1", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYALARM1"));
        public static DependencyProperty legendText2Property = DependencyProperty.Register("legendText2", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYLEGENDTEXT1"));
        public static DependencyProperty legendValue2Property = DependencyProperty.Register("legendValue2", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYALARM1"));

        /// <summary>
        /// The default collection in this metadata is one instance shared by every window. The
        /// constructor therefore gives each window its own collection, so inserts never reach the
        /// shared default.
        /// </summary>
        public static DependencyProperty rangeItemsProperty = DependencyProperty.Register("rangeItems", typeof(ObservableCollection<string>), typeof(COverviewWindow), new FrameworkPropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// Cell range in mbar; -1 means unknown. The constructor sets -1, and only the read result
        /// handler replaces it.
        /// </summary>
        private int cellRange { get; set; }
        /// <summary>
        /// Device ID read on load to learn the cell range. An empty string skips the read, so it
        /// must be set before the window loads.
        /// </summary>
        public string cellRangeSspID { get; set; }

        /// <summary>
        /// Together with maxDP100, this is the pressure span a range must cover: a range r fits
        /// when r * 0.2 &lt;= minDP100 and r * 1.1 &gt;= maxDP100.
        /// </summary>
        public double minDP100 { get; set; }

        public double maxDP100 { get; set; }

        /// <summary>
        /// Candidate full-scale ranges in mbar, in ascending order. fillMeasuringRange indexes
        /// exactly ten entries, so the list must keep at least ten.
        /// </summary>
        public IList<double> tableRanges = new double[] { 60, 100, 160, 250, 400, 600, 1000, 1600, 2500, 3600 };
        
        /// <summary>
        /// Null by default; the constructor replaces it with a fixed array of nine rows, which
        /// setMediumData fills.
        /// </summary>
        public static DependencyProperty gasDataListProperty = DependencyProperty.Register("gasDataList", typeof(IList<CGasDataRow>), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));

        internal IList<CMedium300> mediumList { get; set; }

        public static DependencyProperty tankProperty = DependencyProperty.Register("tank", typeof(Drawing), typeof(COverviewWindow), new FrameworkPropertyMetadata(null) );

        /// <summary>
        /// Gray while loading, Gold once some range fits, and Red when none fits.
        /// </summary>
        public static DependencyProperty infoBackgroundBrushProperty = DependencyProperty.Register("infoBackgroundBrush", typeof(Brush), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Starts false, and only fillMeasuringRange sets it, always to true. Once a range has
        /// matched it stays true for later calls.
        /// </summary>
        public static DependencyProperty isMeasuringRangeValidProperty = DependencyProperty.Register("isMeasuringRangeValid", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Starts true. It is cleared when a known device range fits, and the combo box handler
        /// recomputes it from the selected entry.
        /// </summary>
        public static DependencyProperty isMeasuringRangeUnknownProperty = DependencyProperty.Register("isMeasuringRangeUnknown", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));

        public string TAGText
        {
            get { return (string)GetValue(TAGTextProperty); }
            set { SetValue(TAGTextProperty, value); }
        }

        public string TAGName
        {
            get { return (string)GetValue(TAGNameProperty); }
            set { SetValue(TAGNameProperty, value); }
        }

        public string flowMediumName
        {
            get { return (string)GetValue(flowMediumNameProperty); }
            set { SetValue(flowMediumNameProperty, value); }
        }

        public string flowMediumUnit
        {
            get { return (string)GetValue(flowMediumUnitProperty); }
            set { SetValue(flowMediumUnitProperty, value); }
        }

        public string flowMCN
        {
            get { return (string)GetValue(flowMCNProperty); }
            set { SetValue(flowMCNProperty, value); }
        }

        public string flowDP0
        {
            get { return (string)GetValue(flowDP0Property); }
            set { SetValue(flowDP0Property, value); }
        }

        public string flowDP100
        {
            get { return (string)GetValue(flowDP100Property); }
            set { SetValue(flowDP100Property, value); }
        }

        public string flowPTank
        {
            get { return (string)GetValue(flowPTankProperty); }
            set { SetValue(flowPTankProperty, value); }
        }

        public string legendText1
        {
            get { return (string)GetValue(legendText1Property); }
            set { SetValue(legendText1Property, value); }
        }

        public string legendValue1
        {
            get { return (string)GetValue(legendValue1Property); }
            set { SetValue(legendValue1Property, value); }
        }

        public string legendText2
        {
            get { return (string)GetValue(legendText2Property); }
            set { SetValue(legendText2Property, value); }
        }

        public string legendValue2
        {
            get { return (string)GetValue(legendValue2Property); }
            set { SetValue(legendValue2Property, value); }
        }

        public ObservableCollection<string> rangeItems
        {
            get { return (ObservableCollection<string>)GetValue(rangeItemsProperty); }
            set { SetValue(rangeItemsProperty, value); }
        }

        public IList<CGasDataRow> gasDataList
		{
			get { return (IList<CGasDataRow>)GetValue(gasDataListProperty); }
			set { SetValue(gasDataListProperty, value); }
		}

        public Drawing tank
        {
            get { return (Drawing)GetValue(tankProperty); }
            set { SetValue(tankProperty, value); }
        }

        public Brush infoBackgroundBrush
        {
            get { return (Brush)GetValue(infoBackgroundBrushProperty); }
            set { SetValue(infoBackgroundBrushProperty, value); }
        }

        public bool isMeasuringRangeValid
        {
            get { return (bool)GetValue(isMeasuringRangeValidProperty); }
            set { SetValue(isMeasuringRangeValidProperty, value); }
        }

        public bool isMeasuringRangeUnknown
        {
            get { return (bool)GetValue(isMeasuringRangeUnknownProperty); }
            set { SetValue(isMeasuringRangeUnknownProperty, value); }
        }

        /* The mode that has any influence on a visible gui justs have to be added 
         * as a dependency property to be visible for the gui
         */

        public static DependencyProperty isModeStandardProperty = DependencyProperty.Register("isModeStandard", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty isModeFlowProperty = DependencyProperty.Register("isModeFlow", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty isModeFlowCountProperty = DependencyProperty.Register("isModeFlowCount", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty isModeBasicProperty = DependencyProperty.Register("isModeBasic", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));

        public bool isModeStandard
        {
            get { return (bool)GetValue(isModeStandardProperty); }
            set { SetValue(isModeStandardProperty, value); }
        }

        public bool isModeFlow
        {
            get { return (bool)GetValue(isModeFlowProperty); }
            set { SetValue(isModeFlowProperty, value); }
        }

        public bool isModeFlowCount
        {
            get { return (bool)GetValue(isModeFlowCountProperty); }
            set { SetValue(isModeFlowCountProperty, value); }
        }

        public bool isModeBasic
        {
            get { return (bool)GetValue(isModeBasicProperty); }
            set { SetValue(isModeBasicProperty, value); }
        }


        /// <summary>
        /// Text/value pairs for the option rows, with the same "MYNAME" placeholder until assigned.
        /// </summary>
        public static DependencyProperty optionBargraphTextProperty = DependencyProperty.Register("optionBargraphText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionBargraphValueProperty = DependencyProperty.Register("optionBargraphValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty optionRecognitionTextProperty = DependencyProperty.Register("optionRecognitionText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionRecognitionValueProperty = DependencyProperty.Register("optionRecognitionValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty optionLCDTextProperty = DependencyProperty.Register("optionLCDText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionLCDValueProperty = DependencyProperty.Register("optionLCDValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty optionBatterieTextProperty = DependencyProperty.Register("optionBatterieText", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));
        public static DependencyProperty optionBatterieValueProperty = DependencyProperty.Register("optionBatterieValue", typeof(string), typeof(COverviewWindow), new FrameworkPropertyMetadata("MYNAME"));

        public static DependencyProperty isModeBatterieProperty = DependencyProperty.Register("isModeBatterie", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty isModeLCDProperty = DependencyProperty.Register("isModeLCD", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));
        public static DependencyProperty isRow2TextBoxProperty = DependencyProperty.Register("isRow2TextBox", typeof(bool), typeof(COverviewWindow), new FrameworkPropertyMetadata(null));

        public string optionBargraphText
        {
            get { return (string)GetValue(optionBargraphTextProperty); }
            set { SetValue(optionBargraphTextProperty, value); }
        }

        public string optionBargraphValue
        {
            get { return (string)GetValue(optionBargraphValueProperty); }
            set { SetValue(optionBargraphValueProperty, value); }
        }

        public string optionRecognitionText
        {
            get { return (string)GetValue(optionRecognitionTextProperty); }
            set { SetValue(optionRecognitionTextProperty, value); }
        }

        public string optionRecognitionValue
        {
            get { return (string)GetValue(optionRecognitionValueProperty); }
            set { SetValue(optionRecognitionValueProperty, value); }
        }

        public string optionLCDText
        {
            get { return (string)GetValue(optionLCDTextProperty); }
            set { SetValue(optionLCDTextProperty, value); }
        }

        public string optionLCDValue
        {
            get { return (string)GetValue(optionLCDValueProperty); }
            set { SetValue(optionLCDValueProperty, value); }
        }

        public string optionBatterieText
        {
            get { return (string)GetValue(optionBatterieTextProperty); }
            set { SetValue(optionBatterieTextProperty, value); }
        }

        public string optionBatterieValue
        {
            get { return (string)GetValue(optionBatterieValueProperty); }
            set { SetValue(optionBatterieValueProperty, value); }
        }

        public bool isModeBatterie
        {
            get { return (bool)GetValue(isModeBatterieProperty); }
            set { SetValue(isModeBatterieProperty, value); }
        }

        public bool isModeLCD
        {
            get { return (bool)GetValue(isModeLCDProperty); }
            set { SetValue(isModeLCDProperty, value); }
        }

        public bool isRow2TextBox
        {
            get { return (bool)GetValue(isRow2TextBoxProperty); }
            set { SetValue(isRow2TextBoxProperty, value); }
        }

        /// <summary>
        /// Source of the communication adapter, looked up in the constructor.
        /// </summary>
        IApplicationInfo m_applicationInfo;

        /// <summary>
        /// Window_Closing disposes this adapter, so it cannot be used by this window again after
        /// closing.
        /// </summary>
        IEasyCommunicationAdapter m_communication;	// communication access data

        /// <summary>
        /// defines when the window has to be closed after the reading of actual bargraph settings
        /// from the device
        /// </summary>
        private bool m_bClosing;

        /// <summary>
        /// defines if the devices has to wait for the response of a command targeting the device
        /// </summary>
        private bool m_bReadCommandInQueue;

        /// <summary>
        /// Sets up the gui state and the nine gas rows. Row values are filled later by
        /// setMediumData, and the range list is built only after the window has loaded.
        /// </summary>
        public COverviewWindow( IApplicationInfo a_applicationInfo )
        {
            // Must run before translateControl and any access to the named controls, since it
            // creates them from the XAML.
            InitializeComponent();

            // Borrows the main window's icon, so the application must already have a main window.
            this.Icon = System.Windows.Application.Current.MainWindow.Icon;

            CStaticLanguage.rm.translateControl(this);		// translate the graphical elements

			this.DataContext = this;		// we want to handle data bindings via own properties 

			m_applicationInfo = a_applicationInfo;
            // prepare gui

            rangeItems = new ObservableCollection<string>();

            // All mode flags start false; callers switch on the ones that apply after
            // construction.
            isModeStandard = false;
            isModeFlow = false;
            isModeFlowCount = false;
            isModeBasic = false;
            // The application info must hold the adapter under this key. A value of another type
            // makes the cast throw here, and Window_Loaded needs a non-null adapter.
            m_communication = (IEasyCommunicationAdapter)m_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            m_bClosing = false;
            m_bReadCommandInQueue = false;

            // Exactly nine rows, matching the nine value rows setMediumData copies from each table
            // column.
            this.gasDataList = new CGasDataRow[9];
            for (int nRow = 0; nRow < 9; ++nRow)
            {
                this.gasDataList[nRow] = new CGasDataRow();
                // Row labels come from resource keys built from the index; for example, nRow 3
                // reads "strOverviewRow3".
                this.gasDataList[nRow].name = CStaticLanguage.rm.getString("strOverviewRow" + nRow.ToString());
            }

            isMeasuringRangeValid = false;
            // -1 marks the range as unknown, so without a successful read fillMeasuringRange lists
            // every fitting table range.
            cellRange = -1;
            isMeasuringRangeUnknown = true;
            isModeBatterie = false;
            isRow2TextBox = true;
        }

        /// <summary>
        /// Maps a limit to its localized MIN or MAX text; any other enum value returns "???".
        /// </summary>
        public string getAlarmText(TMinMaxLimit a_nLimit)
        {
            switch (a_nLimit)
            {
                case TMinMaxLimit.MIN_MAX_LIMIT_MIN:
                    return CStaticLanguage.rm.getString("strOverviewMIN");

                case TMinMaxLimit.MIN_MAX_LIMIT_MAX:
                    return CStaticLanguage.rm.getString("strOverviewMAX");

                default:
                    return "???";
            }
        }

        /// <summary>
        /// Sets the medium data table
        /// </summary>
        /// <param name="a_table"></param>
        public void setMediumData(IList<IList<string>> a_table )
        {
            // The table is column-major: a_table[c][0] is the header of gas column c, and
            // a_table[c][1..9] are its nine row values. It needs at least four columns of ten
            // entries each, or the indexing throws.
            m_ctrlGas1GridViewColumnHeader.Content = a_table[0][0];
            m_ctrlGas2GridViewColumnHeader.Content = a_table[1][0];
            m_ctrlGas3GridViewColumnHeader.Content = a_table[2][0];
            m_ctrlGas4GridViewColumnHeader.Content = a_table[3][0];

            // Copies row values by shifting past the header; for example, a_table[2][5] becomes
            // gasDataList[4].gas3.
            for (int nRow = 0; nRow < 9; ++nRow)
            {
                this.gasDataList[nRow].gas1 = a_table[0][nRow + 1];
                this.gasDataList[nRow].gas2 = a_table[1][nRow + 1];
                this.gasDataList[nRow].gas3 = a_table[2][nRow + 1];
                this.gasDataList[nRow].gas4 = a_table[3][nRow + 1];

            }

        }

        /// <summary>
        /// Builds the combo box entries for a cell range and sets the info text and colour. Entries
        /// are inserted into rangeItems without clearing it first, so each call adds to what
        /// earlier calls left.
        /// </summary>
        private void fillMeasuringRange(int a_nRange )
        {
            // A negative range means unknown, as with the -1 set by the constructor and kept when
            // the read fails.
            if (a_nRange < 0)
            {
                // the measuring cell range is unknown
                int nIndex = 0;

                // proceed on by writing all tableRange entries which fit into the up and down range capabilities with respect
                // to the measuring cell range

                rangeItems.Insert(nIndex, CStaticLanguage.rm.getString("strOverviewSelectCell"));
                // Table ranges are inserted after the prompt, which stays at index 0 unless the
                // error entry is added later.
                ++nIndex;

                // Inserts every table range that fits, in ascending order. For example, with
                // minDP100 60 and maxDP100 100, 100 fits (20 <= 60, 110 >= 100), 160 and 250 fit,
                // and 400 fails (80 > 60). The list becomes the prompt, 0 - 100, 0 - 160 and 0 -
                // 250 mbar.
                for (int nDP100 = 0; nDP100 < 10; ++nDP100)
                {
                    // The range's 20 percent must not exceed the lowest needed differential
                    // pressure, and its 110 percent must reach the highest.
                    if ((tableRanges[nDP100] * 0.2 <= minDP100) && (tableRanges[nDP100] * 1.1 >= maxDP100))
                    {
                        isMeasuringRangeValid = true;
                        // The "0." format with the invariant culture prints a whole number with no
                        // decimals, so 1600 gives "0 - 1600 mbar".
                        rangeItems.Insert(nIndex, "0 - " + tableRanges[nDP100].ToString("0.", CultureInfo.InvariantCulture)+ " mbar");
                        ++nIndex;
                    }

                }
                
            }
            else
            {
                // the measuring cell range is known
                if ((a_nRange * 0.2 <= minDP100) && (a_nRange * 1.1 >= maxDP100))
                {
                    // With a known range the same test is applied once. For example, 250 with
                    // minDP100 60 and maxDP100 100 gives 50 <= 60 and 275 >= 100, so "0 - 250
                    // mbar" is listed and the range is no longer unknown. A range that does not
                    // fit adds nothing here.
                    isMeasuringRangeValid = true;
                    rangeItems.Insert(0, "0 - " + a_nRange.ToString("0.", CultureInfo.InvariantCulture) + " mbar");
                    isMeasuringRangeUnknown = false;
                }

            }

            // When nothing fits, the error entry goes to index 0, ahead of the prompt if the range
            // was unknown. The list then reads error entry, prompt.
            if ( !isMeasuringRangeValid)
            {
                //  no range matches the given requirement, hence select the fitting range
                m_ctrlInfoTextBlock.Text = CStaticLanguage.rm.getString("strOverviewError");
                
                infoBackgroundBrush = System.Windows.Media.Brushes.Red;

                rangeItems.Insert(0, CStaticLanguage.rm.getString("strOverviewErrorCell"));
            }
            else
            {
                // At least one range fits, so the info area shows the warning text in gold.
                m_ctrlInfoTextBlock.Text = CStaticLanguage.rm.getString("strOverviewWarning");
                infoBackgroundBrush = System.Windows.Media.Brushes.Gold;
            }

            // Selects the first entry. When this changes the selection, SelectionChanged
            // re-derives isMeasuringRangeUnknown from that entry's text.
            m_ctrlRangeComboBox.SelectedIndex = 0;

        }

        /// <summary>
        /// Shows a neutral gray state, then starts the asynchronous range read or evaluates the
        /// range at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_ctrlInfoTextBlock.Text = CStaticLanguage.rm.getString("strOverviewWarning");
            infoBackgroundBrush = System.Windows.Media.Brushes.Gray;

            // The adapter receives this window as its invoke target; Window_Closing resets it to
            // null.
            m_communication.invokeObject = (CWPFInvokeWrapper)this;

            // The handlers are removed again in Window_Closing. Removing with new delegate
            // instances works because delegates compare equal by target and method.
            m_communication.readAsyncResultEvent += new ReadResultEventHandler(this.m_communication_readAsyncResultEvent);
            m_communication.errorResultEvent += new ErrorEventHandler(this.m_communication_errorResultEvent);
            // Without an ID no read is made. cellRange is still -1 here, so the unknown-range list
            // is built.
            if (cellRangeSspID != "")
            {
                // The outcome arrives later in either m_communication_readAsyncResultEvent or
                // m_communication_errorResultEvent.
                m_communication.readAsync(cellRangeSspID);

            }
            else
            {
                
                fillMeasuringRange(cellRange);
            }

        }

        /// <summary>
        /// On a failed read the range is evaluated with cellRange, which a successful read has not
        /// replaced, so the unknown-range list is built.
        /// </summary>
        private void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_bReadCommandInQueue = false;

            // A close was requested while the command was pending, so finish the close instead of
            // filling the list.
            if (m_bClosing)
            {
                Close();
                return;
            }

            fillMeasuringRange(cellRange);
        }

        private void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bReadCommandInQueue = false;

            if (m_bClosing)
            {
                Close();
                return;
            }

            // The device's integer value becomes the known range in mbar and is tested directly
            // against minDP100 and maxDP100; for example, 160 is listed only if 32 <= minDP100 and
            // 176 >= maxDP100.
            cellRange = a_ReadEventArgs.intValue;

            fillMeasuringRange(cellRange);

        }

        // close window on closing
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // stop all async commands and wait for error of the async commands to complete before closing window
            m_bClosing = true;
              
            // While a command is flagged as pending the close is cancelled. The next result or
            // error handler sees m_bClosing and calls Close, which re-enters here with the flag
            // cleared.
            if (m_bReadCommandInQueue)
            {
                e.Cancel = true;
                return;
            }

            // Unhooks the handlers before disposing, so the adapter no longer calls into this
            // closed window.
            m_communication.readAsyncResultEvent -= new ReadResultEventHandler(this.m_communication_readAsyncResultEvent);
            m_communication.errorResultEvent -= new ErrorEventHandler(this.m_communication_errorResultEvent);

            m_communication.invokeObject = null;
            m_communication.Dispose();	// needed to unload no longer used pipeProxy
        }

        /// <summary>
        /// Recomputes isMeasuringRangeUnknown from the selected entry.
        /// </summary>
        private void m_ctrlRangeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The range counts as unknown exactly when the selected entry's text equals the
            // localized select-cell prompt; the comparison is by text, not by position.
            isMeasuringRangeUnknown = ( rangeItems[m_ctrlRangeComboBox.SelectedIndex] == CStaticLanguage.rm.getString("strOverviewSelectCell") );
        }
    }
}
