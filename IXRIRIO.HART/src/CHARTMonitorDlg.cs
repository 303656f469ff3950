/*
 * Shows a HART communication monitor window. Frames reported through addSendData, addReceivedData,
 * addTimeout, addError and addNoise become ListViewItems in the shared m_log list, but only while
 * logging is switched on or a file is being loaded. A 250 ms timer refreshes the counters on the
 * logging button and the summed transfer and delay times in the settings list. Selecting a row
 * decodes its frame: the detail panel draws it with its neighbours and idle gaps, and the detail
 * list splits the payload into the parameters of the matching database command. The log can be
 * saved to, and reloaded from, a text file with one frame per line, each line led by a
 * six-character header that gives the row's kind.
 */
#region namespace
namespace IXRIRIO.HARTMonitor {
#endregion
	#region using directives

	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	using IXRIRIO.CommunicationDatabase;
	using IXRIRIO.HART;
	using IXRIRIO.HartCommunicationDatabase;

	#endregion

	/// <summary>
	/// HART-Monitor-Anzeige
	/// </summary>
	public class CHARTMonitorDlg : Form {
		/// <summary>
		/// Signature used with Invoke to move updateHARTSettings, which takes an argument, onto the
		/// UI thread.
		/// </summary>
		private delegate void updateHARTSettingsDelegate(IHARTSettings a_HARTObject);

		/// <summary>
		/// Monitor
		/// </summary>
		private CHARTMonitor m_monitor;

		/// <summary>
		/// Anzahl Timeouts
		/// </summary>
		private Int32 m_nTimeoutCount = 0;

		/// <summary>
		/// Anzahl Errors
		/// </summary>
		private Int32 m_nErrorCount = 0;

		/// <summary>
		/// Anzahl Busy
		/// </summary>
		private Int32 m_nBusyCount = 0;

		/// <summary>
		/// LoadMode
		/// </summary>
		private Boolean m_bLoadMode = false;

		/// <summary>
		/// Icons
		/// </summary>
		private const Int32 ICON_SEND = 0;
		/// <summary>
		/// The icon constants double as image indices into m_ctrlIconImageList and are stored as
		/// each row's ImageIndex. The F3 search treats every value from ICON_TIMEOUT upward as a
		/// problem row, and the save handler maps each value to its own line header, so the
		/// numbering must stay in step with all three.
		/// </summary>
		private const Int32 ICON_RECEIVED = 1;
		private const Int32 ICON_TIMEOUT = 2;
		private const Int32 ICON_ERROR = 3;
		private const Int32 ICON_BUSY = 4;
		private const Int32 ICON_NOISE = 5;

		/// <summary>
		/// Speicher für das Protokoll
		/// </summary>
		private List<ListViewItem> m_log = new List<ListViewItem>(10000);

		/// <summary>
		/// Ergebnis des FileOpen-Dialoges
		/// </summary>
		DialogResult m_openDlgResult;

		/// <summary>
		/// Ergebnis des FileSave-Dialoges
		/// </summary>
		DialogResult m_saveDlgResult;

		#region designer fields
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Stays empty while logging runs and is refilled from m_log when logging stops or a file
		/// is loaded. The save command writes what this list holds, and the detail views read
		/// neighbouring rows from it.
		/// </summary>
		private ListView m_ctrlCommunicationListView;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader7;
		/// <summary>
		/// Rows are addressed by fixed index: 0 to 11 are filled by updateHARTSettings, 12 is a
		/// separator, and 13 to 16 are filled by updateTimeStatisticsInternal. Reordering the rows
		/// built in InitializeComponent breaks both methods.
		/// </summary>
		private ListView m_ctrlSettingsListView;
		private ColumnHeader columnHeader8;
		private ColumnHeader columnHeader9;
		private SplitContainer splitContainer1;
		private SplitContainer splitContainer2;
		private SplitContainer splitContainer3;
		private Panel m_ctrlDetailPanel;
		private ListView m_ctrlDetailListView;
		private ColumnHeader columnHeader10;
		private ColumnHeader columnHeader11;
		private ColumnHeader columnHeader12;
		private ColumnHeader columnHeader13;
		private ColumnHeader columnHeader14;
		private ColumnHeader columnHeader15;
		/// <summary>
		/// Holds six images, one for each ICON_ constant, loaded from the form's resources.
		/// </summary>
		private ImageList m_ctrlIconImageList;
		/// <summary>
		/// Appears as a toggle button. Checked means logging is on, and while it is checked its
		/// caption is rewritten with live counters.
		/// </summary>
		private CheckBox m_ctrlLoggingCheckBox;
		private SaveFileDialog m_ctrlSaveFileDialog;
		private ContextMenuStrip m_ctrlListContextMenuStrip;
		private ToolStripMenuItem m_ctrlSaveAsToolStripMenuItem;
		/// <summary>
		/// Enabled from construction with a 250 ms interval; each tick refreshes the logging
		/// caption and the time statistics.
		/// </summary>
		private System.Windows.Forms.Timer m_ctrlUpdateTimer;
		private CheckBox m_ctrlTopMostCheckBox;
		private ToolStripMenuItem m_ctrlOpenToolStripMenuItem;
		private OpenFileDialog m_ctrlOpenFileDialog;
		#endregion

        #region construction / destruction
		/// <summary>
		/// Konstruktor
		/// </summary>
		public CHARTMonitorDlg() {
			InitializeComponent();
            // Must follow InitializeComponent, because it reads the checkbox created there.
            updateTopMost();
		}

        /// <summary>
        /// HART-Monitor
        /// </summary>
        /// <value>The HART-Monitor</value>
        public CHARTMonitor monitor {
            get {
                return m_monitor;
            }
            // findCommand reads the command dictionary through this monitor, so it must be set
            // before a file containing send lines is loaded.
            set {
                m_monitor = value;
            }
        }

