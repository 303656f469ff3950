using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using System.ComponentModel;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// Reprsäsentiert einen Serverknoten.
	/// </summary>
	public abstract class CBaseTreeTable : CFunctionEnabled, IBaseTreeTable
	{
		#region Constructors
		/// <summary>
		/// Erstellt ein TreeTable-Objekt
		/// </summary>
		/// <param name="a_database">Referenz auf das DB-Objekt</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseTreeTable(CBaseDatabase a_database)
		{
			m_database = a_database;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Baumknotenliste
		/// </summary>
		protected CListDict<IBaseTreeNode> m_treeNodeList = new CListDict<IBaseTreeNode>();
		/// <summary>
		/// Baumknoten-ID/Wert Wörterbuch
		/// </summary>
		protected Dictionary<int, IBaseTreeNode> m_treeNodeDictionary;
		/// <summary>
		/// Der Root-Node der Baumes
		/// </summary>
		protected IBaseDirectoryTreeNode m_rootNode;
		/// <summary>
		/// Eine Schnellsuchtabelle zur Ermittlung eines Parameterknotens anhand des Parameters
		/// </summary>
		private Dictionary<int, List<IBaseTreeNode>> m_parameterLookupDictionary;
		#endregion

		#region Properties

		/// <summary>
		/// Der Name der Tabelle.
		/// </summary>
		public abstract string name
		{
			get;
		}

		/// <summary>
		/// Das Baumknoten-ID/Wert Wörterbuch.
		/// </summary>
		public Dictionary<int, IBaseTreeNode> nodeDictionary
		{
			get
			{
				return m_treeNodeDictionary;
			}
		}

		/// <summary>
		/// Die Knotenliste des Baums
		/// </summary>
		public IRemoveSetList<IBaseTreeNode> nodeList
		{
			get
			{
				return m_treeNodeList;
			}
		}

		/// <summary>
		/// Der Root-Node der Baumes
		/// </summary>
		public IBaseDirectoryTreeNode rootNode
		{
			get
			{
				return m_rootNode;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Setzt den aktuellen Default-Wert an alle Parameter und Checkt anschliessend mit checkValid.
		/// </summary>
		/// <param name="a_bForce">Falls "True" dann wird das Parameter auf Standard gesetzt ansonsten anhand Linkedfeature mit null initialisiert.</param>
		public void loadDefaults(bool a_bForce)
		{
			// Defaults can depend on other parameters, so they are loaded again and again until a
			// pass changes nothing. The 16th pass exists only to throw when 16 full passes have
			// still not settled.
			for (int i = 0; i <= 16; i++)
			{
				if (i == 16)
					throw new Exception("Das Laden der Defaultwerte hat keinen stabilen Zustand ergeben.");

				bool bLoad = false;
				foreach (IBaseTreeNode treeNode in m_treeNodeList)
				{
					if (treeNode.treeItemType == TTreeItemTypes.Parameter)
					{
						// In the first forced pass, parameters with a non-constant default are
						// skipped but still count as changed. This forces at least one more pass,
						// in which their defaults are computed from values that have already been
						// reset.
						if (a_bForce && i == 0 && !treeNode.treeItemParameter.isDefaultValueConst)
						{
							bLoad = true;
							continue;
						}
						bLoad |= treeNode.treeItemParameter.loadDefault(a_bForce, false);
					}
				}
				if (!bLoad)
					break;
			}

			// Rights are only reloaded on a forced load, after the values have settled. The item's
			// flags are loaded before the node's flags.
			if (a_bForce)
			{
				foreach (IBaseTreeNode treeNode in m_treeNodeList)
				{
					switch (treeNode.treeItemType)
					{
						case TTreeItemTypes.Parameter:
							treeNode.treeItemParameter.loadDefaultFlags();
							break;
						case TTreeItemTypes.Directory:
							treeNode.treeItemDirectory.loadDefaultFlags();
							break;
						case TTreeItemTypes.Separator:
							treeNode.treeItemSeparator.loadDefaultFlags();
							break;
						default:
							throw new Exception("Unbekannte Treenode");
					}
					// Hier werden die Flags der Baumknoten gesetzt
					treeNode.loadDefaultFlags();
				}
				foreach (IBaseTreeNode treeNode in m_treeNodeList)
				{
					if (treeNode.treeItemType == TTreeItemTypes.Parameter)
						treeNode.treeItemParameter.loadDefaultFlags();
				}
				reassignAllValues();
			}

			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				if (treeNode.treeItemType == TTreeItemTypes.Parameter)
					treeNode.treeItemParameter.checkValid();
			}
			// Parameters are checked one by one first, then checked together across the current
			// main table.
			m_database.currentMainTable.globalValidate();

			// Only a forced load counts as a clean state. A load that is not forced keeps the
			// existing modified marks.
			if(a_bForce)
				clearModified();
		}

		/// <summary>
		/// Liefert true, wenn mind. ein Parameter modifiziert worden ist.
		/// </summary>
		/// <returns></returns>
		public virtual bool isModified()
		{
			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				if (treeNode.treeItemType == TTreeItemTypes.Parameter && treeNode.treeItemParameter.modifiedFlag)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Cleared für alle Parameter die "modified" Markierung
		/// </summary>
		public virtual void clearModified()
		{
			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				if (treeNode.treeItemType == TTreeItemTypes.Parameter && treeNode.treeItemParameter.modifiedFlag)
				{
					treeNode.treeItemParameter.modifiedFlag = false;
				}
			}
		}

		/// <summary>
		/// Setzt die Default Rechte 
		/// </summary>
		internal void loadDefaultFlags()
		{
			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				switch (treeNode.treeItemType)
				{
					case TTreeItemTypes.Parameter:
						treeNode.treeItemParameter.loadDefaultFlags();
						break;
					case TTreeItemTypes.Directory:
						treeNode.treeItemDirectory.loadDefaultFlags();
						break;
					case TTreeItemTypes.Separator:
						treeNode.treeItemSeparator.loadDefaultFlags();
						break;
					default:
						throw new Exception("Unbekannte Treenode");
				}
				// Hier werden die Flags der Baumknoten gesetzt
				treeNode.loadDefaultFlags();
			}
			// Parameter flags are loaded a second time once every node's flags are set, presumably
			// so that parameters whose rights depend on other nodes see the final state.
			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				if (treeNode.treeItemType == TTreeItemTypes.Parameter)
					treeNode.treeItemParameter.loadDefaultFlags();
			}
			// Writes every value back onto itself so that the setter runs again under the new
			// rights.
			reassignAllValues();
		}

		/// <summary>
		/// Setzt alle Eingegebenen Werte neu
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void reassignAllValues()
		{
			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				if (treeNode.treeItemType == TTreeItemTypes.Parameter)
					treeNode.treeItemParameter.Value = treeNode.treeItemParameter.Value;
			}
		}

		/// <summary>
		/// Erstellt die Parameter-Schnellsuchtablle
		/// </summary>
		/// <param name="a_parameterTable">Parametertabelle</param>
		public void rebuildParameterLookupDictionary(IBaseParameterTable a_parameterTable)
		{
			// A parameter can appear in more than one tree node, so each id maps to a list. The
			// table's parameter count is only a capacity hint.
			m_parameterLookupDictionary = new Dictionary<int, List<IBaseTreeNode>>(a_parameterTable.parameters.Count);
			foreach (IBaseTreeNode treeNode in m_treeNodeList)
			{
				if (treeNode.treeItemType == TTreeItemTypes.Parameter)
				{
					IBaseParameter param = treeNode.treeItemParameter;
					if (!m_parameterLookupDictionary.ContainsKey(param.id))
						m_parameterLookupDictionary.Add(param.id, new List<IBaseTreeNode>(1));
					m_parameterLookupDictionary[param.id].Add(treeNode);
				}
			}
		}
		
		/// <summary>
		///  Liefert eine Aufzählung der Baum-Knoten für den angegebenen Parameter zurück.
		/// </summary>
		/// <param name="a_parameter">Der Parameter für den die Baumknoten geliefert werden</param>
		/// <returns>Die Liste der Baumknoten die den Paramter beinhalten</returns>
		public IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter)
		{
			// Returns null, not an empty list, for a parameter that no node holds. This throws if
			// called before rebuildParameterLookupDictionary.
			if (m_parameterLookupDictionary.ContainsKey(a_parameter.id))
				return m_parameterLookupDictionary[a_parameter.id];
			return null;
		}		

		/// <summary>
		/// Determines the TID/Baumknoten-ID of the Element following the element specified by the argument a_node.
		/// </summary>
		/// <param name="a_node">The TreeNodeId of the element for which the following TypeId/TreeNodeId should be retrieved</param>
		/// <returns>The TypeId of the following element</returns>
		public int getNextIDOfNode(IBaseTreeNode a_node)
		{
			// The index comes from this table's list, but the bound and the result come from the
			// database's current tree table, so the two must be the same list. If the node is the
			// last one or not found, the result is -1.
			int index = m_treeNodeList.IndexOf(a_node);
			if (index >= 0 && index < m_database.currentTreeTable.nodeList.Count - 1)
				return m_database.currentTreeTable.nodeList[index + 1].id;
			return -1;
		}

		/// <summary>
		/// Determines the list of the Parameters dependent on the previously changed Parameter specified by the argument a_strSourceCol.
		/// </summary>
		/// <param name="a_strSourceCol">Column name of the Parameter which was previously changed</param>
		/// <param name="a_nTID">Type ID of the Parameter which was previously changed</param>
		/// <param name="a_resolveFlags">Flags that inddicate the scope to use when resolving dependent parameters</param>
		/// <returns>The dependent parameter list</returns>
		public virtual IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, int a_nTID, TDependencyResolveFlags a_resolveFlags)
		{
			return getDependentParametersInternal(a_strSourceCol, a_nTID, a_resolveFlags);
		}
		#endregion
	}
}
