/*
 * Shows a WPF print-preview window for one CPrintDataObject: the user picks a printer, page setup,
 * content checkboxes and a page range, and the dialog rebuilds and displays the document's fixed
 * pages, then prints them. Every settings change ends in CalcPreview, which writes the settings
 * back into the data object, calls Rebuild and BuildPages, and manages the progress bar and viewer
 * state. Long work runs on the UI thread, so SubstDoEvents pumps the dispatcher, and handlers that
 * fire during a build only set flags (StopRequested, m_bPreviewRequested, m_bCloseRequested) that
 * CalcPreview's loop acts on afterwards. The first build starts from the Activated handler once
 * Loaded has filled the printer list.
 */
using IXRIRIO.PrUtils;
using System;
using System.Drawing.Printing;
using System.Globalization;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PageSetupDialog = System.Windows.Forms.PageSetupDialog;

namespace IXRIRIO.TV4DatabasePrinter
{
    /// <summary>
    /// Interaction logic for PrintSetup.xaml
    /// </summary>
    public partial class CPrintSetup : System.Windows.Window
    {
        /// <summary>
        /// Handler shape for a get-page-completed event with GetPageCompletedEventArgs.
        /// </summary>
        public delegate void GetPageCompletedEventHandler(object sender, GetPageCompletedEventArgs e);

        /// <summary>
        /// Viewer layout modes; the last one chosen is stored in m_dvState and reapplied whenever
        /// the window is resized.
        /// </summary>
        private enum DocViewerStates
        {
            ZOOM = 0,
            FITPAGE = 1,
            FITWIDTH = 2,
            FITHEIGHT = 3,
            MOREPAGES = 4,
        }

        /// <summary>
        /// Data object supplying settings, printer list, the fixed document and the build and print
        /// operations; the constructor gives it a back-reference to this window.
        /// </summary>
        CPrintDataObject m_PrintDaten = null;
        private System.Drawing.Printing.PageSettings m_pageSet = null;
        /// <summary>
        /// Starts at ZOOM, so resizing changes nothing until a fit mode has been chosen.
        /// </summary>
        private DocViewerStates m_dvState = DocViewerStates.ZOOM;

        //Druckvorgang muss noch freigegeben werden
        private bool m_PrintingEnabled = false; 

        /// <summary>
        /// Set true so that the first activation after loading builds a preview; CalcPreview clears
        /// it on each pass, so later activations return at once.
        /// </summary>
        private bool m_bPreviewRequested = true;      // CalcPreview angfordert 
        /// <summary>
        /// True only while PrintPages runs; the Closing handler cancels any close attempt during
        /// that time.
        /// </summary>
        private bool m_bPrintActive = false;
        /// <summary>
        /// Set when a close is attempted during a build; CalcPreview calls Close itself once the
        /// running build returns.
        /// </summary>
        private bool m_bCloseRequested = false;
        /// <summary>
        /// True from the start of a build pass until its pages are done; handlers check it to
        /// decide between starting CalcPreview and only requesting a restart.
        /// </summary>
        private bool m_bCalcRunning = false;
        /// <summary>
        /// Backing field of StopRequested, set when settings change mid-build so CalcPreview
        /// discards the finished pass and loops again.
        /// </summary>
        private bool m__bStopRequested = false;
        /// <summary>
        /// Loop condition of CalcPreview: it keeps rebuilding until a pass ends without a stop
        /// request and sets this true.
        /// </summary>
        private bool m_bPreviewFinished = false;
        /// <summary>
        /// Selects how progressValue scales incoming values: 0 shows them unchanged, 1 to 4 map
        /// them into successive quarter bands.
        /// </summary>
        private int m_iProgressMode = 0;
        /// <summary>
        /// Last raw progress value; a drop below it in mode 1 is taken as a new phase and moves to
        /// mode 2.
        /// </summary>
        private double m_fLastProgressPartValue = 0.0;
        private double m_fLastProgressValue = 0.0;
        /// <summary>
        /// Guards the selection and checkbox handlers, which would otherwise start builds while
        /// Loaded is still filling the controls.
        /// </summary>
        private bool m_bLoadCompleted = false;
        //---------------------------------------------------------






        public CPrintSetup(CPrintDataObject a_PrintDaten)
        {
            // The back-reference is set before InitializeComponent, and the DataContext is set
            // after it, so XAML bindings resolve against the data object.
            m_PrintDaten = a_PrintDaten;
            m_PrintDaten.SetupDialog = this;
            if( Application.Current != null )
                Icon = Application.Current.MainWindow.Icon;
            InitializeComponent();
            DataContext = m_PrintDaten;
        }

