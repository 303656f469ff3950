using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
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
	/// items and runs the command line's jobs.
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
			// The layout goes back to each add-on window's own side.
			acm.resetLayoutEvent += (s, a) => invoke(() =>
			{
				foreach (KeyValuePair<DockableWindow, IAddOnWindow> window in m_addOnWindows)
				{
					m_ctrlDockSite.Dock(window.Key, toDock(window.Value.defaultDock));
				}
			});
			showCurrentDirectory();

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
