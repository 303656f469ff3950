/*
 * Keeps a table tree as a flat, ordered list of CTreeNode rows in TREENodes and derives the
 * parent/child links from that list. loadFrom reads a dataset table in one of two formats. In the
 * nested format, "-->" and "<--" marker rows open and close a node's children; the older format
 * has explicit ID, Parent ID, Next ID and optional SortID columns. Either way the table is
 * consumed from the dataset. rebuildTree then sorts the list, links each node to its parent, sets
 * rootNode and rejects malformed trees; it must run after a load or list change and before saveTo,
 * which walks from rootNode and writes the nested format. The database's saveWithHex flag is set
 * when a loaded ID starts with "0x" and decides how item IDs are written back.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace IXRIRIO.TroDatabase
{
	public class CTreeTable : CTroDBObject, ITroTable
	{
		/// <summary>
		/// Set only by the old-format loader when a 4.2-or-newer table has a LOCKED column instead
		/// of EDIT; invertEditColumn consumes it once.
		/// </summary>
		private bool requiresEditColumnInvert { get; set; }
		/// <summary>
		/// True when an old-format table carried a SortID column; passed to TREENodes.sort and
		/// cleared by rebuildSortOrder after it rewrites the next IDs.
		/// </summary>
		private bool m_bUseOldSortIDs;

		/// <summary>
		/// Names of columns that are neither known, IncludeIn nor VER_ columns; saveTo writes them
		/// back last, in this order, filled from each node's otherColumns.
		/// </summary>
		public List<string> otherColumnNames { get; } = new List<string>();
		/// <summary>
		/// Columns whose name starts with "IncludeIn"; each node keeps one parsed bool per such
		/// column in includeColumns.
		/// </summary>
		public List<string> includeColumnNames { get; } = new List<string>();
		public List<int> versionIncludeIDs { get { return m_versionIncludeIDs; } }
		/// <summary>
		/// Numbers parsed from "VER_" column names, e.g. "VER_12" gives 12; saveTo rebuilds the
		/// names as "VER_" plus the number.
		/// </summary>
		private List<int> m_versionIncludeIDs = new List<int>();
        public CTreeNodeCollection TREENodes { get; set; } = new CTreeNodeCollection();
        /// <summary>
        /// Defaults to "_TREE"; loadFrom only accepts table names with this prefix and then takes
        /// the name of the table it read.
        /// </summary>
        public string name { get; set; } = "_TREE";
		/// <summary>
		/// Columns the loaders handle themselves and so never put into otherColumnNames; IncludeIn
		/// and VER_ columns are recognised by prefix instead.
		/// </summary>
		private readonly string[] KNOWN_COLUMNS = { "ID", "Tree ID", "Parent ID", "Item ID", "From Table", "VISIBLE", "LOCKED", "WRITE", "READ", "SortID", "Next ID", "HelpID", "Help", "DeviceHelp", "EDIT", "CommentD", "AddressValue" };

		/// <summary>
		/// Creates a tree holding only a _DIRECTORY root with ID 0 and parent ID -1, which is the
		/// shape rebuildTree demands of a root.
		/// </summary>
		public CTreeTable(CVersionTable a_parent)
		{
			parent = a_parent;
			rootNode = new CTreeNode(this) { id = 0, parentID = -1, itemID = 0, nextID = -1, source = CTreeNode.SOURCE._DIRECTORY };
			TREENodes.Add(rootNode);
			rebuildTree();
		}

		/// <summary>
		/// When a_bCreateRoot is false, TREENodes stays empty and rootNode unset, so loadFrom and
		/// rebuildTree must follow before the tree can be saved or walked.
		/// </summary>
		public CTreeTable(CVersionTable a_parent, bool a_bCreateRoot, bool a_bRecreateSortOnSave)
		{
			parent = a_parent;
			if (a_bCreateRoot)
			{
				rootNode = new CTreeNode(this) { id = 0, parentID = -1, itemID = 0, nextID = -1 };
				TREENodes.Add(rootNode);
				rebuildTree();
			}
		}

        public CTreeTable(CVersionTable a_parent, CTreeTable a_TableToCopy)
        {
            parent = a_parent;
            copyFrom(a_TableToCopy);
            rebuildTree();
        }

        /// <summary>
        /// Replaces the name, the column lists and the node entries with those of a_TableToCopy,
        /// then rebuilds the links; the lists are cleared first so repeated copies do not
        /// accumulate.
        /// </summary>
        public void copyFrom(CTreeTable a_TableToCopy)
        {
            name = a_TableToCopy.name;
            m_versionIncludeIDs.Clear();
            otherColumnNames.Clear();
            includeColumnNames.Clear();
            m_versionIncludeIDs.AddRange(a_TableToCopy.m_versionIncludeIDs);
            otherColumnNames.AddRange(a_TableToCopy.otherColumnNames);
            includeColumnNames.AddRange(a_TableToCopy.includeColumnNames);
            TREENodes.Clear();
            foreach (CTreeNode node in a_TableToCopy.TREENodes)
            {
                TREENodes.Add(node);
            }
            rebuildTree();
        }

        /// <summary>
        /// Compares by reference to skip the node itself, so it returns false only when a different
        /// node in TREENodes already has the same id; a node not yet in the list is checked the
        /// same way.
        /// </summary>
        public bool isIDUnique(CTreeNode a_node)
		{
			foreach (CTreeNode node in TREENodes)
			{
				if ((node.id == a_node.id) && (node != a_node)) return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds rootNode and every node's parentNode and childNodes from the flat list; the
		/// constructors, copyFrom, deleteNodeWithChilds and rebuildSortOrder rely on it. Sorting
		/// first fixes the order in which children are appended to childNodes.
		/// </summary>
		public void rebuildTree()
		{
			rootNode = null;
			TREENodes.sort(false, m_bUseOldSortIDs);

			// Hashtable.Add throws on a key already present, so two nodes sharing an id make the
			// rebuild fail here.
			Hashtable nodeIDsHashtable = new Hashtable();
			foreach (CTreeNode node in TREENodes)
			{
				nodeIDsHashtable.Add(node.id, node);
				// Child lists are emptied before any link is made, so stale links from an earlier
				// rebuild or from deleted nodes do not survive.
				node.childNodes.Clear();
			}

			for (int i = 0; i < TREENodes.Count; i++)
			{
				CTreeNode node = TREENodes[i];
				// A parentID of -1 marks a root; if several rows have it, the last one in sorted
				// order wins and the nodes under the others are later reported as not integrated.
				if (node.parentID == -1)
				{
					rootNode = node;
					if (rootNode.source != CTreeNode.SOURCE._DIRECTORY) throw new System.Exception("Tabelle " + name + ": Eine Wurzel muss ein Verweis auf _DIRECTORY sein.");
				}
				else
				{
					CTreeNode parentNode = (CTreeNode)nodeIDsHashtable[node.parentID];
					if (parentNode == null) throw new System.Exception("Tabelle " + name + ":Fehler in Baumstruktur, Knoten ID " + node.parentID.ToString() + " kann nicht gefunden werden. Verwiesen von ID " + node.id.ToString());
					if (parentNode.source == CTreeNode.SOURCE._SEPARATOR) throw new System.Exception("Tabelle " + name + ":Fehler in Baumstruktur, Knoten ID " + node.parentID.ToString() + " ist kein _DIRECTORY oder _PARAMETER Knoten. Verwiesen von ID " + node.id.ToString());
					// A _SEPARATOR parent may have no children at all, and below a _PARAMETER node
					// a _DIRECTORY or _SEPARATOR child is rejected.
					if (parentNode.source == CTreeNode.SOURCE._PARAMETER)
					{
						if ((node.source == CTreeNode.SOURCE._DIRECTORY) || (node.source == CTreeNode.SOURCE._SEPARATOR))
						{
							throw new System.Exception("Tabelle " + name + ":Fehler in Baumstruktur, Knoten ID " + node.id.ToString() + " ist kein _PARAMETER Knoten, obwohl sein Parent (ID " + node.parentID.ToString() + ") ein _PARAMETER ist.");
						}
					}
					node.parentNode = parentNode;
					parentNode.childNodes.Add(node);
				}
			}

			if (rootNode == null) throw new System.Exception("Tabelle " + name + ": Es existiert keine Wurzel der Baumstruktur.");
			rootNode.parentNode = null;

			// Collects every node reachable from the root; any node left out, for instance one in
			// a parent cycle that never reaches the root, is listed in a single exception with one
			// line per node.
			Hashtable checkTable = new Hashtable();
			insertInCheckTable(rootNode, checkTable);

			string result = "";
			foreach (CTreeNode node in TREENodes)
			{
				if (!checkTable.ContainsKey(node.GetHashCode()))
				{
					result += "Knoten ID " + node.id.ToString() + " ist nicht in den Baum integriert\r\n";
				}
			}

			if (result != "") throw new System.Exception(result);
		}

		/// <summary>
		/// Visits the children before the node itself; for the check only matters that each
		/// reachable node is added once.
		/// </summary>
		private void insertInCheckTable(CTreeNode a_Node, Hashtable a_checkTable)
		{
			foreach (CTreeNode node in a_Node.childNodes)
			{
				insertInCheckTable(node, a_checkTable);
			}
			a_checkTable.Add(a_Node.GetHashCode(), a_Node);
		}

		override public string ToString() { return name; }

		/// <summary>
		/// Reaches the owning database through the version table that owns this tree.
		/// </summary>
		override public CTroDatabase database { get { return parent.parent; } }

		public CVersionTable parent { get; set; }
		public CTreeNode rootNode { get; internal set; }

		/// <summary>
		/// Only rewrites nextID links around a node meant for position a_nIndex; it does not add
		/// the node to TREENodes. For [A, B, C] and index 1, A.nextID becomes X.id and the node
		/// returned by X.getLastChildNode() gets nextID B.id. At index 0 no predecessor is touched,
		/// and at or past the end that node gets -1.
		/// </summary>
		public void insertNodeAt(int a_nIndex, CTreeNode a_NodeToInsert)
		{
			CTreeNode prevNode = null;
			if (a_nIndex > 0)
			{
				prevNode = TREENodes[a_nIndex - 1];
				prevNode.nextID = a_NodeToInsert.id;
			}

			if (a_nIndex < TREENodes.Count)
			{
				CTreeNode node = TREENodes[a_nIndex];
				// If the node is already at that index, the successor link is left as it is.
				if (node != a_NodeToInsert)
				{
					CTreeNode nextNode = a_NodeToInsert.getLastChildNode();
					nextNode.nextID = node.id;
				}
			}
			else
			{
				CTreeNode nextNode = a_NodeToInsert.getLastChildNode();
				nextNode.nextID = -1;
			}
		}

		/// <summary>
		/// Only rewrites nextID links and leaves the node in TREENodes; nothing happens for the
		/// first node (index 0) or for a node not in the list (index -1).
		/// </summary>
		public void removeNode(CTreeNode a_NodeToRemove)
		{
			int index = TREENodes.IndexOf(a_NodeToRemove);
			if (index > 0)
			{
				// Despite the name this is the node being removed; the links skip past the node
				// its getLastChildNode returns. For [R, A, A1, B] with A1 returned, index is 1,
				// nextIndex is 3 and R.nextID becomes B.id.
				CTreeNode prevNode = TREENodes[index];
				prevNode = prevNode.getLastChildNode();
				int nextIndex = TREENodes.IndexOf(prevNode) + 1;
				if (nextIndex < TREENodes.Count)
				{
					TREENodes[index - 1].nextID = TREENodes[nextIndex].id;
				}
				else
				{
					TREENodes[index - 1].nextID = -1;
				}
			}
		}

		/// <summary>
		/// Removes a node and its whole subtree, then rebuilds so links and order match the
		/// shortened list.
		/// </summary>
		public void deleteNodeWithChilds(CTreeNode a_NodeToDelete)
		{
			deleteNodeWithChildsInternal(a_NodeToDelete);
			rebuildTree();
		}

		/// <summary>
		/// Depth first, children from last to first; each recursive call removes the child from its
		/// parent's childNodes, which is what lets the while loop end. The node needs a parent:
		/// rebuildTree sets the root's parentNode to null, so passing the root ends in a
		/// NullReferenceException.
		/// </summary>
		private void deleteNodeWithChildsInternal(CTreeNode a_NodeToDelete)
		{
			while (a_NodeToDelete.childNodes.Count > 0)
			{
				deleteNodeWithChildsInternal(a_NodeToDelete.childNodes[a_NodeToDelete.childNodes.Count - 1]);
			}
			a_NodeToDelete.parentNode.childNodes.Remove(a_NodeToDelete);
			// removeNode looks up the node's index, so it has to run before the node is taken out
			// of TREENodes.
			removeNode(a_NodeToDelete);
			TREENodes.Remove(a_NodeToDelete);
		}

		/// <summary>
		/// Drops the old SortID ordering: the tree is first rebuilt with the flag still set, then
		/// the next IDs are rewritten to follow that tree in pre-order.
		/// </summary>
		public void rebuildSortOrder()
		{
			if (m_bUseOldSortIDs)
			{
				// old SortID optimization was used, so calculate all Next IDs, because they are invalid
				rebuildTree();
				List<CTreeNode> nodeList = new List<CTreeNode>(TREENodes.Count);
				getLinearisedTreeInPreOrder(rootNode, nodeList);
				// Chains each node to the following one in pre-order, e.g. R, A, A1, B gives R to
				// A, A to A1, A1 to B and B to -1; the list holds at least the root, since
				// rebuildTree throws when there is none.
				for (int i = 1; i < nodeList.Count; i++)
				{
					nodeList[i - 1].nextID = nodeList[i].id;
				}
				nodeList[nodeList.Count - 1].nextID = -1;
				// Cleared so the final rebuildTree below, and later ones, call TREENodes.sort
				// without the old SortID mode.
				m_bUseOldSortIDs = false;
			}
			// this recalculates the SortIDs
			rebuildTree();
		}

		/// <summary>
		/// Appends a_Node and then each child subtree recursively, in childNodes order.
		/// </summary>
		public void getLinearisedTreeInPreOrder(CTreeNode a_Node, List<CTreeNode> a_nodeList)
		{
			a_nodeList.Add(a_Node);
			foreach (CTreeNode node in a_Node.childNodes)
			{
				getLinearisedTreeInPreOrder(node, a_nodeList);
			}
		}

		/// <summary>
		/// Reads the named table from a_DataSet into TREENodes, choosing the format by the presence
		/// of a Tree ID column. It does not call rebuildTree, so links and rootNode stay stale
		/// until the caller does.
		/// </summary>
		public void loadFrom(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
		{
			if (!a_strTableName.StartsWith("_TREE")) throw new System.Exception("Tabelle " + a_strTableName + ": TREE Tabellen müssen mit _TREE beginnen !");

			TREENodes.Clear();

			IXRIRIO.TurboDataSet.CTurboDataTable table = a_DataSet.getTable(a_strTableName);
			// A missing table leaves an empty node list and keeps the previous name.
			if (table == null) return;
			name = a_strTableName;

			// An empty table is removed from the dataset and yields no nodes.
			if (table.getRowCount() == 0)
			{
				a_DataSet.removeTable(table.name);
				return;
			}

			// Reset before loading; only the old-format loader can set it again, when a SortID
			// column is present.
			m_bUseOldSortIDs = false;
			if (table.containsColumn("Tree ID"))
			{
				loadNewFormatTree(a_DataSet, a_LanguageTable, a_strTableName, table);
			}
			else
			{
				loadOldFormatTree(a_DataSet, a_LanguageTable, a_strTableName, table);
			}
		}

		/// <summary>
		/// Columns that the nested format derives from row order (Parent ID, Next ID, SortID) or
		/// replaces (LOCKED) are rejected outright.
		/// </summary>
		private void loadNewFormatTree(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName, IXRIRIO.TurboDataSet.CTurboDataTable a_table)
		{
			if (!a_table.containsColumn("Tree ID")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte Tree ID haben.");
			if (a_table.containsColumn("Parent ID")) throw new System.Exception(a_strTableName + " Tabelle darf keine Spalte Parent ID haben.");
			if (a_table.containsColumn("Next ID")) throw new System.Exception(a_strTableName + " Tabelle darf keine Spalte Next ID haben.");
			if (a_table.containsColumn("SortID")) throw new System.Exception(a_strTableName + " Tabelle darf keine Spalte SortID haben.");
			if (a_table.containsColumn("LOCKED")) throw new System.Exception(a_strTableName + " Tabelle darf keine Spalte LOCKED haben.");
			if (!a_table.containsColumn("Item ID")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte Item ID haben.");
			if (!a_table.containsColumn("From Table")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte From Table haben.");
			if (!a_table.containsColumn("VISIBLE")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte VISIBLE haben.");
			if (!a_table.containsColumn("READ")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte READ haben.");
			if (!a_table.containsColumn("WRITE")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte WRITE haben.");
			if (!a_table.containsColumn("EDIT")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte EDIT haben.");

			for (int i = 0; i < a_table.getColumnCount(); i++)
			{
				string columnName = a_table.getColumnName(i);
				bool columnKnown = KNOWN_COLUMNS.Contains(columnName);
				if (columnName.StartsWith("IncludeIn"))
				{
					columnKnown = true;
					includeColumnNames.Add(columnName);
				}
				if (columnName.StartsWith("VER_"))
				{
					columnKnown = true;
					// int.Parse throws on a non-numeric suffix; this happens outside the try
					// below, so the error is not prefixed with the table name.
					m_versionIncludeIDs.Add(int.Parse(columnName.Substring(4)));
				}

				if (!columnKnown) otherColumnNames.Add(columnName);
			}

			try
			{
				// Holds the ids of the open parent nodes; "-->" pushes the id of the row just
				// read, "<--" pops it, and each data row takes the top as its parent.
				Stack<int> stack = new Stack<int>();

				CTreeNode nodeBefore = null;
				for (int i = 0; i < a_table.getRowCount(); i++)
				{
					string itemID = a_table.getItem("Tree ID", i);
					if (itemID == "-->")
					{
						// A "-->" before any data row has no nodeBefore and fails; the error is
						// wrapped with the table name below.
						stack.Push(nodeBefore.id);
					}
					else if (itemID == "<--")
					{
						stack.Pop();
					}
					else
					{
						CTreeNode cNode = new CTreeNode(this);
						cNode.otherColumns.Capacity = otherColumnNames.Count;

						// A "0x" prefix is read as hex and sets the database's saveWithHex flag;
						// the uint result is cast to int, so values above int.MaxValue become
						// negative.
						if (itemID.StartsWith("0x"))
						{
							parent.parent.saveWithHex = true;
							cNode.id = (int)System.Convert.ToUInt32(itemID, 16);
						}
						else
						{
							cNode.id = (int)uint.Parse(itemID);
						}

						// Each data row becomes the successor of the previous data row regardless
						// of depth, so the nextID chain follows the file's pre-order; the last row
						// keeps the nextID the node constructor gave it.
						if (nodeBefore != null) nodeBefore.nextID = cNode.id;
						nodeBefore = cNode;

						// Rows outside any "-->" block keep the parentID the node constructor
						// gives them.
						if (stack.Count > 0)
						{
							cNode.parentID = stack.Peek();
						}

						try
						{
							string[] row = a_table.getRow(i);
							for (int j = 0; j < row.Length; j++)
							{
								switch (a_table.getColumnName(j))
								{
									case "Tree ID":
										// continue here moves on to the next column of the row,
										// not just out of the switch.
										continue;
									case "CommentD":
										continue;
									case "Item ID":
										if (row[j].StartsWith("0x"))
										{
											parent.parent.saveWithHex = true;
											cNode.itemID = (int)System.Convert.ToUInt32(row[j], 16);
										}
										else
										{
											cNode.itemID = (int)uint.Parse(row[j]);
										}
										continue;
									case "From Table":
										cNode.setSource(row[j]);
										continue;
									case "VISIBLE":
										cNode.visible = new CTreeNodePermission(row[j], a_LanguageTable);
										continue;
									case "EDIT":
										cNode.edit = new CTreeNodePermission(row[j], a_LanguageTable);
										continue;
									case "WRITE":
										cNode.write = new CTreeNodePermission(row[j], a_LanguageTable);
										continue;
									case "READ":
										cNode.read = new CTreeNodePermission(row[j], a_LanguageTable);
										continue;
									case "Help":
										cNode.Help = new CLinkedString(row[j], a_LanguageTable, IXRIRIO.TroDatabase.lstring.Source.TreeHelp, false);
										continue;
									case "AddressValue":
										cNode.addressValue = row[j];
										continue;
									case "DeviceHelp":
										cNode.DeviceHelp = new CLinkedString(row[j], a_LanguageTable, IXRIRIO.TroDatabase.lstring.Source.TreeDeviceHelp, false);
										continue;
								}
								// Columns not matched above are sorted by name prefix: IncludeIn
								// values must parse as bool, empty VER_ values count as true, and
								// everything else goes to otherColumns in column order.
								if (a_table.getColumnName(j).StartsWith("IncludeIn"))
								{
									cNode.includeColumns.Add(bool.Parse(row[j]));
								}
								else if (a_table.getColumnName(j).StartsWith("VER_"))
								{
									if (string.IsNullOrEmpty(row[j]))
									{
										cNode.versionIncludeColumns.Add(true);
									}
									else
									{
										cNode.versionIncludeColumns.Add(bool.Parse(row[j]));
									}
								}
								else
								{
									cNode.otherColumns.Add(row[j]);
								}
							}

						}
						catch (System.Exception e)
						{
							// Wraps any per-row error with the node id, so a bad cell reports
							// which row it came from.
							throw new System.Exception("Zeile ID " + cNode.id.ToString() + ": " + e.Message);
						}

						// Separators get default permissions whatever the file said for READ,
						// WRITE and EDIT.
						if (cNode.source == CTreeNode.SOURCE._SEPARATOR)
						{
							cNode.read = new CTreeNodePermission(parent.parent);
							cNode.write = new CTreeNodePermission(parent.parent);
							cNode.edit = new CTreeNodePermission(parent.parent);
						}

						TREENodes.Add(cNode);
					}
				}
				// Every "-->" must be closed by a "<--"; a surplus "<--" already failed at Pop on
				// an empty stack.
				if (stack.Count != 0) throw new System.Exception(a_strTableName + " Tabelle hat keine ausgeglichene Verwendung von --> und <--");

				// Only on success is the source table removed from the dataset; any exception
				// above leaves it in place.
				a_DataSet.removeTable(name);
			}
			catch (System.Exception e)
			{
				throw new System.Exception("Tabelle " + name + "," + e.Message);
			}
		}


		/// <summary>
		/// Reads a table with explicit ID and Parent ID columns; links and root are resolved later
		/// by rebuildTree.
		/// </summary>
		private void loadOldFormatTree(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName, IXRIRIO.TurboDataSet.CTurboDataTable a_table)
		{

			// some checks
			if (!a_table.containsColumn("ID")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte ID haben.");
			if (!a_table.containsColumn("Parent ID")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte Parent ID haben.");
			if (!a_table.containsColumn("Item ID")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte Item ID haben.");
			if (!a_table.containsColumn("From Table")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte From Table haben.");
			if (!a_table.containsColumn("VISIBLE")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte VISIBLE haben.");

			requiresEditColumnInvert = false;
			// From version 4.2 exactly one of LOCKED or EDIT must be present, and a LOCKED column
			// is read into edit and flagged for inversion. Before 4.2 only LOCKED is allowed, and
			// it is stored as a CIntRange in locked.
			if (parent.parent._STATIC.isVersion42OrNewer)
			{
				if (a_table.containsColumn("LOCKED") && a_table.containsColumn("EDIT")) throw new System.Exception(a_strTableName + " Tabelle darf keine Spalte EDIT und LOCKED haben.");
				if (!a_table.containsColumn("LOCKED") && !a_table.containsColumn("EDIT")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte EDIT oder LOCKED haben (würde dann als EDIT gespeichert).");
				if (a_table.containsColumn("LOCKED"))
				{
					requiresEditColumnInvert = true;
				}
			}
			else
			{
				if (!a_table.containsColumn("LOCKED")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte LOCKED haben.");
				if (a_table.containsColumn("EDIT")) throw new System.Exception(a_strTableName + " Tabelle darf keine Spalte EDIT haben.");
			}
			if (!a_table.containsColumn("WRITE")) throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte WRITE haben.");

			// The column's presence alone switches the sort to the old SortIDs until
			// rebuildSortOrder clears the flag.
			if (a_table.containsColumn("SortID")) m_bUseOldSortIDs = true;

			for (int i = 0; i < a_table.getColumnCount(); i++)
			{
				string columnName = a_table.getColumnName(i);
				bool columnKnown = false;
				foreach (string knownColumns in KNOWN_COLUMNS)
				{
					if (knownColumns == columnName)
					{
						columnKnown = true;
						break;
					}
				}

				if (columnName.StartsWith("IncludeIn"))
				{
					columnKnown = true;
					includeColumnNames.Add(columnName);
				}
				if (columnName.StartsWith("VER_"))
				{
					columnKnown = true;
					m_versionIncludeIDs.Add(int.Parse(columnName.Substring(4)));
				}

				if (!columnKnown) otherColumnNames.Add(columnName);
			}

			try
			{
				for (int i = 0; i < a_table.getRowCount(); i++)
				{
					CTreeNode cNode = new CTreeNode(this);
					cNode.otherColumns.Capacity = otherColumnNames.Count;
					string itemID = a_table.getItem("ID", i);

					if (itemID.StartsWith("0x"))
					{
						parent.parent.saveWithHex = true;
						cNode.id = (int)System.Convert.ToUInt32(itemID, 16);
					}
					else
					{
						cNode.id = (int)uint.Parse(itemID);
					}

					try
					{
						string[] row = a_table.getRow(i);
						for (int j = 0; j < row.Length; j++)
						{

							switch (a_table.getColumnName(j))
							{
								case "ID":
									continue;
								case "CommentD":
									continue;
								case "SortID":
									// Empty SortID, Next ID and Parent ID cells become -1; an
									// empty Parent ID therefore marks a root for rebuildTree.
									if (row[j] == "")
									{
										cNode.oldSortID = -1;
									}
									else
									{
										cNode.oldSortID = (int)uint.Parse(row[j]);
									}
									continue;
								case "Next ID":
									if (row[j] == "")
									{
										cNode.nextID = -1;
									}
									else
									{
										cNode.nextID = (int)uint.Parse(row[j]);
									}
									continue;
								case "Parent ID":
									if (row[j] == "")
									{
										cNode.parentID = -1;
									}
									else
									{
										cNode.parentID = (int)uint.Parse(row[j]);
									}
									continue;
								case "Item ID":
									if (row[j].StartsWith("0x"))
									{
										parent.parent.saveWithHex = true;
										cNode.itemID = (int)System.Convert.ToUInt32(row[j], 16);
									}
									else
									{
										cNode.itemID = (int)uint.Parse(row[j]);
									}
									continue;
								case "From Table":
									cNode.setSource(row[j]);
									continue;
								case "VISIBLE":
									cNode.visible = new CTreeNodePermission(row[j], a_LanguageTable);
									continue;
								case "LOCKED":
									if (parent.parent._STATIC.isVersion42OrNewer)
									{
										cNode.edit = new CTreeNodePermission(row[j], a_LanguageTable);
									}
									else
									{
										cNode.locked = new CIntRange(parent.parent, row[j]);
									}
									continue;
								case "EDIT":
									cNode.edit = new CTreeNodePermission(row[j], a_LanguageTable);
									continue;
								case "WRITE":
									cNode.write = new CTreeNodePermission(row[j], a_LanguageTable);
									continue;
								case "READ":
									cNode.read = new CTreeNodePermission(row[j], a_LanguageTable);
									continue;
								// Both the HelpID and the Help column fill the same Help value; if
								// a table had both, the later column wins.
								case "HelpID":
								case "Help":
									cNode.Help = new CLinkedString(row[j], a_LanguageTable, IXRIRIO.TroDatabase.lstring.Source.TreeHelp, false);
									continue;
								case "DeviceHelp":
									cNode.DeviceHelp = new CLinkedString(row[j], a_LanguageTable, IXRIRIO.TroDatabase.lstring.Source.TreeDeviceHelp, false);
									continue;
							}
							if (a_table.getColumnName(j).StartsWith("IncludeIn"))
							{
								cNode.includeColumns.Add(bool.Parse(row[j]));
							}
							else if (a_table.getColumnName(j).StartsWith("VER_"))
							{
								if (string.IsNullOrEmpty(row[j]))
								{
									cNode.versionIncludeColumns.Add(true);
								}
								else
								{
									cNode.versionIncludeColumns.Add(bool.Parse(row[j]));
								}
							}
							else
							{
								cNode.otherColumns.Add(row[j]);
							}
						}

					}
					catch (System.Exception e)
					{
						throw new System.Exception("Zeile ID " + cNode.id.ToString() + ": " + e.Message);
					}

					// Separators also get a default locked range besides the default permissions.
					if (cNode.source == CTreeNode.SOURCE._SEPARATOR)
					{
						cNode.read = new CTreeNodePermission(parent.parent);
						cNode.write = new CTreeNodePermission(parent.parent);
						cNode.locked = new CIntRange(parent.parent);
						cNode.edit = new CTreeNodePermission(parent.parent);
					}

					TREENodes.Add(cNode);
				}

				a_DataSet.removeTable(name);
			}
			catch (System.Exception e)
			{
				throw new System.Exception("Tabelle " + name + "," + e.Message);
			}
		}

		/// <summary>
		/// Writes the tree as a new table in the nested format: seven fixed columns, then optional
		/// and extra columns, then one row per node in pre-order with marker rows around each child
		/// list. rootNode must be current, so rebuildTree must have run since the last change.
		/// </summary>
		public void saveTo(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
		{
			IXRIRIO.TurboDataSet.CTurboDataTable table = new IXRIRIO.TurboDataSet.CTurboDataTable(name);

			int columnIndex = 0;
			table.addColumn("Tree ID");
			columnIndex++;
			table.addColumn("Item ID");
			columnIndex++;
			table.addColumn("From Table");
			columnIndex++;
			table.addColumn("VISIBLE");
			columnIndex++;
			table.addColumn("EDIT");
			columnIndex++;
			table.addColumn("READ");
			columnIndex++;
			table.addColumn("WRITE");
			columnIndex++;

			// An optional column is written only if at least one node has a non-empty value for
			// it.
			bool includeHelpIDs = false;
			bool includeAdressValues = false;
			bool includeDeviceHelpIDs = false;
			foreach (CTreeNode node in TREENodes)
			{
				if (node.Help.ToString() != "")
				{
					includeHelpIDs = true;
				}
				if (node.DeviceHelp.ToString() != "")
				{
					includeDeviceHelpIDs = true;
				}
				if (node.addressValue != "")
				{
					includeAdressValues = true;
				}
			}

			// Column order here must match the order in which saveTreeNode fills each row:
			// CommentD, AddressValue, Help, DeviceHelp, IncludeIn, VER_, then other columns.
			if (a_bExplain)
			{
				table.addColumn("CommentD");
				columnIndex++;
			}

			if (includeAdressValues)
			{
				table.addColumn("AddressValue");
				columnIndex++;
			}
			if (includeHelpIDs)
			{
				table.addColumn("Help");
				columnIndex++;
			}
			// DeviceHelp is dropped for databases older than 4.2 even when nodes carry values.
			includeDeviceHelpIDs = includeDeviceHelpIDs && parent.parent._STATIC.isVersion42OrNewer;
			if (includeDeviceHelpIDs)
			{
				table.addColumn("DeviceHelp");
				columnIndex++;
			}

			foreach (string columnname in includeColumnNames)
			{
				table.addColumn(columnname);
				columnIndex++;
			}

			foreach (int columnname in m_versionIncludeIDs)
			{
				table.addColumn("VER_" + columnname.ToString());
				columnIndex++;
			}

			foreach (string columnname in otherColumnNames)
			{
				table.addColumn(columnname);
				columnIndex++;
			}

			// columnIndex now equals the total column count and sets each row's width; e.g. 7
			// fixed columns plus 2 IncludeIn and 1 VER_ column give 10.
			string currentPath = "";

			saveTreeNodeWithChildren(rootNode, table, a_LanguageTable, columnIndex, includeHelpIDs, includeAdressValues, includeDeviceHelpIDs, a_bExplain, currentPath);
			a_DataSet.addTable(table);
		}

		/// <summary>
		/// Emits the node's row, then, if it has children, a "--&gt;" row, the children recursively
		/// and a "&lt;--" row; loadNewFormatTree reverses this by pushing the id of the row before
		/// "--&gt;".
		/// </summary>
		private void saveTreeNodeWithChildren(CTreeNode a_treeNode, IXRIRIO.TurboDataSet.CTurboDataTable a_table, CLanguageTable a_LanguageTable, int a_nColumnsCount, bool a_bHelp, bool a_bAddressValue, bool a_bDeviceHelp, bool a_bExplain, string a_strCurrentPath)
		{
			saveTreeNode(a_treeNode, a_table, a_LanguageTable, a_nColumnsCount, a_bHelp, a_bAddressValue, a_bDeviceHelp, a_bExplain);

			if (a_treeNode.childNodes.Count > 0)
			{
				string toSetBack = a_strCurrentPath;

				// Extends the path with this node's comment and a backslash, e.g. "Root\" then
				// "Root\Net\"; with a_bExplain it goes into the eighth cell, which is the CommentD
				// column because that is added right after the seven fixed ones.
				a_strCurrentPath = a_strCurrentPath + a_treeNode.getComment() + "\\";
				if (a_bExplain)
				{
					a_table.addRow(new string[8] { "-->", "", "", "", "", "", "", a_strCurrentPath });
				}
				else
				{
					a_table.addRow(new string[7] { "-->", "", "", "", "", "", "" });
				}
				foreach (CTreeNode node in a_treeNode.childNodes)
				{
					saveTreeNodeWithChildren(node, a_table, a_LanguageTable, a_nColumnsCount, a_bHelp, a_bAddressValue, a_bDeviceHelp, a_bExplain, a_strCurrentPath);
				}
				// The closing marker shows the parent's path again, since the path is restored
				// before it is written.
				a_strCurrentPath = toSetBack;
				if (a_bExplain)
				{
					a_table.addRow(new string[8] { "<--", "", "", "", "", "", "", a_strCurrentPath });
				}
				else
				{
					a_table.addRow(new string[7] { "<--", "", "", "", "", "", "" });
				}
			}
		}

		private void saveTreeNode(
			CTreeNode a_node
			, IXRIRIO.TurboDataSet.CTurboDataTable a_table
			, CLanguageTable a_LanguageTable
			, int a_nColumnsCount
			, bool a_bHelp
			, bool a_bAddressValue
			, bool a_bDeviceHelp
			, bool a_bExplain)
		{

			string[] row = new string[a_nColumnsCount];
			int columnIndex = 0;
			// The Tree ID is always written in decimal, while the Item ID follows the database's
			// hex setting.
			row[columnIndex] = a_node.id.ToString();
			columnIndex++;
			row[columnIndex] = convertIDtoString(a_node.itemID); ;
			columnIndex++;
			row[columnIndex] = a_node.getSource();
			columnIndex++;
			row[columnIndex] = a_node.visible.saveToken(a_LanguageTable);
			columnIndex++;
			row[columnIndex] = a_node.edit.saveToken(a_LanguageTable);
			columnIndex++;
			row[columnIndex] = a_node.read.saveToken(a_LanguageTable);
			columnIndex++;
			row[columnIndex] = a_node.write.saveToken(a_LanguageTable);
			columnIndex++;

			if (a_bExplain)
			{
				row[columnIndex] = a_node.getComment();
				columnIndex++;
			}

			if (a_bAddressValue)
			{
				row[columnIndex] = a_node.addressValue;
				columnIndex++;
			}
			if (a_bHelp)
			{
				row[columnIndex] = a_node.Help.saveTolken(a_LanguageTable);
				columnIndex++;
			}
			if (a_bDeviceHelp)
			{
				row[columnIndex] = a_node.DeviceHelp.saveTolken(a_LanguageTable);
				columnIndex++;
			}

			// The row has room for only as many includeColumns, versionIncludeColumns and
			// otherColumns values as saveTo counted columns of those kinds; a node carrying more
			// would index past its end.
			foreach (bool column in a_node.includeColumns)
			{
				row[columnIndex] = column.ToString();
				columnIndex++;
			}

			foreach (bool column in a_node.versionIncludeColumns)
			{
				row[columnIndex] = column.ToString();
				columnIndex++;
			}

			foreach (string column in a_node.otherColumns)
			{
				row[columnIndex] = column;
				columnIndex++;
			}

			a_table.addRow(row);
		}

		/// <summary>
		/// In hex mode writes eight lowercase hex digits after "0x", e.g. 255 becomes "0x000000ff"
		/// and -1 becomes "0xffffffff"; otherwise plain decimal.
		/// </summary>
		private string convertIDtoString(int a_nID)
		{
			if (parent.parent.saveWithHex)
			{
				return "0x" + a_nID.ToString("x8");
			}
			else
			{
				return a_nID.ToString();
			}
		}

		/// <summary>
		/// Turns a LOCKED range read from a 4.2-or-newer old-format table into an EDIT range by
		/// inverting it against the version's LEVEL tables.
		/// </summary>
		internal void invertEditColumn()
		{
			if (requiresEditColumnInvert)
			{
				// the first trigger for this operation shall
				// reset the flag, so that it will only run once 
				requiresEditColumnInvert = false;

				foreach (CTreeNode node in TREENodes)
				{
					if (node.source != CTreeNode.SOURCE._SEPARATOR)
					{
						// Only integer-range permissions can be inverted; since the flag is
						// already cleared, an exception here leaves earlier nodes inverted and a
						// second call does nothing.
						if (node.edit.permissionKind != CTreeNodePermission.PermissionKind.INT_RANGE)
						{
							throw new System.NotSupportedException("Es darf keinen logischen Ausdruck in der LOCKED Spalte geben für die Umkehrung in der EDIT-Spalte.");
						}
						node.edit.intRange.invert(parent.parent._VERSION.LEVELTables);
					}
				}
			}
		}
	}
}
