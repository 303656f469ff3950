using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace IXRIRIO.TrovisCommonPositionerSIF.DynamicTestReport
{
    /// <summary>
    /// this is the graphical overview of multiple reports
    /// </summary>
    class CReportOverview
    {
        //the wrapPanel from this GUI
        private WrapPanel m_wrapPanel;
        //the path of picture res. works in runtime
        String m_strResourcePath;
        //list every report with its own button
        private List<Button> m_reportButtonList;
        //list every report with its own checkButton
        private List<CheckBox> m_reportWriteProtectionButtonList;
        //list with a stackpanel for every report
        private List<StackPanel> m_stackPanelList;

        //referene to its parent sif for callback
        protected IReportOverview m_parentSif;

        /// <summary>
        /// container for every report and one for the top info
        /// </summary>
        public UIElement MainUIElement
        {
            get
            {
                return m_wrapPanel;
            }
        }

        /// <summary>
        /// The parent supplies the report list, the current and active report indexes and the
        /// read/write busy flags, and receives the open and write-protection requests.
        /// </summary>
        public CReportOverview(IReportOverview a_parentSif, String a_strResourcePath)
        {
            m_strResourcePath = a_strResourcePath;
            m_parentSif = a_parentSif;
        }

        /// <summary>
        /// create the overview panel with all necessary informations about the tests
        /// </summary>
        /// <returns></returns>
        internal FrameworkElement createView()
        {
            // Each call replaces the panel and all button lists, so buttons from an earlier call
            // are no longer updated.
            m_wrapPanel = new WrapPanel();
            m_wrapPanel.Orientation = Orientation.Horizontal;

            // create the titlestackpanel and add the textfields
            StackPanel listTitleStackPanel = new StackPanel();
            listTitleStackPanel.Orientation = Orientation.Vertical;
            //testnumber
            listTitleStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestNumber")
                , HorizontalAlignment.Right, Brushes.Black, true));
            //testresult
            listTitleStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestStatus")
                , HorizontalAlignment.Right, Brushes.Black, true));
            //testreference --> lock symbol
            Image iconButton2 = createImage("Lock.xaml");
            iconButton2.HorizontalAlignment = HorizontalAlignment.Right;
            listTitleStackPanel.Children.Add(iconButton2);
            //testattribute
            listTitleStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestAttribute")
                , HorizontalAlignment.Right, Brushes.Black, true));

            m_wrapPanel.Children.Add(listTitleStackPanel);

            //create stackpanels with same length to respective view the attributes clearly
            m_stackPanelList = new List<StackPanel>();
            m_reportButtonList = new List<Button>();
            m_reportWriteProtectionButtonList = new List<CheckBox>();

            // One column is built per entry in the parent's report list; updateOverview later
            // indexes these lists by position, so it must never receive more reports than existed
            // when this ran.
            for (int i = 0; i < m_parentSif.reports.Count; i++)
            {
                //create additional stackpanel with its specific button
                StackPanel additionalStackPanel = new StackPanel();
                // The column is added to the panel now but stays empty until updateOverview fills
                // it, keeping it between the title and end columns.
                m_stackPanelList.Add(additionalStackPanel);
                m_wrapPanel.Children.Add(additionalStackPanel);

                //create new button for a report and add them to a list
                Button newReportButton = new Button
                {
                    Name = "ReportButton" + i.ToString(),
                    ToolTip = CStaticLanguage.rm.getString("strReportOverview_TestNumber") + i.ToString(),
                    Padding = new Thickness(0.0)
                };
                newReportButton.Click += new RoutedEventHandler(reportButton_Click);
                m_reportButtonList.Add(newReportButton);

                //create writeprotection checkbox
                CheckBox newReportWriteProtectionButton = new CheckBox
                {
                    Name = "ReportWriteProtectionButton" + i.ToString(),
                    Padding = new Thickness(0.0),
                    Margin = new Thickness(2.0)
                };
                // Lets the tooltip with the write-protection state and error text still show while
                // the checkbox is disabled.
                newReportWriteProtectionButton.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                newReportWriteProtectionButton.HorizontalAlignment = HorizontalAlignment.Center;
                newReportWriteProtectionButton.Click += new RoutedEventHandler(WriteProtectionButton_Click);
                m_reportWriteProtectionButtonList.Add(newReportWriteProtectionButton);
            }

            // create the endstackpanel and add the textfields
            StackPanel listEndStackPanel = new StackPanel();
            listEndStackPanel.Orientation = Orientation.Vertical;
            //testnumber
            listEndStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestNumber")
                , HorizontalAlignment.Left, Brushes.Black, true));
            //testresult
            listEndStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestStatus")
                , HorizontalAlignment.Left, Brushes.Black, true));
            //testreference
            Image iconButton = createImage("Lock.xaml");
            iconButton.HorizontalAlignment = HorizontalAlignment.Left;
            listEndStackPanel.Children.Add(iconButton);
            //create the chart attribute to respective if a diagram is created or not
            listEndStackPanel.Children.Add(createText(CStaticLanguage.rm.getString("strReportOverview_TestAttribute")
                , HorizontalAlignment.Left, Brushes.Black, true));

            m_wrapPanel.Children.Add(listEndStackPanel);

            return m_wrapPanel;
        }

        /// <summary>
        /// this method updates the overview show every report correctly in its numer, status
        /// and to know if the report is writeprotected or not.
        /// </summary>
        /// <param name="a_reports"></param>
        public void updateOverview(ObservableCollection<CReportData> a_reports)
        {
            // The position in the collection is the report number shown on the button and the
            // index used for all three lists.
            int currentIndex = 0;
            //loop over every report to write the attributes to the overview
            foreach (CReportData report in a_reports)
            {
                //get the stackpanel and set attributes
                StackPanel currentStackPanel = m_stackPanelList[currentIndex];
                // Clearing first lets the same button and checkbox be added again on every update;
                // a WPF element can have only one parent.
                currentStackPanel.Children.Clear();
                currentStackPanel.Background = null;
                currentStackPanel.Orientation = Orientation.Vertical;

                //background color for valid or invalid reports
                Color color1 = Colors.LightGray;
                Color color2 = Colors.LightGray;
                //basic border color
                m_reportButtonList[currentIndex].BorderBrush = Brushes.LightGray;
                // The tooltip is rebuilt from scratch on each update, so the parts appended below
                // never pile up across calls.
                m_reportButtonList[currentIndex].ToolTip = CStaticLanguage.rm.getString("strReportOverview_TestNumber") + currentIndex.ToString();

                //if report isValid background is other
                if (report.getIsValid())
                {
                    color1 = Colors.LightCyan;
                    m_reportButtonList[currentIndex].ToolTip = m_reportButtonList[currentIndex].ToolTip.ToString() + ", " + CStaticLanguage.rm.getString("strReportOverview_TestValid");
                }
                else
                {
                    m_reportButtonList[currentIndex].ToolTip = m_reportButtonList[currentIndex].ToolTip.ToString() + ", " + CStaticLanguage.rm.getString("strReportOverview_TestInvalid");
                }

                //if this report is the reference of the report table color the text
                if (report.getIsReference())
                {
                    // Reference reports are shown in red; invalid reports get normal weight text,
                    // valid ones bold.
                    m_reportButtonList[currentIndex].Content = createText(currentIndex.ToString(), HorizontalAlignment.Center, Brushes.Red, report.getIsValid());
                    m_reportButtonList[currentIndex].ToolTip = m_reportButtonList[currentIndex].ToolTip.ToString() + ", " + CStaticLanguage.rm.getString("strReportOverview_TestReference");
                }
                else
                {
                    m_reportButtonList[currentIndex].Content = createText(currentIndex.ToString(), HorizontalAlignment.Center, Brushes.Black, report.getIsValid());
                }

                // if this report is the current report color the background brighter
                if (currentIndex == m_parentSif.currentReportIndex)
                {
                    // The current report always gets a cyan to orange gradient, overriding the
                    // gray of an invalid report.
                    color1 = Colors.LightCyan;
                    color2 = Colors.Orange;

                    m_reportButtonList[currentIndex].ToolTip = m_reportButtonList[currentIndex].ToolTip.ToString() + ", " + CStaticLanguage.rm.getString("strReportOverview_TestLast");
                }

                // write the background
                m_reportButtonList[currentIndex].Background = new LinearGradientBrush(color1, color2, 90.0);
                //set button enabled to false for blocking during report reading
                m_reportButtonList[currentIndex].IsEnabled = m_parentSif.readingReportData == false && m_parentSif.writingWriteProtection == false ? true : false;

                //if this report index is in the active list color the button border
                foreach (int index in m_parentSif.activeReports)
                {
                    // Only the border marks an active report, so it does not hide the background
                    // colors for valid or current.
                    if (index == currentIndex)
                    {
                        m_reportButtonList[currentIndex].BorderBrush = Brushes.Black;
                    }
                }

                // add the report button to the stackpanel
                currentStackPanel.Children.Add(m_reportButtonList[currentIndex]);

                // add the testresult-or-not icon to the stackpanel
                Image statusImage;
                switch ((CReportData.ReportStatus)report.getRawIntValue(report.testStatusID))
                {
                    case CReportData.ReportStatus.TEST_ERROR:
                    case CReportData.ReportStatus.TEST_NUL_INVALID:
                        statusImage = createImage("status_passiv.xaml");
                        break;
                    case CReportData.ReportStatus.TEST_VALID:
                    case CReportData.ReportStatus.TEST_PARTIAL_TESTED:
                        statusImage = createImage("status_ok.xaml");
                        if (!report.getIsValid())
                        {
                            // A valid or partial test status on a report that is itself invalid is
                            // shown faded rather than hidden.
                            statusImage.Opacity = 0.25;
                        }
                        break;
                    default:
                        statusImage = createImage("status_critic.xaml");
                        if (!report.getIsValid())
                        {
                            statusImage.Opacity = 0.25;
                        }
                        break;
                }
                statusImage.ToolTip = report.getFormatedProcessedValue(report.testStatusID);
                currentStackPanel.Children.Add(statusImage);

                // if this reportDataset has a lock
                String strToolTip = "";
                m_reportWriteProtectionButtonList[currentIndex].BorderBrush = Brushes.Black;

                if (report.getIsWriteProtected())
                {
                    strToolTip = CStaticLanguage.rm.getString("strReportOverview_ToolTipWriteProtected");
                }
                // if there is a report error, extend the tooltip and set the border color
                if (report.errorText != "")
                {
                    if (strToolTip != "")
                    {
                        strToolTip += ", ";
                    }
                    strToolTip += report.errorText;
                    m_reportWriteProtectionButtonList[currentIndex].BorderBrush = Brushes.Red;
                }
                // if something will shown over mouse, add some informations
                if (strToolTip != "")
                {
                    m_reportWriteProtectionButtonList[currentIndex].ToolTip = strToolTip;
                }
                else
                {
                    // Clears the tooltip set on an earlier update, because the same checkbox is
                    // reused for this slot.
                    m_reportWriteProtectionButtonList[currentIndex].ToolTip = null;
                }

                m_reportWriteProtectionButtonList[currentIndex].IsChecked = report.getIsWriteProtected();

                // if this reportDataset has no diagram disable it
                if (report.diagram == null)
                {
                    m_reportWriteProtectionButtonList[currentIndex].IsEnabled = false;
                }
                // if there is a diagram enable it unless data is being read or written
                else
                {
                    m_reportWriteProtectionButtonList[currentIndex].IsEnabled = (m_parentSif.readingReportData == false && m_parentSif.writingWriteProtection == false);
                    // Only a report with a diagram has its Effect cleared here.
                    m_reportWriteProtectionButtonList[currentIndex].Effect = null;
                }
                currentStackPanel.Children.Add(m_reportWriteProtectionButtonList[currentIndex]);

                // if there is a diagram show the icon
                if (report.diagram != null)
                {
                    Image diagramIcon = createImage("line-chart_32.png");
                    diagramIcon.ToolTip = CStaticLanguage.rm.getString("strReportOverview_ToolTipHasDiagram");
                    currentStackPanel.Children.Add(diagramIcon);
                }
                else
                {
                    Image noDiagramIcon = createImage("status_passiv.xaml");
                    currentStackPanel.Children.Add(noDiagramIcon);
                }
                currentIndex++;
            }
        }

        /// <summary>
        /// this method detects which report click event was send that he loads the new report
        /// the "sender" is the button where the event occured
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void reportButton_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            //loop all reportbuttons to see which is clicked
            foreach (Button b in m_reportButtonList)
            {
                if (b == sender)
                {
                    // Disabled at once so the same report cannot be requested twice; the next
                    // updateOverview enables it again from the busy flags.
                    b.IsEnabled = false;

                    // The position in the button list is the report index, because the buttons
                    // were added in report order.
                    m_parentSif.setLastActiveReport(i);
                    m_parentSif.requestReadReport(i);

                    return;
                }
                i++;
            }
        }

        /// <summary>
        /// report write protection click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WriteProtectionButton_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (CheckBox writeProtectionButton in m_reportWriteProtectionButtonList)
            {
                if (writeProtectionButton == sender)
                {
                    // Disabled until the request finishes; updateOverview then sets the checked
                    // state and enables the box again.
                    writeProtectionButton.IsEnabled = false;
                    m_parentSif.requestWriteProtection(i);
                    return;
                }
                i++;
            }
        }

        /// <summary>
        /// simple method to generate an overview set of button-attributes. Every report will get a respective icon 
        /// </summary>
        /// <param name="a_strImage"></param>
        /// <returns></returns>
        private Image createImage(String a_strImage)
        {
            // Every icon is limited to 16x16 with a 2 px margin so the columns stay the same
            // height.
            Image iconButton = new Image();

            iconButton.Source = IXRIRIO.CommonWPFControls.CIconManager.getImage(a_strImage, m_strResourcePath);
            iconButton.Margin = new Thickness(2.0);
            iconButton.MaxWidth = 16.0;
            iconButton.MaxHeight = 16.0;

            return iconButton;
        }

        /// <summary>
        /// adds the text to the overview in the respective attribute
        /// </summary>
        /// <param name="a_strText"></param>
        /// <param name="a_HorizontalAlignement"></param>
        /// <param name="a_brush"></param>
        /// <param name="a_bBold"></param>
        /// <returns></returns>
        private static TextBlock createText(string a_strText, HorizontalAlignment a_HorizontalAlignement, Brush a_brush, bool a_bBold = false)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = a_strText;
            textBlock.HorizontalAlignment = a_HorizontalAlignement;
            textBlock.Margin = new Thickness(2.0);
            if (a_bBold)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }
            textBlock.Foreground = a_brush;

            return textBlock;
        }

    }
}
