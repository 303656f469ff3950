/*
 * Exposes the IOs of emulator servers, reached over IP endpoints, as virtual parameters in the
 * application's tree, and answers the application's read, write and online-read requests for those
 * parameters. Each added connection becomes a virtual directory whose child parameters map through
 * m_parametersCommDict to a CDeviceCommunication. Reads take values from output IOs and writes set
 * input IOs, both matched by name and unit. setDatabase must run first to hook the remote-control
 * events, then startAddOn loads connections. The connection tree is saved as XML to a chosen file,
 * to a per-module default file when the main window closes, and as base64 inside the application's
 * own save file.
 */
namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
	using IXRIRIO.CoreObjects;
	using IXRIRIO.GARNOTEC;
	using IXRIRIO.TV4Interfaces;
	using IXRIRIO.EmulatorIOCommunication;
	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Threading;
	using System.Windows.Input;
	using IXRIRIO.PureBaseTools;
	using IXRIRIO.CommonWPFControls;
	using IXRIRIO.TurboDataSet;
	using Microsoft.Win32;
	
	/// <summary>
	/// This addon is able to connect to multiple servers and export the server IOs as parameters.
	/// 
	/// IOs must have different names to be usable.
	/// </summary>
    public partial class CEmulatorIOCommunicationAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
		static private readonly Guid GUID = new Guid("D3851227-9EED-402C-A9FD-F9EB9740865C");
		/// <summary>
		/// Directory nodes created for connections, shown in m_ctrlListBox through the DataContext
		/// binding; removeConnection, clear and updateInternalData keep it in step with
		/// m_parametersCommDict.
		/// </summary>
		public ObservableCollection<ITV4DirectoryTreeNode> createdDirectoryTreeNodes { get; private set; }
		
		
		/// <summary>
		/// Maps each virtual parameter this window created to its server connection. Several
		/// parameters share one connection, and connections rebuilt from a file are shared by every
		/// parameter with the same communicationItem string, so disposal checks whether a
		/// connection is still referenced.
		/// </summary>
		private Dictionary<IBaseParameter, CDeviceCommunication> m_parametersCommDict = new Dictionary<IBaseParameter, CDeviceCommunication>();
		private DispatcherTimer m_onlineTimer = new DispatcherTimer();
		/// <summary>
		/// Parameters claimed by the last online-read request; the timer is started only after this
		/// is assigned, so a tick never sees it null.
		/// </summary>
		private IBaseParameter[] m_onlineParameters;

		private IBaseDatabase m_database;
		private IApplicationRemoteControl m_applicationRemoteControl;

		/// <summary>
		/// Start ID handed to every created virtual parameter; stays 0 unless otherSettings
		/// supplies "ParameterStartID".
		/// </summary>
		private int m_nParameterStartID;
		

		
		public CEmulatorIOCommunicationAddOnWindow()
		{
			this.InitializeComponent();
			
			// The folder images go on the shared directory type singleton, so every directory node
			// of this type uses these resources.
			CEmulatorIOCommunicationDirectoryType.singelton.closedFolderImage = this.FindResource("closedIOFolderImage") as ImageSource;
			CEmulatorIOCommunicationDirectoryType.singelton.openFolderImage = this.FindResource("openIOFolderImage") as ImageSource;





			createdDirectoryTreeNodes = new ObservableCollection<ITV4DirectoryTreeNode>();
			// The window binds to itself so the XAML can reach createdDirectoryTreeNodes.
			DataContext = this;
		}
		
		
		
		public Guid guid
		{
			get
			{
				return GUID;
			}
		}
		

		
		public TDockSituations defaultDock
		{
			get
			{
				return TDockSituations.WindowDocking;
			}
		}
		

		
		public TDockSituations allowedDocking
		{
			get
			{
				return TDockSituations.All;
			}
		}
		

	
		public Guid mergeWithWindow
		{
			get
			{
				return Guid.Empty;
			}
		}
		

		
		public int order
		{
			get
			{
				return 3000;
			}
		}
		

		
		public object frameworkElement
		{
			get
			{
				return this;
			}
		}
		

		
		public String windowTitle
		{
			get
			{
				return "EmulatorIOCommunication";
			}
		}
		

		
		public event EventHandler visiblityRequestedEvent;
		
		public event PropertyChangedEventHandler PropertyChanged;

		
		public TSize requestedSize
		{
			get
			{
				return new TSize(300.0, 300.0);
			}
		}
		

		/// <summary>
		/// Must be called before startAddOn and before any button is used, because nearly every
		/// other method uses m_database or m_applicationRemoteControl. The cast fails if the
		/// database's "ApplicationRemoteControl" value is not an IApplicationRemoteControl, and a
		/// null value fails when the events are subscribed.
		/// </summary>
		internal void setDatabase(IBaseDatabase a_database)
		{
			m_database = a_database;
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            
			m_applicationRemoteControl.readParametersEvent += m_applicationRemoteControl_readParametersEvent;
			m_applicationRemoteControl.readOnlineParametersEvent += m_applicationRemoteControl_readOnlineParametersEvent;
			m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;
			m_applicationRemoteControl.writeParametersEvent += m_applicationRemoteControl_writeParametersEvent;

			m_onlineTimer.Tick += m_onlineTimer_Tick;
			m_onlineTimer.Interval = TimeSpan.FromSeconds(1.0);
			// The timer stays off here; only m_applicationRemoteControl_readOnlineParametersEvent
			// starts it.
			m_onlineTimer.IsEnabled = false;


			// Registered as a remote command, so loadFromFile may be reached off the UI thread,
			// which is why it marshals itself.
			m_applicationRemoteControl.registerCommand("EmulatorIOCommunication.loadFromFile", new Action<String>(loadFromFile));
			m_applicationRemoteControl.startLoadingFileEvent += m_applicationRemoteControl_startLoadingFileEvent;
			m_applicationRemoteControl.saveFileEvent += m_applicationRemoteControl_saveFileEvent;
		}
		
		/// <summary>
		/// Must be assigned before startAddOn, which calls TryGetValue on it.
		/// </summary>
		internal Dictionary<String, String> otherSettings { get; set; }
		
		private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
		{
			// Leaving online mode stops the polling; entering it does not start polling, which
			// waits for an online-read request.
			if (!m_applicationRemoteControl.isOnlineMode)
			{
				m_onlineTimer.Stop();
			}
			
			enableDisableButtons();
		}
		

		private void m_onlineTimer_Tick(object sender, EventArgs e)
		{
			readParameters(m_onlineParameters);
		}
		
		private void m_applicationRemoteControl_writeParametersEvent(object sender, CParameterCommunicationEventArgs a_args)
		{
			// Claims only the parameters this window mapped and removes them from the shared
			// collection, leaving the other parameters in it.
			var myParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();
			foreach (var parameter in myParameters)
			{
				a_args.communicationParameters.Remove(parameter);
			}
			writeParameters(myParameters);
		}
		
		private void m_applicationRemoteControl_readParametersEvent(object sender, CParameterCommunicationEventArgs a_args)
		{
			var myParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();
			foreach (var parameter in myParameters)
			{
				a_args.communicationParameters.Remove(parameter);
			}
			readParameters(myParameters);
		}
		
		private void m_applicationRemoteControl_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs a_args)
		{
			// Replaces any earlier online set; each tick re-reads exactly these parameters once a
			// second until online mode ends.
			m_onlineParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();
			foreach (var p in m_onlineParameters)
			{
				a_args.communicationParameters.Remove(p);
			}
			m_onlineTimer.Start();
		}

		

		/// <summary>
		/// Clears old errors, then calls sendReceive once per distinct connection. If that throws,
		/// every parameter of that connection gets the exception message, and the copy step skips
		/// parameters that carry an error.
		/// </summary>
		private void readParameters(IEnumerable<IBaseParameter> a_myParameters)
		{
			foreach (IBaseParameter bb in a_myParameters)
			{
				((ITV4Parameter)bb).errorMessage = null;
			}
			
			DateTime time = DateTime.Now;
			
			foreach (var devComm in a_myParameters.GroupBy(parameter => m_parametersCommDict[parameter]).Select(gprs => gprs.Key))
			{
				try
				{
					devComm.sendReceive(0, false, null);
				}
				catch (Exception ex)
				{
					foreach (var parameter in a_myParameters.Where(p => m_parametersCommDict[p] == devComm))
					{
						((ITV4Parameter)parameter).errorMessage = ex.Message;
						((ITV4Parameter)parameter).lastDeviceTime = time;
					}
				}
			}
			
			foreach (ITV4Parameter parameter in a_myParameters)
			{
				// Values come only from output IOs (isInput false) whose unit and name equal the
				// parameter's; a parameter with no such IO keeps its old value and gets no error.
				var io = m_parametersCommDict[parameter].IOs.FirstOrDefault(a => !a.isInput && a.unit == parameter.unit && a.name == parameter.name);
				if (io != null && parameter.errorMessage == null)
				{
					// The "r" round-trip format with invariant culture keeps the full double
					// precision and a '.' decimal separator whatever the user's locale.
					String strValue = io.Value.ToString("r", CultureInfo.InvariantCulture);
					parameter.setValueAndParameterSource(strValue, TParameterDataSource.Device);
					parameter.lastDeviceTime = time;
				}
			}
		}
		
		/// <summary>
		/// Works in two passes: the first connects any disconnected connection and copies each
		/// parameter's doubleValue into its matching input IO, grouping those IOs per connection;
		/// the second sends each group with a single sendReceive call passing true.
		/// </summary>
		private void writeParameters(IEnumerable<IBaseParameter> a_myParameters)
		{
			DateTime time = DateTime.Now;
			var dict = new Dictionary<CDeviceCommunication, List<IIOInfo>>();
			foreach (ITV4Parameter parameter in a_myParameters)
			{
				var devComm = m_parametersCommDict[parameter];
				// A connection that cannot be reached marks only this parameter with the error and
				// skips it, so other parameters of the same connection still try the connect step.
				if (!devComm.isConnected)
				{
					try
					{
						devComm.sendReceive(0, false, null);
					}
					catch (Exception ex)
					{
						parameter.errorMessage = ex.Message;
						parameter.lastDeviceTime = time;
						continue;
					}
				}

				// Writes go only to input IOs, the opposite side from readParameters; a parameter
				// without a matching input IO is neither changed nor given an error.
				var io = devComm.IOs.FirstOrDefault(a => a.isInput && a.unit == parameter.unit && a.name == parameter.name);
				if (io != null)
				{
					io.Value = parameter.doubleValue;
					parameter.errorMessage = null;
					parameter.parameterSource = TParameterDataSource.Device;
					parameter.lastDeviceTime = time;
					if (!dict.ContainsKey(devComm))
					{
						dict.Add(devComm, new List<IIOInfo>());
					}
					dict[devComm].Add(io);
				}
			}
			
			foreach (var devComm in a_myParameters.GroupBy(parameter => m_parametersCommDict[parameter]).Select(gprs => gprs.Key))
			{
				try
				{
					// Connections that ended up with no IOs to send, because all their parameters
					// failed or had no matching input, are skipped.
					if (!dict.ContainsKey(devComm))
					{
						continue;
					}
					devComm.sendReceive(0, true, dict[devComm]);
				}
				catch (Exception ex)
				{
					// A failed send marks every parameter of the connection with the error,
					// including those already marked as written in the first pass.
					foreach (ITV4Parameter parameter in a_myParameters.Where(p => m_parametersCommDict[p] == devComm))
					{
						parameter.errorMessage = ex.Message;
						parameter.lastDeviceTime = time;
					}
				}
			}
		}
		


		private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e)
		{
            try
            {
                // Exceptions from parsing the address, connecting or building the tree are shown
                // in a dialog rather than escaping the click handler.
                addConnection(m_ctrlConnectionTextBox.Text);
            }
            catch (Exception ex)
            {
                CHandledExceptionDlg.show(ex);
            }
		}
		
		private void addConnection(String a_strServerAddress)
		{
			var devComm = createDeviceConnection(a_strServerAddress);
			
            //Parameter initial von Gerät holen, falls möglich.
			devComm.sendReceive(0, true, null);
			

			ITV4DirectoryTreeNode dirNode = null;
			
			dirNode = m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode, CEmulatorIOCommunicationDirectoryType.singelton);
			(dirNode.treeItemDirectory as ITV4Directory).currentLanguageName = devComm.serverTitle;

			// IOs are grouped by name, so an input and an output with the same name become one
			// parameter. For a name with one input and one output the flags are
			// MessWertArchivNichtLoeschen, BenutzerSchreibschutz and Versteckt; an output alone
			// also gets ProgrammSchreibschutz.
			foreach (var ioGroup in devComm.IOs.OrderBy(io => io.name).GroupBy(io => io.name))
			{
				// More than two IOs with one name throws, leaving this connection's directory and
				// parameters created so far in place.
				if (ioGroup.Count() > 2)
				{
					throw new NotSupportedException("Mehrfache Benamung der IOs");
				}
				bool bInput = ioGroup.Any(x => x.isInput);
				bool bOutput = ioGroup.Any(x => !x.isInput);
				TTreeItemFlags flags = TTreeItemFlags.MessWertArchivNichtLoeschen;
				if (bInput)
				{
					flags |= TTreeItemFlags.BenutzerSchreibschutz;
				}
				if (bOutput)
				{
					flags |= TTreeItemFlags.Versteckt;
				}
				if (bOutput && !bInput)
				{
					flags |= TTreeItemFlags.ProgrammSchreibschutz;
				}
				var io = ioGroup.First();
				var outputIO = ioGroup.FirstOrDefault(x => !x.isInput);
				
				// Builds a printf-style format from the IO's decimal places; 3 decimal places
				// gives "%0.3lf".
				String strFormatString = "%0." + io.decimalPlaces.ToString() + "lf";
				// The server address is stored as the parameter's communication item, which is how
				// updateInternalData later rebuilds the connection for this parameter.
				ITV4TreeNode vparaNode = m_applicationRemoteControl.createVirtualValueParameter(io.name, dirNode,
            	                                                          flags, "", "", strFormatString, io.unit,
            	                                                          io.min, io.max, io.min, a_strServerAddress, m_nParameterStartID);
				
				// Only names that have an output IO get a starting value; input-only parameters
				// start without one.
				if (outputIO != null)
				{
					vparaNode.treeItemParameter.errorMessage = null;
					((ITV4Parameter)vparaNode.treeItemParameter).setValueAndParameterSource(outputIO.Value.ToString("r", CultureInfo.InvariantCulture), TParameterDataSource.Device);
					((ITV4Parameter)vparaNode.treeItemParameter).lastDeviceTime = DateTime.Now;
				}
				
				m_parametersCommDict.Add(vparaNode.treeItemParameter, devComm);
			}

			createdDirectoryTreeNodes.Add(dirNode);
			// Tree events are fired only after all parameters exist and are mapped.
			m_applicationRemoteControl.fireEvents(true);
			m_applicationRemoteControl.openDirectory(dirNode);
			m_ctrlListBox.SelectedItem = dirNode;
		}
		
		private CDeviceCommunication createDeviceConnection(String a_strServerAddress)
		{
			// Splits at the first colon: the text before it is parsed as an IP address and the
			// rest as the port. An address without a colon makes IndexOf return -1 and Substring
			// throw; a bad address or port makes the Parse calls throw.
			var strIP = a_strServerAddress.Substring(0, a_strServerAddress.IndexOf(":"));
			var strPort = a_strServerAddress.Substring(a_strServerAddress.IndexOf(":") + 1);
			
			return new CDeviceCommunication(new IPEndPoint(IPAddress.Parse(strIP), int.Parse(strPort)), new CWPFInvokeWrapper(this), 1000, true);
		}

		private void listBoxItem_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			m_applicationRemoteControl.openDirectory(((ListBoxItem)sender).Content as ITV4DirectoryTreeNode);
		}
		

		private void m_ctrlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			enableDisableButtons();
		}
		
		private void enableDisableButtons()
		{
			// All editing buttons are disabled in online mode, and Remove also needs a selected
			// connection.
			m_ctrlRemoveButton.IsEnabled = m_ctrlListBox.SelectedItem != null && !m_applicationRemoteControl.isOnlineMode;
			m_ctrlAddButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
			m_ctrlNewButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
			m_ctrlOpenButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
			m_ctrlSaveAsButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
		}
		
		private void m_ctrlRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlListBox.SelectedItem == null)
            {
                return;
            }

			// Switches the view to the root directory before the selected directory is deleted.
			m_applicationRemoteControl.openDirectory(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);
            removeConnection(m_ctrlListBox.SelectedItem as ITV4DirectoryTreeNode);
		}
		
		private void removeConnection(ITV4DirectoryTreeNode a_TV4DirectoryTreeNode)
		{
			CDeviceCommunication devComm = null;
			
			// Each child's parameter is removed from the map; devComm ends as the connection of
			// the last child, and it is disposed only when no remaining parameter still refers to
			// it.
			foreach (var tnNode in a_TV4DirectoryTreeNode.childNodes)
			{
				devComm = m_parametersCommDict[tnNode.treeItemParameter];
				m_parametersCommDict.Remove(tnNode.treeItemParameter);
			}
			
			if (devComm != null && !m_parametersCommDict.ContainsValue(devComm))
			{
				devComm.Dispose();
			}
			
			m_applicationRemoteControl.deleteVirtualTreeNode(a_TV4DirectoryTreeNode);
			
			createdDirectoryTreeNodes.Remove(a_TV4DirectoryTreeNode);
			// Passes false to fireEvents, while addConnection passes true after creating nodes.
			m_applicationRemoteControl.fireEvents(false);
		}
		

		internal void startAddOn()
		{
			string strParameterStartID;
			otherSettings.TryGetValue("ParameterStartID", out strParameterStartID);
			if (!String.IsNullOrEmpty(strParameterStartID))
			{
				m_nParameterStartID = int.Parse(strParameterStartID);
			}
			

			bool parametersLoadedFromCmdLine = false;
			
			// An argument starting, in any letter case, with "/loademulatoriocommunication:" loads
			// the file named after it; the prefix has 29 characters, hence Substring(29). Several
			// such arguments load in turn, and any of them suppresses the default file.
			foreach (String commandLineArgs in System.Environment.GetCommandLineArgs())
			{
				if (commandLineArgs.ToLowerInvariant().StartsWith("/loademulatoriocommunication:"))
				{
					loadFromFile(commandLineArgs.Substring(29));
					parametersLoadedFromCmdLine = true;
				}
			}
			
			if (!parametersLoadedFromCmdLine)
			{
				loadDefaultConnections();
			}
			
			// Hooks the main window so the current connections are saved to the default file when
			// the application closes.
			Application.Current.MainWindow.Closing += MainWindow_Closing;
		}
		
		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// A closing already cancelled by an earlier handler does not save.
			if (e.Cancel)
			{
				return;
			}
			saveDefaultConnections();
		}

		private void saveDefaultConnections()
		{
			String strFileName = Path.Combine(getUserFolderPath(), getDefaultFileName());
			saveToFile(strFileName);
		}
		
		private void saveToFile(String a_strFilename)
		{
			var dataset = new CTurboDataSet();
			// Only the virtual directories of this addon's directory type go into the dataset.
			m_applicationRemoteControl.saveVirtualTreeToDataset(dataset, CEmulatorIOCommunicationDirectoryType.singelton);
			try
			{
				dataset.saveXml(a_strFilename);
			}
			catch (Exception ex)
			{
				CHandledExceptionDlg.show(ex);
			}
		}

		private void loadDefaultConnections()
		{
			String strFileName = Path.Combine(getUserFolderPath(), getDefaultFileName());
			loadFromFile(strFileName);
		}
		
		/// <summary>
		/// Marshals itself onto the UI thread when called from another thread. A missing file is
		/// ignored without an error, which lets loadDefaultConnections run on first start.
		/// </summary>
		private void loadFromFile(String a_strFilename)
		{
			var wrapper = new CWPFInvokeWrapper(this);
			if (wrapper.isInvokeRequired)
			{
				wrapper.invoke(new Action<String>(loadFromFile), a_strFilename);
				return;
			}

			if (File.Exists(a_strFilename))
			{
				try
				{
					var dataSet = new CTurboDataSet();
					dataSet.readXml(a_strFilename);
					m_applicationRemoteControl.loadVirtualTreeFromDataset(dataSet, CEmulatorIOCommunicationDirectoryType.singelton);
					// After the tree is loaded, the connection map is rebuilt from it, since the
					// loaded parameters carry only their server address.
					updateInternalData();
					m_applicationRemoteControl.fireEvents();
				}
				catch (Exception ex)
				{
					CHandledExceptionDlg.show(ex);
				}
			}
		}

		/// <summary>
		/// Disposes each distinct existing connection once, then rebuilds the map from every folder
		/// node of this directory type. Parameters with the same communication item share one new
		/// connection, even across directories; no connection is contacted here.
		/// </summary>
		private void updateInternalData()
		{
			createdDirectoryTreeNodes.Clear();
			foreach (var oldComm in m_parametersCommDict.Values.Distinct().ToArray())
			{
				oldComm.Dispose();
			}
			m_parametersCommDict.Clear();

			var connections = new Dictionary<String, CDeviceCommunication>();
			foreach (ITV4DirectoryTreeNode node in m_database.currentTreeTable.nodeList.Where(n => n.treeItemType == TTreeItemTypes.Ordner && ((ITV4DirectoryTreeNode)n).directoryType == CEmulatorIOCommunicationDirectoryType.singelton))
			{
				createdDirectoryTreeNodes.Add(node);
				foreach (var childNode in node.childNodes)
				{
					if (!connections.ContainsKey(childNode.treeItemParameter.communicationItem))
					{
						connections.Add(childNode.treeItemParameter.communicationItem, createDeviceConnection(childNode.treeItemParameter.communicationItem));
					}
					m_parametersCommDict.Add(childNode.treeItemParameter, connections[childNode.treeItemParameter.communicationItem]);
				}
			}
		}
		
		private String getDefaultFileName()
		{
			// For module name "M" at version 4 this gives "M_v4_EmulatorIOTree._EmulatorIOTree",
			// so each module version has its own default file.
			return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_EmulatorIOTree._EmulatorIOTree";
		}
		
		private String getUserFolderPath()
		{
			return m_applicationRemoteControl.localModuleFilesPath;
		}

		private void m_ctrlNewButton_Click(object sender, RoutedEventArgs e)
		{
			clear();
		}

		private void clear()
		{
			// removeConnection removes the first entry from createdDirectoryTreeNodes, so the loop
			// ends when the collection is empty.
			while (createdDirectoryTreeNodes.Count > 0)
			{
				removeConnection(createdDirectoryTreeNodes[0]);
			}
		}

		private void m_ctrlOpenButton_Click(object sender, RoutedEventArgs e)
		{
			var ofd = new OpenFileDialog();
			ofd.Filter = "_EmulatorIOTree|*._EmulatorIOTree";
			if (ofd.ShowDialog() == true)
			{
				// Existing connections are removed before loading, so the file replaces the
				// current tree.
				clear();
				loadFromFile(ofd.FileName);
			}
		}

		private void m_ctrlSaveAsButton_Click(object sender, RoutedEventArgs e)
		{
			var sfd = new SaveFileDialog();
			sfd.Filter = "_EmulatorIOTree|*._EmulatorIOTree";
			if (sfd.ShowDialog() == true)
			{
				saveToFile(sfd.FileName);
			}
		}
		
		private void m_applicationRemoteControl_saveFileEvent(object sender, CFileOperationEventArgs a_args)
		{
			if (a_args.cancel)
			{
				return;
			}

			var dataSet = new CTurboDataSet();
			m_applicationRemoteControl.saveVirtualTreeToDataset(dataSet, CEmulatorIOCommunicationDirectoryType.singelton);
			var memStream = new MemoryStream();
			dataSet.saveXml(memStream);
			
			// The XML is embedded as base64 in a one-row table named "EmulatorIOCommunication",
			// keyed by the text "saveVirtualTreeToDataset" in its "Value" column;
			// m_applicationRemoteControl_startLoadingFileEvent reads it back with the same table,
			// key and column names.
			String base64String = Convert.ToBase64String(memStream.ToArray(), Base64FormattingOptions.InsertLineBreaks);

			var table = new CTurboDataTable("EmulatorIOCommunication");
			table.addColumn("Value");
			table.addColumn("Name");
			table.addRow("saveVirtualTreeToDataset", base64String);

			a_args.troFile.dataSet.addTable(table);
		}
		
		private void m_applicationRemoteControl_startLoadingFileEvent(object sender, CFileOperationEventArgs a_args)
		{
			if (a_args.cancel)
			{
				return;
			}
			
			var table = a_args.troFile.dataSet.getTable("EmulatorIOCommunication");
			// Files without the addon's table leave the current connections untouched.
			if (table == null)
			{
				return;
			}

			var indexRow = table.findRowIndex("Value", "saveVirtualTreeToDataset");
			// The data is read from the "Name" column of the row whose "Value" column holds the
			// key, as saveFileEvent stored it.
			var memStream = new MemoryStream(Convert.FromBase64String(table.getItem("Name", indexRow)));
			var dataSet = new CTurboDataSet();
			dataSet.readXml(memStream);
			
			m_applicationRemoteControl.loadVirtualTreeFromDataset(dataSet, CEmulatorIOCommunicationDirectoryType.singelton);

			updateInternalData();
			m_applicationRemoteControl.fireEvents();
		}
    }
}