        #region Event Handlers

        /// <summary>
        /// PrintDialog_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintDialog_Loaded( object sender, RoutedEventArgs e )
        {
            // A missing data object closes the window with a false DialogResult.
            if( m_PrintDaten == null )
            {
                DialogResult = false;
                Close();
            }
            // Fills the texts and checkboxes from the data object before any build reads them
            // back.
            InitControls();
            LoadCheckboxes();

            // Printersettings oder Defaults setzen
            m_pageSet = m_PrintDaten.PageSettings;

            
            // Dokument setzen
            m_ctrlDocumentViewer.Document = m_PrintDaten.FixedDocument;

            comboBox1.Items.Clear();

            // Finds the index of the data object's current printer while filling the combo box; if
            // the name is absent, iSelPrinter stays -1.
            string SelName = m_PrintDaten.PrinterName;

            Int32 iSelPrinter = -1;
            Int32 iIndex = -1;
            foreach( String printer in m_PrintDaten.GetPrinterList() )
            {
                iIndex++;
                comboBox1.Items.Add( printer );
                if( printer == SelName )
                    iSelPrinter = iIndex;
            }

            if( comboBox1.Items.Count == 0 )
            {
                MessageBox.Show
                (
                    PrintData.Translate( "Tv4Print.ErrorNoPrinter" ),
                    PrintData.Translate( "TV4Print.Setup_DlgTitle" ),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand
                );
                // PrintDialog_Activated may be waiting for this method; with no preview left to
                // build it stops waiting instead of building one for the closed dialog.
                m_bPreviewRequested = false;
                m_bPreviewFinished = true;
                Close();
                return;
            }



            // When the stored printer is not in the list, the first entry is chosen and written
            // into the page settings so the build uses it. Setting SelectedIndex raises
            // SelectionChanged, but m_bLoadCompleted is still false here, so no build starts.
            if( iSelPrinter < 0 )
            {
                iSelPrinter = 0;
                comboBox1.SelectedIndex = iSelPrinter;
                string sDefaultPrinter = (string)comboBox1.SelectedValue;
                m_pageSet.PrinterSettings.PrinterName = sDefaultPrinter;
            }
            else
                comboBox1.SelectedIndex = iSelPrinter;

            // Releases the handlers and the waiting Activated loop; Activate then raises
            // Activated, which runs the first CalcPreview.
            m_bPreviewRequested = true;
            m_bLoadCompleted = true;

            Activate();
        }

        /// <summary>
        /// PrintDialog_Activated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintDialog_Activated( object sender, EventArgs e )
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            // Pumps the dispatcher until Loaded has finished and then runs CalcPreview once;
            // because CalcPreview clears m_bPreviewRequested, re-activations of the window skip
            // this loop.
            while( m_bPreviewRequested && !m_bCalcRunning )
            {
                SubstDoEvents();

                if( sw.ElapsedMilliseconds > 5000 )
                {
                    CalcPreview();
                    break;
                }

                // Builds only when loading is complete, so the build sees the printer Loaded
                // selected.
                if( m_bLoadCompleted == true )
                    if( m_bPreviewRequested )
                    {
                        CalcPreview();
                        break;
                    }
                sw.Stop();
            }
        }

        private void InitControls()
        {
            // Each caption comes from PrintData.Translate by key, so a change to a key string
            // changes the displayed text.
            Title = PrintData.Translate( "TV4Print.Setup_DlgTitle" );
            m_ctrlBtnPageSetup.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_PageSetup" );

            m_ctrlGroupSelect.Header = PrintData.Translate( "m_ctrlTV4Print.Setup_GrpSelect" );
            m_ctrlGroupPrinter.Header = PrintData.Translate( "m_ctrlTV4Print.Setup_GrpPrinter" );
            m_ctrlGroupRange.Header = PrintData.Translate( "m_ctrlTV4Print.Setup_GrpRange" );

            m_ctrlCbCustomerData.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_CbCustomerData" );
            m_ctrlCbContent.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_CbContent" );
            m_ctrlCbComments.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_CbComments" );
            m_ctrlCbGraphics.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_CbGraphics" );

            m_ctrlRbAllPages.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_RbAlles" );
            m_ctrlRbRange.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_RbAuswahl" );
            m_ctrlLbFrom.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_LbVon" );
            m_ctrlLbTo.Content = PrintData.Translate( "m_ctrlTV4Print.Setup_LbBis" );

            m_ctrlBtnPrint.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtnPrint" );
            m_ctrlBtnZoomIn.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtnZoomIn" );
            m_ctrlBtnZoomOut.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtnZoomOut" );
            m_ctrlBtnPage.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtnPage" );
            m_ctrlBtnWidth.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtnWidth" );
            m_ctrlBtnHeight.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtnHeight" );
            m_ctrlBtn2Pages.ToolTip = PrintData.Translate( "TV4Print.TTip.m_ctrlBtn2Pages" );

            // The content checkboxes apply only to multi-page print types; for any other type the
            // group is collapsed and takes no space.
            if( PrintData.PrintType != CPrintDataObject.PrintTypes.MultiplePages )
                m_ctrlGroupSelect.Visibility = System.Windows.Visibility.Collapsed;

            m_ctrlProgressBar.Height = 24;    // 1cm
        }