        /// <summary>
        /// Fenster schließen
        /// </summary>
		private void CHARTMonitorDlg_FormClosing(object sender, FormClosingEventArgs e) {
			// Only a close by the user is turned into minimizing. Closes for any other reason are
			// not cancelled and proceed.
			if (e.CloseReason == CloseReason.UserClosing) {
				WindowState = FormWindowState.Minimized;
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Ressourcen freigeben
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
        #endregion

        #region key operations

		#region log operations
		/// <summary>
		/// Daten hinzufügen
		/// </summary>
		private void addData(CMonitorDataset a_Dataset, Int32 a_nIcon, String a_strMessage)
		{
			// Frames are dropped, and not counted, unless the logging button is checked or a file
			// is being read in (m_bLoadMode).
			if (!m_ctrlLoggingCheckBox.Checked && !m_bLoadMode)
			{
				// do not write when not logging or loading
				return;
			}

			// count errors to update label
			if (a_nIcon != ICON_SEND && a_nIcon != ICON_RECEIVED)
			{
				// Busy rows raise the busy counter. Timeout, error and noise rows all raise the
				// error counter, so a timeout from addTimeout is counted there as well as in
				// m_nTimeoutCount.
				if (a_nIcon == ICON_BUSY)
				{
					m_nBusyCount++;
				}
				else
				{
					m_nErrorCount++;
				}
			}

			// 2 create listViewItem and insert it into list box or save it
			String[] strSubItems = new String[7];

			// Sub-item layout: 0 is blank (the icon column), 1 is the gap to the previous row, 2
			// the start time, 3 the duration, 4 the byte count, 5 the hex bytes plus message, and
			// 6 the command id. Times are stored as plain integers because the next call parses
			// columns 2 and 3 back.
			strSubItems[2] = "" + a_Dataset.startTime;
			strSubItems[3] = "" + (a_Dataset.endTime - a_Dataset.startTime);

			// The first row has no predecessor, so its gap column is empty. The file loader relies
			// on this: the blank column vanishes when the line is read back.
			if (m_log.Count == 0)
			{
				strSubItems[1] = "";
			}
			else
			{
				// Gap is this start minus the previous row's start and duration. For example,
				// previous start 1000, duration 200 and this start 1500 give "+300". Overlapping
				// frames give zero or a negative number with no plus sign.
				long lastStart = Int64.Parse(m_log[m_log.Count - 1].SubItems[2].Text);
				long lastLen = Int64.Parse(m_log[m_log.Count - 1].SubItems[3].Text);
				long elapsed = (a_Dataset.startTime - lastStart - lastLen);
				if (elapsed > 0) strSubItems[1] = "+" + elapsed;
				else strSubItems[1] = "" + elapsed;
			}

			strSubItems[4] = "" + a_Dataset.data.Length;
			strSubItems[5] = "";

			// Each byte becomes two upper-case hex digits and a space, e.g. 0x82, 0x0A gives "82
			// 0A ". The message is therefore appended after a trailing space.
			foreach (byte data in a_Dataset.data)
			{
				strSubItems[5] += String.Format("{0:X2} ", data);
			}
            strSubItems[5] += a_strMessage;

			// Only datasets that carry a database command fill column 6; responses, timeouts and
			// noise leave it null.
			if (a_Dataset.command != null)
			{
				strSubItems[6] = a_Dataset.command.id;
			}

			ListViewItem listViewItem = new ListViewItem(strSubItems, a_nIcon);

			// Every row other than a send row is drawn in blue, so requests stand apart from all
			// device-side entries.
			if (a_nIcon != ICON_SEND)
			{
				listViewItem.ForeColor = Color.Blue;
			}

			listViewItem.UseItemStyleForSubItems = true;
			// The dataset is kept in Tag so that the statistics, the detail list and the drawing
			// code can reach the raw bytes and times.
			listViewItem.Tag = a_Dataset;

			// m_log is locked here and wherever it is enumerated or cleared, so additions do not
			// interleave with those readers.
			lock (m_log)
			{
				m_log.Add(listViewItem);
			}
		}

		/// <summary>
		/// Timeout hinzufügen
		/// </summary>
		internal void addTimeout(long a_nTimeout)
		{
			// A timeout has no bytes, and its start and end are both the given time, so its
			// duration and byte-count columns both show 0.
			CMonitorDataset monitorDataset = new CMonitorDataset(new byte[0], a_nTimeout, a_nTimeout, null);
			addData(monitorDataset, ICON_TIMEOUT, "Timeout");
			m_nTimeoutCount++;
		}

		/// <summary>
		/// Fehler hinzufügen
		/// </summary>
		internal void addError(String a_strError, long a_nTimeout)
		{
			// Recorded like a timeout (empty data at a single instant), with the error text as the
			// row message.
			CMonitorDataset monitorDataset = new CMonitorDataset(new byte[0], a_nTimeout, a_nTimeout, null);
			addData(monitorDataset, ICON_TIMEOUT, a_strError);
			m_nTimeoutCount++;
		}

		/// <summary>
		/// Sendedaten hinzugügen
		/// </summary>
		internal void addSendData(CMonitorDataset a_SendData)
		{
			addData(a_SendData, ICON_SEND, "");
		}

		/// <summary>
		/// Empfangsdaten hinzugügen
		/// </summary>
		internal void addReceivedData(CMonitorDataset a_ReceivedData)
		{
            // A frame whose checksum fails is logged as noise without further inspection.
            // Otherwise the response is classed as busy, error or normal.
            if (!CHartCommandBase.checkChecksum(a_ReceivedData.data))
            {
                addData(a_ReceivedData, ICON_NOISE, "");
			}
            else
            {
                Int32 nIcon = ICON_RECEIVED;
                String message = "";
                // Busy responses get ICON_BUSY. The message is "BUSY", "BUSY-DR", or both run
                // together ("BUSYBUSY-DR") when both flags are set on the response byte.
                if ( CHART.isBusyResponse(a_ReceivedData.data) )
                {
                    nIcon = ICON_BUSY;
                    if ( CHART.getHARTResponseByte(a_ReceivedData.data).isBusyResponse )
                    {
                        message += "BUSY";
                    }
                    if ( CHART.getHARTResponseByte(a_ReceivedData.data).isDelayedTransferResponse )
                    {
                        message += "BUSY-DR";
                    }
                }
                else if ( CHART.isErrorResponse(a_ReceivedData.data) )
                {
                    nIcon = ICON_ERROR;
                    // The null-conditional call leaves the message empty when no response-byte
                    // object is returned.
                    message += CHART.getHARTResponseByte(a_ReceivedData.data)?.ToString();
                }
                addData(a_ReceivedData, nIcon, message);
            }
		}

		/// <summary>
		/// Noise-Daten hinzugügen
		/// </summary>
		internal void addNoise(CMonitorDataset a_NoiseData)
		{
			addData(a_NoiseData, ICON_NOISE, "");
		}
		#endregion

		/// <summary>
		/// Stopknopf
		/// </summary>
		private void m_ctrlLoggingCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Starting a session discards the previous log and counters under the lock and empties
			// the visible list. From then on, rows collect only in m_log while logging runs.
			if (m_ctrlLoggingCheckBox.Checked)
			{
				lock (m_log)
				{
					clearAll();
				}

                updateStopButton();
				m_ctrlCommunicationListView.Items.Clear();
			}
			else
			{
                // Stopping resets the caption and copies the whole log into the list view in one
                // batch between BeginUpdate and EndUpdate.
                m_ctrlLoggingCheckBox.Text = "Protokollierung starten";
				m_ctrlCommunicationListView.BeginUpdate();
				m_ctrlCommunicationListView.Items.Clear();
				m_ctrlCommunicationListView.Items.AddRange(m_log.ToArray());
				m_ctrlCommunicationListView.EndUpdate();
			}
		}

		/// <summary>
		/// Aufräumen
		/// </summary>
		private void clearAll() {
			// Takes no lock itself; the logging toggle wraps its call in lock (m_log).
			m_log.Clear();

			m_nTimeoutCount = 0;
			m_nErrorCount = 0;
			m_nBusyCount = 0;
		}

		/// <summary>
		/// StopButton-Infos updaten
		/// </summary>
		private void updateStopButton() {
            // Re-enters itself on the UI thread when called from another thread. The caption shows
            // counters only while logging is on; stopping sets its own caption instead.
            if ( InvokeRequired ) {
                 Invoke( new MethodInvoker( updateStopButton ) );
            }
            else {
                if (m_ctrlLoggingCheckBox.Checked)
                {
                    m_ctrlLoggingCheckBox.Text = "Protokollierung stoppen (bisher " + m_log.Count.ToString() + " Telegramme, " + m_nTimeoutCount.ToString() + " Timeouts, " + m_nBusyCount.ToString() + " Busy, " + m_nErrorCount.ToString() + " Fehler)";
                }
            }
		}

		/// <summary>
		/// Zeitmessungs-Infos updaten
		/// </summary>
		private void updateTimeStatistics() {
            // Like updateStopButton, moves to the UI thread first and then refreshes only while
            // logging is active. Loading a file calls the internal method directly.
            if ( this.InvokeRequired ) {
                this.Invoke( new System.Action( updateTimeStatistics ) ); 
            }
            else {
                if (m_ctrlLoggingCheckBox.Checked)
                {
                    updateTimeStatisticsInternal();
                }
            }        
		}

		/// <summary>
		/// Zeitmessungs-Infos updaten (Interne Methode aufruf garantiert aus dem Hauptthread)
		/// </summary>
		private void updateTimeStatisticsInternal()
		{
			// Four running totals over the whole log. all_I sums send durations and all_P sums
			// receive durations. all_P2I sums the gaps from a received row to the next send row,
			// and all_I2P the gaps from a send row to the next received row.
			long all_I2P = 0;
			long all_I = 0;
			long all_P2I = 0;
			long all_P = 0;

			ListViewItem prevListViewItem = null;

			lock (m_log)
			{
				foreach (ListViewItem listViewItem in m_log)
				{
					CMonitorDataset monitorDataset = (CMonitorDataset)listViewItem.Tag;

					if (listViewItem.ImageIndex == ICON_SEND)
					{
						all_I += monitorDataset.endTime - monitorDataset.startTime;
					}

					if (listViewItem.ImageIndex == ICON_RECEIVED)
					{
						all_P += monitorDataset.endTime - monitorDataset.startTime;
					}

					// Only directly adjacent pairs count. A timeout, busy, error or noise row
					// between a request and a reply breaks the pair, and that gap is not added.
					if (prevListViewItem != null)
					{
						if (prevListViewItem.ImageIndex == ICON_RECEIVED &&
						    listViewItem.ImageIndex == ICON_SEND)
						{
						    all_P2I += monitorDataset.startTime - ((CMonitorDataset)prevListViewItem.Tag).endTime;
						}

						if (prevListViewItem.ImageIndex == ICON_SEND &&
						    listViewItem.ImageIndex == ICON_RECEIVED)
						{
						    all_I2P += monitorDataset.startTime - ((CMonitorDataset)prevListViewItem.Tag).endTime;
						}
					}
					prevListViewItem = listViewItem;
				}
			}

			// Rows 13 to 16 are the four timing rows below the separator. Dividing by 1000 turns
			// the microsecond totals into whole milliseconds, e.g. 12345 becomes "12 ms".
			m_ctrlSettingsListView.Items[13].SubItems[1].Text = ((all_P2I / 1000) + " ms");
			m_ctrlSettingsListView.Items[14].SubItems[1].Text = ((all_I / 1000) + " ms");
			m_ctrlSettingsListView.Items[15].SubItems[1].Text = ((all_I2P / 1000) + " ms");
			m_ctrlSettingsListView.Items[16].SubItems[1].Text = ((all_P / 1000) + " ms");
		}

		/// <summary>
		/// HARTSettings-Info updaten
		/// </summary>
		internal void updateHARTSettings(IHARTSettings a_HARTObject)
		{
            // Off the UI thread, invokes itself with the argument wrapped in an object array. Rows
            // 0 to 11 follow the order of the settings rows built in InitializeComponent.
            if ( InvokeRequired ) {
                Invoke( new updateHARTSettingsDelegate(updateHARTSettings), new object[] { a_HARTObject } );
            }
            else {
                m_ctrlSettingsListView.Items[0].SubItems[1].Text = a_HARTObject.connection;
                m_ctrlSettingsListView.Items[1].SubItems[1].Text = a_HARTObject.isOpen ? "geöffnet" : "geschlossen";
                m_ctrlSettingsListView.Items[2].SubItems[1].Text = a_HARTObject.baud + " bps";
                m_ctrlSettingsListView.Items[3].SubItems[1].Text = a_HARTObject.maxErrorRetries + "x";
                m_ctrlSettingsListView.Items[4].SubItems[1].Text = a_HARTObject.maxBusyRetries + "x";
                m_ctrlSettingsListView.Items[5].SubItems[1].Text = a_HARTObject.busyWait + " ms";
                m_ctrlSettingsListView.Items[6].SubItems[1].Text = a_HARTObject.databaseFileName;
                m_ctrlSettingsListView.Items[7].SubItems[1].Text = a_HARTObject.language;
                m_ctrlSettingsListView.Items[8].SubItems[1].Text = a_HARTObject.enableCELOptimization.ToString();
                m_ctrlSettingsListView.Items[9].SubItems[1].Text = a_HARTObject.address;
                m_ctrlSettingsListView.Items[10].SubItems[1].Text = a_HARTObject.maxCELReadStructSize.ToString() ;
                m_ctrlSettingsListView.Items[11].SubItems[1].Text = a_HARTObject.maxCELCommandSize.ToString();
            }
		}
        #endregion

		#region pseudo events

		#region communication list view
		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlCommunicationListView.SelectedIndexChanged
		/// </summary>
		private void m_ctrlCommunicationListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Invalidate makes the detail panel repaint later through its Paint handler, while the
			// detail list is rebuilt at once.
			m_ctrlDetailPanel.Invalidate();
			updateDetailListView();
		}
		#endregion

