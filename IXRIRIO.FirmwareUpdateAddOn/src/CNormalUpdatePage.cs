/*
 * Drives a firmware update wizard page. On entering the page it connects to a device, checks that
 * the connection is a local COM, USB or WinUSB link, and reads the firmware version parameter. It
 * then disconnects and lists the rows of FirmwareUpdates.xml whose Version matches that value.
 * Choosing a row shows its readme and optional file variants, and copies every setting of that row
 * into the CUpdateFirmwarePage that follows. The dataset is loaded in the constructor, before any
 * lookup. Connect and disconnect share one GUID, and any failed step closes the wizard window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
namespace IXRIRIO.FirmwareUpdateAddOn
{
    public partial class CNormalUpdatePage : CWizardPage
    {
        /// <summary>
        /// Translates the page and supplies message texts; its currentLanguage also picks the
        /// column read from the LANGUAGES table in getTranslatedString.
        /// </summary>
        private CWPFLanguageResourceManager m_rm;
        /// <summary>
        /// Taken from the database's additional values and used for the connect, read and
        /// disconnect calls; if that value is missing, the as-cast leaves this null.
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;
        /// <summary>
        /// Holds the parsed FirmwareUpdates.xml. The SETTINGS, FIRMWARE_UPDATES and LANGUAGES
        /// tables are read, as well as extra tables named by a row's File value, which list file
        /// variants.
        /// </summary>
        private CTurboDataSet m_firmwareUpdateDataSet;
        /// <summary>
        /// Created once in the constructor as the next page; currentFirmwareLineIndexChanged writes
        /// the selected row's settings into it before the user moves on.
        /// </summary>
        private CUpdateFirmwarePage m_updateFirmwarePage;
        /// <summary>
        /// One identifier per page instance, passed to both beginConnectToDevice and
        /// beginDisconnectFromDevice so that the disconnect matches this page's own connection.
        /// </summary>
        private Guid m_connectGUID = Guid.NewGuid();

        /// <summary>
        /// Indexes into possibleLines, with a default of 0. The change callback reruns
        /// currentFirmwareLineIndexChanged, but only when the value really changes, so setting the
        /// same index again does nothing.
        /// </summary>
        public static readonly DependencyProperty currentFirmwareLineIndexProperty =
            DependencyProperty.Register("currentFirmwareLineIndex", typeof(int), typeof(CNormalUpdatePage),
                new FrameworkPropertyMetadata(0, (s, e) => ((CNormalUpdatePage)s).currentFirmwareLineIndexChanged()));

        /// <summary>
        /// Holds the update rows available for the device's current version, rebuilt by
        /// updatePossibleUpdateLines; currentFirmwareLineIndex is a position in this list, not a
        /// dataset row.
        /// </summary>
        public ObservableCollection<CLineDesc> possibleLines { get; } = new ObservableCollection<CLineDesc>();

        public CNormalUpdatePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            // Runs first because FindResource and translateControl below work on the elements that
            // InitializeComponent loads.
            InitializeComponent();
            // Inform framework about changes of properties
            DataContext = this;

            // Now override some common resources
            this.logoImageSource = this.FindResource("firmwareUpdateImage") as ImageSource;

            m_rm = a_rm;
            m_database = a_database;

            // Stays null if the database holds no such value; the connect call made on page entry
            // would then throw.
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            m_rm.translateControl(this);

            // The device connection is started only when the wizard enters this page, not at
            // construction.
            this.enterPageEvent += CNormalUpdatePage_enterPageEvent;

            // Next remains disabled until firmwareReadedCallback has read the firmware version.
            allowMoveNext = false;

            m_updateFirmwarePage = new CUpdateFirmwarePage(a_rm, m_database);
            // Set as the default; showNoUpdateContent sets nextPage back to null when no update
            // applies.
            nextPage = m_updateFirmwarePage;
            // Loading here means the dataset already exists before any enter event or callback
            // queries it.
            loadXML();
        }

        /// <summary>
        /// Replaces the dataset with a fresh one and fills it from FirmwareUpdates.xml in the
        /// module directory.
        /// </summary>
        private void loadXML()
        {
            m_firmwareUpdateDataSet = new CTurboDataSet();

            string strModuleDirectory = m_database.getAdditionalValue("ModuleDirectory") as string;
            // Path.Combine throws ArgumentNullException if the ModuleDirectory value is missing or
            // is not a string.
            string source = System.IO.Path.Combine(strModuleDirectory, "FirmwareUpdates.xml");
            m_firmwareUpdateDataSet.readXml(source, false);
        }

        /// <summary>
        /// Completion callback of beginConnectToDevice. It rejects connections that are not usable
        /// for a firmware update and otherwise starts the asynchronous read of the firmware
        /// parameter, which continues in firmwareReadedCallback.
        /// </summary>
        private void connectToDeviceCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // on error close the wizard
            if (a_result != AsyncCommResult.Okay)
            {
                close();
                return;
            }

            // check here conntection type
            IEasyCommunicationAdapter easyCommunicationAdapter = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter;
            try
            {
                IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;

                IRemoteClientConnection connectionObj = easyCommunicationAdapter.getRemoteClientConnection();
                string strConnection = connectionObj.connection;
                // A null connection string is reported with the same wrong-connection-type message
                // as a non-serial link.
                if (strConnection == null)
                {
                    messageBoxProvider.Show(m_rm.getString("strWrongConnectionTypeMsg"),
                        m_rm.getString("strWrongConnectionTypeMsgDesc"), m_rm.getString("strError"),
                        ProviderMessageBoxButtons.okayButton,
                        ProviderMessageBoxIcon.exclamationMark,
                        ProviderMessageBoxDefaultButton.button1);
                    close();
                    return;
                }

                // The comparison ignores case and surrounding spaces; for example " USB2 " becomes
                // "usb2" and passes, while "tcp:host" fails. "winusb" needs its own test because
                // it does not start with "usb".
                if (!strConnection.ToLowerInvariant().Trim().StartsWith("com") &&
                    !strConnection.ToLowerInvariant().Trim().StartsWith("usb") &&
                    !strConnection.ToLowerInvariant().Trim().StartsWith("winusb"))
                {
                    messageBoxProvider.Show(m_rm.getString("strWrongConnectionTypeMsg"),
                        m_rm.getString("strWrongConnectionTypeMsgDesc"), m_rm.getString("strError"),
                        ProviderMessageBoxButtons.okayButton,
                        ProviderMessageBoxIcon.exclamationMark,
                        ProviderMessageBoxDefaultButton.button1);
                    close();
                    return;
                }

                // keep
                m_updateFirmwarePage.connection = strConnection;

                // check if local connection is made

                if (!connectionObj.isLocalConnection)
                {
                    messageBoxProvider.Show(m_rm.getString("strNotLocalConnectionMsg"),
                        m_rm.getString("strNotLocalConnectionMsgDesc"), m_rm.getString("strError"),
                        ProviderMessageBoxButtons.okayButton,
                        ProviderMessageBoxIcon.exclamationMark,
                        ProviderMessageBoxDefaultButton.button1);
                    close();
                    return;
                }

                // read firmware
                IList<IBaseTreeNode> nodes = m_database.currentTreeTable.getParameterTreeNodes(getFirmwareParameter());
                m_applicationRemoteControl.beginReadTreeNodes(nodes, false, false, false, false, firmwareReadedCallback, null);
            }
            finally
            {
                easyCommunicationAdapter.Dispose();
            }
        }

        /// <summary>
        /// Completion callback of the firmware read. It releases the device, builds the update
        /// choices from the value just read, and selects the first choice.
        /// </summary>
        private void firmwareReadedCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // on error close the wizard
            if (a_result != AsyncCommResult.Okay)
            {
                close();
                return;
            }

            // disconnect from device
            disconnect();

            // allow next page
            this.allowMoveNext = true;

            // reset
            currentFirmwareLineIndex = -1;

            // enable selection
            checkUpdatePossibilities();

            // select
            currentFirmwareLineIndex = 0;
            currentFirmwareLineIndexChanged();
        }

        public int currentFirmwareLineIndex
        {
            get { return (int)GetValue(currentFirmwareLineIndexProperty); }
            set { SetValue(currentFirmwareLineIndexProperty, value); }
        }

        /// <summary>
        /// Applies the selected entry of possibleLines. The index must be below
        /// possibleLines.Count. It shows either a "no update" text or the from/to versions, readme
        /// and variants, and pushes all of the row's update parameters into m_updateFirmwarePage.
        /// </summary>
        private void currentFirmwareLineIndexChanged()
        {
            // Collapsed first so that every early return and the no-file case leave the readme
            // hidden.
            m_ctrlUpdateReadmeGroupBox.Visibility = System.Windows.Visibility.Collapsed;

            if (currentFirmwareLineIndex < 0)
            {
                return;
            }

            if (possibleLines.Count == 0)
            {
                return;
            }

            // Converts the list position into a FIRMWARE_UPDATES row; for example, if rows 7 and 9
            // match the version, index 0 maps to row 7.
            int nDatabaseFirmwareLine = possibleLines[currentFirmwareLineIndex].lineIndex;

            string strFirmwareFileName = getFirmwareFile(nDatabaseFirmwareLine);

            // An empty File cell marks a row that names a current version but offers no file to
            // install; the $currentVersion$ placeholder is filled from that row.
            if (string.IsNullOrEmpty(strFirmwareFileName))
            {
                showNoUpdateContent(m_rm.getString("strNormalUpdateTextBlockNoUpdate").Replace("$currentVersion$", getDisplayCurrentVersion(nDatabaseFirmwareLine)));
            }
            else
            {
                m_ctrlUpdateReadmeGroupBox.Visibility = System.Windows.Visibility.Visible;

                // The "update to" text is made visible only when there is at most one choice; with
                // two or more, its visibility is left unchanged here.
                if(possibleLines.Count < 2)
                {
                    m_ctrlUpdateToInfoTextBlock.Visibility = Visibility.Visible;
                }

                // show update string
                m_ctrlUpdateFromInfoTextBlock.Text = m_rm.getString("strNormalUpdateFromTextBlock").Replace("$currentVersion$", getDisplayCurrentVersion(nDatabaseFirmwareLine));
                m_ctrlUpdateToInfoTextBlock.Text = m_rm.getString("strNormalUpdateToTextBlock").Replace("$newVersion$", getDisplayUpdatedVersion(nDatabaseFirmwareLine));

                m_ctrlUpdateReadmeTextBlock.Text = getReadme(nDatabaseFirmwareLine);

                // keep for later
                m_updateFirmwarePage.needsDataBackup = getNeedsDataBackup(nDatabaseFirmwareLine);
                m_updateFirmwarePage.versionCheckOnBackupRestore = getVersionCheckOnBackupRestore(nDatabaseFirmwareLine);

                m_updateFirmwarePage.userLevel = getUserLevel(nDatabaseFirmwareLine);

                m_updateFirmwarePage.updatedVERVersion = getUpdatedVERVersion(nDatabaseFirmwareLine);

                // reset
                if (getIsResetRequired(nDatabaseFirmwareLine))
                {
                    // Each comma-separated ID is resolved to a parameter. For example, "&0x10,&20"
                    // gives parameters 16 and 20, paired by position with the ResetValue and
                    // ResetDuration lists split below.
                    m_updateFirmwarePage.resetParameter = getResetParameterIDs(nDatabaseFirmwareLine).Select(nID => m_database.currentParameterTable.parameters[nID]).ToArray();
                    m_updateFirmwarePage.resetValue = getResetValues(nDatabaseFirmwareLine);
                    m_updateFirmwarePage.resetDuration = getResetDurations(nDatabaseFirmwareLine);
                }

                // restart stuff
                if (getIsRestartRequired(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.restartParameter = m_database.currentParameterTable.parameters[getRestartParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.restartValue = getRestartValue(nDatabaseFirmwareLine);
                    m_updateFirmwarePage.restartConditions = getRestartConditions(nDatabaseFirmwareLine);
                    m_updateFirmwarePage.restartDuration = getRestartDuration(nDatabaseFirmwareLine);
                    // The second restart parameter and value are read only when the
                    // PRE_BOOTLOADER2 bit is set in the parsed restart conditions.
                    if((m_updateFirmwarePage.restartConditions &CUpdateFirmwarePage.RestartConditions.PRE_BOOTLOADER2) == CUpdateFirmwarePage.RestartConditions.PRE_BOOTLOADER2)
                    {
                        m_updateFirmwarePage.restartParameter2 = m_database.currentParameterTable.parameters[getRestart2ParameterID(nDatabaseFirmwareLine)];
                        m_updateFirmwarePage.restartValue2 = getRestart2Value(nDatabaseFirmwareLine);
                    }
                }

                if(getIsPostBackupRestoreRestartParameterSpecified(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.postBackupRestoreRestartParameter = m_database.currentParameterTable.parameters[getPostBackupRestoreRestartParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.postBackupRestoreRestartValue = getPostBackupRestoreRestartValue(nDatabaseFirmwareLine);
                }

                // When the column is missing or empty this is 5 seconds; the three delays below
                // default to 0 seconds.
                m_updateFirmwarePage.postUpdateDelay = getPostUpdateDelay(nDatabaseFirmwareLine);

                m_updateFirmwarePage.postPreUpdateWriteParameterDelay = getPostPreUpdateWriteParameterDelay(nDatabaseFirmwareLine);
                m_updateFirmwarePage.postPreUpdate2WriteParameterDelay = getPostPreUpdate2WriteParameterDelay(nDatabaseFirmwareLine);

                m_updateFirmwarePage.postNonVersionCheckWriteParametersDelay = getPostNonVersionCheckWriteParametersDelay(nDatabaseFirmwareLine);
                m_updateFirmwarePage.nonVersionCheckedWriteParameters = getNonVersionCheckedWriteParameters(nDatabaseFirmwareLine);

                // The check parameter is resolved here, and the min and max bounds are parsed as
                // doubles, with a comma accepted as the decimal mark.
                if (getIsPreUpdateCheckRequired(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.preUpdateCheckParameter = m_database.currentParameterTable.parameters[getPreUpdateCheckParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.preUpdateMinValue = getPreUpdateCheckMinValue(nDatabaseFirmwareLine);
                    m_updateFirmwarePage.preUpdateMaxValue = getPreUpdateCheckMaxValue(nDatabaseFirmwareLine);
                    m_updateFirmwarePage.preUpdateCheckErrorMessage = getPreUpdateCheckErrorMessage(nDatabaseFirmwareLine);
                }

                if (getIsRestartCheckRequired(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.restartCheckParameter = m_database.currentParameterTable.parameters[getRestartCheckParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.restartCheckFinishValue = getRestartCheckFinishValue(nDatabaseFirmwareLine);
                }

                m_updateFirmwarePage.firmwareUpdate2Message = getFirmwareUpdate2Message(nDatabaseFirmwareLine);
                // Null when the File2 column is absent; a non-empty name is made relative to the
                // module directory, just like the main file.
                m_updateFirmwarePage.fileName2 = getFirmwareFile2(nDatabaseFirmwareLine);

                // append module directory to filename
                if (!string.IsNullOrEmpty(m_updateFirmwarePage.fileName2))
                    m_updateFirmwarePage.fileName2 = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, m_updateFirmwarePage.fileName2);

                if (getIsPreUpdateWriteRequired(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.preUpdateWriteParameter = m_database.currentParameterTable.parameters[getPreUpdateWriteParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.preUpdateWriteValue = getPreUpdateWriteValue(nDatabaseFirmwareLine);
                }

                if (getIsPreUpdate2WriteRequired(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.preUpdate2WriteParameter = m_database.currentParameterTable.parameters[getPreUpdate2WriteParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.preUpdate2WriteValue = getPreUpdate2WriteValue(nDatabaseFirmwareLine);
                }

                if (getPostRestartWriteRequired(nDatabaseFirmwareLine))
                {
                    m_updateFirmwarePage.postRestartWriteParameter = m_database.currentParameterTable.parameters[getPostRestartWriteParameterID(nDatabaseFirmwareLine)];
                    m_updateFirmwarePage.postRestartWriteValue = getPostRestartWriteValue(nDatabaseFirmwareLine);
                }

                // The File value may also name a table in the dataset. If it does, that table
                // lists file variants to choose from; otherwise the value is the firmware file
                // itself.
                CTurboDataTable variantTable = m_firmwareUpdateDataSet.getTable(strFirmwareFileName);
                if (variantTable == null)
                {
                    // filename is relative to module directory
                    m_updateFirmwarePage.fileName = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, strFirmwareFileName);
                    m_ctrlVariantStackPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_ctrlVariantStackPanel.Visibility = Visibility.Visible;
                    // apply to combo box
                    int nDefaultFiler = 0;
                    // Clearing the items drops the selection; the SelectionChanged handler ignores
                    // a null selected item.
                    m_ctrlVariantCombobBox.Items.Clear();
                    for (int nVariantRow = 0; nVariantRow < variantTable.rowCount; nVariantRow++)
                    {
                        m_ctrlVariantCombobBox.Items.Add(new CFileVariantEntry() { file = variantTable.getItem("File", nVariantRow), description = getTranslatedString(variantTable.getItem("Description", nVariantRow)) });
                        // A row is the default when its Default cell reads "true" after
                        // translation, ignoring case. If several rows match, the last one wins; if
                        // none match, row 0 is used.
                        if (getTranslatedString(variantTable.getItem("Default", nVariantRow)).ToLowerInvariant().Trim() == "true")
                        {
                            nDefaultFiler = nVariantRow;
                        }
                    }
                    // After Clear the index is -1, so this assignment raises SelectionChanged,
                    // which sets m_updateFirmwarePage.fileName from the chosen variant.
                    m_ctrlVariantCombobBox.SelectedIndex = nDefaultFiler;
                }
            }
        }

        /// <summary>
        /// Builds possibleLines from the device's raw firmware value. When nothing matches, it
        /// shows a message containing the processed (display) form of the value.
        /// </summary>
        private void checkUpdatePossibilities()
        {
            // read out version number
            IBaseParameter parFirmware = getFirmwareParameter();
            IList<IBaseTreeNode> nodes = m_database.currentTreeTable.getParameterTreeNodes(parFirmware);
            // The raw value, trimmed, is the key matched against the Version column, so the XML
            // must hold it in exactly that form.
            string strCurrentVersion = parFirmware.Value.Trim();

            updatePossibleUpdateLines(strCurrentVersion);
            if (possibleLines.Count == 0)
            {
                showNoUpdateContent(m_rm.getString("strNormalUpdateTextBlockNoUpdateUnknown").Replace("$readedVersion$", parFirmware.getProcessed()));
                return;
            }
        }

        /// <summary>
        /// Shows the message in the "from" text block and removes the next page, so the wizard has
        /// nowhere to go after this page.
        /// </summary>
        private void showNoUpdateContent(string a_strText)
        {
            m_ctrlUpdateFromInfoTextBlock.Text = a_strText;

            bottomText = "";
            nextPage = null;
        }

        /// <summary>
        /// Creates one CLineDesc per FIRMWARE_UPDATES row whose Version matches the given value,
        /// keeping table order. A downgrade label takes precedence over the "not most current"
        /// label, so a row never gets both suffixes.
        /// </summary>
        private void updatePossibleUpdateLines(string a_strRawCurrentVersion)
        {
            possibleLines.Clear();
            foreach (int firmwareLine in m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").findRowIndexes("Version", a_strRawCurrentVersion))
            {
                CLineDesc desc = new CLineDesc()
                {
                    lineIndex = firmwareLine,
                    updatedFirmwareVersionText = getDisplayUpdatedVersion(firmwareLine),
                    isDowngrade = getIsDowngrade(firmwareLine),
                    isUpdateNotToLatest = getIsUpdateNotToLatest(firmwareLine)
                };
                if (desc.isDowngrade)
                {
                    // For example, "2.0" becomes "2.0 (" + the translated strDowngrade text + ")".
                    desc.updatedFirmwareVersionText = desc.updatedFirmwareVersionText + " (" + m_rm.getString("strDowngrade") + ")";
                }
                else
                {
                    if (desc.isUpdateNotToLatest)
                    {
                        desc.updatedFirmwareVersionText = desc.updatedFirmwareVersionText + " (" + m_rm.getString("strNotMostCurrentVersion") + ")";
                    }
                }
                possibleLines.Add(desc);
            }
        }

        /// <summary>
        /// Finds the SETTINGS row with ID "FirmwareParameter" and resolves its Value, for example
        /// "&amp;0x1A", to parameter 26 in the current parameter table.
        /// </summary>
        private IBaseParameter getFirmwareParameter()
        {
            int settingRow = m_firmwareUpdateDataSet.getTable("SETTINGS").findRowIndex("ID", "FirmwareParameter");
            return m_database.currentParameterTable.parameters[parseParameterID(m_firmwareUpdateDataSet.getTable("SETTINGS").getItem("Value", settingRow))];
        }

        /// <summary>
        /// Parses an ID written as "&amp;" plus a decimal or "0x" hex number: "&amp;42" gives 42
        /// and "&amp;0x2a" gives 42. A missing "&amp;" throws. The "0x" test is case-sensitive,
        /// which is why most callers lowercase the cell first.
        /// </summary>
        static private int parseParameterID(string a_strID)
        {
            a_strID = a_strID.Trim();
            if (!a_strID.StartsWith("&"))
            {
                throw new Exception("Invalid Parameter :" + a_strID);
            }
            a_strID = a_strID.Substring(1);
            if (a_strID.StartsWith("0x"))
            {
                return int.Parse(a_strID.Substring(2), System.Globalization.NumberStyles.HexNumber);
            }
            return int.Parse(a_strID);
        }

        /// <summary>
        /// Like the getters below, this reads a cell of FIRMWARE_UPDATES at the given row index;
        /// text cells go through getTranslatedString so that "$key" values are localized.
        /// </summary>
        private string getFirmwareFile(int a_nUpdateLine)
        {
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File", a_nUpdateLine));
        }

        /// <summary>
        /// The column is optional; without it there is no second file and the result is null.
        /// </summary>
        private string getFirmwareFile2(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("File2"))
                return null;
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("File2", a_nUpdateLine));
        }

        private string getDisplayCurrentVersion(int a_nUpdateLine)
        {
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("DisplayCurrentVersion", a_nUpdateLine));
        }
        private string getDisplayUpdatedVersion(int a_nUpdateLine)
        {
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("DisplayUpdatedVersion", a_nUpdateLine));
        }

        private string getFirmwareUpdate2Message(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("FirmwareUpdate2Message"))
                return null;
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("FirmwareUpdate2Message", a_nUpdateLine));
        }

        private bool getIsDowngrade(int a_nUpdateLine)
        {
            // Optional column: if it is missing, the result is false; otherwise only "true"
            // counts, ignoring case and surrounding spaces.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("IsDowngrade"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("IsDowngrade", a_nUpdateLine).ToLowerInvariant().Trim() == "true";
        }

        private bool getIsUpdateNotToLatest(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("IsUpdateNotToLatest"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("IsUpdateNotToLatest", a_nUpdateLine).ToLowerInvariant().Trim() == "true";
        }

        private string getReadme(int a_nUpdateLine)
        {
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Readme", a_nUpdateLine));
        }

        private bool getNeedsDataBackup(int a_nUpdateLine)
        {
            // StartsWith is used so that "true:noversioncheck" also counts as needing a backup.
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NeedsDataBackup", a_nUpdateLine).ToLowerInvariant().Trim().StartsWith("true");
        }

        private bool getVersionCheckOnBackupRestore(int a_nUpdateLine)
        {
            // Only the exact value "true:noversioncheck", ignoring case and outer spaces, turns
            // the version check off; every other value, "false" included, leaves it on.
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NeedsDataBackup", a_nUpdateLine).ToLowerInvariant().Trim() != "true:noversioncheck";
        }

        private int getUserLevel(int a_nUpdateLine)
        {
            // -1 is returned when the column is missing; when the column exists, the cell must
            // hold an integer or int.Parse throws.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("UserLevel"))
                return -1;
            return int.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("UserLevel", a_nUpdateLine).ToLowerInvariant().Trim());
        }

        private int getUpdatedVERVersion(int a_nUpdateLine)
        {
            // Same rule as the user level: -1 without the column, otherwise the cell must be an
            // integer.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("UpdatedVERVersion"))
                return -1;
            return int.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("UpdatedVERVersion", a_nUpdateLine).ToLowerInvariant().Trim());
        }

        private bool getIsResetRequired(int a_nUpdateLine)
        {
            // A reset is required only when the column exists and the cell is not blank.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("ResetParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private int[] getResetParameterIDs(int a_nUpdateLine)
        {
            // The cell is lowercased first so that hex IDs written as "&0X10" still match
            // parseParameterID's "0x" test.
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetParameter", a_nUpdateLine).ToLowerInvariant().Split(',').Select(s => parseParameterID(s)).ToArray();
        }

        private string[] getResetValues(int a_nUpdateLine)
        {
            // The values are split on commas without trimming and passed on as strings, paired by
            // position with the reset parameters.
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetValue", a_nUpdateLine).Split(',').ToArray();
        }

        private TimeSpan[] getResetDurations(int a_nUpdateLine)
        {
            // Each entry is a whole number of seconds; for example, "2, 10" gives 2 s and 10 s,
            // since int.Parse accepts surrounding spaces.
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("ResetDuration", a_nUpdateLine).Split(',').Select(strSec => TimeSpan.FromSeconds(int.Parse(strSec))).ToArray();
        }

        private bool getIsRestartRequired(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestartParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private int getRestartParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartParameter", a_nUpdateLine).ToLowerInvariant());
        }

        private string getRestartValue(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartValue", a_nUpdateLine);
        }

        private string getPostBackupRestoreRestartValue(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostBackupRestoreRestartValue", a_nUpdateLine);
        }
        private int getRestart2ParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Restart2Parameter", a_nUpdateLine).ToLowerInvariant());
        }

        private int getPostBackupRestoreRestartParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostBackupRestoreRestartParameter", a_nUpdateLine).ToLowerInvariant());
        }

        private string getRestart2Value(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("Restart2Value", a_nUpdateLine);
        }

        private TimeSpan getRestartDuration(int a_nUpdateLine)
        {
            // The default of 1 second applies both when the column is missing and when the cell is
            // empty.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestartDuration"))
                return new TimeSpan(0, 0, 1);
            string duration = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartDuration", a_nUpdateLine);
            if (string.IsNullOrEmpty(duration))
                return new TimeSpan(0, 0, 1);
            return TimeSpan.FromSeconds(int.Parse(duration));
        }

        private TimeSpan getPostUpdateDelay(int a_nUpdateLine)
        {
            // A missing column or an empty cell yields 5 seconds; otherwise the cell is whole
            // seconds.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostUpdateDelay"))
                return new TimeSpan(0, 0, 5);
            string delay = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostUpdateDelay", a_nUpdateLine);
            if (string.IsNullOrEmpty(delay))
                return new TimeSpan(0, 0, 5);
            return TimeSpan.FromSeconds(int.Parse(delay));
        }

        private TimeSpan getPostPreUpdateWriteParameterDelay(int a_nUpdateLine)
        {
            // This delay and the two below default to zero when the column is missing or the cell
            // is empty.
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostPreUpdateWriteParameterDelay"))
                return new TimeSpan(0, 0, 0);
            string delay = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostPreUpdateWriteParameterDelay", a_nUpdateLine);
            if (string.IsNullOrEmpty(delay))
                return new TimeSpan(0, 0, 0);
            return TimeSpan.FromSeconds(int.Parse(delay));
        }

        private TimeSpan getPostPreUpdate2WriteParameterDelay(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostPreUpdate2WriteParameterDelay"))
                return new TimeSpan(0, 0, 0);
            string delay = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostPreUpdate2WriteParameterDelay", a_nUpdateLine);
            if (string.IsNullOrEmpty(delay))
                return new TimeSpan(0, 0, 0);
            return TimeSpan.FromSeconds(int.Parse(delay));
        }

        private TimeSpan getPostNonVersionCheckWriteParametersDelay(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostNonVersionCheckWriteParametersDelay"))
                return new TimeSpan(0, 0, 0);
            string delay = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostNonVersionCheckWriteParametersDelay", a_nUpdateLine);
            if (string.IsNullOrEmpty(delay))
                return new TimeSpan(0, 0, 0);
            return TimeSpan.FromSeconds(int.Parse(delay));
        }

        /// <summary>
        /// Enum.TryParse accepts a member name, a number, or comma-separated names for combined
        /// flags, and it is case-sensitive. An empty or unknown value throws, so the cell must be
        /// filled whenever a restart is required.
        /// </summary>
        private CUpdateFirmwarePage.RestartConditions getRestartConditions(int a_nUpdateLine)
        {
            string conditions = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartConditions", a_nUpdateLine);
            CUpdateFirmwarePage.RestartConditions eConditions = CUpdateFirmwarePage.RestartConditions.NONE;
            if (!Enum.TryParse<CUpdateFirmwarePage.RestartConditions>(conditions, out eConditions))
                throw new Exception("Invalid RestartConditions:" + conditions);
            return eConditions;
        }

        /// <summary>
        /// Lazy iterator: IDs are parsed and looked up only when the update page enumerates the
        /// result, so a bad ID throws there, not during selection.
        /// </summary>
        private IEnumerable<IBaseParameter> getNonVersionCheckedWriteParameters(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("NonVersionCheckedWriteParameters"))
                yield break;
            string nonVersionCheckedWriteParameters = m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("NonVersionCheckedWriteParameters", a_nUpdateLine);
            if (string.IsNullOrEmpty(nonVersionCheckedWriteParameters))
                yield break;
            foreach (var parameterString in nonVersionCheckedWriteParameters.Split(','))
            {
                IBaseParameter parameter = m_database.currentParameterTable.parameters[parseParameterID(parameterString)];
                yield return parameter;
            }
        }


        private bool getIsPreUpdateCheckRequired(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PreUpdateCheckParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateCheckParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        /// <summary>
        /// True only when the column exists and the cell is not blank; the parameter and value are
        /// then read by the two getters that follow.
        /// </summary>
        private bool getIsPostBackupRestoreRestartParameterSpecified(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostBackupRestoreRestartParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostBackupRestoreRestartParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private int getPreUpdateCheckParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateCheckParameter", a_nUpdateLine).ToLowerInvariant());
        }
        private double getPreUpdateCheckMinValue(int a_nUpdateLine)
        {
            // A comma is turned into a dot before parsing with the invariant culture, so "1,5" and
            // "1.5" both give 1.5.
            return double.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateMinValue", a_nUpdateLine).Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
        }
        private double getPreUpdateCheckMaxValue(int a_nUpdateLine)
        {
            return double.Parse(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateMaxValue", a_nUpdateLine).Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Like the other optional columns: false when absent or blank, in which case the check
        /// parameter and finish value are not read.
        /// </summary>
        private bool getIsRestartCheckRequired(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("RestartCheckParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartCheckParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private bool getIsPreUpdateWriteRequired(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PreUpdateWriteParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateWriteParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private bool getIsPreUpdate2WriteRequired(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PreUpdate2WriteParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdate2WriteParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private bool getPostRestartWriteRequired(int a_nUpdateLine)
        {
            if (!m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").containsColumn("PostRestartWriteParameter"))
                return false;
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostRestartWriteParameter", a_nUpdateLine).ToLowerInvariant().Trim() != "";
        }

        private int getRestartCheckParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartCheckParameter", a_nUpdateLine).ToLowerInvariant());
        }

        private int getPreUpdateWriteParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateWriteParameter", a_nUpdateLine).ToLowerInvariant());
        }

        private int getPreUpdate2WriteParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdate2WriteParameter", a_nUpdateLine).ToLowerInvariant());
        }

        private int getPostRestartWriteParameterID(int a_nUpdateLine)
        {
            return parseParameterID(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostRestartWriteParameter", a_nUpdateLine).ToLowerInvariant());
        }

        private string getRestartCheckFinishValue(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("RestartCheckFinishValue", a_nUpdateLine);
        }

        private string getPreUpdateWriteValue(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateWriteValue", a_nUpdateLine);
        }
        private string getPreUpdate2WriteValue(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdate2WriteValue", a_nUpdateLine);
        }
        private string getPostRestartWriteValue(int a_nUpdateLine)
        {
            return m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PostRestartWriteValue", a_nUpdateLine);
        }

        private string getPreUpdateCheckErrorMessage(int a_nUpdateLine)
        {
            return getTranslatedString(m_firmwareUpdateDataSet.getTable("FIRMWARE_UPDATES").getItem("PreUpdateCheckErrorMessage", a_nUpdateLine));
        }
        /// <summary>
        /// Translate text with $ to current language. In case that cannot be handled, eng until text itself will be returned.
        /// </summary>
        /// <param name="a_strText"></param>
        /// <returns></returns>
        private string getTranslatedString(string a_strText)
        {
            // Only texts that start with "$" are keys; anything else is returned as it is.
            if (!a_strText.StartsWith("$"))
            {
                return a_strText;
            }

            CTurboDataTable stringsTable = m_firmwareUpdateDataSet.getTable("LANGUAGES");
            // The column is chosen by the current language name, then "eng", then column 1 as the
            // last resort.
            int nCulumn = stringsTable.indexOfColumn(m_rm.currentLanguage);
            if (nCulumn < 0)
            {
                // try english
                nCulumn = stringsTable.indexOfColumn("eng");
                // try column 1 otherwise
                if (nCulumn < 0)
                    nCulumn = 1;
            }

            // Column 0 holds the keys without the leading "$"; for example, "$readme1" is looked
            // up as "readme1". An unknown key returns the original text, "$" included.
            int rememberRow = stringsTable.findRowIndex(0, a_strText.Substring(1));
            if (rememberRow < 0)
            {
                return a_strText;
            }
            return stringsTable.getItem(nCulumn, rememberRow);
        }

        /// <summary>
        /// Ends the wizard: it disconnects first, since a connection may still be open, then closes
        /// the window found by walking up the logical tree.
        /// </summary>
        private void close()
        {
            // disconnect from device, might be connected
            disconnect();

            Window wizardWindow = (Window)CDependencyObjectExtention.getLogicalParentByType(this, typeof(Window));
            wizardWindow.Close();
        }

        private void disconnect()
        {
            // Fire-and-forget: no callback is given, so the outcome of the disconnect is not
            // checked.
            m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGUID, null, null);
        }

        private void CNormalUpdatePage_enterPageEvent(object sender, EventArgs e)
        {
            // A new connection attempt starts each time the page is entered; its result arrives in
            // connectToDeviceCallback.
            m_applicationRemoteControl.beginConnectToDevice(m_connectGUID, connectToDeviceCallback, true, null);
        }

        /// <summary>
        /// Sets the firmware file from the chosen variant, relative to the module directory; it
        /// also runs when SelectedIndex is set in currentFirmwareLineIndexChanged.
        /// </summary>
        private void m_ctrlVariantCombobBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_ctrlVariantCombobBox.SelectedItem == null)
                return;
            CFileVariantEntry fileVariant = (CFileVariantEntry)m_ctrlVariantCombobBox.SelectedItem;
            m_updateFirmwarePage.fileName = System.IO.Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, fileVariant.file);
        }

        /// <summary>
        /// One selectable update choice: lineIndex is the FIRMWARE_UPDATES row, and the text is the
        /// target version plus any downgrade or not-latest suffix.
        /// </summary>
        public class CLineDesc
        {
            public int lineIndex { get; set; }
            public string updatedFirmwareVersionText { get; set; }
            public bool isDowngrade { get; set; }
            public bool isUpdateNotToLatest { get; set; }
        }
    }
}