        public CPrintDataObject PrintData
        {
            get { return m_PrintDaten; }
        }

        bool LoadCheckboxes()
        {
            // Copies the four content flags from the data object into the checkboxes; it returns
            // false, doing nothing, without a data object.
            if( PrintData == null )
                return false;

            m_ctrlCbCustomerData.IsChecked = PrintData.ChkKundendaten;
            m_ctrlCbContent.IsChecked = PrintData.ChkInhaltsverzeichnis;
            m_ctrlCbComments.IsChecked = PrintData.ChkKommentare;
            m_ctrlCbGraphics.IsChecked = PrintData.ChkGrafiken;
            return true;
        }

        bool SaveSettings()
        {
            // Called at the start of each build pass, so Rebuild and BuildPages read the current
            // checkboxes, page settings and printer.
            bool bChanged = SaveCheckboxes();

            // The printer settings are also assigned separately, taken from those held inside
            // m_pageSet.
            m_PrintDaten.PageSettings = m_pageSet;
            m_PrintDaten.PrinterSettings = m_pageSet.PrinterSettings;
            return bChanged;
        }

        bool SaveCheckboxes()
        {
            Boolean bChanged = false;

            // Each comparison uses ToBool, so an indeterminate checkbox counts as false; the
            // result is true if any of the four flags differs.
            if( PrintData.ChkKundendaten != ToBool( m_ctrlCbCustomerData.IsChecked ) )
                bChanged = true;
            if( PrintData.ChkInhaltsverzeichnis != ToBool( m_ctrlCbContent.IsChecked ) )
                bChanged = true;
            if( PrintData.ChkKommentare != ToBool( m_ctrlCbComments.IsChecked ) )
                bChanged = true;
            if( PrintData.ChkGrafiken != ToBool( m_ctrlCbGraphics.IsChecked ) )
                bChanged = true;

            // All four flags are written back whether or not they changed.
            PrintData.ChkKundendaten = ToBool( m_ctrlCbCustomerData.IsChecked );
            PrintData.ChkInhaltsverzeichnis = ToBool( m_ctrlCbContent.IsChecked );
            PrintData.ChkKommentare = ToBool( m_ctrlCbComments.IsChecked );
            PrintData.ChkGrafiken = ToBool( m_ctrlCbGraphics.IsChecked );
            return bChanged;
        }
        #region Pageeinstellungen

