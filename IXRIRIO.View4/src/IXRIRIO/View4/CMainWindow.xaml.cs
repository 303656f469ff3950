using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Divelements.SandDock;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4ModuleChooser;
using Microsoft.Win32;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The program's window: it loads the kernel for the module named on the command line (or
	/// chosen in the module chooser), docks the add-ons' windows, shows their menu and tool bar
	/// items, the module's own menu and the current directory's parameter list (or its SIF) and
	/// runs the command line's jobs.
	/// </summary>
	public partial class CMainWindow : Window
	{
		/// <summary>
		/// A nightly build older than this asks before it starts.
		/// </summary>
		private const int OLD_NIGHTLY_DAYS = 14;

		private CTV4ApplicationControlManager m_applicationControlManager;
		private DispatcherTimer m_fireEventsTimer;
		private CGUI_SIFWrapper m_shownSif;
		private readonly Dictionary<DockableWindow, IAddOnWindow> m_addOnWindows = new Dictionary<DockableWindow, IAddOnWindow>();
		private List<IAddOnListViewColumn> m_addOnColumns = new List<IAddOnListViewColumn>();
		private List<CParameterListRow> m_rows = new List<CParameterListRow>();
		/// <summary>
		/// Set while the list's selection and the kernel's selected nodes are made equal, so that
		/// neither change is handed back.
		/// </summary>
		private bool m_bSyncingSelection;

		public CMainWindow()
		{
			InitializeComponent();
		}

		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
			CCommandLineParser commandLine = CProgramm.commandLine;
			string strLanguage = commandLine.language ?? CWindowsSettingsManagerProvider.languageDefault ?? "eng";
			string strModuleFullKey;
			int nVersionIndex;
			if (commandLine.moduleKey != null)
			{
				strModuleFullKey = CTV4ApplicationControlManager.getFullModuleKey(commandLine.moduleKey);
				nVersionIndex = strModuleFullKey == null ? -1 : CView4DatabaseLoader.getVersionIndex(strModuleFullKey, strLanguage, commandLine.version);
			}
			else
			{
				CChooseModuleDlg.resourceManager = new CWPFLanguageResourceManager("View4ModuleChooserLanguages.xml");
				CChooseModuleDlg.resourceManager.setLanguage(strLanguage);
				CChooseModuleDlg dlg = new CChooseModuleDlg() { showTV4Title = true, deviceAutoDetection = true, showLinkButton = true };
				if (dlg.ShowDialog() != true)
				{
					Close();
					return;
				}
				strLanguage = CChooseModuleDlg.resourceManager.currentLanguage;
				strModuleFullKey = dlg.family + "\\" + dlg.moduleKey;
				nVersionIndex = CView4DatabaseLoader.getVersionIndex(strModuleFullKey, strLanguage, dlg.version == 0 ? null : dlg.version.ToString());
			}
			if (strModuleFullKey == null)
			{
				CMessageBox.ShowErrorText(commandLine.moduleKey, Title);
				Close();
				return;
			}
			CProgramm.moduleFullKey = strModuleFullKey;

			// The splash screen stands while the module's database loads, unless /nosplash is given.
			Window splashWindow = commandLine.noSplash ? null : new Window() { WindowStyle = WindowStyle.None, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false, Topmost = true, WindowStartupLocation = WindowStartupLocation.CenterScreen, Width = 400, Height = 250, Content = new IXRIRIO.Common.Controls.CSplashScreen() };
			try
			{
				if (splashWindow != null)
				{
					splashWindow.Show();
				}
				ITrovisView4DatabaseLoader loader = CView4DatabaseLoader.create(strModuleFullKey, strLanguage, nVersionIndex, false, new CWPFInvokeWrapper(this));
				loader.beginLoad();
				await loader.waitForLoadCompletedAsync();
				m_applicationControlManager = loader.applicationControlManager;
			}
			finally
			{
				if (splashWindow != null)
				{
					splashWindow.Close();
				}
			}
			CProgramm.applicationControlManager = m_applicationControlManager;
			Title = m_applicationControlManager.database.applicationTitle ?? Title;
			CCommandLineJobs.setUserLevel(m_applicationControlManager.database, strModuleFullKey, commandLine);

			if (!showOldNightlyDialog())
			{
				Close();
				return;
			}
			joinKernel();
			startAddOns();

			// The jobs run on the kernel's thread, this window's.
			new CCommandLineJobs(m_applicationControlManager, commandLine).run();
		}

		/// <summary>
		/// A nightly build whose build date lies too long back is started only after its dialog has
		/// counted down (or an update was started from it); false when it is cancelled.
		/// </summary>
		private bool showOldNightlyDialog()
		{
			if (!BetaVersionAttribute.isNightlyBuildAppDomain())
			{
				return true;
			}
			Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
			int nAgeInDays = (int)(DateTime.Now - new DateTime(2000, 1, 1).AddDays(version.Build)).TotalDays;
			if (nAgeInDays <= OLD_NIGHTLY_DAYS)
			{
				return true;
			}
			COldNightlyDlg dlg = new COldNightlyDlg() { Owner = this, waitTime = nAgeInDays - OLD_NIGHTLY_DAYS };
			dlg.DataContext = new { buildConfig = "Nightly", ageInDays = nAgeInDays };
			return dlg.ShowDialog() == true;
		}

		/// <summary>
		/// Gives the kernel what it asks of the window: file dialogs, printing, the element
		/// rectangles the add-ons point at, the events it fires.
		/// </summary>
		private void joinKernel()
		{
			CTV4ApplicationControlManager acm = m_applicationControlManager;
			// The kernel's parameter edits go through the window's edit dialog.
			CTV4ValueParameter.editDelegate = (a_parameter, a_treeNode, a_delayedOperations) => CEditParameterDlg.edit(this, a_parameter, a_treeNode);
			CTV4StringParameter.editDelegate = (a_parameter, a_treeNode, a_delayedOperations) => CEditParameterDlg.edit(this, a_parameter, a_treeNode);
			CTV4ComboParameter.editDelegate = (a_parameter, a_treeNode, a_delayedOperations) => CEditParameterDlg.editCombo(this, a_parameter, a_treeNode);
			acm.showHandledExceptionCallback = a_exception => invoke(() => CHandledExceptionDlg.show(a_exception));
			acm.loadFileAskUserCallback = () => invoke(() =>
			{
				OpenFileDialog dlg = new OpenFileDialog() { Filter = "TROVIS-VIEW (*.tro)|*.tro|*.*|*.*" };
				return dlg.ShowDialog(this) == true && acm.loadFile(dlg.FileName);
			});
			acm.saveFileAsAskUserCallback = a_directory => invoke(() =>
			{
				SaveFileDialog dlg = new SaveFileDialog() { Filter = "TROVIS-VIEW (*.tro)|*.tro", FileName = acm.filenameManager.getFilename(acm.filenameManager.getFormatString()) };
				if (dlg.ShowDialog(this) != true)
				{
					return false;
				}
				acm.saveFileAs(dlg.FileName, a_directory);
				return true;
			});
			acm.saveFileAskUserCallback = a_directory =>
			{
				if (string.IsNullOrEmpty(acm.fileName))
				{
					return acm.saveFileAsAskUserCallback(a_directory);
				}
				acm.saveFileAs(acm.fileName, a_directory);
				return true;
			};
			acm.checkSaveRequiredCallback = () => invoke(() =>
			{
				MessageBoxResultEx result = CMessageBox.Show(acm.fileName ?? Title, null, Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				return result == MessageBoxResultEx.No || (result == MessageBoxResultEx.Yes && acm.saveFile(acm.database.currentTreeTable.rootNode as IBaseDirectoryTreeNode));
			});
			acm.checkReloadCallback = () => invoke(() => CMessageBox.Show(acm.fileName, null, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Yes);
			acm.inconsistentSaveDatasetCallback = () => invoke(() => CMessageBox.Show(acm.fileName ?? Title, null, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Yes);
			// The kernel asks before it writes the root directory alone and before it writes a value
			// flagged invalid; both start cancelled, Yes lets the write go on.
			acm.communicationManager.actionWriteDeviceConfirmedEvent += (s, a) => a.Cancel &= invoke(() => CMessageBox.Show(acm.fileName ?? Title, null, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)) != MessageBoxResultEx.Yes;
			acm.communicationManager.invalidWriteParametersEvent += (s, a) => a.Cancel &= invoke(() => CMessageBox.Show(acm.fileName ?? Title, null, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)) != MessageBoxResultEx.Yes;
			acm.showExportCallback = () => invoke(() =>
			{
				SaveFileDialog dlg = new SaveFileDialog() { Filter = "XML (*.xml)|*.xml" };
				return dlg.ShowDialog(this) == true ? dlg.FileName : null;
			});
			acm.printDirectoryCallback = (a_directory, a_projectData) => invoke(() => print(a_directory, a_projectData, acm.database, this));
			acm.getGUIElementRectCallback = a_strName => invoke(() =>
			{
				FrameworkElement element = findElement(a_strName);
				return element == null ? (object)null : new Rect(element.PointToScreen(new Point(0, 0)), new Size(element.ActualWidth, element.ActualHeight));
			});
			acm.getTreeNodeRectCallback = a_treeNode => invoke(() =>
			{
				ListViewItem row = findRow(a_treeNode);
				return row == null || !row.IsVisible ? (object)null : new Rect(row.PointToScreen(new Point(0, 0)), new Size(row.ActualWidth, row.ActualHeight));
			});
			acm.ensureVisibilityOfTreeNodeCallback = a_treeNode => invoke(() => showTreeNode(a_treeNode, false));
			acm.focusTreeNodeCallback = a_treeNode => invoke(() => showTreeNode(a_treeNode, true));
			// The user tree's drop handlers take the nodes as the data's first format and answer
			// with a copy.
			acm.doDragNDropCallback = (a_source, a_nodes, a_operation) => invoke(() =>
				DragDrop.DoDragDrop(a_source as DependencyObject ?? this, new DataObject(typeof(List<IBaseTreeNode>), new List<IBaseTreeNode>(a_nodes)), DragDropEffects.Copy | DragDropEffects.Move));
			// The tree and the search bring the window with the parameter list to the front.
			acm.registerCommand("View4.OpenMainWindow", new Action(() => invoke(() => Activate())));
			acm.flashGUIElementsEvent += (s, a) => invoke(() =>
			{
				foreach (FrameworkElement element in a.flashGUIElements.Select(findElement).Where(el => el != null))
				{
					element.BringIntoView();
					element.Focus();
				}
			});
			acm.fileNameChangedEvent += (s, a) => invoke(() => Title = acm.database.applicationTitle + " - " + acm.fileName);
			acm.isOnlineModeChangedEvent += (s, a) => invoke(() => m_ctrlOnlineModeToolbarButton.IsChecked = acm.isOnlineMode);
			acm.currentDirectoryChangedEvent += (s, a) => invoke(showCurrentDirectory);
			acm.currentSelectedTreeNodesChangedEvent += (s, a) => invoke(selectRowsOfSelectedTreeNodes);
			acm.parametersRebuildAndTreeVisualsEvent += (s, a) => invoke(() => m_rows.ForEach(row => row.refresh()));
			acm.allChangedEvent += (s, a) => invoke(showParameterList);
			// The module's menu table is the version's, its entries' visibility the user level's.
			acm.versionChangedEvent += (s, a) => invoke(showModuleMenu);
			acm.database.userLevelChangedEvent += (s, a) => invoke(showModuleMenu);
			// The layout goes back to each add-on window's own side.
			acm.resetLayoutEvent += (s, a) => invoke(() =>
			{
				foreach (KeyValuePair<DockableWindow, IAddOnWindow> window in m_addOnWindows)
				{
					m_ctrlDockSite.Dock(window.Key, toDock(window.Value.defaultDock));
				}
			});
			showCurrentDirectory();
			showModuleMenu();

			m_fireEventsTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(CTV4ApplicationControlManager.provider.onlineTimerPeriod), DispatcherPriority.Background, acm.fireEventsTick, Dispatcher);
			m_fireEventsTimer.Start();
		}

		/// <summary>
		/// Docks the add-ons' windows, puts in their menu and tool bar items and starts them.
		/// </summary>
		private void startAddOns()
		{
			foreach (ITV4AddOn addOn in m_applicationControlManager.addOns)
			{
				foreach (IAddOnWindow addOnWindow in (addOn.addOnWindows ?? new IAddOnWindow[0]).OrderBy(w => w.order))
				{
					DockableWindow window = new DockableWindow() { Title = addOnWindow.windowTitle, Guid = addOnWindow.guid, Content = addOnWindow.frameworkElement };
					m_ctrlDockSite.Dock(window, toDock(addOnWindow.defaultDock));
					m_addOnWindows.Add(window, addOnWindow);
					addOnWindow.visiblityRequestedEvent += (s, a) => invoke(() => m_ctrlDockSite.Activate(window));
				}
				foreach (IAddOnMenuItem menuItem in (addOn.addOnMenuItems ?? new IAddOnMenuItem[0]).OrderBy(m => m.order))
				{
					ItemsControl parent = (FindName(menuItem.parentMenuItemName) as ItemsControl) ?? m_ctrlOptionMenuItem;
					insertItem(parent, menuItem.menuItem, menuItem.nextName, menuItem.nextOffset);
				}
				foreach (IAddOnToolBarItem toolBarItem in (addOn.addOnToolBarItems ?? new IAddOnToolBarItem[0]).OrderBy(t => t.order))
				{
					ToolBar toolBar = m_ctrlToolBarTray.ToolBars.FirstOrDefault(t => t.Name == toolBarItem.toolBarName);
					if (toolBar == null)
					{
						toolBar = new ToolBar() { Name = toolBarItem.toolBarName, ToolTip = toolBarItem.toolBarTitle };
						m_ctrlToolBarTray.ToolBars.Add(toolBar);
					}
					insertItem(toolBar, toolBarItem.toolBarItem, toolBarItem.nextName, toolBarItem.nextOffset);
				}
			}
			// The add-ons' list columns go before the fixed column of their insertIndex, moved on by
			// the add-on columns put in before them.
			GridView gridView = (GridView)m_ctrlParameterList.View;
			m_addOnColumns = CParameterListRow.getAddOnColumns(m_applicationControlManager.addOns);
			for (int i = 0; i < m_addOnColumns.Count; i++)
			{
				gridView.Columns.Insert(Math.Min(m_addOnColumns[i].insertIndex + i, gridView.Columns.Count), (GridViewColumn)m_addOnColumns[i].column);
				m_addOnColumns[i].refreshColumnContentEvent += (s, a) => invoke(showParameterList);
			}
			showParameterList();
			foreach (ITV4AddOn addOn in m_applicationControlManager.addOns)
			{
				addOn.startAddOn();
			}
			foreach (ITV4AddOn addOn in m_applicationControlManager.addOns)
			{
				addOn.startAddOnsCompleted();
			}
			m_applicationControlManager.appStarted();
		}

		/// <summary>
		/// Puts the item before the named one (moved by the offset), at the end when there is none.
		/// </summary>
		private static void insertItem(ItemsControl a_parent, object a_item, string a_strNextName, int a_nNextOffset)
		{
			int nIndex = a_parent.Items.Cast<object>().ToList().FindIndex(i => i is FrameworkElement && ((FrameworkElement)i).Name == a_strNextName);
			if (nIndex < 0)
			{
				a_parent.Items.Add(a_item);
				return;
			}
			a_parent.Items.Insert(Math.Max(0, Math.Min(a_parent.Items.Count, nIndex + a_nNextOffset)), a_item);
		}

		private static Dock toDock(TDockSituations a_dock)
		{
			if ((a_dock & (TDockSituations.RIGHT | TDockSituations.RightAutomatic)) != 0) return Dock.Right;
			if ((a_dock & TDockSituations.TOP) != 0) return Dock.Top;
			if ((a_dock & TDockSituations.BOTTOM) != 0) return Dock.Bottom;
			return Dock.Left;
		}

		/// <summary>
		/// Add-ons name the window's elements as "IXRIRIO.View4.CMainWindow.name".
		/// </summary>
		private FrameworkElement findElement(string a_strName)
		{
			return FindName(a_strName.Substring(a_strName.LastIndexOf('.') + 1)) as FrameworkElement;
		}

		private void showCurrentDirectory()
		{
			ITV4DirectoryTreeNode directoryNode = m_applicationControlManager.currentDirectory;
			CTV4Directory directory = directoryNode == null ? null : directoryNode.treeItemDirectory as CTV4Directory;
			CGUI_SIFWrapper sif = directory != null && directory.hasSIF ? directory.sif as CGUI_SIFWrapper : null;
			// The parameter list stands where no SIF is shown; selected nodes that another
			// directory's list does not hold are no longer selected.
			showParameterList();
			setSelectedTreeNodes();
			m_ctrlParameterList.Visibility = sif == null ? Visibility.Visible : Visibility.Collapsed;
			if (sif == m_shownSif)
			{
				return;
			}
			if (m_shownSif != null)
			{
				m_shownSif.hide();
			}
			m_shownSif = sif;
			if (sif != null)
			{
				sif.show(m_ctrlSIFContent);
			}
		}

		/// <summary>
		/// Lists the current directory's shown nodes with the add-ons' columns and selects the rows
		/// of the kernel's selected nodes.
		/// </summary>
		private void showParameterList()
		{
			ITV4DirectoryTreeNode directory = m_applicationControlManager.currentDirectory;
			m_bSyncingSelection = true;
			try
			{
				m_rows = directory == null ? new List<CParameterListRow>() : CParameterListRow.createRows(directory, m_addOnColumns);
				m_ctrlParameterList.ItemsSource = m_rows;
			}
			finally
			{
				m_bSyncingSelection = false;
			}
			selectRowsOfSelectedTreeNodes();
		}

		private void selectRowsOfSelectedTreeNodes()
		{
			if (m_bSyncingSelection)
			{
				return;
			}
			m_bSyncingSelection = true;
			try
			{
				IList<IBaseTreeNode> selectedNodes = m_applicationControlManager.currentSelectedTreeNodes;
				m_ctrlParameterList.SelectedItems.Clear();
				foreach (CParameterListRow row in m_rows.Where(r => selectedNodes.Contains(r.treeNode)))
				{
					m_ctrlParameterList.SelectedItems.Add(row);
				}
			}
			finally
			{
				m_bSyncingSelection = false;
			}
		}

		/// <summary>
		/// The kernel's selected nodes become the nodes of the selected rows.
		/// </summary>
		private void setSelectedTreeNodes()
		{
			List<IBaseTreeNode> nodes = m_ctrlParameterList.SelectedItems.Cast<CParameterListRow>().Select(row => row.treeNode).ToList();
			IList<IBaseTreeNode> selectedNodes = m_applicationControlManager.currentSelectedTreeNodes;
			if (m_bSyncingSelection || selectedNodes.SequenceEqual(nodes))
			{
				return;
			}
			m_bSyncingSelection = true;
			try
			{
				selectedNodes.Clear();
				foreach (IBaseTreeNode node in nodes)
				{
					selectedNodes.Add(node);
				}
			}
			finally
			{
				m_bSyncingSelection = false;
			}
		}

		private ListViewItem findRow(IBaseTreeNode a_treeNode)
		{
			CParameterListRow row = m_rows.FirstOrDefault(r => r.treeNode == a_treeNode);
			return row == null ? null : m_ctrlParameterList.ItemContainerGenerator.ContainerFromItem(row) as ListViewItem;
		}

		/// <summary>
		/// Opens the node's directory where it is not the current one and scrolls to the node's
		/// row; with a_bFocus the row is selected and takes the keyboard focus (the kernel's
		/// navigation makes several nodes visible after it selected them).
		/// </summary>
		private void showTreeNode(IBaseTreeNode a_treeNode, bool a_bFocus)
		{
			IBaseDirectoryTreeNode directory = a_treeNode.parentDirectoryTreeNode;
			if (directory == null || !m_applicationControlManager.openDirectory(directory))
			{
				return;
			}
			CParameterListRow row = m_rows.FirstOrDefault(r => r.treeNode == a_treeNode);
			if (row == null)
			{
				return;
			}
			m_ctrlParameterList.ScrollIntoView(row);
			if (a_bFocus)
			{
				m_ctrlParameterList.SelectedItem = row;
				m_ctrlParameterList.UpdateLayout();
				findRow(a_treeNode)?.Focus();
			}
		}

		private void m_ctrlParameterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			setSelectedTreeNodes();
		}

		private void m_ctrlParameterList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ItemsControl.ContainerFromElement(m_ctrlParameterList, e.OriginalSource as DependencyObject) is ListViewItem)
			{
				m_applicationControlManager.editCurrentSelectedTreeNodes();
			}
		}

		private void m_ctrlParameterList_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				m_applicationControlManager.editCurrentSelectedTreeNodes();
				e.Handled = true;
			}
		}

		/// <summary>
		/// The kernel's context menu of the selected nodes, each entry running the kernel call it
		/// names; the add-ons may add to it. Without entries it does not open.
		/// </summary>
		private void m_ctrlParameterList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			ContextMenu contextMenu = m_ctrlParameterList.ContextMenu;
			contextMenu.Items.Clear();
			if (m_applicationControlManager == null)
			{
				e.Handled = true;
				return;
			}
			IList<IBaseTreeNode> selectedNodes = m_applicationControlManager.currentSelectedTreeNodes;
			foreach (CTV4ContextMenuItem menuItem in m_applicationControlManager.createListViewContextMenuItems(selectedNodes, m_applicationControlManager.isOnlineMode))
			{
				Control element = createContextMenuEntry(menuItem.contextMenuType, selectedNodes.FirstOrDefault() as IBaseDirectoryTreeNode);
				if (element == null)
				{
					continue;
				}
				element.IsEnabled = menuItem.enabled;
				contextMenu.Items.Add(element);
			}
			CContextMenuPopupEventArgs popupEventArgs = new CContextMenuPopupEventArgs(contextMenu, TContextMenuPopupSource.LIST_VIEW_ITEM);
			m_applicationControlManager.onContextMenuPopup(this, popupEventArgs);
			e.Handled = popupEventArgs.cancelPopup || contextMenu.Items.Count == 0;
		}

		/// <summary>
		/// The entry of the kernel's entry type; a single selected directory gets the directory's
		/// entries. Null for the subdirectory's copy and paste, which no kernel call serves.
		/// </summary>
		private Control createContextMenuEntry(CTV4ContextMenuItem.TContextMenuEntryType a_type, IBaseDirectoryTreeNode a_directory)
		{
			CTV4ApplicationControlManager acm = m_applicationControlManager;
			switch (a_type)
			{
				case CTV4ContextMenuItem.TContextMenuEntryType.SeparatorMenu:
					return new Separator();
				case CTV4ContextMenuItem.TContextMenuEntryType.ZoomMenu:
					return createMenuItem("_Edit...", acm.editCurrentSelectedTreeNodes);
				case CTV4ContextMenuItem.TContextMenuEntryType.ZoomExecMenu:
					return createMenuItem("E_xecute", acm.editCurrentSelectedTreeNodes);
				case CTV4ContextMenuItem.TContextMenuEntryType.ReadMenu:
					return createMenuItem("_Read", () => acm.beginReadCurrentSelectedTreeNodes(null, null));
				case CTV4ContextMenuItem.TContextMenuEntryType.WriteMenu:
					return createMenuItem("_Write", () => acm.beginWriteCurrentSelectedTreeNodes(null, null));
				case CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultValueMenu:
					return createMenuItem("Set to _default", acm.setCurrentSelectedTreeNodesToDefault);
				case CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultMinimum:
					return createMenuItem("Set to m_inimum", acm.setCurrentSelectedTreeNodesToMin);
				case CTV4ContextMenuItem.TContextMenuEntryType.SetDefaultMaximum:
					return createMenuItem("Set to m_aximum", acm.setCurrentSelectedTreeNodesToMax);
				case CTV4ContextMenuItem.TContextMenuEntryType.ReadAllMenu:
					return createMenuItem("Read _all", () => acm.beginReadCompleteDevice(null, null));
				case CTV4ContextMenuItem.TContextMenuEntryType.WriteAllMenu:
					return createMenuItem("Write a_ll", () => acm.beginWriteCompleteDevice(null, null, false));
				case CTV4ContextMenuItem.TContextMenuEntryType.SaveEditMenu:
					return createMenuItem("_Save...", () => acm.saveFileAs(a_directory));
				case CTV4ContextMenuItem.TContextMenuEntryType.SaveEditAllMenu:
					return createMenuItem("Sa_ve all...", () => acm.saveFileAs(rootDirectory));
				case CTV4ContextMenuItem.TContextMenuEntryType.ReloadMemOpenMenu:
					return createMenuItem("Re_load defaults", acm.loadDefaults);
				default:
					return null;
			}
		}

		private static MenuItem createMenuItem(object a_header, Action a_action)
		{
			MenuItem menuItem = new MenuItem() { Header = a_header };
			menuItem.Click += (s, a) => a_action();
			return menuItem;
		}

		/// <summary>
		/// The module's menu entries of the current version: its menu, separators as separators,
		/// and button entries on its tool bar; each entry runs the kernel's
		/// executeMENUEntryFunction.
		/// </summary>
		private void showModuleMenu()
		{
			m_ctrlModuleMenuItem.Items.Clear();
			m_ctrlModuleToolBar.Items.Clear();
			foreach (CModuleMenuEntry entry in CModuleMenuEntry.createEntries(m_applicationControlManager.database.currentMenuTable))
			{
				int nIndex = entry.index;
				if (entry.isSeparator)
				{
					m_ctrlModuleMenuItem.Items.Add(new Separator());
				}
				else if (entry.isButton)
				{
					Button button = new Button() { Content = entry.name };
					button.Click += (s, a) => m_applicationControlManager.executeMENUEntryFunction(nIndex);
					m_ctrlModuleToolBar.Items.Add(button);
				}
				else
				{
					m_ctrlModuleMenuItem.Items.Add(createMenuItem(entry.name, () => m_applicationControlManager.executeMENUEntryFunction(nIndex)));
				}
			}
			m_ctrlModuleMenuItem.Visibility = m_ctrlModuleMenuItem.HasItems ? Visibility.Visible : Visibility.Collapsed;
			m_ctrlModuleToolBar.Visibility = m_ctrlModuleToolBar.HasItems ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Prints the directory: with /p at once on the chosen printer, else through the print
		/// dialog with its preview.
		/// </summary>
		internal static void print(IBaseDirectoryTreeNode a_directory, CTroProjectData a_projectData, CTV4BaseDatabase a_database, Window a_owner)
		{
			bool bPrintDirectly = CProgramm.commandLine.print && !CProgramm.commandLine.printWithDialog;
			CPrintDataObject printData = new CPrintDataObject(a_directory, a_projectData, a_database.applicationTitle, a_database.language, bPrintDirectly ? TPrintOptions.PRINT_DIRECTLY : TPrintOptions.DEFAULT);
			if (printData.PrintDirectly)
			{
				printData.Rebuild();
				printData.BuildPages();
				printData.PrintPages();
				return;
			}
			new CPrintSetup(printData) { Owner = a_owner }.ShowDialog();
		}

		/// <summary>
		/// The kernel calls from its logic thread; the window's work runs on the window's thread.
		/// </summary>
		private void invoke(Action a_action)
		{
			Dispatcher.Invoke(a_action);
		}

		private T invoke<T>(Func<T> a_function)
		{
			return Dispatcher.Invoke(a_function);
		}

		private IBaseDirectoryTreeNode rootDirectory
		{
			get { return m_applicationControlManager.database.currentTreeTable.rootNode as IBaseDirectoryTreeNode; }
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_applicationControlManager == null)
			{
				return;
			}
			if (m_applicationControlManager.isOnlineMode)
			{
				m_applicationControlManager.goOffline();
			}
			if (!m_applicationControlManager.appClosing() || !m_applicationControlManager.checkSaveRequired())
			{
				e.Cancel = true;
				return;
			}
			m_fireEventsTimer.Stop();
			m_applicationControlManager.Dispose();
		}

		private void m_ctrlNewMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.newFile();
		}

		private void m_ctrlOpenMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.loadFile();
		}

		private void m_ctrlSaveMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.saveFile(rootDirectory);
		}

		private void m_ctrlSaveAsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.saveFileAs(rootDirectory);
		}

		private void m_ctrlExportMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.exportFileDialog(rootDirectory);
		}

		private void m_ctrlPrintMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.printDirectory(rootDirectory);
		}

		private void m_ctrlExitMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void m_ctrlReadButton_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.beginReadCompleteDevice(null, null);
		}

		private void m_ctrlWriteButton_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.beginWriteCompleteDevice(null, null, false);
		}

		private void m_ctrlOnlineModeToolbarButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_applicationControlManager.isOnlineMode)
			{
				m_applicationControlManager.goOffline();
			}
			else
			{
				m_applicationControlManager.goOnline();
			}
		}

		private void m_ctrlConnectionMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.beginShowConnectionDialog(null, null);
		}

		private void m_ctrlResetLayoutMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_applicationControlManager.resetLayout();
		}
	}
}