		#region
		/// <summary>
		/// Counts leading 0xFF bytes, e.g. FF FF FF FF FF 82 … gives 5. The other field helpers add
		/// fixed offsets to this count, so callers first check that at least 4 bytes (8 for a long
		/// address) follow it.
		/// </summary>
		private Int32 getPreambleCount(CMonitorDataset a_monitorDataset)
		{
			Int32 nPreambleCount = 0;

			for (Int32 i = 0; i < a_monitorDataset.data.Length; ++i)
			{
				if (a_monitorDataset.data[nPreambleCount] != 0xFF)
				{
					break;
				}
				nPreambleCount++;
			}
			return (nPreambleCount);
		}
		/// <summary>
		/// The delimiter is the first byte after the preamble.
		/// </summary>
		private Byte getDelimiter(CMonitorDataset a_monitorDataset)
		{
			return (a_monitorDataset.data[getPreambleCount(a_monitorDataset)]);
		}
		/// <summary>
		/// Bit 7 of the delimiter selects the long address form. The helpers treat that form as
		/// four bytes longer than the short one.
		/// </summary>
		private Boolean isLongAddress(CMonitorDataset a_monitorDataset)
		{
			return ((getDelimiter(a_monitorDataset) & 0x80) == 0x80 ? true : false);
		}
		/// <summary>
		/// The command byte sits two bytes after the delimiter for a short address and six for a
		/// long one. For example, a preamble of 5 with a short address gives index 7.
		/// </summary>
		private Byte getCommand(CMonitorDataset a_monitorDataset)
		{
			if (isLongAddress(a_monitorDataset))
			{
				return (a_monitorDataset.data[getPreambleCount(a_monitorDataset) + 6]);
			}
			return (a_monitorDataset.data[getPreambleCount(a_monitorDataset) + 2]);
		}
		/// <summary>
		/// For any command byte other than 0x4D, the command itself is returned. For 0x4D the frame
		/// carries an inner command: each branch first requires the frame to be longer than a
		/// minimum (preamble plus 15 or 19 for requests, 14 or 18 for responses) and returns -1
		/// otherwise.
		/// </summary>
		private Int32 getCommandOrSubCommand(CMonitorDataset a_monitorDataset, Boolean a_bResponse)
		{
			Int32 nSubCommandOffset = 0;
			Byte nCommand = getCommand(a_monitorDataset);
			Int32 nPreambleCount = getPreambleCount(a_monitorDataset);

			if (nCommand != 0x4D)
			{
				return (nCommand);
			}
			if (isLongAddress(a_monitorDataset))
			{
				if (!a_bResponse)
				{
					/* Request Packet */
					/* プレアンブル分オフセットして   */
					/* subCommand                    */
					if (a_monitorDataset.data.Length <= (nSubCommandOffset + nPreambleCount + 19)) {
						return -1 ;
					}
				}
				else
				{
					/* Answer Packet */
					/* プレアンブル分オフセットして   */
					/* subCommand                    */
					if (a_monitorDataset.data.Length <= (nSubCommandOffset + nPreambleCount + 18)) {
						return -1 ;
					}
				}
			}
			else
			{
				if (!a_bResponse)
				{
					/* Request Packet */
					/* プレアンブル分オフセットして   */
					/* subCommand                    */
					if (a_monitorDataset.data.Length <= (nSubCommandOffset + nPreambleCount + 15)) {
						return -1 ;
					}
				}
				else
				{
					/* Answer Packet */
					/* プレアンブル分オフセットして   */
					/* subCommand                    */
					if (a_monitorDataset.data.Length <= (nSubCommandOffset + nPreambleCount + 14)) {
						return -1 ;
					}
				}
			}
			// Inner command offset is 9 for a request or 10 for a response, plus 4 when the outer
			// address is long, plus 4 when the inner one is, plus the preamble. For example, a
			// request with short outer and inner addresses and a preamble of 5 gives index 14.
			nSubCommandOffset += (a_bResponse ? 10 : 9);
			if (isLongAddress(a_monitorDataset))
			{
				nSubCommandOffset += 4;
			}
			if (isLongAddressInSubCommand(a_monitorDataset, a_bResponse))
			{
				nSubCommandOffset += 4;
			}
			nSubCommandOffset += nPreambleCount;

			// A second bound check, because the inner long-address bit can push the offset past
			// the minimum tested above.
			if (a_monitorDataset.data.Length <= nSubCommandOffset) {
				return -1 ;
			}
			return (a_monitorDataset.data[nSubCommandOffset]);
		}
		/// <summary>
		/// The byte count follows the command byte: offset 3 for a short address, 7 for a long one.
		/// </summary>
		private Byte getByteCount(CMonitorDataset a_monitorDataset)
		{
			if (isLongAddress(a_monitorDataset))
			{
				return (a_monitorDataset.data[getPreambleCount(a_monitorDataset) + 7]);
			}
			return (a_monitorDataset.data[getPreambleCount(a_monitorDataset) + 3]);
		}
		/// <summary>
		/// The check byte is taken as the last byte, whatever the length fields say.
		/// </summary>
		private Byte getCheckByte(CMonitorDataset a_monitorDataset)
		{
			Byte nCheckByte = a_monitorDataset.data[a_monitorDataset.data.Length - 1];

			return (nCheckByte);
		}
		/// <summary>
		/// Reads the byte at preamble+7 (short) or preamble+11 (long), one byte further for a
		/// response, and tests bit 7. This mirrors isLongAddress for the inner frame of a 0x4D
		/// command.
		/// </summary>
		private Boolean isLongAddressInSubCommand(CMonitorDataset a_monitorDataset, Boolean a_bResponse)
		{
			Int32 nSubCommandOffset = 0;
			Byte nData = 0;
			Int32 byteOffsetResponseCode = 0;
			if (a_bResponse)
			{
				byteOffsetResponseCode = 1;
			}

			if (isLongAddress(a_monitorDataset))
			{
				nSubCommandOffset = 11 + byteOffsetResponseCode;
				nData = a_monitorDataset.data[getPreambleCount(a_monitorDataset) + nSubCommandOffset];
			}
			else
			{
				nSubCommandOffset = 7 + byteOffsetResponseCode;
				nData = a_monitorDataset.data[getPreambleCount(a_monitorDataset) + nSubCommandOffset];
			}
			return ((nData & 0x80) == 0x80 ? true : false);
		}
		/// <summary>
		/// DetailListViewのアップデート
		/// </summary>
		private void updateDetailListView()
		{
			// A row is decoded against a database command in two cases. The first is a send row
			// with a writable command whose (sub)command matches the write command's first column
			// byte. The second is a received row that follows a send row with a readable command
			// whose first read column byte matches.
			const Boolean WRITE_VISIBLE = true;
			Boolean bWriteVisible = false;
			Boolean bRead = false;
			CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command;
			CStruct<CHartReadCommand, CHartWriteCommand> sequenceStruct;
			Int32 nBitOffset = 0;

			m_ctrlDetailListView.Items.Clear();

			// With nothing selected the detail list stays empty.
			if (m_ctrlCommunicationListView.SelectedItems.Count == 0)
			{
				return;
			}

			CMonitorDataset monitorDataset = (CMonitorDataset)(m_ctrlCommunicationListView.SelectedItems[0].Tag);
			Int32 nPreambleCount = getPreambleCount(monitorDataset);

			/* オフセット考慮前の最低限データ数:Delimiter + NumberOfExpansionBytes + Command + ByteCount ⇒ 4 */
			if ((monitorDataset.data.Length - nPreambleCount) < 4)
			{
				return;
			}
			/* ロングアドレスの時、オフセット考慮前の最低限データ数:Delimiter + NumberOfExpansionBytes + [Manufacturer/Distributor Codes(2) + Device Type(1) + UniqueDeviceNumber(3)] + Command + ByteCount ⇒ 8 */
			if (isLongAddress(monitorDataset) && (monitorDataset.data.Length - nPreambleCount) < 8)
			{
				return;
			}

			// Send rows carry their command from addSendData. Received rows have none, so for them
			// the command is taken from the row before.
			command = monitorDataset.command;
			if (command != null) {
				/* リクエストの場合 */
				if (command.isWriteable && getCommandOrSubCommand(monitorDataset, false) == command.writeCommand.commandColumnBytes[0])
				{
					// this is a write command -> show if sent
					bWriteVisible = WRITE_VISIBLE;

					// Payload start for a write request, in bytes: preamble plus 3 header bytes,
					// plus 4 for a long address, plus 7 for 0x4D (and 4 more for a long inner
					// address), then writeCommand.size is added. The sum is multiplied by 8
					// because parameters are read by bit position.
					nBitOffset = getPreambleCount(monitorDataset) + 3;

					if (isLongAddress(monitorDataset))
					{
						nBitOffset += 4;
					}
					if (getCommand(monitorDataset) == 0x4D)
					{
						nBitOffset += 7;

						if (isLongAddressInSubCommand(monitorDataset, false))
						{
							nBitOffset += 4;
						}
					}

					nBitOffset += command.writeCommand.size;
					nBitOffset *= 8;
				}
			}

			// Response path: the previous visible row must exist and carry a readable command
			// whose first read column byte equals this response's (sub)command; otherwise the
			// detail list stays empty.
			if (command == null) {
				/* レスポンスの場合 */
				if (m_ctrlCommunicationListView.SelectedIndices[0] - 1 < 0)
				{
					return;
				}

				CMonitorDataset prevMonitorDataset;

				prevMonitorDataset = (CMonitorDataset)m_ctrlCommunicationListView.Items[m_ctrlCommunicationListView.SelectedIndices[0] - 1].Tag;
				command = prevMonitorDataset.command;

				if (command == null)
				{
					return;
				}
				if (!command.isReadable)
				{
					/* ライトコマンドのとき:リクエストの場合はすでに処理済み */
					return;
				}
				/* リード専用コマンドの場合 */
				if (command.readCommand.commandColumnBytes[0] != getCommandOrSubCommand(monitorDataset, true))
				{
					/* コマンド番号が 前のManufacturer/Distributor Codes(2) + Device Type(1) + UniqueDeviceNumber(3) + Command + ByteCount(1) と異なるとき */
					return;
				}
				// this is the respond for a read command -> decode it
				bWriteVisible = true;
				bRead = true;
				// Payload start for a read response: preamble plus 6 bytes, plus 4 for a long
				// address, plus 8 for 0x4D (and 4 more for a long inner address), then times 8.
				// For example, a preamble of 5 with a short address gives byte 11, bit 88.
				nBitOffset = getPreambleCount(monitorDataset) + 6;

				if (isLongAddress(monitorDataset))
				{
					nBitOffset += 4;
				}
				if (getCommand(monitorDataset) == 0x4D)
				{
					nBitOffset += 8;

					if (isLongAddressInSubCommand(monitorDataset, true))
					{
						nBitOffset += 4;
					}
				}
				nBitOffset *= 8;
			}

			// Noise rows still list the structure's parameters, but without decoded values.
			if (m_ctrlCommunicationListView.SelectedItems[0].ImageIndex == ICON_NOISE)
			{
				/* NOISEの場合は詳細表示しない */
				bWriteVisible = false;
			}

			// Every path that leaves command null has already returned, so command is set here. A
			// send row whose command does not match the write command arrives with bWriteVisible
			// false, so its parameters are listed without values.
			sequenceStruct = command.Struct;
			Int32 nBits = 0;

			if (bWriteVisible)
			{
				// The bytes available for the payload exclude the trailing check byte. A
				// fixed-size read structure fails only if it needs more than that, while a
				// fixed-size write structure must match exactly. Either mismatch adds one red
				// warning row and stops decoding.
				if (bRead)
				{
					if (sequenceStruct.isReadFixedSize)
					{
						if (sequenceStruct.size.totalBytes > (monitorDataset.data.Length - (nBitOffset / 8) - 1))
						{
							/* 実際の受信データが小さい場合はエラー */
							m_ctrlDetailListView.Items.Add(new ListViewItem(new string[] { "", "Länge der", "Daten passt nicht zu folgender Angabe", "in der Datenbank" }));
							m_ctrlDetailListView.Items[0].BackColor = Color.Tomato;
							bWriteVisible = false;
						}
					}
				}
				else
				{
					if (sequenceStruct.isFixedSize)
					{
						if (sequenceStruct.size.totalBytes != (monitorDataset.data.Length - (nBitOffset / 8) - 1))
						{
							m_ctrlDetailListView.Items.Add(new ListViewItem(new string[] { "", "Länge der", "Daten passt nicht zu folgender Angabe", "in der Datenbank" }));
							m_ctrlDetailListView.Items[0].BackColor = Color.Tomato;
							bWriteVisible = false;
						}
					}
				}
			}

			foreach (CParameter<CHartReadCommand, CHartWriteCommand> parameter in sequenceStruct.parameters)
			{
				// Columns: 1 is the id (or DUMMY), 2 the name, 3 the type, 4 the position and 5
				// the decoded value; column 0 has zero width.
				String[] strSubItem = new String[6];

				strSubItem[1] = parameter.id;
				strSubItem[2] = parameter.nameD;

				if (parameter.isDummyValue)
				{
					strSubItem[1] = "DUMMY";
				}
				strSubItem[3] = parameter.typeToString();
				// Position is the running bit count of the preceding parameters' sizes, shown as
				// byte:bit, e.g. 13 bits gives "1:5". It is counted from the start of the
				// structure, not from where decoding starts in the frame.
				strSubItem[4] = (nBits / 8).ToString();

				if ((nBits % 8) != 0)
				{
					strSubItem[4] += (":" + (nBits % 8).ToString());
				}

				Boolean bError = false;

				if (bWriteVisible)
				{
					try
					{
						// Decoding works on the object returned by Clone. nBitOffset is advanced
						// by reference, so each parameter starts where the previous one ended, and
						// the limit stops before the check byte.
						CParameter<CHartReadCommand, CHartWriteCommand> writeParameter = (CParameter<CHartReadCommand, CHartWriteCommand>)parameter.Clone();

						// Need to check this last parameter always.
						Boolean bLastParameter = false;
						// The structure's last parameter is flagged to setValueFromByteArray.
						if (parameter == sequenceStruct.parameters[sequenceStruct.parameters.Count - 1])
						{
							bLastParameter = true;
						}

						writeParameter.setValueFromByteArray(monitorDataset.data, ref nBitOffset, (monitorDataset.data.Length - 1) * 8, bLastParameter);
						// When the displayed value differs from the communication value, both are
						// shown.
						if (writeParameter.parameterValue != writeParameter.parameterCommunicationValue)
						{
							strSubItem[5] = writeParameter.parameterValue + " (Comm.Value:" + writeParameter.parameterCommunicationValue + ")";
						}
						else
						{
							strSubItem[5] = writeParameter.parameterValue;
						}
					}
					catch (Exception exc)
					{
						// A decoding failure puts the exception text in the value column and
						// colours that parameter's rows red. Later parameters are still processed.
						strSubItem[5] = exc.Message;
						bError = true;
					}
				}

				// Long values are split into rows of 64 characters, and every row except the last
				// ends with " <-". For example, a 150-character value gives rows of 64, 64 and 22
				// characters. An empty value still yields one row.
				String restValue = strSubItem[5] ?? "";

				do
				{
					String[] subItems = (String[])strSubItem.Clone();
					subItems[5] = restValue.Substring(0, Math.Min(64, restValue.Length));
					restValue = restValue.Substring(Math.Min(64, restValue.Length));

                    if (restValue.Length > 0) {
                        subItems[ 5 ] += " <-";
                    }

					ListViewItem listViewItem = new ListViewItem(subItems);
					if (bError)
					{
						listViewItem.BackColor = Color.Tomato;
					}
					m_ctrlDetailListView.Items.Add(listViewItem);
				}
				while (restValue.Length > 0);

				// The position column advances by this parameter's size whether or not decoding
				// succeeded.
				nBits += (Int32)parameter.size;
			}
		}

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlDetailPanel.Paint
		/// </summary>
		private void m_ctrlDetailPanel_Paint(object sender, PaintEventArgs e)
		{
			// Send rows are drawn at y offset 5 and device-side rows at 45, so a request and its
			// answer appear on different rows. The selected frame sits at x 150, the previous one
			// at the left edge and the next one at x 540.
			const Int32 OFFSET_Y_NO_LAST_NO_NEXT = 5;
			const Int32 OFFSET_Y_LAST_OR_NEXT = 45;

			// Draws only when exactly one row is selected. The previous and next rows come from
			// the visible list, not from m_log.
			if (m_ctrlCommunicationListView.SelectedItems.Count != 1)
			{
				return;
			}

			ListViewItem listViewItem = m_ctrlCommunicationListView.SelectedItems[0];
			Int32 nCurrentIndex = listViewItem.ImageIndex;
			CMonitorDataset currentMonitorDataset = (CMonitorDataset)listViewItem.Tag;

			Int32 nLastIndex = listViewItem.Index - 1;
			Int32 nLastImageIndex = -1;
			CMonitorDataset lastMonitorDataset = null;
			if (nLastIndex >= 0)
			{
				ListViewItem lastListViewItem = m_ctrlCommunicationListView.Items[nLastIndex];
				nLastImageIndex = lastListViewItem.ImageIndex;
				lastMonitorDataset = (CMonitorDataset)lastListViewItem.Tag;
			}

			Int32 nNextIndex = listViewItem.Index + 1;
			Int32 nNextImindex = -1;
			CMonitorDataset nextMonitorDataset = null;
			if (nNextIndex < m_ctrlCommunicationListView.Items.Count)
			{
				ListViewItem nextListViewItem = m_ctrlCommunicationListView.Items[nNextIndex];
				nNextImindex = nextListViewItem.ImageIndex;
				nextMonitorDataset = (CMonitorDataset)nextListViewItem.Tag;
			}

			// Timeout and noise rows are not drawn as frames; for the neighbours, -1 (no
			// neighbour) draws nothing as well.
			switch (nCurrentIndex)
			{
				case ICON_SEND:
					drawSelectedTelegramm(e.Graphics, currentMonitorDataset, OFFSET_Y_NO_LAST_NO_NEXT);
					break;
				case ICON_RECEIVED:
				case ICON_ERROR:
				case ICON_BUSY:
					drawSelectedTelegramm(e.Graphics, currentMonitorDataset, OFFSET_Y_LAST_OR_NEXT);
					break;
				case ICON_TIMEOUT:
				case ICON_NOISE:
					/* 何も表示しない */
					break;
			}

			switch (nLastImageIndex)
			{
				case ICON_SEND:
					// The idle gap passed on is the current start minus the previous row's end.
					drawLastTelegramm(e.Graphics, lastMonitorDataset, OFFSET_Y_NO_LAST_NO_NEXT, currentMonitorDataset.startTime);
					break;
				case ICON_RECEIVED:
				case ICON_ERROR:
				case ICON_BUSY:
					
					drawLastTelegramm(e.Graphics, lastMonitorDataset, OFFSET_Y_LAST_OR_NEXT, currentMonitorDataset.startTime);
					break;
				case -1:			/* 左端のデータの時 */
				case ICON_TIMEOUT:
				case ICON_NOISE:
					/* 何も表示しない */
					break;
			}

			switch (nNextImindex)
			{
				case ICON_SEND:
					drawNextTelegramm(e.Graphics, nextMonitorDataset, OFFSET_Y_NO_LAST_NO_NEXT, currentMonitorDataset.endTime);
					break;
				case ICON_RECEIVED:
				case ICON_ERROR:
				case ICON_BUSY:
					drawNextTelegramm(e.Graphics, nextMonitorDataset, OFFSET_Y_LAST_OR_NEXT, currentMonitorDataset.endTime);
					break;
				case -1:			/* 右端のデータの時 */
				case ICON_TIMEOUT:
				case ICON_NOISE:
					/* 何も表示しない */
					break;
			}
		}