        /// <summary>
        /// Handling Page Setup Click
        /// Aufruf vom "Seite einrichten"-Menü.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnPageSetup_Click( object sender, RoutedEventArgs e )
        {
            // Opens the Windows Forms page setup dialog on copies of the current settings, so
            // cancelling leaves m_pageSet as it was.
            PageSetupDialog dlg = new PageSetupDialog();

            // default
            dlg.Document = m_PrintDaten.printDocument;

            // The dialog works on clones; m_pageSet is replaced only after OK and a real change.
            dlg.PageSettings = ( PageSettings ) m_pageSet.Clone();
            dlg.PrinterSettings = ( PrinterSettings ) m_pageSet.PrinterSettings.Clone();
            Margins oldMargins = ( Margins ) m_pageSet.Margins.Clone();


            // In metric regions the margins given to the dialog are rescaled first. Margins are in
            // hundredths of an inch, so a 1-inch top margin of 100 gives 100 × 25.4 + 0.5 = 2540
            // after truncation, then 2540 / 10 = 254 by integer division; the added 0.099 does not
            // change the truncated result.
            if( RegionInfo.CurrentRegion.IsMetric )
            {
                Int32 imm_AkttopMargin = ( int ) ( dlg.PageSettings.Margins.Top * 25.4 + 0.5 );
                Int32 imm_AktbottomMargin = ( int ) ( dlg.PageSettings.Margins.Bottom * 25.4 + 0.5 );
                Int32 imm_AktleftMargin = ( int ) ( dlg.PageSettings.Margins.Left * 25.4 + 0.5 );
                Int32 imm_AktrightMargin = ( int ) ( dlg.PageSettings.Margins.Right * 25.4 + 0.5 );

                // Konvertieren auf 1/100 Zoll
                dlg.PageSettings.Margins.Top = ( Int32 ) ( imm_AkttopMargin / 10 + 0.099 );
                dlg.PageSettings.Margins.Bottom = ( Int32 ) ( imm_AktbottomMargin / 10 + 0.099 );
                dlg.PageSettings.Margins.Left = ( Int32 ) ( imm_AktleftMargin / 10 + 0.099 );
                dlg.PageSettings.Margins.Right = ( Int32 ) ( imm_AktrightMargin / 10 + 0.099 );

            }

            // On cancel, the margins saved before opening are put back and nothing is rebuilt.
            if( dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK )
            {
                m_pageSet.Margins = oldMargins;
                return;
            }

            bool bPageSettingsChanged = false;
            bool bPrinterSettingsChanged = false;

            // Both comparisons come from CPrintUtils; if neither the page nor the printer settings
            // differ, the method returns without rebuilding.
            bPageSettingsChanged = !CPrintUtils.EqualPageSettings( m_pageSet, dlg.PageSettings );
            bPrinterSettingsChanged = !CPrintUtils.EqualPrinterSettings( m_pageSet.PrinterSettings, dlg.PrinterSettings );

            // Setting the selection can raise comboBox1_SelectionChanged, which writes the printer
            // name into the current m_pageSet before it is replaced below.
            comboBox1.SelectedValue = dlg.PrinterSettings.PrinterName;

            if( !( bPageSettingsChanged || bPrinterSettingsChanged ) )
                return;


            // The dialog's page settings become the working set, and the dialog's printer settings
            // are attached to it.
            m_pageSet = dlg.PageSettings;
            m_pageSet.PrinterSettings = dlg.PrinterSettings;

            // If a build is running, this only flags the restart and CalcPreview's loop picks up
            // the new settings; otherwise the preview is rebuilt at once.
            RequestStop();
            if( m_bCalcRunning == false )
            {
                m_bPreviewFinished = false;
                CalcPreview();
            }
            else
            {
                StopRequested = true;
                m_bPreviewRequested = true;
                m_bPreviewFinished = false;
            }
        }

        private void comboBox1_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
        {
            // Ignores selection changes made while Loaded fills the list.
            if( m_bLoadCompleted == false )
                return;

            string SelPrinter = ( string ) comboBox1.SelectedValue;
            // Reselecting the current printer does nothing once a preview exists; the same name
            // with an unfinished preview still triggers a build.
            if( ( m_pageSet.PrinterSettings.PrinterName == SelPrinter ) && m_bPreviewFinished == true )
                return;
            m_pageSet.PrinterSettings.PrinterName = SelPrinter;

            // Same restart pattern as page setup: rebuild now if idle, otherwise flag a stop so
            // the running CalcPreview loop rebuilds.
            RequestStop();
            if( m_bCalcRunning == false )
            {
                m_bPreviewFinished = false;
                CalcPreview();
            }
            else
            {
                StopRequested = true;
                m_bPreviewRequested = true;
                m_bPreviewFinished = false;
            }
        }

        /// <summary>
        /// CalcPreview
        /// Zentrale Methode, für die Berechung der vorbereiteten Dokumente 
        /// Übergabe an die DocViwerControl 
        /// </summary>
        private void CalcPreview()
        {
            // Each pass writes settings back, rebuilds the document and builds its pages. Handlers
            // that run during the pumping calls set StopRequested, and the pass is then thrown
            // away and repeated with the new settings. The range group stays hidden until a pass
            // completes.
            while( !m_bPreviewFinished )
            {
                HideControl( m_ctrlGroupRange );
                // Settings must be saved before Rebuild so the new document reflects the current
                // printer, page and checkbox choices.
                SaveSettings();
                m_bCalcRunning = true;

                // Rebuild comes before DisableDocumentViewer, which attaches the data object's
                // FixedDocument to the viewer.
                PrintData.Rebuild();  // FixedDoc erzeugen, 

                // The viewer and toolbar stay disabled while pages are built, so navigation and
                // zoom cannot act on a partial document.
                DisableDocumentViewer();
                m_bPreviewRequested = false;
                progressValue = 0.0;
                progressMode = 1;
                progressShow();
                // Lets the progress bar and the disabled viewer render before the long BuildPages
                // call.
                SubstDoEvents();
                m_PrintDaten.BuildPages();

                //-----------------------------------------------------------------------------
                EnableDocumentViewer();

                progressHide();
                // A close requested during the build is honoured here; clearing m_bCalcRunning
                // first lets the Closing handler allow the close this time.
                if( m_bCloseRequested )
                {
                    StopRequested = false;
                    m_bCalcRunning = false;
                    Close();
                }
                // A stop request ends this pass without setting m_bPreviewFinished, so the while
                // loop runs another build.
                if( StopRequested )
                {
                    m_bCalcRunning = false;
                    StopRequested = false;
                    continue;
                }

                //--------
                EnableDocumentViewer();

                m_bCalcRunning = false;
                m_bPreviewFinished = true;


                // The range fields are reset to the full span on each completed build, e.g. 1 to
                // 12 for twelve pages; with one page the group stays hidden.
                if( m_PrintDaten.maxSeiten > 1 )
                {
                    m_ctrlTV4Print_TbFrom.Text = "1";
                    m_ctrlTV4Print_TbTo.Text = m_PrintDaten.maxSeiten.ToString();
                    ShowControl( m_ctrlGroupRange );
                }
            }

        }

