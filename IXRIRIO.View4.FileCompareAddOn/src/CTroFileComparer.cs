using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.FileCompareAddOn
{
	/// <summary>
	/// Compares the parameter values of .tro files, with the current file or with each other. The
	/// values of the compared files are shown in one list view column, and with hideEqualNodes the
	/// parameters whose values are all equal are hidden.
	/// </summary>
	internal class CTroFileComparer : IAddOnListViewColumn
	{
		private IBaseDatabase m_database;
		private List<string> m_fileNames = new List<string>();
		private List<Dictionary<int, string>> m_fileValues = new List<Dictionary<int, string>>();
		private bool m_bCompareEachOther;
		private List<ITV4TreeNode> m_hookedNodes = new List<ITV4TreeNode>();
		private const string INDEXER_NAME = "IXRIRIO.View4.FileCompareAddOn.CTroFileComparer";
		/// <summary>
		/// The list view column (a GridViewColumn), kept as an object so that the comparison
		/// itself needs no WPF.
		/// </summary>
		private object m_column;

		internal CTroFileComparer(IBaseDatabase a_database)
		{
			m_database = a_database;
		}

		public bool hideEqualNodes { get; set; }

		/// <summary>
		/// Leaves the text parameters (comments) out of the comparison.
		/// </summary>
		public bool ignoreComments { get; set; }

		/// <summary>
		/// Reads the files; with a_bCompareEachOther the files are compared with each other,
		/// otherwise each with the current values. A file that can't be read throws, and the
		/// earlier comparison stays.
		/// </summary>
		public void loadCompareFiles(IList<string> a_files, bool a_bCompareEachOther)
		{
			List<Dictionary<int, string>> fileValues = new List<Dictionary<int, string>>();
			foreach (string strFile in a_files)
			{
				CTroFile troFile = new CTroFile();
				troFile.readFromFile(strFile);
				Dictionary<int, string> values = new Dictionary<int, string>();
				for (int i = 0; i < troFile.parameterData.count; i++)
				{
					CTroParameter troParameter = troFile.parameterData.getAt(i);
					values[int.Parse(troParameter.troItem)] = troParameter.Value;
				}
				fileValues.Add(values);
			}
			clear();
			m_fileNames.AddRange(a_files.Select(file => Path.GetFileName(file)));
			m_fileValues = fileValues;
			m_bCompareEachOther = a_bCompareEachOther;

			foreach (IBaseTreeNode node in m_database.currentTreeTable.nodeList)
			{
				ITV4TreeNode tv4Node = node as ITV4TreeNode;
				if (tv4Node != null && node.treeItemType == TTreeItemTypes.Parameter)
				{
					tv4Node.isItemVisibleOverrideEvent += treeNode_isItemVisibleOverrideEvent;
					m_hookedNodes.Add(tv4Node);
				}
			}
			fireEvents();
		}

		/// <summary>
		/// Ends the comparison: the column is empty and every node is shown as before.
		/// </summary>
		public void clear()
		{
			foreach (ITV4TreeNode node in m_hookedNodes)
			{
				node.isItemVisibleOverrideEvent -= treeNode_isItemVisibleOverrideEvent;
			}
			bool bHadFiles = m_fileValues.Count > 0;
			m_hookedNodes.Clear();
			m_fileNames.Clear();
			m_fileValues = new List<Dictionary<int, string>>();
			if (bHadFiles)
			{
				fireEvents();
			}
		}

		/// <summary>
		/// True when the values compared for the parameter differ; a file without the parameter
		/// counts as a different value. A text parameter with ignoreComments is never different.
		/// </summary>
		internal bool isDifferent(IBaseParameter a_parameter)
		{
			if (ignoreComments && a_parameter is IBaseStringParameter)
			{
				return false;
			}
			List<string> values = m_fileValues.Select(values1 => values1.ContainsKey(a_parameter.id) ? values1[a_parameter.id] : null).ToList();
			if (!m_bCompareEachOther)
			{
				values.Add(a_parameter.Value);
			}
			return values.Distinct().Count() > 1;
		}

		private void treeNode_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
		{
			if (hideEqualNodes && e.result)
			{
				e.result = isDifferent((sender as IBaseTreeNode).treeItemParameter);
			}
		}

		private void fireEvents()
		{
			if (m_column != null)
			{
				updateColumn();
			}
			refreshColumnContentEvent?.Invoke(this, EventArgs.Empty);
			IApplicationRemoteControl applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
			if (applicationRemoteControl != null)
			{
				applicationRemoteControl.fireEvents(true);
			}
		}

		#region IAddOnListViewColumn

		public bool includeInExport
		{
			get { return m_fileValues.Count > 0; }
		}

		public string columnExportName
		{
			get { return string.Join(" | ", m_fileNames); }
		}

		/// <summary>
		/// The values of the compared files, in file order; "---" where a file lacks the parameter.
		/// </summary>
		public string getColumnExportValue(ITV4TreeNode a_treeNode)
		{
			if (a_treeNode.treeItemType != TTreeItemTypes.Parameter)
			{
				return "";
			}
			int nID = a_treeNode.treeItemParameter.id;
			return string.Join(" | ", m_fileValues.Select(values => values.ContainsKey(nID) ? values[nID] : "---"));
		}

		public object getColumnValue(ITV4TreeNode a_treeNode)
		{
			return getColumnExportValue(a_treeNode);
		}

		public string bindingIndexerName
		{
			get { return INDEXER_NAME; }
		}

		/// <summary>
		/// Beside the value column.
		/// </summary>
		public int insertIndex
		{
			get { return 2; }
		}

		public int order
		{
			get { return 0; }
		}

		/// <summary>
		/// The column of the compared values, made when the list first asks for it; its header
		/// names the compared files, and it has no width while nothing is compared.
		/// </summary>
		public object column
		{
			get
			{
				if (m_column == null)
				{
					m_column = createColumn();
					updateColumn();
				}
				return m_column;
			}
		}

		public event EventHandler refreshColumnContentEvent;

		private static object createColumn()
		{
			return new GridViewColumn() { DisplayMemberBinding = new Binding("addOnColumns[" + INDEXER_NAME + "]") };
		}

		private void updateColumn()
		{
			GridViewColumn gridViewColumn = (GridViewColumn)m_column;
			gridViewColumn.Header = columnExportName;
			gridViewColumn.Width = includeInExport ? double.NaN : 0;
		}

		#endregion
	}
}
