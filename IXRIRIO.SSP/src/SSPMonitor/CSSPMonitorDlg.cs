/*
 * Records SSP telegrams reported by a monitor into a log, and lets the user inspect, save, reload
 * and evaluate them in a Windows Forms window. The internal add methods sort each frame into a
 * category, and addData turns it into a ListViewItem that it appends to m_log under a lock. The
 * list view shows a copy of m_log only after logging stops or a file is loaded, so no rows appear
 * one by one during capture. Selecting a row repaints a byte diagram of that frame with its
 * neighbours and decodes its parameters from the command database. A 500 ms timer refreshes the
 * button counters, the time statistics and any settings handed over through updateSSPSettings,
 * while saved files use the fixed columns that the loader parses back through the same add
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;

using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;


namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// Monitor window: capture happens through the internal add methods, and inspection, file
    /// handling and delay evaluation are driven by the controls' event handlers.
    /// </summary>
    public class CSSPMonitorDlg : System.Windows.Forms.Form
    {
        #region Constants

        /// <summary>
        /// Each value is an index into m_ctrlIconImageList and also serves as the category of a log
        /// row. The save format, the paint switches, the F3 search (every value from 2 upward) and
        /// updateTimeStatisticsInternal (literal 0 and 1) all rely on these exact numbers.
        /// </summary>
        private const int ICON_SEND     = 0;
        private const int ICON_RECEIVED = 1;
        private const int ICON_TIMEOUT  = 2;
        private const int ICON_ERROR    = 3;
        private const int ICON_BUSY     = 4;
        private const int ICON_NOISE    = 5;

        #endregion

        #region Attributes
        
        /// <summary>
        /// Owner of the command database; findCommand and the delay menu read m_monitor.database,
        /// so it has to be assigned through the monitor property before a log is opened or delays
        /// are evaluated.
        /// </summary>
        private CSSPMonitor         m_monitor;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Every logged row in arrival order, each carrying its CMonitorDataset in Tag. addData and
        /// updateTimeStatisticsInternal lock on this list. The list view gets a copy only when
        /// logging stops or after a load.
        /// </summary>
        private List<ListViewItem>  m_log = new List<ListViewItem>(10000);
        /// <summary>
        /// Counters shown in the logging button text and reset by clearAll; addData raises
        /// m_nErrorCount for every timeout, error and noise row and m_nBusyCount for busy rows,
        /// while addTimeout raises m_nTimeoutCount itself.
        /// </summary>
        private int                 m_nTimeoutCount;
        private int                 m_nErrorCount;
        private int                 m_nBusyCount;

        /// <summary>
        /// True only while a file is being read, so that addData stores the replayed rows even
        /// though the logging checkbox is unchecked.
        /// </summary>
        private bool                m_bLoadMode = false;

        /// <summary>
        /// Results written by the dialog threads and read by the menu handlers once Join has
        /// returned.
        /// </summary>
        private DialogResult m_openDlgResult;
        private DialogResult m_saveDlgResult;

        private System.Windows.Forms.ListView m_ctrlCommunicationListView;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ListView m_ctrlSettingsListView;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.Panel m_ctrlDetailPanel;
        private System.Windows.Forms.ListView m_ctrlDetailListView;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.ColumnHeader columnHeader13;
        private System.Windows.Forms.ColumnHeader columnHeader14;
        private System.Windows.Forms.ColumnHeader columnHeader15;
        /// <summary>
        /// Pending settings snapshot handed over by updateSSPSettings under lock(this);
        /// updateSSPSettingsInternal takes it and sets it back to null, so each snapshot is
        /// displayed once.
        /// </summary>
        private ISSPSettings m_settings;
        private ImageList m_ctrlIconImageList;
        private CheckBox m_ctrlLoggingCheckBox;
        private SaveFileDialog m_ctrlSaveFileDialog;
        private ContextMenuStrip m_ctrlListContextMenuStrip;
        private ToolStripMenuItem m_ctrlSaveAsToolStripMenuItem;
        private ToolStripMenuItem m_ctrlCommandDelayToolStripMenuItem;
        /// <summary>
        /// Enabled in the designer with a 500 ms interval; its tick drives every periodic refresh
        /// of the window.
        /// </summary>
        private System.Windows.Forms.Timer m_ctrlUpdateTimer;
        private CheckBox m_ctrlTopMostCheckBox;
        private ToolStripMenuItem m_ctrlOpenToolStripMenuItem;
        private OpenFileDialog m_ctrlOpenFileDialog;

        #endregion

        #region Constructors

        public CSSPMonitorDlg()
        {
            InitializeComponent();
            // Applies the designer's initial TopMost checkbox state to the form.
            updateTopMost();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gives access to the monitor whose database is used for command lookup and for storing
        /// measured delays.
        /// </summary>
        public CSSPMonitor monitor
        {
            get
            {
                return m_monitor;
            }
            set
            {
                m_monitor = value;
            }
        }

        #endregion

        #region Interfaces

        /// <summary>
        /// Closing by the user only minimizes the window, so the form and its log stay alive; other
        /// close reasons let the form close.
        /// </summary>
        private void CSSPMonitorDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Fenster minimieren statt beenden
                WindowState = FormWindowState.Minimized;
                // Cancelling is what keeps the form from being disposed; without it the monitor
                // would lose its window on the first click of the close button.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds one seven-column row: 0 stays empty for the icon, 1 is the gap since the previous
        /// row ended, 2 the start time, 3 the duration, 4 the byte count, 5 the hex bytes plus a
        /// message, and 6 the command with its timeout. Columns 2 and 3 are parsed back as long for
        /// the next row's gap, so they must stay plain integers.
        /// </summary>
        private void addData(CMonitorDataset a_Dataset, int a_nIcon, string a_strMessage)
        {
            // Outside capture and outside file loading the row is dropped entirely, counters
            // included.
            if ((m_ctrlLoggingCheckBox.Checked == false)&&(m_bLoadMode == false)) return;
            
            // Any category other than send and received counts as a problem: busy rows go to
            // m_nBusyCount, and timeout, error and noise rows all go to m_nErrorCount.
            if ((a_nIcon != ICON_SEND)&&(a_nIcon != ICON_RECEIVED))
            {
                if (a_nIcon == ICON_BUSY) m_nBusyCount++;
                else m_nErrorCount++;
            }

            string[]        strValues = new string[7];
            strValues[2]          = a_Dataset.startTime.ToString();
            // Duration is end minus start in the dataset's time unit, which the diagram labels as
            // µs.
            strValues[3]          = (a_Dataset.endTime-a_Dataset.startTime).ToString();

            // The first row has an empty gap column; the loader relies on this when it skips the
            // gap field for every line except the first.
            if (m_log.Count == 0) strValues[1] = "";
            else
            {
                long    nStartTime      = long.Parse(m_log[m_log.Count - 1].SubItems[2].Text);
                long    nDuration       = long.Parse(m_log[m_log.Count - 1].SubItems[3].Text);
                // Gap = new start - previous start - previous duration. For example, a previous
                // row starting at 1000 and lasting 200 followed by one at 1500 gives 300, shown as
                // "+300"; overlaps give negative values, and 0 is shown without a sign.
                long    nTimeDifference = a_Dataset.startTime - nStartTime - nDuration;
                if (nTimeDifference > 0) strValues[1] = "+" + nTimeDifference.ToString();
                else    strValues[1] = nTimeDifference.ToString();
            }

            strValues[4]          = a_Dataset.data.Length.ToString();
            strValues[5]          = "";
            // Each byte becomes two upper-case hex digits plus a space, e.g. {0x01, 0xAB} gives
            // "01 AB ", and the message follows directly; decodeData reads only as many tokens as
            // column 4 states, so the message is ignored on reload.
            foreach (byte byVal in a_Dataset.data) strValues[5] += String.Format("{0:X2} ", byVal);            
            strValues[5]         += a_strMessage;
            if (a_Dataset.command != null)
            {
                string  strCommand = a_Dataset.command.id;
                // Generated commands are shown as "<Generated>" instead of their id; on reload
                // findCommand then looks up that text instead of an id.
                if (a_Dataset.command.isGenerated) strCommand = "<Generated>";
                strValues[6] = strCommand + " (Timeout:";
                // Byte 7 holds the command kind (the diagram shows 1 as read, 2 as write and 3 as
                // exec), so any value above 1 selects the write timeout; this needs at least 8
                // data bytes whenever a command is attached.
                if (a_Dataset.data[7] > 1) strValues[6] += a_Dataset.command.writeTimeout;
                else strValues[6] += a_Dataset.command.readTimeout;
                strValues[6] += " ms)";
            }
            ListViewItem    ctrlItem            = new ListViewItem(strValues, a_nIcon);
            // Every row except sent frames is drawn in blue.
            if (a_nIcon != ICON_SEND) ctrlItem.ForeColor = System.Drawing.Color.Blue;

            ctrlItem.UseItemStyleForSubItems    = true;
            // The dataset in Tag is what the detail list, the diagram, the statistics and the
            // delay evaluation read back later.
            ctrlItem.Tag                        = a_Dataset;

            // Appending under the lock keeps updateTimeStatisticsInternal from iterating m_log
            // while it changes.
            lock(m_log)
            {
                m_log.Add(ctrlItem);
            }
        }

        /// <summary>
        /// Logs a timeout as an empty frame whose start and end are both the given time, so its
        /// duration is 0 and it has no command.
        /// </summary>
        internal void addTimeout(long a_nTimeout)
        {
            addData(new CMonitorDataset(new byte[0], a_nTimeout, a_nTimeout, null), ICON_TIMEOUT, "Timeout");
            // This counter is raised on top of the error count that addData already raised for the
            // timeout row.
            m_nTimeoutCount++;
        }

        internal void addSendData(CMonitorDataset a_SendData)
        {
            addData(a_SendData, ICON_SEND, "");                        
        }

        /// <summary>
        /// Classifies a received frame: fewer than 10 bytes, a length byte that disagrees with the
        /// size, or a failed CRC all make it noise. Only frames that pass every check are shown as
        /// replies, errors or busy rows.
        /// </summary>
        internal void addReceivedData(CMonitorDataset a_ReceivedData)
        {
            // Byte 6 has to equal the number of bytes from index 7 to the end; a 12-byte frame,
            // for example, needs data[6] == 5.
            if (a_ReceivedData.data.Length < 10) addData(a_ReceivedData, ICON_NOISE, "");
            else if (a_ReceivedData.data[6] != (a_ReceivedData.data.Length - 7)) addData(a_ReceivedData, ICON_NOISE, "");
            else if (CSSPCommand.checkCRC(a_ReceivedData.data) == false) addData(a_ReceivedData, ICON_NOISE, "");
            else 
            {
                int     iconIndex           = ICON_RECEIVED;
                string  strErrorMessage     = "";
                // A command byte of 0 marks a negative reply whose status flags are in byte 8.
                if (a_ReceivedData.data[7] == 0)
                {
                    iconIndex = ICON_ERROR;
                    // Bit 16 overrides the error icon with busy. The remaining bits only add text,
                    // e.g. data[8] = 0x11 gives a busy row with "BUSY|UNBEK. BEFEHL".
                    if ((a_ReceivedData.data[8] & 16) == 16)
                    {
                        iconIndex = ICON_BUSY;
                        strErrorMessage += "BUSY|";
                    }
                    if ((a_ReceivedData.data[8] & 8) == 8) strErrorMessage += "WRITE PROT.|";
                    if ((a_ReceivedData.data[8] & 4) == 4) strErrorMessage += "FEHLERWORD|";
                    if ((a_ReceivedData.data[8] & 2) == 2) strErrorMessage += "UNZUL. BEFHEL|";
                    if ((a_ReceivedData.data[8] & 1) == 1) strErrorMessage += "UNBEK. BEFEHL|";
                }
                // Removes the separator left after the last flag so the message ends on a flag
                // name.
                if (strErrorMessage.EndsWith("|")) strErrorMessage = strErrorMessage.Substring(0, strErrorMessage.Length - 1);
                addData(a_ReceivedData, iconIndex, strErrorMessage);
            }
        }

        /// <summary>
        /// Logs a frame the caller has already judged to be noise, without any further checks.
        /// </summary>
        internal void addNoise(CMonitorDataset a_NoiseData)
        {
            addData(a_NoiseData, ICON_NOISE, "");
        }

        /// <summary>
        /// Checking starts a new capture: log and counters are cleared and the view emptied, and
        /// the view stays empty while the capture runs. Unchecking shows the finished log in one
        /// batch.
        /// </summary>
        private void m_ctrlLoggingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ctrlLoggingCheckBox.Checked == true)
            {
                lock(m_log)
                {
                    // The clear runs under the same lock that addData uses, so no row is appended
                    // halfway through the reset.
                    clearAll();
                }
                updateStopButton();
                m_ctrlCommunicationListView.Items.Clear();
            }
            else
            {
                m_ctrlLoggingCheckBox.Text = "Protokollierung starten";
                m_ctrlCommunicationListView.BeginUpdate();
                m_ctrlCommunicationListView.Items.Clear();
                // BeginUpdate and EndUpdate around AddRange keep the view from repainting for each
                // of possibly thousands of rows.
                m_ctrlCommunicationListView.Items.AddRange(m_log.ToArray());
                m_ctrlCommunicationListView.EndUpdate();
            }
        }

        /// <summary>
        /// Resets the log and all three counters; the file loader calls it before it replays a
        /// file.
        /// </summary>
        private void clearAll()
        {
            m_log.Clear();
            m_nTimeoutCount     = 0;
            m_nErrorCount       = 0;
            m_nBusyCount        = 0;
        }

        /// <summary>
        /// May be called off the UI thread, so it re-invokes itself there before it touches the
        /// button. It changes the text only while capture runs, e.g. "... (bisher 120 Telegramme, 2
        /// Timeouts, 1 Busy, 3 Fehler)".
        /// </summary>
        private void updateStopButton()
        {
            if (InvokeRequired) 
            {
                this.Invoke(new MethodInvoker(updateStopButton));
                return;
            }
            if (m_ctrlLoggingCheckBox.Checked == false) return;
            m_ctrlLoggingCheckBox.Text  = "Protokollierung stoppen (bisher " + m_log.Count + " Telegramme, " 
                                            + m_nTimeoutCount + " Timeouts, " 
                                            + m_nBusyCount + " Busy, " 
                                            + m_nErrorCount + " Fehler)";
        }

        private void m_ctrlCommunicationListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Invalidating the panel is what triggers m_ctrlDetailPanel_Paint to redraw the
            // diagram for the new selection.
            m_ctrlDetailPanel.Invalidate();
            updateDetailListView();
        }

        /// <summary>
        /// Lists every parameter of the command's struct and, where possible, decodes its value
        /// from the selected frame. iCommandPos is the bit position in the frame where the
        /// parameter data starts, and iPos is the position inside the struct shown in the Pos
        /// column. Frames of 10 bytes or fewer show nothing.
        /// </summary>
        private void updateDetailListView()
        {
            m_ctrlDetailListView.Items.Clear();
            if (m_ctrlCommunicationListView.SelectedItems.Count == 0) return;
            
            bool        parseData   = false;
            bool        bFixedSize  = false;
            int         iCommandPos = 0;
            
            CMonitorDataset dataSet = (CMonitorDataset)m_ctrlCommunicationListView.SelectedItems[0].Tag;
            if (dataSet.data.Length <= 10) return;
            CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command = dataSet.command;
            // For a write or exec frame (byte 7 above 1), the data follows the 8 header bytes and
            // the write command's own bytes, e.g. a write command of size 2 starts decoding at bit
            // (8+2)*8 = 80. A read request leaves parseData false, so its layout is listed without
            // values.
            if (dataSet.data[7] > 1)
            {
                parseData = true;
                if (command != null) iCommandPos = (8 + command.writeCommand.size) * 8;
            }

            // A row without a command is decoded only if it is a read reply (byte 7 == 1). It then
            // borrows the command of the row just above it, and its data starts at byte 9, i.e.
            // bit 72.
            if (command == null)
            {
                // Antwort?
                if (dataSet.data[7] == 1)
                {
                    // Ja: Command suchen
                    int nIndex = 0;
                    // For the first row the index stays 0, so the row borrows its own empty
                    // command and the method returns.
                    if (m_ctrlCommunicationListView.SelectedIndices[0] - 1 >= 0) nIndex = m_ctrlCommunicationListView.SelectedIndices[0] - 1;
                    if (nIndex >= 0) command = ((CMonitorDataset)m_ctrlCommunicationListView.Items[nIndex].Tag).command;
                    parseData = true;
                    iCommandPos = 9 * 8;
                    bFixedSize = true;
                }
                // If no command could be found (e.g. the row above is a timeout), there is no
                // struct to show.
                if (command == null) return;
            }
            // Noise rows still list the struct layout, but no values are decoded from their bytes.
            if (m_ctrlCommunicationListView.SelectedItems[0].ImageIndex == ICON_NOISE) parseData = false;

            CStruct<CSSPReadCommand, CSSPWriteCommand> dataStruct = command.Struct;
            int iPos = 0;
            // Prüfen, ob man feste Größe erwartet
            if (parseData)
            {
                // Replies are checked against the read size flag and other frames against the
                // general one. When the struct's byte count differs from the bytes between the
                // data start and the 2 CRC bytes, a red warning row replaces the decoding. For
                // example, a 14-byte reply starting at byte 9 must match a struct of 14-9-2 = 3
                // bytes.
                if (bFixedSize)
                {
                    if (dataStruct.isReadFixedSize)
                    {
                        // iCommandPos/8 converts the start bit back into a byte index, and the
                        // final 2 bytes are the CRC.
                        if (dataStruct.size.totalBytes != (dataSet.data.Length - iCommandPos/8 - 2))
                        {
                            m_ctrlDetailListView.Items.Add(new ListViewItem(new string[]{"", "Länge der", "Daten passt nicht zu folgender Angabe", "in der Datenbank"}));
                            m_ctrlDetailListView.Items[0].BackColor = System.Drawing.Color.Tomato;
                            parseData = false;
                        }
                    }
                }
                else if (dataStruct.isFixedSize)
                {
                    if (dataStruct.size.totalBytes != (dataSet.data.Length - iCommandPos/8 - 2))
                    {
                        m_ctrlDetailListView.Items.Add(new ListViewItem(new string[]{"", "Länge der", "Daten passt nicht zu folgender Angabe", "in der Datenbank"}));
                        m_ctrlDetailListView.Items[0].BackColor = System.Drawing.Color.Tomato;
                        parseData = false;
                    }
                }
            }
            // Builds one or more rows per parameter: ID (or "DUMMY"), name, type text, position
            // and value. Column 0 belongs to the zero-width first header.
            foreach (CParameter<CSSPReadCommand, CSSPWriteCommand> param in dataStruct.parameters)
            {
                string[]    strEntries = new string[6];
                strEntries[1] = param.id;
                strEntries[2] = param.nameD;
                if (param.isDummyValue) strEntries[1] = "DUMMY";
                strEntries[3] = param.typeToString();
                strEntries[4] = (iPos/8).ToString();
                // Positions are shown as byte, or byte:bit for parameters not aligned to a byte;
                // iPos 13, for example, shows "1:5".
                if ((iPos % 8) != 0) strEntries[4] += ":" + (iPos % 8);
                bool        bError        = false;
                if (parseData)
                {
                    try 
                    {
                        // The value is decoded into the clone returned by Clone rather than into
                        // param itself, the instance listed in dataStruct.parameters.
                        CParameter<CSSPReadCommand, CSSPWriteCommand>   tempParam = (CParameter<CSSPReadCommand, CSSPWriteCommand>)param.Clone();
                        bool isLastParameter = false;
                        // The last parameter is found by reference against the final list entry;
                        // the flag is passed on to setValueFromByteArray.
                        if (param == dataStruct.parameters[dataStruct.parameters.Count-1]) isLastParameter = true;
                        // iCommandPos is passed by ref, so each call moves it past the bits it
                        // read and the next parameter continues there. The limit stops before the
                        // 2 CRC bytes.
                        tempParam.setValueFromByteArray(dataSet.data, ref iCommandPos, (dataSet.data.Length - 2) * 8, isLastParameter);
                        // When the value differs from the communication value, both are shown.
                        if (tempParam.parameterValue != tempParam.parameterCommunicationValue) strEntries[5] = tempParam.parameterValue + " (Comm.Value:" + tempParam.parameterCommunicationValue + ")";
                        else strEntries[5] = tempParam.parameterValue;
                    }
                    catch (Exception exc) 
                    { 
                        // A decoding failure does not stop the loop; the exception text becomes
                        // the value and the row is coloured red.
                        strEntries[5] = exc.Message; 
                        bError = true; 
                    }
                }
                string  strValue    = strEntries[5];
                if (strValue == null) strValue = "";
                // Long values are split into 64-character pieces, one row each, with " <-" marking
                // rows that continue. A 150-character value gives rows of 64, 64 and 22
                // characters, and an empty value still gives one row.
                do 
                {
                    string[]    strNewEntries       = (string[])strEntries.Clone();
                    int         iLength             = Math.Min(64, strValue.Length);
                    strNewEntries[5]                = strValue.Substring(0, iLength);
                    strValue                        = strValue.Substring(iLength);
                    if (strValue.Length > 0) strNewEntries[5] += " <-";
                    ListViewItem    ctrlItem        = new ListViewItem(strNewEntries);
                    if (bError) ctrlItem.BackColor  = System.Drawing.Color.Tomato;
                    m_ctrlDetailListView.Items.Add(ctrlItem);
                } while (strValue.Length > 0);
                // The layout position advances by the parameter size in bits whether or not a
                // value was decoded.
                iPos += (int)param.size;
            }
        }

        /// <summary>
        /// Callable from any thread: it only stores the snapshot under lock(this), and the next
        /// timer tick displays it.
        /// </summary>
        internal void updateSSPSettings(ISSPSettings a_SSPObject) 
        {
            lock (this)
            {
                m_settings = a_SSPObject;
            }
        }

        /// <summary>
        /// Draws the selected frame, its predecessor and its successor. Sent frames sit on the
        /// upper line (y 5) and replies, errors and busy frames on the lower one (y 45). Timeouts
        /// and noise are not drawn.
        /// </summary>
        private void m_ctrlDetailPanel_Paint(object sender, PaintEventArgs e)
        {
            int offsetY1 = 5;
            int offsetY2 = 45;
            
            // The diagram needs exactly one selected row; MultiSelect is off in the designer, so
            // this is the same as requiring a selection.
            if (m_ctrlCommunicationListView.SelectedItems.Count != 1) return;
            
            // Aktuelles Telegramm zeichnen
            ListViewItem    ctrlSelected    = m_ctrlCommunicationListView.SelectedItems[0];
            int             iconIndex       = ctrlSelected.ImageIndex;
            CMonitorDataset dataSet         = (CMonitorDataset)ctrlSelected.Tag;

            // Vorheriges Telegramm suchen und zeichnen
            int             lastIndex       = ctrlSelected.Index - 1;
            // -1 means there is no neighbour; it matches an explicit case in the switches so that
            // nothing is drawn.
            int             lastIconIndex   = -1;
            CMonitorDataset lastDataSet     = null;
            if(lastIndex >= 0)
            {
                ListViewItem    ctrlLast    = m_ctrlCommunicationListView.Items[lastIndex];
                lastIconIndex               = ctrlLast.ImageIndex;
                lastDataSet                 = (CMonitorDataset)ctrlLast.Tag;
            }

            // Nächtes Telegramm suchen und zeichnen
            int             nextIndex       = ctrlSelected.Index + 1;
            int             nextIconIndex   = -1;
            CMonitorDataset nextDataSet     = null;
            if(nextIndex < m_ctrlCommunicationListView.Items.Count)
            {
                ListViewItem    ctrlNext    = m_ctrlCommunicationListView.Items[nextIndex];
                nextIconIndex               = ctrlNext.ImageIndex;
                nextDataSet                 = (CMonitorDataset)ctrlNext.Tag;
            }

            switch(iconIndex)
            {
                case ICON_SEND:
                    drawSelectedTelegramm(e.Graphics, dataSet, offsetY1);
                    break;
                case ICON_RECEIVED:
                case ICON_ERROR:
                case ICON_BUSY:
                    drawSelectedTelegramm(e.Graphics, dataSet, offsetY2);
                    break;
                case ICON_TIMEOUT:
                case ICON_NOISE:
                    break;
            }

            // The predecessor is drawn on the left, with the gap measured up to the selected
            // frame's start.
            switch(lastIconIndex)
            {
                case ICON_SEND:
                    drawLastTelegramm(e.Graphics, lastDataSet, offsetY1, dataSet.startTime);
                    break;
                case ICON_RECEIVED:
                case ICON_ERROR:
                case ICON_BUSY:
                    drawLastTelegramm(e.Graphics, lastDataSet, offsetY2, dataSet.startTime);
                    break;
                case -1:
                case ICON_TIMEOUT:
                case ICON_NOISE:
                    break;
            }

            // The successor is drawn on the right, with the gap measured from the selected frame's
            // end.
            switch(nextIconIndex)
            {
                case ICON_SEND:
                    drawNextTelegramm(e.Graphics, nextDataSet, offsetY1, dataSet.endTime);
                    break;
                case ICON_RECEIVED:
                case ICON_ERROR:
                case ICON_BUSY:
                    drawNextTelegramm(e.Graphics, nextDataSet, offsetY2, dataSet.endTime);
                    break;
                case -1:
                case ICON_TIMEOUT:
                case ICON_NOISE:
                    break;
            }
        }

        /// <summary>
        /// Draws the predecessor as an 80×14 stub at x 0 that fades in from transparent to gold
        /// towards the right, closed by a black edge on the right. The gap to the next start is
        /// labelled between x 90 and 140 with bracket marks at 80 and 150. The label row stays at y
        /// 45 whatever the offset.
        /// </summary>
        private void drawLastTelegramm(Graphics a_graphics, CMonitorDataset a_dataset, int a_nOffsetY, long a_nNextStartTime)
        {
            int nX      = 0;
            int nWidth  = 80;
            int nHeight = 14; 

            System.Drawing.Brush    brushGradient   = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Gold), Color.Gold, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
            System.Drawing.Brush    brushLine       = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Black), Color.Black, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
            a_graphics.FillRectangle(brushGradient, nX, a_nOffsetY + nHeight * 2, nWidth, nHeight);
            a_graphics.FillRectangle(brushLine, nX, a_nOffsetY + nHeight * 2,                 nWidth, 1);
            a_graphics.FillRectangle(brushLine, nX, a_nOffsetY + nHeight * 3 - 1,             nWidth, 1);
            a_graphics.FillRectangle(Brushes.Black, nX + nWidth,     a_nOffsetY + nHeight * 2,       1, nHeight);
            brushGradient.Dispose();
            brushLine.Dispose();

            // Raw values are treated as µs and scaled down in steps: 25000 gives "25 ms", 15000000
            // gives "15 s" and 900000000 gives "15 min"; each step uses integer division.
            long     nDifferenz      = a_nNextStartTime - a_dataset.endTime;
            string   strTime         = nDifferenz.ToString() + " µs";
            if (nDifferenz > 10000) strTime = (nDifferenz / 1000).ToString() + " ms";
            if (nDifferenz > 10000000) strTime = (nDifferenz / 1000000).ToString() + " s";
            if (nDifferenz > 600000000) strTime = (nDifferenz / 60000000).ToString() + " min";
            StringFormat sFormat = new StringFormat();
            sFormat.Alignment = StringAlignment.Center;
            a_graphics.DrawString(strTime, this.Font, Brushes.Black, new Rectangle(90, 45, 50, nHeight), sFormat);
            a_graphics.DrawLine(Pens.Black, nWidth, 50, nWidth + 10, 50);
            a_graphics.DrawLine(Pens.Black, nWidth, 45, nWidth, 55);
            a_graphics.DrawLine(Pens.Black, 140, 50, 150, 50);
            a_graphics.DrawLine(Pens.Black, 150, 45, 150, 55);
        }

        /// <summary>
        /// Mirror of drawLastTelegramm at x 520. The 180° gradient puts the gold on the left, the
        /// black edge sits on the left side, and the gap label lies between x 460 and 510 with
        /// brackets at 450 and 520.
        /// </summary>
        private void drawNextTelegramm(Graphics a_graphics, CMonitorDataset a_dataset, int a_nOffsetY, long a_nLastEndTime)
        {
            int nX      = 520;
            int nWidth  = 80;
            int nHeight = 14; 

            System.Drawing.Brush    brushGradient   = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Gold), Color.Gold, 180.0f);
            System.Drawing.Brush    brushLine       = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Black), Color.Black, 180.0f);
            a_graphics.FillRectangle(brushGradient, nX, a_nOffsetY + nHeight * 2, nWidth, nHeight);
            a_graphics.FillRectangle(brushLine, nX, a_nOffsetY + nHeight * 2,                 nWidth, 1);
            a_graphics.FillRectangle(brushLine, nX, a_nOffsetY + nHeight * 3 - 1,             nWidth, 1);
            a_graphics.FillRectangle(Brushes.Black, nX,          a_nOffsetY + nHeight * 2,       1, nHeight);
            brushGradient.Dispose();
            brushLine.Dispose();

            // Gap = successor start minus the selected frame's end; the unit scaling is the same
            // as for the predecessor.
            long     nDifferenz      = a_dataset.startTime -  a_nLastEndTime;
            string   strTime         = nDifferenz.ToString() + " µs";
            if (nDifferenz > 10000) strTime = (nDifferenz / 1000).ToString() + " ms";
            if (nDifferenz > 10000000) strTime = (nDifferenz / 1000000).ToString() + " s";
            if (nDifferenz > 600000000) strTime = (nDifferenz / 60000000).ToString() + " min";
            StringFormat sFormat = new StringFormat();
            sFormat.Alignment = StringAlignment.Center;
            a_graphics.DrawString(strTime, this.Font, Brushes.Black, new Rectangle(nX-60, 45, 50, nHeight), sFormat);
            a_graphics.DrawLine(Pens.Black, nX-70, 50, nX-60, 50);
            a_graphics.DrawLine(Pens.Black, nX-70, 45, nX-70, 55);
            a_graphics.DrawLine(Pens.Black, nX-10, 50, nX, 50);
            a_graphics.DrawLine(Pens.Black, nX, 45, nX, 55);
        }

        /// <summary>
        /// Draws header bytes 0 to 8 as coloured 25-pixel boxes starting at x 150, then a "..." box
        /// and the last two bytes in coral. Above them comes a label line, below them the decoded
        /// header fields, and at the bottom a length bracket and the duration. Frames shorter than
        /// 9 bytes are not drawn.
        /// </summary>
        private void drawSelectedTelegramm(Graphics a_graphics, CMonitorDataset a_dataset, int a_nOffsetY)
        {
            if (a_dataset.data.Length < 9) return;

            int nX      = 150;
            int nHeight = 14; 
            int nWidth  = 25;

            System.Drawing.Brush brushSG        = new System.Drawing.SolidBrush(Color.LightGreen);
            System.Drawing.Brush brushD         = new System.Drawing.SolidBrush(Color.LightYellow);
            System.Drawing.Brush brushADR       = new System.Drawing.SolidBrush(Color.LightBlue);
            System.Drawing.Brush brushCOM       = new System.Drawing.SolidBrush(Color.Orange);
            System.Drawing.Brush brushCracked   = new System.Drawing.SolidBrush(SystemColors.ControlLight);
            System.Drawing.Brush brushCRC       = new System.Drawing.SolidBrush(Color.LightCoral);

            // The colour groups follow the label line drawn further down: bytes 0–1 type number,
            // 2–5 serial number, 6 length, 7 command, 8 subcommand.
            for (int i = 0; i < 9; i++)
            {
                System.Drawing.Brush    brush   = null;
                switch(i)
                {
                    case 0:
                    case 1:
                        brush = brushSG;
                        break;
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        brush = brushD;
                        break;
                    case 6:
                        brush = brushCOM;
                        break;
                    case 7:
                        brush = brushADR;
                        break;
                    default:
                        brush = Brushes.White;
                        break;
                }
                Rectangle       ctrlRect    = new Rectangle(nX + i * nWidth, a_nOffsetY + nHeight * 2, nWidth, nHeight);
                a_graphics.FillRectangle(brush, ctrlRect);
                a_graphics.DrawRectangle(Pens.Black, ctrlRect);
                a_graphics.DrawString(String.Format("{0:X2}", a_dataset.data[i]), this.Font, Brushes.Black, ctrlRect);
            }
            Rectangle   ctrlRect2   = new Rectangle(nX + 9 * nWidth, a_nOffsetY + nHeight * 2, nWidth, nHeight);
            a_graphics.FillRectangle(brushCracked, ctrlRect2);
            a_graphics.DrawRectangle(Pens.Black, ctrlRect2);
            a_graphics.DrawString("...", this.Font, Brushes.Black, ctrlRect2);
            // Boxes 10 and 11 show the last two bytes: i = 10 reads data[Length-2] and i = 11
            // reads data[Length-1].
            for (int i = 10; i < 10 + 2; i++)
            {
                Rectangle       ctrlRect3   = new Rectangle(nX + i * nWidth, a_nOffsetY + nHeight * 2, nWidth, nHeight);
                a_graphics.FillRectangle(brushCRC, ctrlRect3);
                a_graphics.DrawRectangle(Pens.Black, ctrlRect3);
                a_graphics.DrawString(String.Format("{0:X2}", a_dataset.data[a_dataset.data.Length - (2 - (i - 10))]), this.Font, Brushes.Black, new PointF(ctrlRect3.Left, ctrlRect3.Top));
            }

            a_graphics.DrawString("TypNr.         Seriennummer       len   com  subc.            CRC", this.Font, Brushes.Black, new Point(nX, a_nOffsetY));
            // Type number is big-endian, e.g. bytes 0x01 0x2C give 300.
            int     nTypNr          = a_dataset.data[1] + (a_dataset.data[0] << 8);
            // Bytes 2–5 are combined big-endian into an int. Four 0xFF bytes wrap around to -1,
            // which is printed as the broadcast text instead of an 8-digit number.
            int     iSerialNumber   = a_dataset.data[2];       
            iSerialNumber           = (iSerialNumber << 8) + a_dataset.data[3];       
            iSerialNumber           = (iSerialNumber << 8) + a_dataset.data[4];       
            iSerialNumber           = (iSerialNumber << 8) + a_dataset.data[5];    
            string   strSerialNumber = "error";
            // Command byte 1, 2 or 3 is spelled out; any other value shows "error".
            if (a_dataset.data[7] == 1) strSerialNumber = "read ";
            if (a_dataset.data[7] == 2) strSerialNumber = "write";
            if (a_dataset.data[7] == 3) strSerialNumber = "exec.";
            string   strBroadcast    = "          -1         ";
            if (iSerialNumber != -1) strBroadcast = String.Format("    {0:00000000}  ", iSerialNumber);

            // The status text is always "OK"; the flags in byte 8 are shown only as a number here,
            // and addReceivedData turns them into text.
            a_graphics.DrawString(
                String.Format("{0:0000}           {1}         {2:000}  {3} {4:000}                OK", 
                    nTypNr, strBroadcast, a_dataset.data[6], strSerialNumber, a_dataset.data[8])
                , this.Font, Brushes.Black, new Point(nX, a_nOffsetY + nHeight));
            // The length bracket runs from box 7 to the end of box 11, i.e. over the bytes counted
            // by byte 6, matching the data[6] == Length - 7 check in addReceivedData.
            Point   nLengthLine1  = new Point(nX + 7 * nWidth, a_nOffsetY + (3 * nHeight + 5));
            Point   nLengthLine2  = new Point(nX + 12 * nWidth, a_nOffsetY + (3 * nHeight + 5));
            a_graphics.DrawLine(Pens.Black, nLengthLine1, nLengthLine2);
            a_graphics.DrawLine(Pens.Black, nLengthLine1, new Point(nLengthLine1.X, nLengthLine1.Y-5));
            a_graphics.DrawString("len", this.Font, Brushes.Black, new Point(nLengthLine1.X + 20, nLengthLine1.Y));

            // _ Zeitstrich _
            a_graphics.DrawLine(Pens.Black, nX, a_nOffsetY+(int)(4.5*nHeight), nX + nWidth * 2, a_nOffsetY+(int)(4.5*nHeight));
            a_graphics.DrawLine(Pens.Black, nX, a_nOffsetY+(int)(4.5*nHeight)-3, nX, a_nOffsetY+(int)(4.5*nHeight)+3);
            StringFormat sFormat = new StringFormat();
            sFormat.Alignment = StringAlignment.Center;
            // The transfer duration is labelled in µs between two arrow lines that span boxes 0 to
            // 12.
            a_graphics.DrawString((a_dataset.endTime - a_dataset.startTime).ToString() + " µs", this.Font, Brushes.Black, new Rectangle(nX + nWidth * 2, a_nOffsetY + 4 * nHeight, nWidth * 4, nHeight), sFormat);
            a_graphics.DrawLine(Pens.Black, nX + nWidth * 6, a_nOffsetY+(int)(4.5*nHeight), nX + nWidth * 12, a_nOffsetY+(int)(4.5*nHeight));
            a_graphics.DrawLine(Pens.Black, nX + nWidth * 12, a_nOffsetY+(int)(4.5*nHeight)-3, nX + nWidth * 12, a_nOffsetY+(int)(4.5*nHeight)+3);

            brushSG.Dispose();
            brushD.Dispose();
            brushADR.Dispose();
            brushCOM.Dispose();
            brushCracked.Dispose();
            brushCRC.Dispose();
        }


        /// <summary>
        /// Shows the open dialog on a separate STA thread and waits for it with Join, since common
        /// file dialogs need a single-threaded apartment. It then replays every line of the chosen
        /// file through the add methods with m_bLoadMode set, and finally shows the rebuilt log.
        /// </summary>
        private void m_ctrlOpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Threading.Thread    tLoadDlgTemp       = new System.Threading.Thread(new System.Threading.ThreadStart(openDlgThread));

            tLoadDlgTemp.SetApartmentState(System.Threading.ApartmentState.STA);
            tLoadDlgTemp.Start();
            tLoadDlgTemp.Join();
            if (m_openDlgResult == DialogResult.OK)
            {
                clearAll();
                bool            bFirst              = true;
                m_bLoadMode                         = true;
                try
                {
                    // Each line starts with a 6-character category prefix followed by
                    // whitespace-separated fields: gap (missing on the first line), start,
                    // duration, byte count, hex bytes and trailing text. Lines with unknown
                    // prefixes are skipped.
                    StreamReader        objFile     = File.OpenText(m_ctrlOpenFileDialog.FileName);

                    while (!objFile.EndOfStream)
                    {
                        string  strLine             = objFile.ReadLine();
                        switch(strLine.Substring(0, 6))
                        {
                            case "->    ":
                                // The timeout is cut out of "(Timeout:500 ms)": it starts 9
                                // characters after the marker and ends 2 characters before ")",
                                // which leaves "500 " and trims to 500.
                                int     iTimeOut                        = int.Parse(strLine.Substring(strLine.IndexOf("(Timeout:") + 9, strLine.IndexOf(")", strLine.IndexOf("(Timeout:") + 1) - strLine.IndexOf("(Timeout:") - 9 - 2).Trim());
                                // Only the text before "(Timeout:" is kept, so the command id is
                                // the last token once repeated spaces have been collapsed.
                                strLine                             = strLine.Substring(6, strLine.IndexOf("(Timeout:") - 6).Trim();
                                do 
                                {
                                    strLine                             = strLine.Replace("  ", " ");
                                } while (strLine != strLine.Replace("  ", " "));
                                String[]    strParts                    = strLine.Split(' ');

                                List<String>    parts                   = new List<string>();
                                parts.AddRange(strParts);

                                string  strCommand                      = parts[parts.Count - 1];
                                parts.RemoveAt(parts.Count - 1);
                                if (!bFirst) 
                                {
                                    // The gap column is skipped because addData recomputes it from
                                    // start and duration.
                                    long nStartTimeDiff             = long.Parse(parts[0]);
                                    parts.RemoveAt(0);
                                }
                                long    nStartTime                  = long.Parse(parts[0]);
                                parts.RemoveAt(0);
                                long    nDuration                   = long.Parse(parts[0]);
                                parts.RemoveAt(0);
                                byte[]  byData                      = decodeData(parts);
                                CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>    command     = findCommand(strCommand);
                                // End time is rebuilt as start plus duration, the inverse of how
                                // addData derived the duration column.
                                addSendData(new CMonitorDataset(byData, nStartTime, nStartTime + nDuration, command));
                                break;                            
                            case "<-    ":
                                strLine                             = strLine.Substring(6, strLine.Length - 6).Trim();
                                do 
                                {
                                    strLine                         = strLine.Replace("  ", " ");
                                } while (strLine != strLine.Replace("  ", " "));
                                String[]    strParts2               = strLine.Split(' ');

                                List<String>    parts2              = new List<string>();
                                parts2.AddRange(strParts2);
                                if (!bFirst) 
                                {
                                    long nStartTimeDiff             = long.Parse(parts2[0]);
                                    parts2.RemoveAt(0);
                                }
                                long    nStartTime2                 = long.Parse(parts2[0]);
                                parts2.RemoveAt(0);
                                long    nDuration2                  = long.Parse(parts2[0]);
                                parts2.RemoveAt(0);
                                byte[]  byData2                     = decodeData(parts2);
                                addReceivedData(
                                    new CMonitorDataset(byData2, nStartTime2, nStartTime2+nDuration2, null));
                                break;    
                            case "x<-   ":
                                strLine                             = strLine.Substring(6, strLine.Length - 6).Trim();
                                do 
                                {
                                    strLine                         = strLine.Replace("  ", " ");
                                } while (strLine != strLine.Replace("  ", " "));
                                String[]    strParts3               = strLine.Split(' ');

                                List<String>    parts3              = new List<string>();
                                parts3.AddRange(strParts3);
                                if (!bFirst) 
                                {
                                    long nStartTimeDiff             = long.Parse(parts3[0]);
                                    parts3.RemoveAt(0);
                                }
                                long    nStartTime3                 = long.Parse(parts3[0]);
                                parts3.RemoveAt(0);                                
                                // A timeout line only needs its start time; addTimeout recreates
                                // the empty frame.
                                addTimeout(nStartTime3);
                                break;  
                            // Busy and error lines go through addReceivedData, which classifies
                            // the bytes again, so the icon comes from the data and not from the
                            // prefix.
                            case "busy<-":                      
                            case "!<-   ":
                                strLine                             = strLine.Substring(6, strLine.Length - 6).Trim();
                                do 
                                {
                                    strLine                         = strLine.Replace("  ", " ");
                                } while (strLine != strLine.Replace("  ", " "));
                                String[]    strParts4               = strLine.Split(' ');

                                List<String>    parts4              = new List<string>();
                                parts4.AddRange(strParts4);
                                if (!bFirst) 
                                {
                                    long nStartTimeDiff             = long.Parse(parts4[0]);
                                    parts4.RemoveAt(0);
                                }
                                long    nStartTime4                 = long.Parse(parts4[0]);
                                parts4.RemoveAt(0);
                                long    nDuration4                  = long.Parse(parts4[0]);
                                parts4.RemoveAt(0);
                                byte[]  byData4                     = decodeData(parts4);
                                addReceivedData(
                                    new CMonitorDataset(byData4, nStartTime4, nStartTime4+nDuration4, null));
                                break;    
                            case "?<-   ":
                                strLine                             = strLine.Substring(6, strLine.Length - 6).Trim();
                                do 
                                {
                                    strLine                         = strLine.Replace("  ", " ");
                                } while (strLine != strLine.Replace("  ", " "));
                                String[]    strParts5               = strLine.Split(' ');

                                List<String>    parts5              = new List<string>();
                                parts5.AddRange(strParts5);
                                if (!bFirst) 
                                {
                                    long    nStartTimeDiff          = long.Parse(parts5[0]);
                                    parts5.RemoveAt(0);
                                }
                                long        nStartTime5             = long.Parse(parts5[0]);
                                parts5.RemoveAt(0);
                                long        nDuration5              = long.Parse(parts5[0]);
                                parts5.RemoveAt(0);
                                byte[]      byData5                 = decodeData(parts5);
                                addNoise(new CMonitorDataset(byData5, nStartTime5, nStartTime5+nDuration5, null));
                                break;                            
                        }
                        bFirst                                      = false;
                    }

                    objFile.Close();
                }
                catch (Exception exc)
                {
                    // Any parse or I/O failure stops the replay with a message box; rows read
                    // before the failure stay in the log.
                    MessageBox.Show(exc.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Load mode ends before the view is refilled, so later calls from the monitor are
                // again gated only by the logging checkbox.
                m_bLoadMode = false;
                m_ctrlCommunicationListView.BeginUpdate();
                m_ctrlCommunicationListView.Items.Clear();
                m_ctrlCommunicationListView.Items.AddRange(m_log.ToArray());
                m_ctrlCommunicationListView.EndUpdate();
                // The statistics are computed here directly because the timer only recomputes them
                // while logging is on.
                updateTimeStatisticsInternal();
            }
        }

        /// <summary>
        /// Returns the database command whose key equals the given id, or null when there is none.
        /// </summary>
        private CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> findCommand(string a_strCommand)
        {
            if (m_monitor.database.commandsDict.ContainsKey(a_strCommand) == false) return null;
            return m_monitor.database.commandsDict[a_strCommand];
        }

        /// <summary>
        /// Turns ["3", "AA", "01", "FF", "BUSY"] into {0xAA, 0x01, 0xFF}. The first token is the
        /// byte count, the following tokens are read as hex, and any tokens beyond the count are
        /// ignored. Too few tokens throw "Missing data".
        /// </summary>
        private byte[]  decodeData(List<string> a_strParts)
        {
            int byteCount           = int.Parse(a_strParts[0]);
            if (byteCount > (a_strParts.Count - 1)) 
            {
                throw new Exception("Missing data");
            }
            byte[]  bytes           = new byte[byteCount];
            for (int i = 0; i < byteCount; i++) 
            {
                bytes[i]            = Convert.ToByte(a_strParts[i + 1], 16);
            }
            return bytes;
        }

        /// <summary>
        /// Runs on the temporary STA thread; the result is read by the menu handler after Join.
        /// </summary>
        private void openDlgThread()
        {
            m_openDlgResult = m_ctrlOpenFileDialog.ShowDialog();            
        }

        /// <summary>
        /// Writes every row of the list view, which matches m_log after capture stops or a load, as
        /// one text line. The 6-character prefix comes from the icon and the fixed columns are
        /// those the loader splits on whitespace.
        /// </summary>
        private void m_ctrlSaveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Threading.Thread    tSaveDlgTemp       = new System.Threading.Thread(new System.Threading.ThreadStart(saveDlgThread));

            tSaveDlgTemp.SetApartmentState(System.Threading.ApartmentState.STA);
            tSaveDlgTemp.Start();
            tSaveDlgTemp.Join();
            if (m_saveDlgResult == DialogResult.OK)
            {
                // CreateText replaces an existing file; saveDlgThread has already asked before
                // overwriting.
                StreamWriter   objFile       = File.CreateText(m_ctrlSaveFileDialog.FileName);

                foreach (ListViewItem ctrlItem in m_ctrlCommunicationListView.Items)
                {
                    switch(ctrlItem.ImageIndex)
                    {
                        case ICON_SEND:
                            objFile.Write("->    ");
                            break;
                        case ICON_RECEIVED:
                            objFile.Write("<-    ");
                            break;
                        case ICON_TIMEOUT:
                            objFile.Write("x<-   ");
                            break;                      
                        case ICON_ERROR:
                            objFile.Write("!<-   ");
                            break;
                        case ICON_BUSY:
                            objFile.Write("busy<-");
                            break;
                        case ICON_NOISE:
                            objFile.Write("?<-   ");
                            break;
                    }
                    // Column widths are 10, 10, 6 and 4 followed by the data and command text. The
                    // first row's empty gap field turns into blanks, which is why the loader
                    // expects one field fewer on the first line.
                    objFile.WriteLine("{0,10} {1,10} {2,6} {3,4}  {4}  {5}", 
                        ctrlItem.SubItems[1].Text,
                        ctrlItem.SubItems[2].Text,
                        ctrlItem.SubItems[3].Text,
                        ctrlItem.SubItems[4].Text,
                        ctrlItem.SubItems[5].Text,
                        ctrlItem.SubItems[6].Text);
                }
                objFile.Close();
            }
        }

        /// <summary>
        /// Turns off the dialog's own overwrite prompt and asks with a German message box instead.
        /// Answering anything but Yes turns the result into Cancel, so the handler writes nothing.
        /// </summary>
        private void saveDlgThread()
        {
            m_ctrlSaveFileDialog.OverwritePrompt = false;
            m_saveDlgResult = m_ctrlSaveFileDialog.ShowDialog();            
            if((m_saveDlgResult == DialogResult.OK) && File.Exists(m_ctrlSaveFileDialog.FileName))
                if(MessageBox.Show(m_ctrlSaveFileDialog.FileName + " ist bereits vorhanden.\r\nMöchten Sie es ersetzen?", "Speichern unter", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) m_saveDlgResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Measures, per command id, the average gap between a frame with a command and a received
        /// row directly after it, kept apart for write (byte 7 above 1) and read. The averages are
        /// stored into the database commands and then optionally saved as XML.
        /// </summary>
        private void m_ctrlCommandDelayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand>   database = m_monitor.database;
            Dictionary<string, long>    cntReadDelay        = new Dictionary<string, long>();
            Dictionary<string, int>     cntReadDelayCount   = new Dictionary<string, int>();
            Dictionary<string, long>    cntWriteDelay       = new Dictionary<string, long>();
            Dictionary<string, int>     cntWriteDelayCount  = new Dictionary<string, int>();

            CMonitorDataset      lastSentDataset     = null;
            foreach(ListViewItem item in m_log)
            {
                CMonitorDataset dataset = (CMonitorDataset)item.Tag;
                // Only rows classified as received count; error, busy, timeout and noise replies
                // contribute nothing. The previous row must carry a command, which in practice is
                // a send.
                if((item.ImageIndex == ICON_RECEIVED) && (lastSentDataset != null) && (lastSentDataset.command != null))
                {    
                    long cnt = 0;
                    int cntCount = 0;
                    if (lastSentDataset.data[7] > 1) 
                    {
                        if (cntWriteDelay.ContainsKey(lastSentDataset.command.id))
                        {
                            cnt = cntWriteDelay[lastSentDataset.command.id];
                            cntCount = cntWriteDelayCount[lastSentDataset.command.id];
                        }
                        else
                        {
                            cntWriteDelay.Add(lastSentDataset.command.id, 0);
                            cntWriteDelayCount.Add(lastSentDataset.command.id, 0);
                        }
                        // Gap = reply start minus command end; for example, two reads of one id
                        // with gaps 1200 and 1800 later average to 1500.
                        cnt                 += dataset.startTime - lastSentDataset.endTime;
                        cntCount++;
                        cntWriteDelay[lastSentDataset.command.id]       = cnt;
                        cntWriteDelayCount[lastSentDataset.command.id]  = cntCount;
                    }
                    else
                    {
                        if (cntReadDelay.ContainsKey(lastSentDataset.command.id))
                        {
                            cnt = cntReadDelay[lastSentDataset.command.id];
                            cntCount = cntReadDelayCount[lastSentDataset.command.id];
                        }
                        else
                        {
                            cntReadDelay.Add(lastSentDataset.command.id, 0);
                            cntReadDelayCount.Add(lastSentDataset.command.id, 0);
                        }
                        cnt                 += dataset.startTime - lastSentDataset.endTime;
                        cntCount++;
                        cntReadDelay[lastSentDataset.command.id]        = cnt;
                        cntReadDelayCount[lastSentDataset.command.id]   = cntCount;
                    }
                }
                if (dataset != null) lastSentDataset = dataset;
            }
            
            // A key exists only after at least one gap was added, so the count is at least 1 and
            // the integer division cannot divide by zero. Commands without measurements keep their
            // old delays.
            foreach(CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> command in database.commandsDict.Values) 
            {
                if (cntReadDelay.ContainsKey(command.id))
                {
                    int cnt = cntReadDelayCount[command.id];
                    command.readDelay   = (int)(cntReadDelay[command.id] / cnt);
                }
                if (cntWriteDelay.ContainsKey(command.id))
                {
                    int cnt = cntWriteDelayCount[command.id];
                    command.writeDelay  = (int)(cntWriteDelay[command.id] / cnt);
                }
            }

            // Speichern-Dialog anzeigen
            SaveFileDialog  ctrlSaveFileDialog = new SaveFileDialog();
            ctrlSaveFileDialog.Filter = "*.xml|*.xml";
            ctrlSaveFileDialog.OverwritePrompt = true;
            ctrlSaveFileDialog.CheckPathExists = true;
            if(ctrlSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The file name without extension is passed as the third argument of saveXML.
                    database.saveXML(ctrlSaveFileDialog.FileName, true, Path.GetFileNameWithoutExtension(ctrlSaveFileDialog.FileName));
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            ctrlSaveFileDialog.Dispose();
        }

        /// <summary>
        /// Saving and delay evaluation need a stopped capture with at least one row; opening a file
        /// only needs the capture to be stopped, since loading clears the log.
        /// </summary>
        private void m_ctrlListContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool    enabled                                     = !m_ctrlLoggingCheckBox.Checked && m_log.Count > 0;
            m_ctrlSaveAsToolStripMenuItem.Enabled               = enabled;
            m_ctrlCommandDelayToolStripMenuItem.Enabled         = enabled;
            m_ctrlOpenToolStripMenuItem.Enabled                 = !m_ctrlLoggingCheckBox.Checked;
        }

        /// <summary>
        /// Forms timer ticks run on the UI thread, so the Invoke branches in the called methods
        /// matter only for calls from other threads.
        /// </summary>
        private void m_ctrlUpdateTimer_Tick(object sender, EventArgs e)
        {
            updateStopButton();
            updateTimeStatistics();
            updateSSPSettingsInternal();
        }

        /// <summary>
        /// Recomputes the statistics only while capture runs; after a load the open handler calls
        /// the internal method directly.
        /// </summary>
        private void updateTimeStatistics()
        {
            if (InvokeRequired)
            {
                this.Invoke(new Action(updateTimeStatistics));
                return;
            }
            if (m_ctrlLoggingCheckBox.Checked) updateTimeStatisticsInternal();
        }

        /// <summary>
        /// Sums over adjacent send (icon 0) and received (icon 1) rows. Rows 18–21 show the gap
        /// from a reply to the next send, the total send duration, the gap from a send to its reply
        /// and the total reply duration, each divided to ms, e.g. 2499 µs gives "2 ms". Any other
        /// row in between breaks the pairing.
        /// </summary>
        private void updateTimeStatisticsInternal()
        {
            long            nTimeBetweenTransmissions   = 0;
            long            nReceivingTime              = 0;
            long            nTimeBetweenReceives        = 0;
            long            nTransmittingTime           = 0;

            ListViewItem    lastCtrlItem                = null;
            // Iterating under the lock keeps addData from changing m_log during the foreach, which
            // would otherwise throw.
            lock(m_log)
            {
                foreach (ListViewItem ctrlItem in m_log)
                {
                    CMonitorDataset     dataset         = (CMonitorDataset)ctrlItem.Tag;
                    if(ctrlItem.ImageIndex == 0) nReceivingTime += dataset.endTime - dataset.startTime;
                    if(ctrlItem.ImageIndex == 1) nTransmittingTime += dataset.endTime - dataset.startTime;
                    if(lastCtrlItem != null)
                    {
                        if((lastCtrlItem.ImageIndex == 1) && (ctrlItem.ImageIndex == 0)) 
                            nTimeBetweenTransmissions += dataset.startTime - ((CMonitorDataset)lastCtrlItem.Tag).endTime; // Abstand vom Ende der Übertragung bis Anfang des Empfangs
                        if((lastCtrlItem.ImageIndex == 0) && (ctrlItem.ImageIndex == 1)) 
                            nTimeBetweenReceives += dataset.startTime - ((CMonitorDataset)lastCtrlItem.Tag).endTime; // Abstand vom Ende des Empfangs bis Anfang der Übertragung
                    }
                    lastCtrlItem = ctrlItem;
                }
            }

            // Rows 18–21 are the four entries after the "---" separator at index 17 in the
            // designer's item list, so both lists must keep the same order.
            m_ctrlSettingsListView.Items[18].SubItems[1].Text = (nTimeBetweenTransmissions / 1000) + " ms";
            m_ctrlSettingsListView.Items[19].SubItems[1].Text = (nReceivingTime / 1000) + " ms";
            m_ctrlSettingsListView.Items[20].SubItems[1].Text = (nTimeBetweenReceives / 1000) + " ms";
            m_ctrlSettingsListView.Items[21].SubItems[1].Text = (nTransmittingTime / 1000) + " ms";
        }

        private delegate void   updateSSPSettingsDelegate(ISSPSettings a_SSPObject);

        /// <summary>
        /// Takes the pending snapshot under lock(this) and clears it, so the list is rewritten only
        /// when updateSSPSettings delivered something new. Rows 0–16 follow the designer's item
        /// order.
        /// </summary>
        private void updateSSPSettingsInternal()
        {
            if (InvokeRequired)
            {
                this.Invoke(new Action(updateSSPSettingsInternal));
                return;
            }

            ISSPSettings    settings        = null;
            lock (this)
            {
                if (m_settings == null) return;
                settings        = m_settings;
                m_settings      = null;
            }
            m_ctrlSettingsListView.Items[0].SubItems[1].Text    = settings.connection;
            m_ctrlSettingsListView.Items[1].SubItems[1].Text    = (settings.isOpen ? "geöffnet" : "geschlossen");
            m_ctrlSettingsListView.Items[2].SubItems[1].Text    = settings.baud + " bps";
            m_ctrlSettingsListView.Items[3].SubItems[1].Text    = settings.maxErrorRetries + "x";
            m_ctrlSettingsListView.Items[4].SubItems[1].Text    = settings.maxBusyRetries + "x";
            m_ctrlSettingsListView.Items[5].SubItems[1].Text    = settings.busyWait + " ms";
            // With a manual delay of 0 the row shows a computed time of 4 / (baud / 10 / 1000000)
            // µs; 9600 baud, for example, gives 4166 µs after truncation. A non-zero delay is
            // shown in ms, and a disabled delay shows "false".
            if(settings.enableManualCommandDelay)
            {
                if(settings.manualCommandDelay == 0)
                {
                    double baud = settings.baud / 10.0 / 1000000.0; // bit per µs
                    baud = 1.0 / (baud / 4.0);
                    m_ctrlSettingsListView.Items[6].SubItems[1].Text = ((int)baud) + " µs";
                }
                else
                    m_ctrlSettingsListView.Items[6].SubItems[1].Text    = settings.manualCommandDelay + " ms";
            }
            else m_ctrlSettingsListView.Items[6].SubItems[1].Text    = "false";
            m_ctrlSettingsListView.Items[7].SubItems[1].Text    = (settings.reopen ? "ja" : "nein");
            m_ctrlSettingsListView.Items[8].SubItems[1].Text    = settings.openWaitTime + " ms";
            m_ctrlSettingsListView.Items[9].SubItems[1].Text    = settings.databaseFileName;
            m_ctrlSettingsListView.Items[10].SubItems[1].Text   = settings.deviceType.ToString();
            m_ctrlSettingsListView.Items[11].SubItems[1].Text   = settings.serialNumber.ToString();
            m_ctrlSettingsListView.Items[12].SubItems[1].Text   = settings.language;
            m_ctrlSettingsListView.Items[13].SubItems[1].Text   = settings.standardCommandsTimeout.ToString();
            m_ctrlSettingsListView.Items[14].SubItems[1].Text   = settings.addReadCommandDelay + " ms";
            m_ctrlSettingsListView.Items[15].SubItems[1].Text   = settings.addWriteCommandDelay + " ms";
            m_ctrlSettingsListView.Items[16].SubItems[1].Text   = settings.enableCELOptimization.ToString();
        }

        private void m_ctrlTopMostCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            updateTopMost();
        }
        
        /// <summary>
        /// Applies the checkbox state to the form's TopMost property; it is called from the
        /// constructor and on every checkbox change.
        /// </summary>
        void updateTopMost()
        {
            TopMost = m_ctrlTopMostCheckBox.Checked;
        }
        
        /// <summary>
        /// F3 selects the next row after the current one whose icon is 2 or higher (timeout, error,
        /// busy, noise), wrapping to the top. It checks Count-1 rows, so the start row is never
        /// checked; with 5 rows and row 3 selected it checks 4, 0, 1 and 2.
        /// </summary>
        private void m_ctrlCommunicationListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3)
            {
                int startIndex = 0;
                if (m_ctrlCommunicationListView.SelectedIndices.Count > 0) startIndex = m_ctrlCommunicationListView.SelectedIndices[0];
                for (int i = 1; i < m_ctrlCommunicationListView.Items.Count; i++) 
                {
                    int index = startIndex + i;
                    if (index >= m_ctrlCommunicationListView.Items.Count) index = index - m_ctrlCommunicationListView.Items.Count;
                    if (m_ctrlCommunicationListView.Items[index].ImageIndex >= 2) 
                    {
                        m_ctrlCommunicationListView.SelectedIndices.Clear();
                        m_ctrlCommunicationListView.SelectedIndices.Add(index);
                        m_ctrlCommunicationListView.EnsureVisible(index);
                        break;
                    }
                }
            }

        }
        
        #endregion
        
        #region Methods

        /// <summary>
        /// Benutzte Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is disposed here; the controls on the form are disposed
            // by base.Dispose.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }        
        
        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSSPMonitorDlg));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "Anschluss",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "Anschluss-Zustand",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
            "Baudrate",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem(new string[] {
            "Fehler-Wiederholungsversuche",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem(new string[] {
            "Busy-Wiederholungsversuche",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem(new string[] {
            "Busy-Wartezeit",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem(new string[] {
            "min. Kommandoabstand",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem(new string[] {
            "reopen",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem(new string[] {
            "Open Wartezeit",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem(new string[] {
            "Datenbank",
            "\"\""}, -1);
            System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem(new string[] {
            "Gerätetyp",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem(new string[] {
            "Adressierung",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem13 = new System.Windows.Forms.ListViewItem(new string[] {
            "Sprache",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem14 = new System.Windows.Forms.ListViewItem(new string[] {
            "Standard-Kommando-Timeout",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem15 = new System.Windows.Forms.ListViewItem(new string[] {
            "Add.ReadCommand-Delay",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem16 = new System.Windows.Forms.ListViewItem(new string[] {
            "Add.WriteCommand-Delay",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem17 = new System.Windows.Forms.ListViewItem(new string[] {
            "CELSSP",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem18 = new System.Windows.Forms.ListViewItem("---");
            System.Windows.Forms.ListViewItem listViewItem19 = new System.Windows.Forms.ListViewItem(new string[] {
            "PC-Verzögerung",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem20 = new System.Windows.Forms.ListViewItem(new string[] {
            "PC->Geräte Übertragungszeit",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem21 = new System.Windows.Forms.ListViewItem(new string[] {
            "Geräte-Verzögerung",
            ""}, -1);
            System.Windows.Forms.ListViewItem listViewItem22 = new System.Windows.Forms.ListViewItem(new string[] {
            "Gerät->PC Übertagungszeit",
            ""}, -1);
            this.m_ctrlCommunicationListView = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.m_ctrlListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_ctrlOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ctrlSaveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ctrlCommandDelayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ctrlIconImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_ctrlSettingsListView = new System.Windows.Forms.ListView();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.m_ctrlDetailPanel = new System.Windows.Forms.Panel();
            this.m_ctrlDetailListView = new System.Windows.Forms.ListView();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
            this.m_ctrlLoggingCheckBox = new System.Windows.Forms.CheckBox();
            this.m_ctrlTopMostCheckBox = new System.Windows.Forms.CheckBox();
            this.m_ctrlSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.m_ctrlUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.m_ctrlOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_ctrlListContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ctrlCommunicationListView
            // 
            this.m_ctrlCommunicationListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader1,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader2,
            this.columnHeader7});
            this.m_ctrlCommunicationListView.ContextMenuStrip = this.m_ctrlListContextMenuStrip;
            this.m_ctrlCommunicationListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlCommunicationListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_ctrlCommunicationListView.FullRowSelect = true;
            this.m_ctrlCommunicationListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_ctrlCommunicationListView.HideSelection = false;
            this.m_ctrlCommunicationListView.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlCommunicationListView.MultiSelect = false;
            this.m_ctrlCommunicationListView.Name = "m_ctrlCommunicationListView";
            this.m_ctrlCommunicationListView.Size = new System.Drawing.Size(725, 188);
            this.m_ctrlCommunicationListView.SmallImageList = this.m_ctrlIconImageList;
            this.m_ctrlCommunicationListView.TabIndex = 1;
            this.m_ctrlCommunicationListView.UseCompatibleStateImageBehavior = false;
            this.m_ctrlCommunicationListView.View = System.Windows.Forms.View.Details;
            this.m_ctrlCommunicationListView.SelectedIndexChanged += new System.EventHandler(this.m_ctrlCommunicationListView_SelectedIndexChanged);
            this.m_ctrlCommunicationListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_ctrlCommunicationListView_KeyDown);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "";
            this.columnHeader3.Width = 20;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "∆Zeit";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader4.Width = 50;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Start Zeit";
            this.columnHeader1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader1.Width = 90;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Dauer";
            this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader5.Width = 40;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Länge";
            this.columnHeader6.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader6.Width = 38;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Daten";
            this.columnHeader2.Width = 277;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Command";
            this.columnHeader7.Width = 205;
            // 
            // m_ctrlListContextMenuStrip
            // 
            this.m_ctrlListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ctrlOpenToolStripMenuItem,
            this.m_ctrlSaveAsToolStripMenuItem,
            this.m_ctrlCommandDelayToolStripMenuItem});
            this.m_ctrlListContextMenuStrip.Name = "m_ctrlListContextMenuStrip";
            this.m_ctrlListContextMenuStrip.Size = new System.Drawing.Size(233, 70);
            this.m_ctrlListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.m_ctrlListContextMenuStrip_Opening);
            // 
            // m_ctrlOpenToolStripMenuItem
            // 
            this.m_ctrlOpenToolStripMenuItem.Name = "m_ctrlOpenToolStripMenuItem";
            this.m_ctrlOpenToolStripMenuItem.Size = new System.Drawing.Size(232, 22);
            this.m_ctrlOpenToolStripMenuItem.Text = "Öffnen...";
            this.m_ctrlOpenToolStripMenuItem.Click += new System.EventHandler(this.m_ctrlOpenToolStripMenuItem_Click);
            // 
            // m_ctrlSaveAsToolStripMenuItem
            // 
            this.m_ctrlSaveAsToolStripMenuItem.Name = "m_ctrlSaveAsToolStripMenuItem";
            this.m_ctrlSaveAsToolStripMenuItem.Size = new System.Drawing.Size(232, 22);
            this.m_ctrlSaveAsToolStripMenuItem.Text = "Speichern unter...";
            this.m_ctrlSaveAsToolStripMenuItem.Click += new System.EventHandler(this.m_ctrlSaveAsToolStripMenuItem_Click);
            // 
            // m_ctrlCommandDelayToolStripMenuItem
            // 
            this.m_ctrlCommandDelayToolStripMenuItem.Name = "m_ctrlCommandDelayToolStripMenuItem";
            this.m_ctrlCommandDelayToolStripMenuItem.Size = new System.Drawing.Size(232, 22);
            this.m_ctrlCommandDelayToolStripMenuItem.Text = "Antwortzeiten in DB Eintragen";
            this.m_ctrlCommandDelayToolStripMenuItem.Click += new System.EventHandler(this.m_ctrlCommandDelayToolStripMenuItem_Click);
            // 
            // m_ctrlIconImageList
            // 
            this.m_ctrlIconImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_ctrlIconImageList.ImageStream")));
            this.m_ctrlIconImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.m_ctrlIconImageList.Images.SetKeyName(0, "");
            this.m_ctrlIconImageList.Images.SetKeyName(1, "");
            this.m_ctrlIconImageList.Images.SetKeyName(2, "");
            this.m_ctrlIconImageList.Images.SetKeyName(3, "");
            this.m_ctrlIconImageList.Images.SetKeyName(4, "");
            this.m_ctrlIconImageList.Images.SetKeyName(5, "");
            // 
            // m_ctrlSettingsListView
            // 
            this.m_ctrlSettingsListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_ctrlSettingsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader8,
            this.columnHeader9});
            this.m_ctrlSettingsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlSettingsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            listViewItem1.StateImageIndex = 0;
            this.m_ctrlSettingsListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4,
            listViewItem5,
            listViewItem6,
            listViewItem7,
            listViewItem8,
            listViewItem9,
            listViewItem10,
            listViewItem11,
            listViewItem12,
            listViewItem13,
            listViewItem14,
            listViewItem15,
            listViewItem16,
            listViewItem17,
            listViewItem18,
            listViewItem19,
            listViewItem20,
            listViewItem21,
            listViewItem22});
            this.m_ctrlSettingsListView.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlSettingsListView.MultiSelect = false;
            this.m_ctrlSettingsListView.Name = "m_ctrlSettingsListView";
            this.m_ctrlSettingsListView.Size = new System.Drawing.Size(237, 477);
            this.m_ctrlSettingsListView.TabIndex = 2;
            this.m_ctrlSettingsListView.UseCompatibleStateImageBehavior = false;
            this.m_ctrlSettingsListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Eigenschaft";
            this.columnHeader8.Width = 149;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Wert";
            this.columnHeader9.Width = 116;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.m_ctrlLoggingCheckBox);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_ctrlSettingsListView);
            this.splitContainer1.Panel2.Controls.Add(this.m_ctrlTopMostCheckBox);
            this.splitContainer1.Size = new System.Drawing.Size(966, 494);
            this.splitContainer1.SplitterDistance = 725;
            this.splitContainer1.TabIndex = 3;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 30);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.m_ctrlCommunicationListView);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(725, 464);
            this.splitContainer2.SplitterDistance = 188;
            this.splitContainer2.TabIndex = 7;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.m_ctrlDetailPanel);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.m_ctrlDetailListView);
            this.splitContainer3.Size = new System.Drawing.Size(725, 272);
            this.splitContainer3.SplitterDistance = 116;
            this.splitContainer3.TabIndex = 0;
            // 
            // m_ctrlDetailPanel
            // 
            this.m_ctrlDetailPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_ctrlDetailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlDetailPanel.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlDetailPanel.Name = "m_ctrlDetailPanel";
            this.m_ctrlDetailPanel.Size = new System.Drawing.Size(725, 116);
            this.m_ctrlDetailPanel.TabIndex = 3;
            this.m_ctrlDetailPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.m_ctrlDetailPanel_Paint);
            // 
            // m_ctrlDetailListView
            // 
            this.m_ctrlDetailListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12,
            this.columnHeader13,
            this.columnHeader14,
            this.columnHeader15});
            this.m_ctrlDetailListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlDetailListView.FullRowSelect = true;
            this.m_ctrlDetailListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_ctrlDetailListView.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlDetailListView.Name = "m_ctrlDetailListView";
            this.m_ctrlDetailListView.Size = new System.Drawing.Size(725, 152);
            this.m_ctrlDetailListView.TabIndex = 5;
            this.m_ctrlDetailListView.UseCompatibleStateImageBehavior = false;
            this.m_ctrlDetailListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "";
            this.columnHeader10.Width = 0;
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "ID";
            this.columnHeader11.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader11.Width = 109;
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "Name";
            this.columnHeader12.Width = 214;
            // 
            // columnHeader13
            // 
            this.columnHeader13.Text = "Typ";
            this.columnHeader13.Width = 135;
            // 
            // columnHeader14
            // 
            this.columnHeader14.Text = "Pos";
            this.columnHeader14.Width = 50;
            // 
            // columnHeader15
            // 
            this.columnHeader15.Text = "Daten";
            this.columnHeader15.Width = 147;
            // 
            // m_ctrlLoggingCheckBox
            // 
            this.m_ctrlLoggingCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.m_ctrlLoggingCheckBox.AutoSize = true;
            this.m_ctrlLoggingCheckBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_ctrlLoggingCheckBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_ctrlLoggingCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_ctrlLoggingCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_ctrlLoggingCheckBox.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlLoggingCheckBox.Name = "m_ctrlLoggingCheckBox";
            this.m_ctrlLoggingCheckBox.Size = new System.Drawing.Size(725, 30);
            this.m_ctrlLoggingCheckBox.TabIndex = 6;
            this.m_ctrlLoggingCheckBox.Text = "Protokollierung starten";
            this.m_ctrlLoggingCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.m_ctrlLoggingCheckBox.UseVisualStyleBackColor = true;
            this.m_ctrlLoggingCheckBox.CheckedChanged += new System.EventHandler(this.m_ctrlLoggingCheckBox_CheckedChanged);
            // 
            // m_ctrlTopMostCheckBox
            // 
            this.m_ctrlTopMostCheckBox.AutoSize = true;
            this.m_ctrlTopMostCheckBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_ctrlTopMostCheckBox.Location = new System.Drawing.Point(0, 477);
            this.m_ctrlTopMostCheckBox.Name = "m_ctrlTopMostCheckBox";
            this.m_ctrlTopMostCheckBox.Size = new System.Drawing.Size(237, 17);
            this.m_ctrlTopMostCheckBox.TabIndex = 3;
            this.m_ctrlTopMostCheckBox.Text = "TopMost";
            this.m_ctrlTopMostCheckBox.UseVisualStyleBackColor = true;
            this.m_ctrlTopMostCheckBox.CheckedChanged += new System.EventHandler(this.m_ctrlTopMostCheckBox_CheckedChanged);
            // 
            // m_ctrlSaveFileDialog
            // 
            this.m_ctrlSaveFileDialog.DefaultExt = "*.log";
            this.m_ctrlSaveFileDialog.Filter = "(LOG-Datei)*.log|*.log";
            this.m_ctrlSaveFileDialog.RestoreDirectory = true;
            // 
            // m_ctrlUpdateTimer
            // 
            this.m_ctrlUpdateTimer.Enabled = true;
            this.m_ctrlUpdateTimer.Interval = 500;
            this.m_ctrlUpdateTimer.Tick += new System.EventHandler(this.m_ctrlUpdateTimer_Tick);
            // 
            // m_ctrlOpenFileDialog
            // 
            this.m_ctrlOpenFileDialog.DefaultExt = "*.log";
            this.m_ctrlOpenFileDialog.Filter = "(LOG-Datei)*.log|*.log";
            // 
            // CSSPMonitorDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(966, 494);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CSSPMonitorDlg";
            this.Text = "SSP-Monitor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CSSPMonitorDlg_FormClosing);
            this.m_ctrlListContextMenuStrip.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

    }
}