        /// <summary>
        /// PrintDialog_PreviewKeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintDialog_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            // Escape acts like the close button, so it also saves the checkboxes and sets
            // DialogResult to true.
            if( e.Key == Key.Escape )
                m_ctrlBtnClose_Click( sender, e );
            else if( m_ctrlDocumentViewer.IsEnabled )
            {
                // Page navigation keys act only while the viewer is enabled, that is, not during a
                // build or print.
                switch( e.Key )
                {
                    case Key.PageDown:
                        m_ctrlDocumentViewer.NextPage();
                        break;
                    case Key.PageUp:
                        m_ctrlDocumentViewer.PreviousPage();
                        break;
                    case Key.Home:
                        m_ctrlDocumentViewer.FirstPage();
                        break;
                    case Key.End:
                        m_ctrlDocumentViewer.LastPage();
                        break;
                }
            }
        }

        private void PrintDialog_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            // In direct-print mode, resizing does not change the viewer layout.
            if( m_PrintDaten.PrintDirectly == true )
                return;

            // Reapplies the last fit mode so FITPAGE, FITWIDTH, FITHEIGHT and MOREPAGES follow the
            // new window size; ZOOM keeps the current zoom.
            SetDocViewerState( m_dvState );
        }

        #endregion

        private void PrintDialog_Closing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Closing is refused outright while printing.
            if( m_bPrintActive )
            {
                e.Cancel = true;
                return;
            }

            // During a build the close is deferred: the flag makes CalcPreview call Close after
            // the build, and the stop request ends the build loop.
            if( m_bCalcRunning == true )
            {
                m_bCloseRequested = true;
                RequestStop();
                e.Cancel = true;

            }
        }


        /// <summary>
        /// ExecutedPrint
        /// Ausdruck des ViewPort; Seitenbereich wird durch bAllPages und iFromPages/iToPages gesteuert
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ExecutedPrint( object sender, ExecutedRoutedEventArgs e )
        {
            try
            {

                // Marks that a print was started; the abort button clears it again.
                m_PrintingEnabled = true;
                // The range chosen sets the pages printed; all pages run from the first to the
                // last (0).
                int iFrom = 0, iTo = 0;
                if( ToBool( m_ctrlRbRange.IsChecked ) )
                {
                    // A text field that fails to parse gives 0; with All Pages checked both bounds
                    // stay 0, meaning the first to the last page.
                    int.TryParse( m_ctrlTV4Print_TbFrom.Text, out iFrom );
                    int.TryParse( m_ctrlTV4Print_TbTo.Text, out iTo );
                }
                m_PrintDaten.iPrintFromPage = iFrom;
                m_PrintDaten.iPrintToPage = iTo;
                int iFromPage = m_PrintDaten.iPrintFromPage;
                int iToPage = m_PrintDaten.iPrintToPage;
                int iMaxSeiten;
                if( ToBool( m_ctrlRbAllPages.IsChecked ) )
                    iMaxSeiten = m_PrintDaten.maxSeiten;

                // Printing happens only when the data object holds at least one built page.
                if( PrintData.fullPageList != null && PrintData.fullPageList.Count > 0 )
                {
                    m_iProgressMode = 0;
                    m_ctrlProgressBar.Value = 0;
                    m_ctrlProgressBar.Visibility = System.Windows.Visibility.Visible;
                    // m_bPrintActive blocks closing and EnableDialog(false) disables the controls
                    // while PrintPages runs; both are undone afterwards and also in the catch
                    // block.
                    m_bPrintActive = true;
                    EnableDialog( false );
                    m_PrintDaten.PrintPages();
                    m_bPrintActive = false;
                    EnableDialog( true );
                    m_ctrlProgressBar.Value = 0;
                    m_ctrlProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch( SystemException ex )
            {
                // After a SystemException the dialog is re-enabled and the message is shown; the
                // exception does not propagate.
                m_bPrintActive = false;
                EnableDialog( true );
                progressHide();
                MessageBox.Show( ex.Message, PrintData.Translate( "TV4Print.Setup_DlgTitle" ), MessageBoxButton.OK, MessageBoxImage.Hand );
            }
        }

        #region Ereignisse der Konrollelemente

        #region Zoomregelung

        /// <summary>
        /// m_ctrlBtnZoomIn_Click
        /// hineinzoomen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnZoomIn_Click( object sender, RoutedEventArgs e )
        {
            m_dvState = DocViewerStates.ZOOM;
            // Zoom in and zoom out are not inverse: 100 becomes 125, and zooming out then gives
            // 93.75.
            m_ctrlDocumentViewer.Zoom *= 1.25;
        }

        /// <summary>
        /// m_ctrlBtnZoomOut_Clisk
        /// herauszoomen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnZoomOut_Click( object sender, RoutedEventArgs e )
        {
            m_dvState = DocViewerStates.ZOOM;
            // Switching to ZOOM stops resize events from refitting the page.
            m_ctrlDocumentViewer.Zoom *= 0.75;
        }

        /// <summary>
        /// m_ctrlBtnZoom1to1_Click
        /// im Maßstab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnZoom11_Click( object sender, RoutedEventArgs e )
        {
            m_dvState = DocViewerStates.ZOOM;
            // Sets the viewer zoom to 100 percent and leaves fit mode.
            m_ctrlDocumentViewer.Zoom = 100.0;
        }

        /// <summary>
        /// m_ctrlBtnPage_Click
        /// gesamte Seite
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnPage_Click( object sender, RoutedEventArgs e )
        {
            SetDocViewerState( DocViewerStates.FITPAGE );
        }

        /// <summary>
        /// m_ctrlBtnWidth_Click
        /// Breite anpassen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnWidth_Click( object sender, RoutedEventArgs e )
        {
            SetDocViewerState( DocViewerStates.FITWIDTH );
        }

        /// <summary>
        /// m_ctrlBtnHeight_Click
        /// Höhe anpassen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtnHeight_Click( object sender, RoutedEventArgs e )
        {
            SetDocViewerState( DocViewerStates.FITHEIGHT );
        }

        /// <summary>
        /// m_ctrlBtn2Pages_Click
        /// Doppelseitenansicht
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlBtn2Pages_Click( object sender, RoutedEventArgs e )
        {
            SetDocViewerState( DocViewerStates.MOREPAGES );
        }

        private void GetPageCompletedHandler( object sender, RoutedEventArgs e )
        {
            // ignore event
        }

        /// <summary>
        /// ExecutedCopy
        /// Copy-Befehle sind nicht gültig
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecutedCopy( object sender, CanExecuteRoutedEventArgs e )
        {
            // Reporting CanExecute false disables copying from the preview.
            e.CanExecute = false;
        }

        #endregion

        /// <summary>
        /// True when no build is running or when a running build has been asked to stop.
        /// </summary>
        public bool Stop
        {
            get { return !m_bCalcRunning || StopRequested; }
        }
        #endregion

        #region event handler

        private void m_ctrlBtnClose_Click( object sender, RoutedEventArgs e )
        {
            // Stores the checkbox states in the data object before closing with DialogResult true.
            SaveCheckboxes();
            DialogResult = true;
            Close();
        }



        /// <summary>
        /// All four content checkboxes share CheckBoxChanged, which rebuilds the preview.
        /// </summary>
        private void m_ctrlCheckBox1_Click( object sender, RoutedEventArgs e )
        {
            CheckBoxChanged();
        }

        private void m_ctrlCheckBox2_Click( object sender, RoutedEventArgs e )
        {
            CheckBoxChanged();
        }

        private void m_ctrlCheckBox3_Click( object sender, RoutedEventArgs e )
        {
            CheckBoxChanged();
        }

        private void m_ctrlCheckBox4_Click( object sender, RoutedEventArgs e )
        {
            CheckBoxChanged();
        }

        private void m_ctrlBtnPrint_Click( object sender, RoutedEventArgs e )
        {
            // Passes null for the routed arguments; ExecutedPrint does not read them.
            ExecutedPrint( sender, null );
        }
        #endregion


        #region internal

        internal void progressShow()
        {
            m_ctrlProgressBar.Visibility = System.Windows.Visibility.Visible;
        }

        internal void progressHide()
        {
            m_ctrlProgressBar.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The setter feeds the progress bar and pumps the dispatcher after each update. In modes 1
        /// to 4 each value is quartered and offset by 25 per mode above 1. In mode 0 the value is
        /// shown unchanged, with the bar's Maximum as the cap.
        /// </summary>
        internal double progressValue
        {
            get
            {
                return m_ctrlProgressBar.Value;
            }
            set
            {
                // While a stop is requested, progress updates are ignored; the pump still runs so
                // the UI keeps responding while the build winds down.
                if( StopRequested )
                {
                    SubstDoEvents();
                    return;
                }
                // A value falling below the previous one in mode 1 marks the start of a second
                // phase, e.g. 90 then 5 moves to mode 2.
                if( value < m_fLastProgressPartValue && progressMode == 1 )
                {
                    progressMode = 2;
                }

                m_fLastProgressPartValue = value;
                // Raw values above the bar's Maximum are capped before scaling.
                if( value > m_ctrlProgressBar.Maximum )
                    value = m_ctrlProgressBar.Maximum;
                double val1;
                switch( progressMode )
                {
                    case 1:
                        {
                            // In mode 2 a value of 40 shows as 40 / 4 + 25 = 35, so each mode
                            // fills its own quarter of a 0–100 range.
                            val1 = value / 4 + ( ( progressMode - 1 ) * 25 );
                            break;
                        }
                    case 2:
                        {
                            val1 = value / 4 + ( ( progressMode - 1 ) * 25 );
                            break;
                        }
                    case 3:
                        {
                            val1 = value / 4 + ( ( progressMode - 1 ) * 25 );
                            break;
                        }
                    case 4:
                        {
                            val1 = value / 4 + ( ( progressMode - 1 ) * 25 );
                            break;
                        }
                    default:
                        {
                            // Mode 0 is used while printing; the value goes to the bar as it is.
                            val1 = value;
                            break;
                        }

                }
                m_fLastProgressValue = val1;
                if( val1 > m_ctrlProgressBar.Maximum )
                {
                    m_ctrlProgressBar.Value = m_ctrlProgressBar.Maximum;
                }
                else
                {
                    // This test uses the unscaled value, so a negative raw value shows the bar's
                    // Minimum.
                    if( value < m_ctrlProgressBar.Minimum )
                    {
                        // Vorgang noch nicht begonnen
                        m_ctrlProgressBar.Value = m_ctrlProgressBar.Minimum;
                    }
                    else
                    {
                        m_ctrlProgressBar.Value = val1;
                    }

                }

                SubstDoEvents();
            }
        }

        /// <summary>
        /// Set to 1 by CalcPreview and to 0 by ExecutedPrint; the progressValue setter moves it
        /// from 1 to 2.
        /// </summary>
        internal int progressMode
        {
            get
            {
                return m_iProgressMode;
            }
            set
            {
                m_iProgressMode = value;
            }
        }
        #endregion

        /// <summary>
        /// Toolbar ein-/ausschalten
        /// </summary>
        /// <param name="a_bValue"></param>
        internal void EnableToolbar( bool a_bValue )
        {
            m_ctrlToolBarDoc.IsEnabled = a_bValue;

            // Each Button in the toolbar is switched as well as the toolbar itself.
            foreach( Object control in m_ctrlToolBarDoc.Items )
            {
                if( control is Button )
                    ( ( Button ) control ).IsEnabled = a_bValue;
            }
        }

        /// <summary>
        /// Gibt True zurück, wenn ein Druckvorgang erkannt wurde
        /// </summary>
        public bool PrintingEnabled
        {
            get { return m_PrintingEnabled; }
            set { m_PrintingEnabled = value; }
        }




        /// <summary>
        /// Verwaltung und Ausführung der Zoom-Modi
        /// </summary>
        /// <param name="a_newState"></param>
        private void SetDocViewerState( DocViewerStates a_newState )
        {

            // The fit modes return without changes while no page settings exist; MOREPAGES and
            // ZOOM apply regardless, and the chosen state is stored at the end for resize
            // handling.
            switch( a_newState )
            {
                // A landscape page fits to width and a portrait page fits to height.
                case DocViewerStates.FITPAGE:
                    {
                        if( m_pageSet == null )
                            return;

                        if( m_PrintDaten.Landscape == true )
                            m_ctrlDocumentViewer.FitToWidth();
                        else
                            m_ctrlDocumentViewer.FitToHeight();

                        break;
                    }
                case DocViewerStates.FITWIDTH:
                    {
                        if( m_pageSet == null )
                            return;

                        m_ctrlDocumentViewer.FitToWidth();
                        break;
                    }
                case DocViewerStates.FITHEIGHT:
                    {
                        if( m_pageSet == null )
                            return;

                        m_ctrlDocumentViewer.FitToHeight();
                        break;
                    }
                case DocViewerStates.MOREPAGES:
                    {
                        m_ctrlDocumentViewer.FitToMaxPagesAcross( 2 );
                        break;
                    }
                // ZOOM only records the state; the zoom buttons set the viewer's Zoom themselves.
                case DocViewerStates.ZOOM:
                    break;
            }

            m_dvState = a_newState;
        }

        private void m_ctrlBtn_AbortPrinting_Click( object sender, RoutedEventArgs e )
        {
            // Clears the print flag and hides the bar; PrintPages is not called here.
            m_PrintingEnabled = false;
            m_ctrlProgressBar.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Timer_Tick( object s, EventArgs a )
        {

        }

        bool ToBool( Nullable<bool> bValue )
        {
            // Maps an indeterminate (null) checkbox value to false.
            return bValue == null ? false : bValue.Value;
        }


        void CheckBoxChanged()
        {
            // Ignored until Loaded completes, because LoadCheckboxes sets IsChecked during
            // loading.
            if( m_bLoadCompleted == false )
                return;

            // Rebuilds at once when idle; during a build it only flags a restart, avoiding a
            // nested CalcPreview inside the running one's dispatcher pumping.
            if( m_bCalcRunning == false )
            {
                m_bPreviewFinished = false;
                CalcPreview();
            }
            else
            {
                StopRequested = true;
                m_bPreviewRequested = true;
                m_bPreviewFinished = false;
            }
        }



        /// <summary>
        /// Flags a stop only when a build is running, but always marks the preview unfinished so
        /// the next CalcPreview does build.
        /// </summary>
        void RequestStop()
        {
            if( m_bCalcRunning == true )
                StopRequested = true;
            m_bPreviewFinished = false;
        }

        bool StopRequested
        {
            get
            {
                return m__bStopRequested;
            }
            set
            {
                m__bStopRequested = value;
            }
        }

        void EnableDialog( Boolean a_value )
        {
            EnableToolbar( a_value );
            m_ctrlDocumentViewer.IsEnabled = a_value;
            m_ctrlGroupPrinter.IsEnabled = a_value;
            m_ctrlGroupRange.IsEnabled = a_value;
            m_ctrlGroupSelect.IsEnabled = a_value;
            // Pumps the dispatcher so the enabled state is drawn before a long call such as
            // PrintPages.
            SubstDoEvents();
        }

        void EnableDocumentViewer()
        {
            EnableToolbar( true );
            m_ctrlDocumentViewer.IsEnabled = true;
            // Reattaches the document after the build and fits it by orientation as in FITPAGE,
            // then hides the progress bar.
            m_ctrlDocumentViewer.Document = PrintData.FixedDocument;
            if( m_PrintDaten.Landscape == true )
                m_ctrlDocumentViewer.FitToWidth();
            else
                m_ctrlDocumentViewer.FitToHeight();

            progressHide();
        }

        /// <summary>
        /// Attaches the document with the viewer and toolbar disabled and fits it by orientation,
        /// as in FITPAGE.
        /// </summary>
        void DisableDocumentViewer()
        {
            EnableToolbar( false );
            m_ctrlDocumentViewer.IsEnabled = false;
            m_ctrlDocumentViewer.Document = PrintData.FixedDocument;
            if( m_PrintDaten.Landscape == true )
                m_ctrlDocumentViewer.FitToWidth();
            else
                m_ctrlDocumentViewer.FitToHeight();
        }

        void HideControl( Control a_control )
        {
            a_control.Visibility = System.Windows.Visibility.Hidden;
        }

        void ShowControl( Control a_control )
        {
            a_control.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion


        //----------------------------------------------------------------
        // Refresh
        //----------------------------------------------------------------
        #region Refresh
        public static void SubstDoEvents()
        {
            // Invokes an empty delegate synchronously at Background priority on the current
            // dispatcher, so queued work of higher priority, such as input and rendering, runs
            // before it returns. Clicks and key presses can therefore reach this window's handlers
            // during a build.
            Dispatcher.CurrentDispatcher.Invoke( DispatcherPriority.Background, new ThreadStart( delegate { } ) );
        }
        #endregion

        private void documentViewer1_ContextMenuOpening( object sender, ContextMenuEventArgs e )
        {
            // Marking the event handled suppresses the viewer's context menu.
            e.Handled = true;
        }
    }


}
