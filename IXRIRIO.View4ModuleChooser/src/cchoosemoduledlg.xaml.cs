/*
 * Shows a WPF dialog where the user picks a module, and optionally one of its versions, from a
 * tree grouped by family, switches the interface language, and can pick from devices found by an
 * automatic detection run. The module tree is only built from the language list's selection
 * handler, so filling the language list in Loaded leads to the first build, and every later
 * language change rebuilds the tree and restarts detection. Detection callbacks add devices to an
 * observable collection. Choosing a device selects the matching tree node, and choosing a tree
 * node clears a device that no longer matches; a flag stops the two handlers from undoing each
 * other. OK stores family, module key and version and saves them as "family\module[:version]",
 * which the next tree build parses to preselect a node, and the same selection can be saved as a
 * shell shortcut.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using System.Collections.ObjectModel;
using IXRIRIO.DeviceDetection;
using RenveRel.Samples.ShellLink;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using IXRIRIO.TrovisView4SettingsManager;
using System.ComponentModel;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPF4Controls;

namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// Interaktionslogik für ChooseModuleDlg.xaml
    /// </summary>

    public partial class CChooseModuleDlg : Window, INotifyPropertyChanged
    {

        #region Properties

        /// <summary>
        /// Static, so every dialog instance shares it. The constructor uses it at once, so it must
        /// be assigned before the first dialog is created.
        /// </summary>
        public static CWPFLanguageResourceManager resourceManager
        {
            get;
            set;
        }

        /// <summary>
        /// Detection callbacks fill it and each restart of detection clears it. The private setter
        /// keeps one instance for the dialog's lifetime, so its change notifications keep reaching
        /// observers.
        /// </summary>
        public ObservableCollection<CDetectedDeviceInfo> detectedDevicesList
        {
            get;
            private set;
        } = new ObservableCollection<CDetectedDeviceInfo>();

        /// <summary>
        /// Translates the window, then turns on both language options. A non-nightly app domain
        /// gets fixed black-on-white tree and background brushes. A nightly one gets a window 30%
        /// wider, e.g. 800 becomes 1040.
        /// </summary>
        public CChooseModuleDlg()
        {
            InitializeComponent();
            resourceManager.translateControl(this);
            showLanguageSelection = true;
            showLanguageInfoFooter = true;

            if (!BetaVersionAttribute.isNightlyBuildAppDomain())
            {
                m_ctrlTreeView.Foreground = Brushes.Black;
                m_ctrlTreeView.Background = Brushes.White;
                m_ctrlBackgroundGrid.Background = Brushes.White;
            }
            else
            {
                Width *= 1.3; //mal provisorisch
            }
        }

        bool m_bShowLanguageSelection;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool showLanguageSelection
        {
            get
            {
                return m_bShowLanguageSelection;
            }
            set
            {
                m_bShowLanguageSelection = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("showLanguageSelection"));

            }
        }

        bool m_bShowLanguageInfoFooter;
        public bool showLanguageInfoFooter
        {
            get
            {
                return m_bShowLanguageInfoFooter;
            }
            set
            {
                m_bShowLanguageInfoFooter = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("showLanguageInfoFooter"));
            }
        }

        /// <summary>
        /// Optional set of allowed version numbers, where null allows all. Versions not in it still
        /// appear in the tree but are disabled, so they cannot be preselected, matched by detection
        /// or confirmed.
        /// </summary>
        public IList<int> versionNrsShow
        {
            get;
            set;
        }


        #endregion

        #region EventHandler

        /// <summary>
        /// The steps run in this order: title, button texts, hiding the link buttons, filling the
        /// languages, marking the load complete, starting detection, and finally binding
        /// DataContext.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (showTV4Title)
            {
                Title = "IXRIRIO TROVIS-VIEW 4";
            }

            m_ctrlOKButton.translate();
            m_ctrlCancelButton.translate();

            if (!showLinkButton)
            {
                m_ctrLinkDesktopButton.Visibility = Visibility.Collapsed;
                m_ctrlLinkStartButton.Visibility = Visibility.Collapsed;
            }

            initLanguagesList();
            // Set only after initLanguagesList. Language selection events raised while the list
            // fills then return early from startAutoDetection, so detection starts once, below,
            // instead of several times.
            m_bLoadCompleted = true;

            if (!deviceAutoDetection)
            {
                m_ctrlAutoDetectGroupBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                startAutoDetection();
            }

            DataContext = this;
        }

        /// <summary>
        /// Does nothing before Loaded has finished. Otherwise it replaces any running detection
        /// with a new one for the current language, clears the old results and shows the wait
        /// animation until the completion handler hides it.
        /// </summary>
        private void startAutoDetection()
        {
            if (!m_bLoadCompleted) return;

            // Only one detection instance is held at a time. Both restart paths and the Closing
            // handler dispose the one stored here.
            if (m_deviceDetection != null)
            {
                m_deviceDetection.Dispose();
                m_deviceDetection = null;
            }

            m_ctrlAutoDetectWaitAnimation.Visibility = Visibility.Visible;
            detectedDevicesList.Clear();

            m_deviceDetection = new CDeviceDetection(resourceManager.currentLanguage);
            // Handlers are attached before startDetection, so no result raised by the new run is
            // missed.
            m_deviceDetection.deviceDetectedEvent += DeviceDetection_deviceDetectedEvent;
            m_deviceDetection.detectionCompletedEvent += DeviceDetection_detectionCompletedEvent;
            m_deviceDetection.unknownVersionText = resourceManager.getString("strUnknownVersion");
            m_deviceDetection.startDetection();
        }

        /// <summary>
        /// Hides the wait animation and, if the run ended with an exception, shows it in a dialog.
        /// Controls are only touched inside the action passed to invoke.
        /// </summary>
        private void DeviceDetection_detectionCompletedEvent(object sender, CDetectionCompletedEventArgs e)
        {
            this.invoke(new System.Action(() =>
            {
                m_ctrlAutoDetectWaitAnimation.Visibility = Visibility.Collapsed;

                if (e.exception != null)
                {
                    CHandledExceptionDlg.show(e.exception);
                }
            }
            ));

        }

        /// <summary>
        /// Adds each device as it is reported. The first device is selected automatically only if
        /// the user has not yet changed the tree selection. For example, after a click in the tree
        /// the flag is true and the first device is added but not selected.
        /// </summary>
        private void DeviceDetection_deviceDetectedEvent(object sender, CDetectedDeviceInfoEventArgs e)
        {
            this.invoke(new System.Action(() =>
            {
                detectedDevicesList.Add(e.detectedDevice);

                if (detectedDevicesList.Count == 1 && !m_bUserSelectionChanged)
                {
                    m_ctrlAutoDetectListView.SelectedIndex = 0;
                }
            }
            ));
        }


        /// <summary>
        /// Rebuilds the tree as family nodes, then module nodes, then version nodes, and preselects
        /// the entry saved by the OK button. A saved value "F\M:3" yields key "F\M" and version 3.
        /// "F\M" alone yields version 0, so the module node itself is preselected.
        /// </summary>
        void initModuleList()
        {
            bool bIsNightlyBuild = BetaVersionAttribute.isNightlyBuildAppDomain();

            string lastInstalledModuleKey = ""; int lastInstalledVersionNr = 0; var lastInstalledModule = CWindowsSettingsManagerProvider.lastUsedModule;
            if (!string.IsNullOrEmpty(lastInstalledModule))
            {
                lastInstalledModuleKey = lastInstalledModule.Split(':')[0];
                if (lastInstalledModule.Split(':').Length > 1)
                {
                    lastInstalledVersionNr = int.Parse(lastInstalledModule.Split(':')[1]);
                }
            }

            string[] installedFamilies = CWindowsSettingsManagerProvider.installedFamilies;
            // Each installed key has the form "family\module". Element 0 is matched against the
            // family, and element 1 becomes the module key shown and returned.
            string[] installedModuleKeys = CSettingsManager.installedModulesKeys;

            m_ctrlTreeView.Items.Clear();

            TreeViewItem tviSelectedModule = null;
            // With no families the tree stays empty after the Clear above, and nothing is
            // preselected.
            if (installedFamilies == null)  //es ist keine Einheit installiert
            {
                return;
            }

            foreach (string family in installedFamilies)
            {

                if (this.family == null || this.family == family)    //falls family per Parameter im Konstruktor übergeben wird, wird nur diese angezeigt
                {
                    TreeViewItem tviRoot = new TreeViewItem();
                    CFamilyItem myFamilyItem = new CFamilyItem(resourceManager.currentLanguage);
                    myFamilyItem.familyName = family;
                    tviRoot.Header = myFamilyItem;

                    foreach (string moduleKey in installedModuleKeys)
                    {
                        string[] keyElements = moduleKey.Split('\\');

                        // The moduleKey filter compares only the part after the backslash, not the
                        // full installed key.
                        if (this.moduleKey == null || this.moduleKey == keyElements[1])  //falls moduleKey per Parameter im Konstruktor übergeben wird, wird nur diese angezeigt
                        {
                            if (keyElements[0] == family)
                            {

                                try
                                {

                                    // If parsing the module's XML throws, the catch below skips
                                    // that whole module and the remaining modules are still built.
                                    CVersionXMLParser module = new CVersionXMLParser(moduleKey, resourceManager.currentLanguage);

                                    //module item--------------------------------------------
                                    TreeViewItem tviModule = new TreeViewItem();
                                    CModuleItem cmi = new CModuleItem();
                                    cmi.moduleName = module.translatedModuleName;
                                    cmi.moduleKey = keyElements[1];
                                    if (!module.languageSupported)
                                    {
                                        // A trailing asterisk marks a module whose data does not
                                        // support the current language.
                                        cmi.moduleName += "*";
                                    }

                                    tviModule.Header = cmi;

                                    //falls letzter Start ohne update var die Version 0 hat
                                    //auswählen ohne Versionsnummer
                                    if (lastInstalledModuleKey == moduleKey)
                                    {
                                        tviSelectedModule = tviModule;
                                    }

                                    //--------------------------------------------

                                    bool isAssemblyNightlyBuild = BetaVersionAttribute.isAssemblyBeta(System.Reflection.Assembly.GetEntryAssembly());
                                    // Unreleased versions are listed only when the entry assembly
                                    // is marked beta.
                                    foreach (CVersionInfo cvi in module.versionInfos)
                                    {
                                        if (cvi.isReleased || isAssemblyNightlyBuild)
                                        {
                                            TreeViewItem tviVersion = new TreeViewItem();
                                                                           
                                            // A version outside the allowed set stays visible but
                                            // disabled.
                                            if (versionNrsShow != null && !versionNrsShow.Contains(cvi.version))     //gibt es eine Einschränkung der Versionen?
                                            {
                                                tviVersion.IsEnabled = false;
                                            }

                                            tviVersion.Tag = keyElements[1];
                                            tviVersion.Header = cvi;
                                            tviModule.Items.Add(tviVersion);

                                            //falls timstamps gefüllt: Modul mit letzter neustter Version auswählen
                                            if (lastInstalledModuleKey == moduleKey && cvi.version == lastInstalledVersionNr && tviVersion.IsEnabled)
                                            {
                                                tviSelectedModule = tviVersion;
                                            }
                                        }
                                    }

                                    // A module with no listed versions is left out, even when
                                    // module-only selection is allowed.
                                    if (tviModule.Items.Count > 0)
                                    {
                                        tviRoot.Items.Add(tviModule);
                                        tviModule.IsExpanded = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    //XML-File not valid
                                }
                            }
                        }
                    }

                    // Empty families are left out. Families are expanded only outside nightly
                    // builds.
                    if (tviRoot.Items.Count > 0)
                    {
                        if (!bIsNightlyBuild)
                        {
                            tviRoot.IsExpanded = true;
                        }
                        m_ctrlTreeView.Items.Add(tviRoot);
                    }
                }
            }

            // Selecting the node raises the tree's selection handler, which sets
            // m_bUserSelectionChanged. Resetting it afterwards lets the detection handler still
            // auto-select the first device.
            if (tviSelectedModule != null)
            {
                tviSelectedModule.IsSelected = true;
                tviSelectedModule.BringIntoView();

                //False, da sonst beim Sprachumschalten immer der OK-Button aktive ist
                m_bUserSelectionChanged = false;
            }

        }

        /// <summary>
        /// Lists only languages whose three-letter file exists in the install folder, e.g. "deu"
        /// needs "deu.xaml". Each file is merged into the window resources first, so the image
        /// resource keyed by the same three letters can be found for that entry.
        /// </summary>
        void initLanguagesList()
        {
            foreach (System.Globalization.CultureInfo culture in resourceManager.getAvailableLanguages())
            {

                string strLanguageFilePath = Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, culture.ThreeLetterISOLanguageName + ".xaml");
                if (File.Exists(strLanguageFilePath))
                {
                    // The stream is disposed after XamlReader has read it into the dictionary.
                    using (FileStream fs = File.OpenRead(strLanguageFilePath))
                    {
                        ResourceDictionary rd = XamlReader.Load(fs) as ResourceDictionary;
                        Resources.MergedDictionaries.Add(rd);
                    }

                    CMyCultureInfo myCulture = new CMyCultureInfo();
                    myCulture.image = TryFindResource(culture.ThreeLetterISOLanguageName) as ImageSource;
                    myCulture.displayName = culture.NativeName;

                    ListBoxItem lbi = new ListBoxItem();
                    lbi.Content = myCulture;
                    lbi.Tag = culture;

                    // Marking the current language here means the initial selection raises the
                    // language handler, which builds the module tree.
                    if (culture.ThreeLetterISOLanguageName == resourceManager.currentLanguage)
                    {
                        lbi.IsSelected = true;
                    }

                    m_ctrlLanguageListBox.Items.Add(lbi);
                }
            }

            //wenn gewünschte Sprache nicht installiert ist, ists wenigsten ein Englischer installiert und englisch prüfen
            if (m_ctrlLanguageListBox.SelectedIndex < 0)
            {
                foreach (ListBoxItem ccItem in m_ctrlLanguageListBox.Items)
                {
                    if (((CultureInfo)ccItem.Tag).ThreeLetterISOLanguageName == "eng")
                    {
                        ccItem.IsSelected = true;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Input filter and result at once. When set before showing, only this family is listed,
        /// and OK overwrites it with the chosen family.
        /// </summary>
        public string family
        {
            get;
            set;
        }
        /// <summary>
        /// Like family: filters by the part after the backslash and is overwritten by OK.
        /// </summary>
        public string moduleKey
        {
            get;
            set;
        }
        /// <summary>
        /// Set by OK. A value of 0 means a module was confirmed without choosing a version.
        /// </summary>
        public int version
        {
            get;
            private set;
        }
        public bool showTV4Title
        {
            get;
            set;
        }
        /// <summary>
        /// When true, a module node without a version enables OK. Otherwise only version nodes do.
        /// </summary>
        public bool allowMouleSelectionWithoutVersion
        {
            get;
            set;
        }
        public bool deviceAutoDetection
        {
            get;
            set;
        }
        public bool showLinkButton
        {
            get;
            set;
        }
        /// <summary>
        /// Set by OK to the selected device, or null if no device is selected in the list.
        /// </summary>
        public CDetectedDeviceInfo detectedAndSelectedDevice
        {
            get;
            private set;
        }

        private bool m_bLoadCompleted;
        private CDeviceDetection m_deviceDetection;
        /// <summary>
        /// When language selection is turned off, this only rebuilds the tree. Otherwise it
        /// switches the shared resource manager, retranslates the window, stores the language as
        /// the saved default, then rebuilds the tree and restarts detection in the new language.
        /// </summary>
        private void m_ctrlLanguageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!showLanguageSelection)
            {
                initModuleList();
                return;
            }

            if (m_ctrlLanguageListBox.SelectedItem != null)
            {
                ListBoxItem lbi = m_ctrlLanguageListBox.SelectedItem as ListBoxItem;
                if (lbi != null)
                {
                    resourceManager.setLanguage(((CultureInfo)lbi.Tag).ThreeLetterISOLanguageName);
                    resourceManager.translateControl(this);
                    // The title is set again after the retranslation, the same way as in Loaded.
                    if (showTV4Title)
                    {
                        Title = "IXRIRIO TROVIS-VIEW 4";
                    }

                    CWPFCommonLanguages.rm.setLanguage(resourceManager.currentLanguage);
                    CWindowsSettingsManagerProvider.languageDefault = resourceManager.currentLanguage;
                    m_ctrlOKButton.translate();
                    m_ctrlCancelButton.translate();
                    m_ctrlRestartDetectionHyperlick.Inlines.Clear();
                    // The hyperlink text is replaced explicitly, with the old inlines cleared
                    // first so the text is not added twice.
                    m_ctrlRestartDetectionHyperlick.Inlines.Add(resourceManager.getString("strRestartAutoDetect"));

                    initModuleList();
                    if (deviceAutoDetection)
                    {
                        startAutoDetection();
                    }
                }
            }
        }
        /// <summary>
        /// True once the tree selection changes. It is reset after a programmatic preselection in
        /// initModuleList.
        /// </summary>
        bool m_bUserSelectionChanged;

        private void m_ctrlAppZoomButton_Click(object sender, RoutedEventArgs e)
        {
            var zoomDlg = new CZoomDlgEx();
            zoomDlg.zoomFactor = CZoomFactor.globalZoomFactor;
            zoomDlg.textOption = CTextOption.globalTextOption;
            zoomDlg.ShowDialog();
        }

        /// <summary>
        /// Set while the device list drives the tree selection, so the tree handler does not clear
        /// the device that caused it.
        /// </summary>
        bool m_bInAutoDetectListViewSelectionChanged;

        /// <summary>
        /// Family nodes never enable OK. Version nodes always do, and module nodes do only when
        /// allowed. If the user picks a node that does not match the selected device, the device
        /// selection is cleared. A module node compares as version 0, so device M version 3 is
        /// cleared when only module M is selected.
        /// </summary>
        private void m_ctrlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            bool selectionAllowed = false;
            m_bUserSelectionChanged = true;
            if (m_ctrlTreeView.SelectedItem != null)
            {
                TreeViewItem tviSelectedItem = m_ctrlTreeView.SelectedItem as TreeViewItem;
                if (tviSelectedItem != null)
                {
                    if (tviSelectedItem.Header is CVersionInfo)
                    {
                        selectionAllowed = true;
                    }

                    if (allowMouleSelectionWithoutVersion && tviSelectedItem.Header is CModuleItem)
                    {
                        selectionAllowed = true;
                    }
                }
            }

            m_ctrlOKButton.IsEnabled = selectionAllowed;

            if (!m_bInAutoDetectListViewSelectionChanged && m_ctrlAutoDetectListView.SelectedItem != null)
            {
                if (selectionAllowed)
                {
                    CDetectedDeviceInfo selectedDevice = (CDetectedDeviceInfo)m_ctrlAutoDetectListView.SelectedItem;
                    if (selectedDevice.moduleKey != getSelectedModule().moduleKey || selectedDevice.version != getSelectedVersion().version)
                    {
                        m_ctrlAutoDetectListView.SelectedItems.Clear();
                    }
                }
                else
                {
                    m_ctrlAutoDetectListView.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Builds the saved string from the chosen family and module key, e.g. family "F", module
        /// "M" and version 2 give "F\M:2", and version 0 gives "F\M". initModuleList parses this
        /// back into key and version.
        /// </summary>
        private void m_ctrlOKButton_Click(object sender, RoutedEventArgs e)
        {
            family = getSelectedFamily().familyName;
            moduleKey = getSelectedModule().moduleKey;
            version = getSelectedVersion().version;
            detectedAndSelectedDevice = m_ctrlAutoDetectListView.SelectedItem as CDetectedDeviceInfo;
            string lastUsedModule = family + "\\" + moduleKey;
            if (version != 0)
            {
                lastUsedModule += ":" + version.ToString();
            }

            CWindowsSettingsManagerProvider.lastUsedModule = lastUsedModule;
        }

        private void m_ctrlLinkStartButton_Click(object sender, RoutedEventArgs e)
        {
            createLink(Environment.SpecialFolder.StartMenu);
        }

        private void m_ctrlLinkDesktopButton_Click(object sender, RoutedEventArgs e)
        {
            createLink(Environment.SpecialFolder.Desktop);
        }

        /// <summary>
        /// Names the shortcut after the translated module and version, then shortens words and
        /// replaces invalid file-name characters with '_'. For example, "Pump Typ 5 Version 2"
        /// becomes "Pump  5 V 2.lnk": the inner double space stays, because Trim only touches the
        /// ends. The arguments are "/db" plus the module key and ":version" when the version is not
        /// 0.
        /// </summary>
        private void createLink(Environment.SpecialFolder a_location)
        {
            string moduleTranslatedName;
            if (getSelectedVersion().version == 0)
            {
                moduleTranslatedName = getSelectedModule().moduleNameTranslated;
            }
            else
            {
                moduleTranslatedName = getSelectedModule().moduleNameTranslated + " " + getSelectedVersion().translatedVersionName;
            }

            // "Type" is removed before "Typ", so "Type" leaves no trailing "e" behind.
            string strlinkname = (moduleTranslatedName + ".lnk").Replace("Version", "V").Replace("Revision", "Rev").Replace("Type", "").Replace("Typ", "").Trim();
            // replace invalid characters
            foreach (char c in Path.GetInvalidFileNameChars())
                strlinkname = strlinkname.Replace(c, '_');

            ShellShortcut myShortcut = new ShellShortcut(Path.Combine(Environment.GetFolderPath(a_location), strlinkname));
            myShortcut.Description = moduleTranslatedName;
            myShortcut.Arguments = "/db " + getSelectedModule().moduleKey;
            if (getSelectedVersion().version != 0)
            {
                myShortcut.Arguments += ":" + getSelectedVersion().version.ToString();
            }

            // The target executable depends on the family, and the working directory is set to
            // that executable's folder.
            myShortcut.Path = CView4ApplicationFinder.getView4ApplicationPath(getSelectedFamily().familyName);
            myShortcut.WorkingDirectory = Path.GetDirectoryName(myShortcut.Path);

            myShortcut.Save();
        }

        /// <summary>
        /// Assumes a version or module node is selected. From a version node the family is two
        /// levels up, and from a module node it is one level up.
        /// </summary>
        private CFamilyItem getSelectedFamily()
        {
            TreeViewItem tvi = m_ctrlTreeView.SelectedItem as TreeViewItem;
            if (tvi.Header is CVersionInfo)
            {
                return ((tvi.Parent as TreeViewItem).Parent as TreeViewItem).Header as CFamilyItem;
            }
            else
            {
                return (tvi.Parent as TreeViewItem).Header as CFamilyItem;
            }

        }

        /// <summary>
        /// Assumes a version or module node is selected. A version node gives its parent's module
        /// item.
        /// </summary>
        private CModuleItem getSelectedModule()
        {
            TreeViewItem tvi = m_ctrlTreeView.SelectedItem as TreeViewItem;
            if (tvi.Header is CVersionInfo)
            {
                return (tvi.Parent as TreeViewItem).Header as CModuleItem;
            }
            else
            {
                return (CModuleItem)tvi.Header;
            }
        }


        /// <summary>
        /// For a module node it returns a placeholder with version 0 and an empty name. Callers
        /// read 0 as "no version".
        /// </summary>
        private CVersionInfo getSelectedVersion()
        {
            TreeViewItem tvi = m_ctrlTreeView.SelectedItem as TreeViewItem;
            if (tvi.Header is CVersionInfo)
            {
                return (CVersionInfo)tvi.Header;
            }
            else
            {
                return new CVersionInfo { version = 0, translatedVersionName = "" };
            }
        }

        /// <summary>
        /// A double-click counts only inside a tree item. When OK is enabled, it runs the OK logic
        /// and closes the dialog with a true result.
        /// </summary>
        private void m_ctrlTreeView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeViewItem tviObjectClickedOn = CVisualExtention.getVisualParentByType(e.OriginalSource as FrameworkElement, typeof(TreeViewItem)) as TreeViewItem;
            if (tviObjectClickedOn == null)
            {
                return;
            }

            if (m_ctrlOKButton.IsEnabled)
            {
                m_ctrlOKButton_Click(this, e);
                DialogResult = true;
            }
        }

        /// <summary>
        /// Finds the device's module by key in every family and prefers an enabled version with the
        /// same number, falling back to the module node. If no module matches, the tree is
        /// deselected. For example, a device at version 4 whose version 4 is disabled selects the
        /// module node.
        /// </summary>
        private void m_ctrlAutoDetectListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_ctrlAutoDetectListView.SelectedItems.Count == 0)
            {
                return;
            }

            // While this flag is set, the tree selection raised below does not clear the device
            // selection.
            m_bInAutoDetectListViewSelectionChanged = true;

            CDetectedDeviceInfo selectedDevice = (CDetectedDeviceInfo)m_ctrlAutoDetectListView.SelectedItem;
            TreeViewItem selectedModuleVersion = null;
            // The module loop breaks on a match, but the family loop does not. If several families
            // hold the same key, the match in the last family wins.
            foreach (var family in m_ctrlTreeView.Items )
            {
                foreach (TreeViewItem moduleItem in ((TreeViewItem)family).Items)
                {
                    if (((CModuleItem)moduleItem.Header).moduleKey == selectedDevice.moduleKey)
                    {
                        selectedModuleVersion = moduleItem;
                        foreach (TreeViewItem versionItem in moduleItem.Items)
                        {
                            if (((CVersionInfo)versionItem.Header).version == selectedDevice.version && versionItem.IsEnabled)
                            {
                                selectedModuleVersion = versionItem;
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            if (selectedModuleVersion == null)
            {
                if (m_ctrlTreeView.SelectedItem != null)
                {
                    ((TreeViewItem)m_ctrlTreeView.SelectedItem).IsSelected = false;
                }
            }
            else
            {
                selectedModuleVersion.IsSelected = true;
                selectedModuleVersion.BringIntoView();
            }

            m_bInAutoDetectListViewSelectionChanged = false;
        }


        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Disposes any running detection when the window closes.
        /// </summary>
        private void mySelf_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_deviceDetection != null)
            {
                m_deviceDetection.Dispose();
            }
        }

        /// <summary>
        /// startAutoDetection would also dispose the old run, but clearing it here first means the
        /// state is already reset.
        /// </summary>
        private void m_ctrlRestartDetectionHyperlick_Click(object sender, RoutedEventArgs e)
        {
            if (m_deviceDetection != null)
            {
                m_deviceDetection.Dispose();
                m_deviceDetection = null;
            }

            startAutoDetection();
        }

        /// <summary>
        /// Same as the tree's double-click, but for a device row. It only acts if that device's
        /// selection left OK enabled.
        /// </summary>
        private void m_ctrlAutoDetectListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ListViewItem myObjectClickedOn = CVisualExtention.getVisualParentByType(e.OriginalSource as FrameworkElement, typeof(ListViewItem)) as ListViewItem;
            if (myObjectClickedOn == null)
            {
                return;
            }

            if (m_ctrlOKButton.IsEnabled)
            {
                m_ctrlOKButton_Click(this, e);
                DialogResult = true;
            }
        }
    }

    /// <summary>
    /// Display item for the language list: a flag image and the culture's native name. The
    /// CultureInfo itself is kept in the item's Tag.
    /// </summary>
    public class CMyCultureInfo
    {
        public ImageSource image
        {
            get;
            set;
        }
        public string displayName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The language is captured at construction, and the translated name is looked up again on each
    /// read. A language change therefore relies on the tree being rebuilt with new items.
    /// </summary>
    public class CFamilyItem
    {
        private string m_strLang;

        public CFamilyItem(string a_strLang)
        {
            m_strLang = a_strLang;
        }

        public string familyName
        {
            get;
            set;
        }

        public string familyNameTranslated
        {
            get
            {
                return CWindowsSettingsManagerProvider.getTranslatedFamilyName(familyName, m_strLang);
            }
        }
    }

    /// <summary>
    /// moduleNameTranslated returns moduleName, which initModuleList already fills with the
    /// translated name and the unsupported-language asterisk.
    /// </summary>
    public class CModuleItem
    {
        public string moduleName
        {
            get;
            set;
        }

        public string moduleNameTranslated
        {
            get { return moduleName;  }
        }

        public string moduleKey
        {
            get;
            set;
        }

    }
}

namespace RenveRel.Samples.ShellLink
{
    /// <summary>
    /// Summary description for IPersistFile.
    /// </summary>
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010B-0000-0000-C000-000000000046")]
    public interface IPersistFile
    {
        #region Methods of IPersist
        /// <summary>
        /// Methods are declared in vtable order, with IPersist's GetClassID first, as an
        /// IUnknown-based COM interface requires. Without PreserveSig, a failing HRESULT is thrown
        /// as an exception.
        /// </summary>
        void GetClassID(out Guid pClassID);
        #endregion Methods of IPersist

        #region Methods if IPersistFile
        /// <summary>
        /// PreserveSig returns the raw HRESULT: S_OK when the object has unsaved changes, and
        /// S_FALSE when it has none.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int IsDirty();
        void Load(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszFileName,
            int dwMode
    );
        /// <summary>
        /// fRemember set to true makes the given file the object's current file.
        /// </summary>
        void Save(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszFileName,
            [MarshalAs(UnmanagedType.Bool)]
            bool fRemember
    );
        void SaveCompleted(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszFileName
    );
        /// <summary>
        /// Receives a COM-allocated string that the caller must free with CoTaskMemFree.
        /// </summary>
        void GetCurFile(
            out IntPtr ppszFileName
    );
        #endregion Methods if IPersistFile
    }
}

namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// Finds the executable that shortcuts point to, by registry install path if present, otherwise
    /// by a relative build-output folder.
    /// </summary>
    public static class CView4ApplicationFinder 
    {
        public static string getView4ApplicationPath(string a_strFamily)
        {
            // Fallback used when the registry key is missing. GetFullPath below resolves it
            // against the current directory.
            string path = @"..\..\..\View4\bin\Debug";

            string keyPath = getView4RegistryKey(a_strFamily); 
            // Read from HKEY_LOCAL_MACHINE. The key is expected to contain an INSTALL_PATH value
            // whenever it exists.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(keyPath);
            if (rk != null)
            {
                path = rk.GetValue("INSTALL_PATH").ToString();
                rk.Close();
            }

            return Path.GetFullPath(Path.Combine(path, @"View4.exe"));

        }



        /// <summary>
        /// In a nightly app domain one fixed key is used and the family is ignored. Otherwise the
        /// family name is part of the key.
        /// </summary>
        private static string getView4RegistryKey(string a_strFamily)
        {
            //set View4.exe path for shortcut
            if (BetaVersionAttribute.isNightlyBuildAppDomain())
            {
                // A 4-byte pointer means a 32-bit process, which reads the path as is. A 64-bit
                // process reads the Wow6432Node copy, so both look at the same 32-bit registry
                // entries.
                if (IntPtr.Size == 4)
                {
                    return @"SOFTWARE\IXRIRIO AG\SIT\TROVIS-VIEW 4 Nightly\TROVIS-VIEW 4 Nightly";  //nightly
                }
                else
                {
                    return @"SOFTWARE\Wow6432Node\IXRIRIO AG\SIT\TROVIS-VIEW 4 Nightly\TROVIS-VIEW 4 Nightly";  //nightly
                }
            }
            else
            {
                if (IntPtr.Size == 4)
                {
                    return @"SOFTWARE\IXRIRIO AG\SIT\TROVIS-VIEW 4 " + a_strFamily + @"\TROVIS-VIEW 4";
                }
                else
                {
                    return @"SOFTWARE\Wow6432Node\IXRIRIO AG\SIT\TROVIS-VIEW 4 " + a_strFamily + @"\TROVIS-VIEW 4";
                }
            }
        }
    }
}