		/// <summary>
		/// Draws a stub of the previous frame fading in from the left, with a dark edge at x 80,
		/// and the idle-gap text between two markers at x 80 and x 150.
		/// </summary>
		private void drawLastTelegramm(Graphics a_graphics, CMonitorDataset a_dataset, Int32 a_nOffsetY, Int64 a_nNextStartTime)
		{
			Int32 nOffsetX = 0;
			Int32 nWidth = 80;			// in pixel
			Int32 nHeight = 14;			// in pixel

			Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nOffsetX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Gold), Color.Gold, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
			Brush lineBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nOffsetX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Black), Color.Black, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
			a_graphics.FillRectangle(brush, nOffsetX, a_nOffsetY + nHeight * 2, nWidth, nHeight);
			a_graphics.FillRectangle(lineBrush, nOffsetX, a_nOffsetY + nHeight * 2, nWidth, 1);
			a_graphics.FillRectangle(lineBrush, nOffsetX, a_nOffsetY + nHeight * 3 - 1, nWidth, 1);
			a_graphics.FillRectangle(Brushes.Black, nOffsetX + nWidth, a_nOffsetY + nHeight * 2, 1, nHeight);
			brush.Dispose();
			lineBrush.Dispose();

			// Idle-time units: above 10000 µs it is shown in ms, above 10 000 000 in s, and above
			// 600 000 000 in min. For example, 25000 gives "25 ms" and 900 000 000 gives "15 min";
			// each later test overwrites the earlier text.
			Int64 nIdleTime = a_nNextStartTime - a_dataset.endTime;
			String strIdleTime = nIdleTime.ToString() + " µs";
			if (nIdleTime > 10000)
			{
				strIdleTime = (nIdleTime / 1000).ToString() + " ms";
			}
			if (nIdleTime > 10000000)
			{
				strIdleTime = (nIdleTime / 1000000).ToString() + " s";
			}
			if (nIdleTime > 60000000 * 10)
			{
				strIdleTime = (nIdleTime / (60000000)).ToString() + " min";
			}

			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			a_graphics.DrawString(strIdleTime, Font, Brushes.Black, new Rectangle(90, 45, 50, nHeight), stringFormat);
			a_graphics.DrawLine(Pens.Black, nWidth, 50, nWidth + 10, 50);
			a_graphics.DrawLine(Pens.Black, nWidth, 45, nWidth, 55);

