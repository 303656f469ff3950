/*
 * Runs a text search over the current tree table from a toolbar text box. Each text change calls
 * validateText, which scans the flat nodeList for any match; with no match it turns the box red
 * and disables the button. A real search starts from Enter, a button click or the Search command.
 * It walks the tree depth-first from the last hit and asks the host to open and select the new
 * hit. m_lastSearchTreeNode holds the position between searches. Changes to the text, language,
 * version, user level or directory clear it, so the next search starts again at the root.
 * setDatabase must run before any search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace IXRIRIO.SearchAddOn
{
	/// <summary>
	/// This is the toolbar TextBox to enter the search text.
	/// </summary>
	public class CSearchAddOnTextToolbarItem : IAddOnToolBarItem, System.ComponentModel.INotifyPropertyChanged
	{
        /// <summary>
        /// This is set by the add-on class and read on initialization, so it must be assigned
        /// before then.
        /// </summary>
        public CSearchAddOnButtonToolbarItem searchAddOnButton { get; set; }

        private CInfoTextBox m_ctrlTextBox;
		private IBaseDatabase m_database;
		private IApplicationRemoteControl m_applicationRemoteControl;
		/// <summary>
		/// Null means the next search starts from the root.
		/// </summary>
		private IBaseTreeNode m_lastSearchTreeNode = null;
		/// <summary>
		/// This is true only when validateText found at least one match for the current text.
		/// </summary>
		private bool m_bSearchTextValid = false;
		private IMessageBoxProvider m_MessageBoxProvider;
		private string m_strAppTitle;
		/// <summary>
		/// This is raised while doSearch drives the host's navigation.
		/// </summary>
		private bool m_bCurrentySearching = false;
		/// <summary>
		/// Cursor into nodeList, used only by getFastNextNode.
		/// </summary>
		private Int32 m_nGetFastNextNodeIndex;
		/// <summary>
		/// Extra text for each node id, supplied through the registered command; it is searched in
		/// addition to the node's own fields.
		/// </summary>
		private Dictionary<int, string> m_treeDict;

        #region Constructor.
		private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SearchAddOnLanguages.xml");

		public CSearchAddOnTextToolbarItem()
		{
			m_ctrlTextBox = new CInfoTextBox();

			m_ctrlTextBox.Name = "m_ctrlSearchInfoTextBox";
			m_ctrlTextBox.AcceptsReturn = false;
			m_ctrlTextBox.VerticalAlignment = VerticalAlignment.Center;
			m_ctrlTextBox.KeyDown += new System.Windows.Input.KeyEventHandler(m_ctrlTextBox_KeyDown);
			m_ctrlTextBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
			m_ctrlTextBox.Initialized += new EventHandler(m_ctrlTextBox_Initialized);
		}

		private void m_ctrlTextBox_Initialized(object sender, EventArgs e)
		{

			// Both bindings go on the main window, so the Search and Find commands work outside
			// the text box too.
			Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(NavigationCommands.Search, new ExecutedRoutedEventHandler(search), new CanExecuteRoutedEventHandler(canSearch)));
			Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, new ExecutedRoutedEventHandler(find), new CanExecuteRoutedEventHandler(canFind)));
			((Button)searchAddOnButton.toolBarItem).Click += new RoutedEventHandler(CSearchAddOnTextToolbarItem_Click);
            updateButtonState();
		}

		/// <summary>
		/// Find only moves focus to the text box.
		/// </summary>
		private void find(object sender, ExecutedRoutedEventArgs e)
		{
			m_ctrlTextBox.Focus();
		}

		private void canFind(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		void CSearchAddOnTextToolbarItem_Click(object sender, RoutedEventArgs e)
		{
            doSearch();
		}

		private void canSearch(object sender, CanExecuteRoutedEventArgs e)
		{
			updateButtonState();
            // The command is available exactly when the button is enabled.
            e.CanExecute = ((Button)searchAddOnButton.toolBarItem).IsEnabled;
		}

		private void updateButtonState()
		{
			bool bButtonEnabled = false;

			// Empty text always disables the button, whatever the last validation returned.
			if (m_ctrlTextBox.Text.Length > 0)
				bButtonEnabled = m_bSearchTextValid;

            ((Button)searchAddOnButton.toolBarItem).IsEnabled = bButtonEnabled;
		}

		private void m_ctrlTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
            if (e.Key == System.Windows.Input.Key.Return)
            {
				// Enter is ignored while the button is disabled, which matches the command and
				// click paths.
				if (((Button)searchAddOnButton.toolBarItem).IsEnabled)
					doSearch();
            }
		}

		void search(object sender, ExecutedRoutedEventArgs e)
		{
            doSearch();
		}

		void doSearch()
		{
			// This blocks re-entry while navigation is in progress.
			if (m_bCurrentySearching)
				return;

			// If there was an earlier hit, this search continues past it.
			bool    bFinished = (m_lastSearchTreeNode != null);
			m_lastSearchTreeNode = searchInternal(m_lastSearchTreeNode, getNextNodeInOrder);

			if (m_lastSearchTreeNode == null)
			{

				// After the last hit, the search reports that nothing more was found; the position
				// is now null, so the next search wraps to the root.
				if (bFinished)
				{
					m_MessageBoxProvider.Show(m_rm.getString("strNothingMoreFound"), m_strAppTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
				}
				else
				{
					// Nothing was found even from the root, so validation runs again and marks the
					// text invalid.
					validateText(false);
				}
				return;
			}

			// The flag stops the directory-changed handler from clearing the hit that is just
			// being shown.
			m_bCurrentySearching = true;

			m_applicationRemoteControl.openDirectory((IBaseDirectoryTreeNode)(ITV4DirectoryTreeNode)m_lastSearchTreeNode.parentDirectoryTreeNode);
			m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
			m_applicationRemoteControl.currentSelectedTreeNodes.Add(m_lastSearchTreeNode);
			m_applicationRemoteControl.ensureVisibilityOfTreeNode(m_lastSearchTreeNode);
			m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");

			m_bCurrentySearching = false;
		}

		delegate IXRIRIO.CoreObjects.IBaseTreeNode getNextTreeNodeDelegate(IBaseTreeNode a_node);

		/// <summary>
		/// The result is the first node after the start node that passes isTextInTreeNode, or null
		/// when the walk runs out. A null start means the root. The root itself is never tested,
		/// because the step function runs before the first test.
		/// </summary>
		IXRIRIO.CoreObjects.IBaseTreeNode searchInternal(IXRIRIO.CoreObjects.IBaseTreeNode a_searchTreeNode, getNextTreeNodeDelegate a_getNextTreeNode)
		{

			if (a_searchTreeNode == null)
				a_searchTreeNode = m_database.currentTreeTable.rootNode;

			do
			{

				a_searchTreeNode = a_getNextTreeNode(a_searchTreeNode);
			}
			while (a_searchTreeNode != null && isTextInTreeNode(a_searchTreeNode) == false);

			return a_searchTreeNode;
		}

		/// <summary>
		/// Depth-first pre-order step: first child, otherwise next sibling, otherwise climb and try
		/// the parent's next sibling. Example: root R has children A and C, and A has child B. From
		/// A this returns B; from B it climbs to A and returns C; from C it climbs to R and returns
		/// null.
		/// </summary>
		private IXRIRIO.CoreObjects.IBaseTreeNode getNextNodeInOrder(IBaseTreeNode a_TreeNode)
		{

			if (a_TreeNode.childNodes.Count > 0)
				return a_TreeNode.childNodes[0];

			do
			{

				int nIdx = a_TreeNode.parentTreeNode.childNodes.IndexOf(a_TreeNode);
				nIdx++;
				if (nIdx < a_TreeNode.parentTreeNode.childNodes.Count)
					return a_TreeNode.parentTreeNode.childNodes[nIdx];

				a_TreeNode = a_TreeNode.parentTreeNode;
			}
			while (a_TreeNode != m_database.currentTreeTable.rootNode);
			return null;
		}

        /// <summary>
        /// validateText sets the index to 0 and searchInternal passes the root, so the first call
        /// returns nodeList[1]. Later calls step through the list until the index reaches Count,
        /// then return null.
        /// </summary>
        private IXRIRIO.CoreObjects.IBaseTreeNode getFastNextNode(IBaseTreeNode a_TreeNode)
		{
            
			m_nGetFastNextNodeIndex++;
			if (a_TreeNode == null)
				m_nGetFastNextNodeIndex = 0;

            if (m_nGetFastNextNodeIndex >= m_database.currentTreeTable.nodeList.Count)
				return null;

            return m_database.currentTreeTable.nodeList[m_nGetFastNextNodeIndex];
		}


		/// <summary>
		/// Matching is a case-insensitive substring test against the current text box content.
		/// </summary>
		bool isTextInTreeNode(IXRIRIO.CoreObjects.IBaseTreeNode a_treeNode)
		{

			if (a_treeNode == null)
				return false;

			// Invisible nodes, separators, and nodes in directories whose type is not searchable
			// never match.
			if (a_treeNode.isItemVisible == false)
				return false;

			if (a_treeNode.treeItemType == TTreeItemTypes.Separator)
				return false;

			if (a_treeNode.parentDirectoryTreeNode != null && ((ITV4DirectoryTreeNode)a_treeNode.parentDirectoryTreeNode).directoryType.isSearchable == false)
				return false;

			if (a_treeNode.treeItemType == TTreeItemTypes.Parameter)
			{

				// Parameter nodes match on name, short name or comment.
				bool bReturnValue = a_treeNode.treeItemParameter.name.ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
				bReturnValue |= a_treeNode.treeItemParameter.shortName.ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
				bReturnValue |= a_treeNode.treeItemParameter.comment.ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());

				if (m_treeDict != null && m_treeDict.ContainsKey(a_treeNode.id))
				{
					bReturnValue |= m_treeDict[a_treeNode.id].ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
				}

				return bReturnValue;
			}

			// All other nodes match on the directory item's name.
			bool    bReturn = a_treeNode.treeItemDirectory.name.ToLower().Contains(m_ctrlTextBox.Text.ToLower());
			if (m_treeDict != null && m_treeDict.ContainsKey(a_treeNode.id))
			{
				bReturn |= m_treeDict[a_treeNode.id].ToLowerInvariant().Contains(m_ctrlTextBox.Text.ToLowerInvariant());
			}
			return bReturn;
		}

		private void textBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any edit restarts the search at the root.
			m_lastSearchTreeNode = null;
			validateText(true);
		}

		private void validateText(bool a_bBeep)
		{

			m_bSearchTextValid = false;
			Brush newBgBrush = SystemColors.WindowBrush;

			if (m_ctrlTextBox.Text.Length > 0)
			{
				// This step is only a quick check over the flat node list to see whether any match
				// exists at all; it does not move the search position.
				m_nGetFastNextNodeIndex = 0;
				IBaseTreeNode errortreeNode = searchInternal(null, getFastNextNode);
				if (errortreeNode == null)
				{
					newBgBrush = System.Windows.Media.Brushes.Red;
					// The position is cleared, so the next search starts from the root.
					m_lastSearchTreeNode = null;
				}
				else
				{
					m_bSearchTextValid = true;
				}
			}

			m_ctrlTextBox.Background = newBgBrush;
			// This makes WPF query canSearch again, so the Search command's state follows the new
			// validity.
			CommandManager.InvalidateRequerySuggested();
			updateButtonState();
		}

		#region Interface IAddOnToolBarItem.

		public string toolBarName
		{
			get
			{
				return "m_ctrlSearchToolBar";
			}
		}

		public string toolBarTitle
		{
			get
			{
                return m_rm.getString("strToolBarTitle");
			}
		}

		public string nextName
		{
			get
			{
				return null;
			}
		}

		public int nextOffset
		{
			get
			{
				return 0;
			}
		}

        public int order
        {
            get
            {
                return 100;
            }
        }


		public System.Object toolBarItem
		{
			get
			{
				return m_ctrlTextBox;
			}
		}


		#endregion
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

		internal void setDatabase(IBaseDatabase p_database)
		{
			m_database = p_database;
			m_database.userLevelChangedEvent += new EventHandler(m_database_userLevelChangedEvent);
            // The remote control, message box provider and title are looked up by key in the
            // database's additional values.
            m_applicationRemoteControl = (IApplicationRemoteControl)(m_database.getAdditionalValue("ApplicationRemoteControl"));
			m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);
			m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
			m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
			// This runs the language handler once to translate the box at startup; it also clears
			// the text.
			m_database_languageChangedEvent(null, EventArgs.Empty);

			m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);
			m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += new EventHandler(m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent);
			m_MessageBoxProvider = (IMessageBoxProvider)(m_database.getAdditionalValue("MessageBoxProvider"));
			m_strAppTitle = (string)(m_database.getAdditionalValue("ApplicationTitle"));

			// Other add-ons can pass a node-id-to-text dictionary through this command; the most
			// recent one replaces the previous one.
			m_applicationRemoteControl.registerCommand("SearchAddOn.RegisterSearchDict", new Action<Dictionary<int, string>>((Dictionary<int, string> dict) => { m_treeDict = dict; }));
		}

		private void m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
		{
			// The tree has been rebuilt, so the current text is checked again against the new
			// nodes.
			validateText(false);
		}

		private void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
		{
			validateText(false);
		}

		void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
		{

			// A directory change made by the user resets the search, but a change caused by
			// doSearch does not.
			if (m_bCurrentySearching == false)
				m_lastSearchTreeNode = null;
		}

		private void m_database_languageChangedEvent(object sender, EventArgs e)
		{

			m_lastSearchTreeNode = null;
			// Clearing the text raises TextChanged, which validates the empty text, resets the
			// background and disables the button.
			m_ctrlTextBox.Text = "";

			m_rm.setLanguage(m_database.language);
			m_rm.translateControl(m_ctrlTextBox);
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("toolBarTitle"));
		}

		private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
		{
			m_lastSearchTreeNode = null;
			// As with a language change, clearing the text also resets validation and the button
			// state.
			m_ctrlTextBox.Text = "";
		}

		private void m_database_userLevelChangedEvent(object sender, EventArgs e)
		{
			m_lastSearchTreeNode = null;
			m_ctrlTextBox.Text = "";
		}
	}
}