			a_graphics.DrawLine(Pens.Black, nWidth + 60, 50, nWidth + 70, 50);
			a_graphics.DrawLine(Pens.Black, nWidth + 70, 45, nWidth + 70, 55);
		}

		/// <summary>
		/// Mirror of drawLastTelegramm on the right side. The 180-degree gradient fades toward the
		/// right, the dark edge is at x 540, and the gap is the next start minus the current end.
		/// </summary>
		private void drawNextTelegramm(Graphics a_graphics, CMonitorDataset a_dataset, Int32 a_nOffsetY, Int64 a_nLastEndTime)
		{
			Int32 nWidth = 80;			// in pixel
			Int32 nOffsetX = 540;
			Int32 nHeight = 14;			// in pixel

			Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nOffsetX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Gold), Color.Gold, 180.0F);
			Brush lineBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(nOffsetX, a_nOffsetY + nHeight * 2, nWidth, nHeight), Color.FromArgb(0, Color.Black), Color.Black, 180.0F);
			a_graphics.FillRectangle(brush, nOffsetX, a_nOffsetY + nHeight * 2, nWidth, nHeight);
			a_graphics.FillRectangle(lineBrush, nOffsetX, a_nOffsetY + nHeight * 2, nWidth, 1);
			a_graphics.FillRectangle(lineBrush, nOffsetX, a_nOffsetY + nHeight * 3 - 1, nWidth, 1);
			a_graphics.FillRectangle(Brushes.Black, nOffsetX, a_nOffsetY + nHeight * 2, 1, nHeight);
			brush.Dispose();
			lineBrush.Dispose();

			// Same unit thresholds as in drawLastTelegramm.
			Int64 nIdleTime = a_dataset.startTime - a_nLastEndTime;
			String strIdleTime = nIdleTime.ToString() + " µs";
			if (nIdleTime > 10000)
			{
				strIdleTime = (nIdleTime / 1000).ToString() + " ms";
			}
			if (nIdleTime > 10000000)
			{
				strIdleTime = (nIdleTime / 1000000).ToString() + " s";
			}
			if (nIdleTime > 60000000 * 10)
			{
				strIdleTime = (nIdleTime / (60000000)).ToString() + " min";
			}

			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			a_graphics.DrawString(strIdleTime, Font, Brushes.Black, new Rectangle(nOffsetX - 60, 45, 50, nHeight), stringFormat);
			
			a_graphics.DrawLine(Pens.Black, nOffsetX - 70, 50, nOffsetX - 60, 50);
			a_graphics.DrawLine(Pens.Black, nOffsetX - 70, 45, nOffsetX - 70, 55);

			a_graphics.DrawLine(Pens.Black, nOffsetX - 10, 50, nOffsetX, 50);
			a_graphics.DrawLine(Pens.Black, nOffsetX, 45, nOffsetX, 55);
		}

		/// <summary>
		/// Ausgewähltes Telegramm zeichnen
		/// </summary>
		private void drawSelectedTelegramm(Graphics a_graphics, CMonitorDataset a_dataset, Int32 a_nOffsetY)
		{
			// Draws the frame as coloured boxes from x 150, left to right: preamble count,
			// delimiter, address, command, byte count, a "..." placeholder for the data, and the
			// check byte. Below them come a bracket under the data box and the frame duration in
			// µs.
			Int32 nOffsetX = 150;
			Int32 nHeight = 14;			// in pixel

			Int32 nPosPreambleWidth = 50;
			Int32 nPosDelimiterWidth = 35;
			Int32 nPosAddressWidth = 90;
			Int32 nPosCommandWidth = 35;
			Int32 nPosLengthWidth = 35;
			Int32 nPosDataWidth = 40;
			Int32 nPosCheckByteWidth = 35;

			Int32 nPreambleCount = getPreambleCount(a_dataset);

			// Frames with fewer than 4 bytes after the preamble, or fewer than 8 when
			// long-addressed, are not drawn, matching the checks in updateDetailListView.
			if ((a_dataset.data.Length - nPreambleCount) < 4)
			{
				return ;
			}
			String strPreamble = nPreambleCount.ToString() + "x 0xFF";
			Byte nDelimiter = getDelimiter(a_dataset);
			Boolean bLongAddress = isLongAddress(a_dataset);

			// The address box shows the byte after the delimiter, plus the next four bytes for a
			// long address, as one hex string.
			String strNumberOfExpansionBytes = "0x";
			strNumberOfExpansionBytes += a_dataset.data[nPreambleCount + 1].ToString("X2");

			if (bLongAddress)
			{
				if ((a_dataset.data.Length - nPreambleCount) < 8)
				{
					return;
				}
				strNumberOfExpansionBytes += a_dataset.data[nPreambleCount + 2].ToString("X2");
				strNumberOfExpansionBytes += a_dataset.data[nPreambleCount + 3].ToString("X2");
				strNumberOfExpansionBytes += a_dataset.data[nPreambleCount + 4].ToString("X2");
				strNumberOfExpansionBytes += a_dataset.data[nPreambleCount + 5].ToString("X2");
			}
			Byte nCommand = getCommand(a_dataset);
			Byte nByteCount = getByteCount(a_dataset);
			Byte nCheckByte = getCheckByte(a_dataset);

			Brush prependBrush = new SolidBrush(Color.LightGreen);
			Brush delimiterBrush = new SolidBrush(Color.LightYellow);
			Brush expansionBrush = new SolidBrush(Color.LightBlue);
			Brush commandBrush = new SolidBrush(Color.Orange);
			Brush lengthBrush = new SolidBrush(Color.OldLace);
			Brush dataBrush = new SolidBrush(SystemColors.ControlLight);
			Brush checkBrush = new SolidBrush(Color.LightCoral);

			Int32 nCurrentOffsetX = nOffsetX;
			Rectangle rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosPreambleWidth, nHeight);
			nCurrentOffsetX += nPosPreambleWidth;
			a_graphics.FillRectangle(prependBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString(strPreamble, Font, Brushes.Black, rectangle);

			rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosDelimiterWidth, nHeight);
			nCurrentOffsetX += nPosDelimiterWidth;
			a_graphics.FillRectangle(delimiterBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString("0x" + nDelimiter.ToString("X2"), Font, Brushes.Black, rectangle);

			rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosAddressWidth, nHeight);
			nCurrentOffsetX += nPosAddressWidth;
			a_graphics.FillRectangle(expansionBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString(strNumberOfExpansionBytes, Font, Brushes.Black, rectangle);

			rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosCommandWidth, nHeight);
			nCurrentOffsetX += nPosCommandWidth;
			a_graphics.FillRectangle(commandBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString(nCommand.ToString(), Font, Brushes.Black, rectangle);

			rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosLengthWidth, nHeight);
			nCurrentOffsetX += nPosLengthWidth;
			a_graphics.FillRectangle(lengthBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString(nByteCount.ToString(), Font, Brushes.Black, rectangle);

			rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosDataWidth, nHeight);
			nCurrentOffsetX += nPosDataWidth;
			a_graphics.FillRectangle(dataBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString("...", Font, Brushes.Black, rectangle);

			rectangle = new Rectangle(nCurrentOffsetX, a_nOffsetY + nHeight * 2, nPosCheckByteWidth, nHeight);
			nCurrentOffsetX += nPosCheckByteWidth;
			a_graphics.FillRectangle(checkBrush, rectangle);
			a_graphics.DrawRectangle(Pens.Black, rectangle);
			a_graphics.DrawString("0x" + nCheckByte.ToString("X2"), Font, Brushes.Black, rectangle);

			a_graphics.DrawString("Preamb.  Delimi.        Address         Com.    Len     Data     Check", Font, Brushes.Black, new Point(nOffsetX, a_nOffsetY + 10));

			// The bracket spans the data box. Its left end is x 150 plus the widths of the five
			// boxes before it (50+35+90+35+35 = 245), i.e. x 395, and it is 40 pixels wide.
			Point ptLengthStart = new Point(nOffsetX + nPosPreambleWidth + nPosDelimiterWidth + nPosAddressWidth + nPosCommandWidth + nPosLengthWidth, a_nOffsetY + ((nHeight * 3) + 5));
			Point ptLengthEnd = new Point(nOffsetX + nPosPreambleWidth + nPosDelimiterWidth + nPosAddressWidth + nPosCommandWidth + nPosLengthWidth + nPosDataWidth, a_nOffsetY + ((nHeight * 3) + 5));
			a_graphics.DrawLine(Pens.Black, ptLengthStart, ptLengthEnd);
			a_graphics.DrawLine(Pens.Black, ptLengthStart, new Point(ptLengthStart.X, ptLengthStart.Y - 5));
			a_graphics.DrawLine(Pens.Black, ptLengthEnd, new Point(ptLengthEnd.X, ptLengthEnd.Y - 5));
			a_graphics.DrawString("len", Font, Brushes.Black, new Point(ptLengthStart.X + 20, ptLengthStart.Y));

			a_graphics.DrawLine(Pens.Black, nOffsetX, a_nOffsetY + (Int32)(nHeight * 4.5), nOffsetX + 100, a_nOffsetY + (Int32)(nHeight * 4.5));
			a_graphics.DrawLine(Pens.Black, nOffsetX, a_nOffsetY + (Int32)(nHeight * 4.5) - 3, nOffsetX, a_nOffsetY + (Int32)(nHeight * 4.5) + 3);

			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
            a_graphics.DrawString((a_dataset.endTime - a_dataset.startTime).ToString() + " µs", Font, Brushes.Black, new Rectangle(nOffsetX + 100, a_nOffsetY + (nHeight * 4), 100, nHeight), stringFormat);

			a_graphics.DrawLine(Pens.Black, nOffsetX + 200, a_nOffsetY + (Int32)(nHeight * 4.5), nOffsetX + 320, a_nOffsetY + (Int32)(nHeight * 4.5));
			a_graphics.DrawLine(Pens.Black, nOffsetX + 320, a_nOffsetY + (Int32)(nHeight * 4.5) - 3, nOffsetX + 320, a_nOffsetY + (Int32)(nHeight * 4.5) + 3);

			// All seven brushes are created on each paint and disposed here.
			prependBrush.Dispose();
			delimiterBrush.Dispose();
			expansionBrush.Dispose();
			commandBrush.Dispose();
			lengthBrush.Dispose();
			dataBrush.Dispose();
			checkBrush.Dispose();

			return;
		}
		#endregion

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlOpenToolStripMenuItem.Click
		/// </summary>
		private void m_ctrlOpenToolStripMenuItem_Click(object sender, EventArgs e) {
			// The first line of a file has no gap column, because the first row's gap is blank
			// when saved. Every later line has one; it is parsed only to check that it is a number
			// and then dropped, since addData recomputes it.
			Boolean bIsFirstLine = true;

			// The open dialog runs on its own STA thread. Join blocks this handler until the
			// dialog closes, so m_openDlgResult is set before it is read.
			Thread thread = new Thread(openDlgThread);
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();

			if (m_openDlgResult != DialogResult.OK)
			{
				return;
			}

			// Load mode lets addData record rows while logging is off. The old log and counters
			// are dropped first.
			clearAll();
			m_bLoadMode = true;

			try
			{
				System.IO.StreamReader sr = System.IO.File.OpenText(m_ctrlOpenFileDialog.FileName);

				while (sr.EndOfStream == false)
				{
					String strWork = sr.ReadLine();
					// The first six characters select the row kind written by the save handler.
					// Lines with an unknown header are skipped, and a line shorter than six
					// characters throws and ends the load there.
					String strHead = strWork.Substring(0, 6);

					switch (strHead)
					{
						case "->    ":
							{
								strWork = strWork.Substring(6, strWork.Length - 6).Trim();

								// Collapses every run of spaces to a single space, so the
								// fixed-width padding from saving splits into one token per field.
								while (true)
								{
									strWork = strWork.Replace("  ", " ");
									if (strWork == strWork.Replace("  ", " "))
									{
										break;
									}
								}

								List<String> strParts = new List<string>();

								strParts.AddRange(strWork.Split(' '));
								// For send lines the last token is the command id, looked up in
								// the database; an unknown id yields a null command.
								String comm = strParts[strParts.Count - 1];
								strParts.RemoveAt(strParts.Count - 1);

								if (bIsFirstLine != true)
								{
									Int64.Parse(strParts[0]);
									strParts.RemoveAt(0);
								}

								// Start time and duration follow; the end time is rebuilt as start
								// plus duration.
								Int64 nStartTime = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Int64 nLength = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								// decodeData takes the byte count and that many hex bytes.
								// Anything after them, such as a busy or error message, is
								// ignored.
								Byte[] data = decodeData(strParts);
								CCommunicationCommand<CHartReadCommand, CHartWriteCommand> communicationDatabaseCommand = findCommand(comm);
								addSendData(new CMonitorDataset(data, nStartTime, nStartTime + nLength, communicationDatabaseCommand));
							}
							break;
						case "<-    ":
							{
								strWork = strWork.Substring(6, strWork.Length - 6).Trim();

								while (true)
								{
									strWork = strWork.Replace("  ", " ");
									if (strWork == strWork.Replace("  ", " "))
									{
										break;
									}
								}

								List<String> strParts = new List<string>();

								strParts.AddRange(strWork.Split(' '));
								if (bIsFirstLine != true)
								{
									Int64.Parse(strParts[0]);
									strParts.RemoveAt(0);
								}

								Int64 nStartTime = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Int64 nLength = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Byte[] data = decodeData(strParts);
								// Received lines pass through addReceivedData, so the checksum and
								// busy/error tests classify them again rather than trusting the
								// header.
								addReceivedData(new CMonitorDataset(data, nStartTime, nStartTime + nLength, null));
							}
							break;
						case "x<-   ":
							{
								strWork = strWork.Substring(6, strWork.Length - 6).Trim();

								while (true)
								{
									strWork = strWork.Replace("  ", " ");
									if (strWork == strWork.Replace("  ", " "))
									{
										break;
									}
								}

								List<String> strParts = new List<string>();

								strParts.AddRange(strWork.Split(' '));
								if (bIsFirstLine != true)
								{
									Int64.Parse(strParts[0]);
									strParts.RemoveAt(0);
								}

								Int64 nStartTime = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								// Timeout lines keep only the start time; the rest of the line is
								// ignored.
								addTimeout(nStartTime);
							}
							break;
						// Error and busy lines are read like received lines and are reclassified
						// the same way.
						case "!<-   ":
						case "busy<-":
							{
								strWork = strWork.Substring(6, strWork.Length - 6).Trim();

								while (true)
								{
									strWork = strWork.Replace("  ", " ");
									if (strWork == strWork.Replace("  ", " "))
									{
										break;
									}
								}

								List<String> strParts = new List<string>();

								strParts.AddRange(strWork.Split(' '));
								if (bIsFirstLine != true)
								{
									Int64.Parse(strParts[0]);
									strParts.RemoveAt(0);
								}

								Int64 nStartTime = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Int64 nLength = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Byte[] data = decodeData(strParts);
								addReceivedData(new CMonitorDataset(data, nStartTime, nStartTime + nLength, null));
							}
							break;
						case "?<-   ":
							{
								strWork = strWork.Substring(6, strWork.Length - 6).Trim();

								while (true)
								{
									strWork = strWork.Replace("  ", " ");
									if (strWork == strWork.Replace("  ", " "))
									{
										break;
									}
								}

								List<String> strParts = new List<string>();

								strParts.AddRange(strWork.Split(' '));
								if (bIsFirstLine != true)
								{
									Int64.Parse(strParts[0]);
									strParts.RemoveAt(0);
								}

								Int64 nStartTime = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Int64 nLength = Int64.Parse(strParts[0]);
								strParts.RemoveAt(0);

								Byte[] data = decodeData(strParts);
								// Noise lines go straight to addNoise, with no checksum test.
								addNoise(new CMonitorDataset(data, nStartTime, nStartTime + nLength, null));
							}
							break;
					}

					bIsFirstLine = false;
				}
				sr.Close();
			}
			catch (Exception exc)
			{
				// On any failure the rows read so far are kept, and they are still shown below.
				MessageBox.Show(exc.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Load mode ends, then the list view is refilled from m_log. The timing rows are
			// recomputed directly, which bypasses the logging check in updateTimeStatistics.
			m_bLoadMode = false;

			m_ctrlCommunicationListView.BeginUpdate();
			m_ctrlCommunicationListView.Items.Clear();
			m_ctrlCommunicationListView.Items.AddRange(m_log.ToArray());
			m_ctrlCommunicationListView.EndUpdate();

			updateTimeStatisticsInternal();
		}
		#endregion

		/// <summary>
		/// Finds command by String
		/// </summary>
		/// <param name="a_strCommand"></param>
		private CCommunicationCommand<CHartReadCommand, CHartWriteCommand> findCommand(String a_strCommand)
		{
			// Needs m_monitor and its database to be set; returns null for ids not in
			// commandsDict.
			if (!m_monitor.database.commandsDict.ContainsKey(a_strCommand))
			{
				return null;
			}
			return (m_monitor.database.commandsDict[a_strCommand]);
		}
		
		/// <summary>
		/// 文字列を解読する
		/// </summary>
		private Byte[] decodeData(List<String> a_strParts)
		{
			// Token 0 is the byte count, followed by base-16 bytes, e.g. ["3","82","A1","00"]
			// gives 82 A1 00. Fewer tokens than the count throws "Missing data", and a token that
			// is not hex throws from Convert.ToByte.
			Int32 nLength = Int32.Parse(a_strParts[0]);
			if (nLength > (a_strParts.Count - 1))
			{
				throw new Exception("Missing data");
			}

			Byte[] bData = new byte[nLength];
			for (Int32 i = 0; i < nLength; ++i)
			{
				bData[i] = Convert.ToByte(a_strParts[i + 1], 16);
			}
			return (bData);
		}

		/// <summary>
		/// Öffnen-Thread
		/// </summary>
		private void openDlgThread() {
			// Runs on the thread started by the open handler and leaves its result in
			// m_openDlgResult for that handler.
			m_openDlgResult = m_ctrlOpenFileDialog.ShowDialog();
		}

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlSaveAsToolStripMenuItem.Click
		/// </summary>
		private void m_ctrlSaveAsToolStripMenuItem_Click(object sender, EventArgs e) {
			// Same thread-and-Join pattern as opening. Only the rows currently in the list view
			// are written.
			Thread thread = new Thread(saveDlgThread);
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();

			if (m_saveDlgResult == DialogResult.OK)
			{
				System.IO.StreamWriter sw = System.IO.File.CreateText(m_ctrlSaveFileDialog.FileName);

				foreach (ListViewItem listViewItem in m_ctrlCommunicationListView.Items)
				{
					switch (listViewItem.ImageIndex)
					{
						// Each header is six characters wide, which is the width the loader cuts
						// off.
						case ICON_SEND:     sw.Write("->    "); break;
						case ICON_RECEIVED: sw.Write("<-    "); break;
						case ICON_TIMEOUT:  sw.Write("x<-   "); break;
						case ICON_ERROR:    sw.Write("!<-   "); break;
						case ICON_BUSY:     sw.Write("busy<-"); break;
						case ICON_NOISE:    sw.Write("?<-   "); break;
					}

					// Writes gap, start, duration, byte count, hex bytes with message, and command
					// id, padded to fixed widths. The loader collapses the padding, so only the
					// order of the tokens matters.
					sw.WriteLine("{0,10} {1,10} {2,6} {3,4}  {4}  {5}", listViewItem.SubItems[1].Text,
						                                                listViewItem.SubItems[2].Text,
						                                                listViewItem.SubItems[3].Text,
						                                                listViewItem.SubItems[4].Text,
						                                                listViewItem.SubItems[5].Text,
						                                                listViewItem.SubItems[6].Text);

				}

				sw.Close();
			}
		}

		/// <summary>
		/// Speichern-Thread
		/// </summary>
		private void saveDlgThread() {
			// The dialog's own overwrite prompt is turned off and replaced by a Yes/No box; any
			// answer other than Yes turns the result into Cancel.
			m_ctrlSaveFileDialog.OverwritePrompt = false;
			m_saveDlgResult = m_ctrlSaveFileDialog.ShowDialog();

			if ((m_saveDlgResult == DialogResult.OK) && (System.IO.File.Exists(m_ctrlSaveFileDialog.FileName)))
			{
				if (MessageBox.Show(m_ctrlSaveFileDialog.FileName + " ist bereits vorhanden.\r\n" +
					                "Möchten Sie es ersetzen?", "Speichern unter", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				{
					m_saveDlgResult = DialogResult.Cancel;
				}
			}
		}

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlListContextMenuStrip.Opening
		/// </summary>
		private void m_ctrlListContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Saving needs logging stopped and a non-empty log. Opening only needs logging
			// stopped, because loading replaces the log.
			Boolean bEnabled = (m_ctrlLoggingCheckBox.Checked == false) && (m_log.Count > 0);
			m_ctrlSaveAsToolStripMenuItem.Enabled = bEnabled;
			m_ctrlOpenToolStripMenuItem.Enabled = (m_ctrlLoggingCheckBox.Checked == false);
		}

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlUpdateTimer.Tick
		/// </summary>
		private void m_ctrlUpdateTimer_Tick(object sender, EventArgs e) {
			// The timer ticks on the UI thread, so both updates take their direct path.
			updateStopButton();
			updateTimeStatistics();
		}

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlTopMostCheckBox.CheckedChanged
		/// </summary>
		private void m_ctrlTopMostCheckBox_CheckedChanged(object sender, EventArgs e) {
			updateTopMost();
		}

		#region dialog
		/// <summary>
		/// Setzt TopMost-Eigenschaft in Abhängigkeit der Checkbox.
		/// </summary>
		private void updateTopMost() {
			TopMost = m_ctrlTopMostCheckBox.Checked;
		}
		#endregion

		/// <summary>
		/// Ereignisbehandlungsroutine für m_ctrlCommunicationListView.KeyDown
		/// </summary>
		private void m_ctrlCommunicationListView_KeyDown(object sender, KeyEventArgs e)
		{
			// F3 searches forward from the selected row, wrapping to the start, for the next row
			// whose icon is timeout, error, busy or noise. It then selects that row and scrolls it
			// into view.
			if (e.KeyCode == Keys.F3) {
				//Search Error Message
				int iStart = 0;
				if (m_ctrlCommunicationListView.SelectedIndices.Count > 0) {
					iStart = m_ctrlCommunicationListView.SelectedIndices[0]; }

				for (int i = 1; i < m_ctrlCommunicationListView.Items.Count; i++)
				{
					// The index wraps by subtracting the count. For example, with 10 rows and row
					// 8 selected, the search visits 9, 0, 1 and so on.
					int n = iStart + i;
					if (n >= m_ctrlCommunicationListView.Items.Count) {
						n = n - m_ctrlCommunicationListView.Items.Count; }
					if (m_ctrlCommunicationListView.Items[n].ImageIndex >= ICON_TIMEOUT)
					{
						m_ctrlCommunicationListView.SelectedIndices.Clear();
						m_ctrlCommunicationListView.SelectedIndices.Add(n);
						m_ctrlCommunicationListView.EnsureVisible(n);
						break;
					}
				}
			}
		}

		#region designer
		/// <summary>
		/// Steuerelemente initialisieren
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CHARTMonitorDlg));
			ListViewItem listViewItem1 = new ListViewItem(new String[] { "Anschluss", "" }, -1);
			ListViewItem listViewItem2 = new ListViewItem(new String[] { "Anschluss-Zustand", "" }, -1);
			ListViewItem listViewItem3 = new ListViewItem(new String[] { "Baudrate", "" }, -1);
			ListViewItem listViewItem4 = new ListViewItem(new String[] { "Fehler-Wiederholungsversuche", "" }, -1);
			ListViewItem listViewItem5 = new ListViewItem(new String[] { "Busy-Wiederholungsversuche", "" }, -1);
			ListViewItem listViewItem6 = new ListViewItem(new String[] { "Busy-Wartezeit", "" }, -1);
			ListViewItem listViewItem7 = new ListViewItem(new String[] { "Datenbank", "\"\"" }, -1);
			ListViewItem listViewItem8 = new ListViewItem(new String[] { "Sprache", "" }, -1);
			ListViewItem listViewItem9 = new ListViewItem(new String[] { "CELHART", "" }, -1);
			ListViewItem listViewItem10 = new ListViewItem(new String[] { "Address", "" }, -1);
			ListViewItem listViewItem11 = new ListViewItem(new String[] { "maxCELReadStructSize", "" }, -1);
			ListViewItem listViewItem12 = new ListViewItem(new String[] { "maxCELCommandSize", "" }, -1);
			ListViewItem listViewItem13 = new ListViewItem("---");
			ListViewItem listViewItem14 = new ListViewItem(new String[] { "PC-Verzögerung", "" }, -1);
			ListViewItem listViewItem15 = new ListViewItem(new String[] { "PC->Geräte Übertragungszeit", "" }, -1);
			ListViewItem listViewItem16 = new ListViewItem(new String[] { "Geräte-Verzögerung", "" }, -1);
			ListViewItem listViewItem17 = new ListViewItem(new String[] { "Gerät->PC Übertragung", "" }, -1);
			m_ctrlCommunicationListView = new ListView();
			columnHeader3 = new ColumnHeader();
			columnHeader4 = new ColumnHeader();
			columnHeader1 = new ColumnHeader();
			columnHeader5 = new ColumnHeader();
			columnHeader6 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			columnHeader7 = new ColumnHeader();
			m_ctrlListContextMenuStrip = new ContextMenuStrip(components);
			m_ctrlOpenToolStripMenuItem = new ToolStripMenuItem();
			m_ctrlSaveAsToolStripMenuItem = new ToolStripMenuItem();
			m_ctrlIconImageList = new ImageList(components);
			m_ctrlSettingsListView = new ListView();
			columnHeader8 = new ColumnHeader();
			columnHeader9 = new ColumnHeader();
			splitContainer1 = new SplitContainer();
			splitContainer2 = new SplitContainer();
			splitContainer3 = new SplitContainer();
			m_ctrlDetailPanel = new Panel();
			m_ctrlDetailListView = new ListView();
			columnHeader10 = new ColumnHeader();
			columnHeader11 = new ColumnHeader();
			columnHeader12 = new ColumnHeader();
			columnHeader13 = new ColumnHeader();
			columnHeader14 = new ColumnHeader();
			columnHeader15 = new ColumnHeader();
			m_ctrlLoggingCheckBox = new CheckBox();
			m_ctrlTopMostCheckBox = new CheckBox();
			m_ctrlSaveFileDialog = new SaveFileDialog();
			m_ctrlUpdateTimer = new System.Windows.Forms.Timer(components);
			m_ctrlOpenFileDialog = new OpenFileDialog();
			m_ctrlListContextMenuStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainer2)).BeginInit();
			splitContainer2.Panel1.SuspendLayout();
			splitContainer2.Panel2.SuspendLayout();
			splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainer3)).BeginInit();
			splitContainer3.Panel1.SuspendLayout();
			splitContainer3.Panel2.SuspendLayout();
			splitContainer3.SuspendLayout();
			SuspendLayout();
			//
			// m_ctrlCommunicationListView
			//
			m_ctrlCommunicationListView.Columns.AddRange(new ColumnHeader[] { columnHeader3, columnHeader4, columnHeader1, columnHeader5, columnHeader6, columnHeader2, columnHeader7 });
			m_ctrlCommunicationListView.ContextMenuStrip = m_ctrlListContextMenuStrip;
			m_ctrlCommunicationListView.Dock = DockStyle.Fill;
			m_ctrlCommunicationListView.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			m_ctrlCommunicationListView.FullRowSelect = true;
			m_ctrlCommunicationListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			m_ctrlCommunicationListView.HideSelection = false;
			m_ctrlCommunicationListView.Location = new Point(0, 0);
			m_ctrlCommunicationListView.MultiSelect = false;
			m_ctrlCommunicationListView.Name = "m_ctrlCommunicationListView";
			m_ctrlCommunicationListView.Size = new Size(756, 188);
			m_ctrlCommunicationListView.SmallImageList = m_ctrlIconImageList;
			m_ctrlCommunicationListView.TabIndex = 1;
			m_ctrlCommunicationListView.UseCompatibleStateImageBehavior = false;
			m_ctrlCommunicationListView.View = View.Details;
			m_ctrlCommunicationListView.SelectedIndexChanged += new EventHandler(m_ctrlCommunicationListView_SelectedIndexChanged);
			m_ctrlCommunicationListView.KeyDown += new KeyEventHandler(m_ctrlCommunicationListView_KeyDown);
			//
			// columnHeader3
			//
			columnHeader3.Text = "";
			columnHeader3.Width = 20;
			//
			// columnHeader4
			//
			columnHeader4.Text = "∆Zeit";
			columnHeader4.TextAlign = HorizontalAlignment.Right;
			columnHeader4.Width = 50;
			//
			// columnHeader1
			//
			columnHeader1.Text = "Start Zeit";
			columnHeader1.TextAlign = HorizontalAlignment.Right;
			columnHeader1.Width = 90;
			//
			// columnHeader5
			//
			columnHeader5.Text = "Dauer";
			columnHeader5.TextAlign = HorizontalAlignment.Right;
			columnHeader5.Width = 40;
			//
			// columnHeader6
			//
			columnHeader6.Text = "Länge";
			columnHeader6.TextAlign = HorizontalAlignment.Right;
			columnHeader6.Width = 38;
			//
			// columnHeader2
			//
			columnHeader2.Text = "Daten";
			columnHeader2.Width = 277;
			//
			// columnHeader7
			//
			columnHeader7.Text = "Command";
			columnHeader7.Width = 205;
			//
			// m_ctrlListContextMenuStrip
			//
			m_ctrlListContextMenuStrip.Items.AddRange(new ToolStripItem[] { m_ctrlOpenToolStripMenuItem, m_ctrlSaveAsToolStripMenuItem });
			m_ctrlListContextMenuStrip.Name = "m_ctrlListContextMenuStrip";
			m_ctrlListContextMenuStrip.Size = new Size(167, 48);
			m_ctrlListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(m_ctrlListContextMenuStrip_Opening);
			//
			// m_ctrlOpenToolStripMenuItem
			//
			m_ctrlOpenToolStripMenuItem.Name = "m_ctrlOpenToolStripMenuItem";
			m_ctrlOpenToolStripMenuItem.Size = new Size(166, 22);
			m_ctrlOpenToolStripMenuItem.Text = "Öffnen...";
			m_ctrlOpenToolStripMenuItem.Click += new EventHandler(m_ctrlOpenToolStripMenuItem_Click);
			//
			// m_ctrlSaveAsToolStripMenuItem
			//
			m_ctrlSaveAsToolStripMenuItem.Name = "m_ctrlSaveAsToolStripMenuItem";
			m_ctrlSaveAsToolStripMenuItem.Size = new Size(166, 22);
			m_ctrlSaveAsToolStripMenuItem.Text = "Speichern unter...";
			m_ctrlSaveAsToolStripMenuItem.Click += new EventHandler(m_ctrlSaveAsToolStripMenuItem_Click);
			//
			// m_ctrlIconImageList
			//
			m_ctrlIconImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("m_ctrlIconImageList.ImageStream")));
			m_ctrlIconImageList.TransparentColor = Color.Transparent;
			m_ctrlIconImageList.Images.SetKeyName(0, "");
			m_ctrlIconImageList.Images.SetKeyName(1, "");
			m_ctrlIconImageList.Images.SetKeyName(2, "");
			m_ctrlIconImageList.Images.SetKeyName(3, "");
			m_ctrlIconImageList.Images.SetKeyName(4, "");
			m_ctrlIconImageList.Images.SetKeyName(5, "");
			//
			// m_ctrlSettingsListView
			//
			m_ctrlSettingsListView.BorderStyle = BorderStyle.FixedSingle;
			m_ctrlSettingsListView.Columns.AddRange(new ColumnHeader[] { columnHeader8, columnHeader9 });
			m_ctrlSettingsListView.Dock = DockStyle.Fill;
			m_ctrlSettingsListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			listViewItem1.StateImageIndex = 0;
			m_ctrlSettingsListView.Items.AddRange(new ListViewItem[] {
				listViewItem1, listViewItem2, listViewItem3, listViewItem4, listViewItem5, listViewItem6,
				listViewItem7, listViewItem8, listViewItem9, listViewItem10, listViewItem11, listViewItem12,
				listViewItem13, listViewItem14, listViewItem15, listViewItem16, listViewItem17 });
			m_ctrlSettingsListView.Location = new Point(0, 0);
			m_ctrlSettingsListView.MultiSelect = false;
			m_ctrlSettingsListView.Name = "m_ctrlSettingsListView";
			m_ctrlSettingsListView.Size = new Size(248, 477);
			m_ctrlSettingsListView.TabIndex = 2;
			m_ctrlSettingsListView.UseCompatibleStateImageBehavior = false;
			m_ctrlSettingsListView.View = View.Details;
			//
			// columnHeader8
			//
			columnHeader8.Text = "Eigenschaft";
			columnHeader8.Width = 121;
			//
			// columnHeader9
			//
			columnHeader9.Text = "Wert";
			columnHeader9.Width = 116;
			//
			// splitContainer1
			//
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Location = new Point(0, 0);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Panel1.Controls.Add(splitContainer2);
			splitContainer1.Panel1.Controls.Add(m_ctrlLoggingCheckBox);
			splitContainer1.Panel2.Controls.Add(m_ctrlSettingsListView);
			splitContainer1.Panel2.Controls.Add(m_ctrlTopMostCheckBox);
			splitContainer1.Size = new Size(1008, 494);
			splitContainer1.SplitterDistance = 756;
			splitContainer1.TabIndex = 3;
			//
			// splitContainer2
			//
			splitContainer2.Dock = DockStyle.Fill;
			splitContainer2.Location = new Point(0, 30);
			splitContainer2.Name = "splitContainer2";
			splitContainer2.Orientation = Orientation.Horizontal;
			splitContainer2.Panel1.Controls.Add(m_ctrlCommunicationListView);
			splitContainer2.Panel2.Controls.Add(splitContainer3);
			splitContainer2.Size = new Size(756, 464);
			splitContainer2.SplitterDistance = 188;
			splitContainer2.TabIndex = 7;
			//
			// splitContainer3
			//
			splitContainer3.Dock = DockStyle.Fill;
			splitContainer3.Location = new Point(0, 0);
			splitContainer3.Name = "splitContainer3";
			splitContainer3.Orientation = Orientation.Horizontal;
			splitContainer3.Panel1.Controls.Add(m_ctrlDetailPanel);
			splitContainer3.Panel2.Controls.Add(m_ctrlDetailListView);
			splitContainer3.Size = new Size(756, 272);
			splitContainer3.SplitterDistance = 116;
			splitContainer3.TabIndex = 0;
			//
			// m_ctrlDetailPanel
			//
			m_ctrlDetailPanel.BorderStyle = BorderStyle.Fixed3D;
			m_ctrlDetailPanel.Dock = DockStyle.Fill;
			m_ctrlDetailPanel.Location = new Point(0, 0);
			m_ctrlDetailPanel.Name = "m_ctrlDetailPanel";
			m_ctrlDetailPanel.Size = new Size(756, 116);
			m_ctrlDetailPanel.TabIndex = 3;
			m_ctrlDetailPanel.Paint += new PaintEventHandler(m_ctrlDetailPanel_Paint);
			//
			// m_ctrlDetailListView
			//
			m_ctrlDetailListView.Columns.AddRange(new ColumnHeader[] { columnHeader10, columnHeader11, columnHeader12, columnHeader13, columnHeader14, columnHeader15 });
			m_ctrlDetailListView.Dock = DockStyle.Fill;
			m_ctrlDetailListView.FullRowSelect = true;
			m_ctrlDetailListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			m_ctrlDetailListView.Location = new Point(0, 0);
			m_ctrlDetailListView.Name = "m_ctrlDetailListView";
			m_ctrlDetailListView.Size = new Size(756, 152);
			m_ctrlDetailListView.TabIndex = 5;
			m_ctrlDetailListView.UseCompatibleStateImageBehavior = false;
			m_ctrlDetailListView.View = View.Details;
			//
			// columnHeader10
			//
			columnHeader10.Text = "";
			columnHeader10.Width = 0;
			//
			// columnHeader11
			//
			columnHeader11.Text = "ID";
			columnHeader11.TextAlign = HorizontalAlignment.Right;
			columnHeader11.Width = 200;
			//
			// columnHeader12
			//
			columnHeader12.Text = "Name";
			columnHeader12.Width = 214;
			//
			// columnHeader13
			//
			columnHeader13.Text = "Typ";
			columnHeader13.Width = 135;
			//
			// columnHeader14
			//
			columnHeader14.Text = "Pos";
			columnHeader14.Width = 50;
			//
			// columnHeader15
			//
			columnHeader15.Text = "Daten";
			columnHeader15.Width = 147;
			//
			// m_ctrlLoggingCheckBox
			//
			m_ctrlLoggingCheckBox.Appearance = Appearance.Button;
			m_ctrlLoggingCheckBox.AutoSize = true;
			m_ctrlLoggingCheckBox.BackColor = SystemColors.Control;
			m_ctrlLoggingCheckBox.Dock = DockStyle.Top;
			m_ctrlLoggingCheckBox.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			m_ctrlLoggingCheckBox.ForeColor = SystemColors.ControlText;
			m_ctrlLoggingCheckBox.Location = new Point(0, 0);
			m_ctrlLoggingCheckBox.Name = "m_ctrlLoggingCheckBox";
			m_ctrlLoggingCheckBox.Size = new Size(756, 30);
			m_ctrlLoggingCheckBox.TabIndex = 6;
			m_ctrlLoggingCheckBox.Text = "Protokollierung starten";
			m_ctrlLoggingCheckBox.TextAlign = ContentAlignment.MiddleCenter;
			m_ctrlLoggingCheckBox.UseVisualStyleBackColor = true;
			m_ctrlLoggingCheckBox.CheckedChanged += new EventHandler(m_ctrlLoggingCheckBox_CheckedChanged);
			//
			// m_ctrlTopMostCheckBox
			//
			m_ctrlTopMostCheckBox.AutoSize = true;
			m_ctrlTopMostCheckBox.Dock = DockStyle.Bottom;
			m_ctrlTopMostCheckBox.Location = new Point(0, 477);
			m_ctrlTopMostCheckBox.Name = "m_ctrlTopMostCheckBox";
			m_ctrlTopMostCheckBox.Size = new Size(248, 17);
			m_ctrlTopMostCheckBox.TabIndex = 3;
			m_ctrlTopMostCheckBox.Text = "TopMost";
			m_ctrlTopMostCheckBox.UseVisualStyleBackColor = true;
			m_ctrlTopMostCheckBox.CheckedChanged += new EventHandler(m_ctrlTopMostCheckBox_CheckedChanged);
			//
			// m_ctrlSaveFileDialog
			//
			m_ctrlSaveFileDialog.DefaultExt = "*.log";
			m_ctrlSaveFileDialog.Filter = "(LOG-Datei)*.log|*.log";
			m_ctrlSaveFileDialog.RestoreDirectory = true;
			//
			// m_ctrlUpdateTimer
			//
			m_ctrlUpdateTimer.Enabled = true;
			m_ctrlUpdateTimer.Interval = 250;
			m_ctrlUpdateTimer.Tick += new EventHandler(m_ctrlUpdateTimer_Tick);
			//
			// m_ctrlOpenFileDialog
			//
			m_ctrlOpenFileDialog.DefaultExt = "*.log";
			m_ctrlOpenFileDialog.Filter = "(LOG-Datei)*.log|*.log";
			//
			// CHARTMonitorDlg
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(1008, 494);
			Controls.Add(splitContainer1);
			Icon = ((Icon)(resources.GetObject("$this.Icon")));
			Name = "CHARTMonitorDlg";
			Text = "HART-Monitor";
			FormClosing += new FormClosingEventHandler(CHARTMonitorDlg_FormClosing);
			m_ctrlListContextMenuStrip.ResumeLayout(false);
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel1.PerformLayout();
			splitContainer1.Panel2.ResumeLayout(false);
			splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
			splitContainer1.ResumeLayout(false);
			splitContainer2.Panel1.ResumeLayout(false);
			splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainer2)).EndInit();
			splitContainer2.ResumeLayout(false);
			splitContainer3.Panel1.ResumeLayout(false);
			splitContainer3.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainer3)).EndInit();
			splitContainer3.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion
	}
}
