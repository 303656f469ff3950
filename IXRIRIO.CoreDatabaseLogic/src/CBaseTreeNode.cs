using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using System.ComponentModel;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// Basisklasse für einen Baumknoten.
	/// </summary>
	public abstract class CBaseTreeNode : IBaseTreeNode
	{
		#region Constructors

		/// <summary>
		/// Erstellt einen Baumknoten.
		/// </summary>
		/// <param name="a_nID">Eine positive TID (TypeID) oder die negierte PID (ParameterID) oder ein aufsteigender negativer Counter einer Separator- oder Verzeichnisklasse.</param>
		/// <param name="a_nParentID">Die ID des Elternknotens.</param>
		/// <param name="a_strRead">Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Lesemodus.</param>
		/// <param name="a_strWrite">Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Schreibmodus.</param>
		/// <param name="a_strLockedOrEdit">Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Sperrstatus.</param>
		/// <param name="a_strVisible">Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für die Sichtbarkeit.</param>
		/// <param name="a_Help">Die Anwenderhilfelinks.</param>
		/// <param name="a_nChildCount">Die vorgesehene Anzahl von Kindknoten.</param>
		/// <param name="a_database">Die Datenbank der der Baumknoten gehört.</param>
		/// <param name="a_isItemReadablePermissionCallback">Ereignis für die benutzerlevelbezogenes Leserechte.</param>
		/// <param name="a_isItemWriteablePermissionCallback">Ereignis für die benutzerlevelbezogenes Schreibrechte.</param>
		/// <param name="a_isItemEditablePermissionCallback">Ereignis für die benutzerlevelbezogenes Änderungsrecht.</param>
		/// <param name="a_isItemVisiblePermissionCallback">Ereignis für die benutzerlevelbezogenes Sichtbarkeitsrecht.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CBaseTreeNode(int a_nID, int a_nParentID, string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database, 
			TTreePermissionDelegate a_isItemReadablePermissionCallback = null, TTreePermissionDelegate a_isItemWriteablePermissionCallback = null, TTreePermissionDelegate a_isItemEditablePermissionCallback = null, TTreePermissionDelegate a_isItemVisiblePermissionCallback = null)
		{
			m_nID = a_nID;
			m_nParentID = a_nParentID;
			m_database = a_database;
			m_strLockedOrEdit = a_strLockedOrEdit;
			m_strRead = a_strRead;
			m_strVisible = a_strVisible;
			m_strWrite = a_strWrite;
			m_Help = a_Help;
			// Reserves room for the expected number of children; the list itself starts empty and
			// is only filled when child nodes call setParentTreeNode with this node.
			m_childNodes = new List<IBaseTreeNode>(a_nChildCount);
			m_isItemEditablePermissionCallback = a_isItemEditablePermissionCallback;
			m_isItemReadablePermissionCallback = a_isItemReadablePermissionCallback;
			m_isItemWriteablePermissionCallback = a_isItemWriteablePermissionCallback;
			m_isItemVisiblePermissionCallback = a_isItemVisiblePermissionCallback;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Eine positive TID (TypeID) oder die negierte PID (ParameterID) oder ein aufsteigender negativer Counter einer Separator- oder Verzeichnisklasse.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int id
		{
			get
			{
				return m_nID;
			}
		}

		/// <summary>
		/// Die ID des Elternknotens.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int parentID
		{
			get
			{
				return m_nParentID;
			}
		}

		/// <summary>
		/// Der Elternknoten des Baumknotens
		/// </summary>
		public IBaseTreeNode parentTreeNode
		{
			get
			{
				return m_parentTreeNode;
			}
		}

		/// <summary>
		/// Der nächste Elternverzeichnisknoten (Gruppe) des Baumknotens
		/// </summary>
		public IBaseDirectoryTreeNode parentDirectoryTreeNode
		{
			get
			{
				IBaseTreeNode treeNode = m_parentTreeNode;
				// Walks upward past separators and parameter nodes until a directory node is
				// found; returns null when no ancestor is a directory, including for the root.
				while (!(treeNode is IBaseDirectoryTreeNode) && treeNode != null)
				{
					treeNode = treeNode.parentTreeNode;
				}
				return treeNode as IBaseDirectoryTreeNode;
			}
		}

		/// <summary>
		/// Setzt den Elternknoten des Baumknotens und fügt ihn als Kindknoten an den Elternknoten an.
		/// </summary>
		/// <param name="a_parentNode">Der Elternknoten des Baumknotens</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void setParentTreeNode(IBaseTreeNode a_parentNode)
		{
			// The parent link and the parent's child list are set together, so calling this twice
			// with the same parent adds this node to the child list twice. The cast requires the
			// parent to derive from CBaseTreeNode.
			m_parentTreeNode = a_parentNode;
			if (m_parentTreeNode != null)
			{
				((CBaseTreeNode)m_parentTreeNode).m_childNodes.Add(this);
			}
		}

		/// <summary>
		/// Liefert zurück ob der Baumknoten ein Kind des Übergebenen Knotens ist
		/// </summary>
		/// <param name="a_potentialTreeNode">der Baumknoten von dem der Baumknoten ein Kind s testen soll, oder null</param>
		/// <returns></returns>
		public bool isChildOf(IBaseTreeNode a_potentialTreeNode)
		{
			if (a_potentialTreeNode == null)
			{
				return false;
			}

			// Starts at the parent, so a node is never a child of itself; the check follows the
			// whole ancestor chain, not only the direct parent.
			IBaseTreeNode treeNode = parentTreeNode;
			while (treeNode != null)
			{
				if (treeNode == a_potentialTreeNode)
					return true;
				treeNode = treeNode.parentTreeNode;
			}
			return false;
		}


		/// <summary>
		/// Die Kindknoten des Baumknotens
		/// </summary>
		public IList<IBaseTreeNode> childNodes
		{
			get
			{
				return m_childNodes;
			}
		}

		/// <summary>
		/// Der Sichtbarkeitsstatus des Parameters anhand des Benutzerlevels.
		/// </summary>
		public virtual bool isTreeNodeVisible
		{
			get
			{
				// Older databases keep rights only in the stored flag bits. From version 4.2 a
				// permission callback, when given, takes priority over the flags.
				if (!m_database.isVersion42OrNewer)
					return visibleFlag;

				if (m_isItemVisiblePermissionCallback != null)
				{
					try
					{
						// An exception from the callback is treated as a denied right, so a
						// failing callback hides the node instead of passing the exception on to
						// the caller.
						return m_isItemVisiblePermissionCallback();
					}
					catch (Exception)
					{
						return false;
					}
				}
				return visibleFlag;
			}
		}

		/// <summary>
		/// Der Lesestatus des Parameters anhand des Benutzerlevels.
		/// </summary>
		public virtual bool isTreeNodeReadable
		{
			get
			{
				if (!m_database.isVersion42OrNewer)
					return readFlag;

				if (m_isItemReadablePermissionCallback != null)
				{
					try
					{
						return m_isItemReadablePermissionCallback();
					}
					catch (Exception)
					{
						return false;
					}
				}
				
				return readFlag;
			}
		}

		/// <summary>
		/// Der Schreibstatus des Parameters anhand des Benutzerlevels.
		/// </summary>
		public virtual bool isTreeNodeWriteable
		{
			get
			{
				if (!m_database.isVersion42OrNewer)
					return writeFlag;

				if (m_isItemWriteablePermissionCallback != null)
				{
					try
					{
						return m_isItemWriteablePermissionCallback();
					}
					catch (Exception)
					{
						return false;
					}
				}

				return writeFlag;
			}
		}

		/// <summary>
		/// Liefert den Wert des Ändern-Sperrbits zurück.
		/// </summary>
		public virtual bool isTreeNodeLocked
		{
			get
			{
				if (!m_database.isVersion42OrNewer)
					return lockedFlag;
				
				if (m_isItemEditablePermissionCallback != null)
				{
					try
					{
						// The callback reports whether the node may be edited, so its result is
						// negated to get the lock state. If it throws, the node counts as locked,
						// which matches the deny-on-failure rule of the other rights.
						return !m_isItemEditablePermissionCallback();
					}
					catch (Exception)
					{
						return true;
					}
				}
				
				return lockedFlag;
			}
		}

		/// <summary>
		/// Der Sichtbarkeitsstatus des des Kindelements anhand des Benutzerlevels und des Linked Items.
		/// </summary>
		public virtual bool isItemVisible
		{
			get
			{
				// The node is only visible if both its own rights and the linked item allow it;
				// either one can hide it.
				return isTreeNodeVisible && isLinktedItemVisible;
			}
		}

		/// <summary>
		/// Der Lesestatus des des Kindelements anhand des Benutzerlevels und des Linked Items.
		/// </summary>
		public virtual bool isItemReadable
		{
			get
			{
				return isTreeNodeReadable && isLinktedItemReadable;
			}
		}

		/// <summary>
		/// Der Schreibstatus des des Kindelements anhand des Benutzerlevels und des Linked Items.
		/// </summary>
		public virtual bool isItemWriteable
		{
			get
			{
				return isTreeNodeWriteable && isLinktedItemWriteable;
			}
		}

		/// <summary>
		/// Liefert den Wert des Ändern-Sperrbits zurück, muss von den erbenden Klassen bei Parametern überschrieben werden.
		/// </summary>
		public virtual bool isItemLocked
		{
			get
			{
				// Unlike the other three rights, which use AND, the lock uses OR: a lock on either
				// the node or the linked item locks the whole item.
				return isTreeNodeLocked || isLinkedItemLocked;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Triggert das TreeFlagsChanged-Ereignis, muss von den abgeleiteten Klassen gerufen werden.
		/// </summary>
		protected virtual void onTreeFlagsChanged()
		{
			if (treeFlagsChangedEvent != null)
				treeFlagsChangedEvent(this, EventArgs.Empty);
		}
		#endregion

		#region Private Methods
		private bool isInIntRange(int a_nValue, string a_strRange)
		{
			// An empty or blank range grants nothing. A null range throws here, so every range
			// string must be set.
			if (a_strRange.Trim() == "")
				return false;

			// The range is a comma-separated list of terms: "5" is a single level, "-3" means up
			// to and including 3, "7-" means 7 or more, "2-4" is inclusive. For example,
			// "1,3-5,9-" matches the levels 1, 3, 4, 5, 9 and above.
			string[] strArr = a_strRange.Split(new char[] { ',' });
			foreach (string strTerm in strArr)
			{
				string str = strTerm.Trim();
				// Only the first dash is looked at, so a term with a negative number such as
				// "-2-5" is read as "up to" with a text that cannot be parsed, and int.Parse
				// throws. Any term that cannot be parsed also throws a FormatException.
				int nIndex = str.IndexOf('-');
				if (nIndex < 0)
				{
					if (a_nValue == int.Parse(str.Trim()))
						return true;
				}
				else
				{
					if (nIndex == 0)
					{
						if (a_nValue <= int.Parse(str.Substring(1).Trim()))
							return true;
					}
					else
					{
						if (nIndex == str.Length - 1)
						{
							if (a_nValue >= int.Parse(str.Substring(0, nIndex).Trim()))
								return true;
						}
						else
						{
							int nLow = int.Parse(str.Substring(0, nIndex).Trim());
							int nHigh = int.Parse(str.Substring(nIndex + 1).Trim());

							if (a_nValue <= nHigh && a_nValue >= nLow)
								return true;
						}
					}
				}
			}
			return false;
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Delegate für die benutzerlevelbezogene Rechteabfrage eines Baumknotens.
		/// </summary>
		/// <returns>True wenn das Recht gewährt ist, sonst False.</returns>
		public delegate bool TTreePermissionDelegate();

		#endregion

		#region Events
		/// <summary>
		/// Status eines Knoten geändert.
		/// </summary>
		public event TTreeFlagsChangedDelegate treeFlagsChangedEvent;
		#endregion Events


		#region Fields
		/// <summary>
		/// Eine positive TID (TypeID) oder die negierte PID (ParameterID) oder ein aufsteigender negativer Counter einer Separator- oder Verzeichnisklasse.
		/// </summary>
		protected int m_nID;
		/// <summary>
		/// Die ID des Elternknotens.
		/// </summary>
		protected int m_nParentID = -1;
		/// <summary>
		/// Eine Referenz auf die Datenbank des Baums. Sie kümmert sich um die Untelemente  wie z. B. des Linkresolvers.
		/// </summary>
		protected CBaseDatabase m_database;
		/// <summary>
		/// Eine Referenz auf den Elternknoten
		/// </summary>
		private IBaseTreeNode m_parentTreeNode;
		/// <summary>
		/// Eine Liste mit Kind-Knoten
		/// </summary>
		private List<IBaseTreeNode> m_childNodes;
		/// <summary>
		/// Ereignis für die benutzerlevelbezogenes Sichtbarkeitsrecht .
		/// </summary>
		private TTreePermissionDelegate m_isItemVisiblePermissionCallback;
		/// <summary>
		/// Ereignis für die benutzerlevelbezogenes Leserechte.
		/// </summary>
		private TTreePermissionDelegate m_isItemReadablePermissionCallback;
		/// <summary>
		/// Ereignis für die benutzerlevelbezogenes Schreibrechte.
		/// </summary>
		private TTreePermissionDelegate m_isItemWriteablePermissionCallback;
		/// <summary>
		/// Ereignis für die benutzerlevelbezogenes Änderungsrecht.
		/// </summary>
		private TTreePermissionDelegate m_isItemEditablePermissionCallback;

		/// <summary>
		/// Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Lesemodus.
		/// </summary>
		private string m_strRead;
		/// <summary>
		/// Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Schreibmodus.
		/// </summary>
		private string m_strWrite;
		/// <summary>
		/// Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Sichtbarkeits.
		/// </summary>
		private string m_strVisible;
		/// <summary>
		/// Ein Zahlenbereich zur Definition der SichtbarkeitsFlag für den Sperrstatus.
		/// </summary>
		private string m_strLockedOrEdit;
		/// <summary>
		/// Bitset für die Grundeinstellungen des Baumknotens
		/// </summary>
		protected TTreeItemFlags m_flags;


		#region Function
		/// <summary>
		/// Die Hilfedefinitionen
		/// </summary>
		private CBaseLinkResolver m_Help = null;
		#endregion  Function
		#endregion Fields

		#region Abstract Properties

		/// <summary>
		/// Liefert den Typ des Baumknotens zurück, muss von ableitenden Klasse überschrieben werden.
		/// </summary>
		public abstract TTreeItemTypes treeItemType
		{
			get;
		}

		/// <summary>
		/// Liefert den Parameter des Baumknotens zurück falls der Baumknoten einen Parameter enthalten kann, muss von ableitenden Klassen überschrieben werden.
		/// </summary>
		public abstract IBaseParameter treeItemParameter
		{
			get;
		}

		/// <summary>
		/// Liefert das Verzeichnis des Baumknotens zurück falls der Baumknoten ein Verzeichnis enthalten kann, muss von ableitenden Klassen überschrieben werden.
		/// </summary>
		public abstract IBaseDirectory treeItemDirectory
		{
			get;
		}

		/// <summary>
		/// Liefert den Separator des Baumknotens zurück falls der Baumknoten ein Separator enthalten kann, muss von ableitenden Klassen überschrieben werden.
		/// </summary>
		public abstract IBaseSeparator treeItemSeparator
		{
			get;
		}

		/// <summary>
		/// Liefert eine Aufzählung der ausgewählten Parameter zurück falle der Baumknoten ein Mehrfachparameter
		/// ist.
		/// </summary>
		public abstract IEnumerable<IBaseParameter> treeItemParameters
		{
			get;
		}

		/// <summary>
		/// Liefert den Sichtbarkeitsstatus des verlinkten Objektes zurück, muss von den erbenden Klassen bei Parametern überschrieben werden.
		/// </summary>
		protected abstract bool isLinktedItemVisible
		{
			get;
		}

		/// <summary>
		/// Liefert den Lesestatus des verlinkten Objektes zurück, muss von den erbenden Klassen bei Parametern überschrieben werden.
		/// </summary>
		protected abstract bool isLinktedItemReadable
		{
			get;
		}

		/// <summary>
		/// Liefert den Schreibstatus des verlinkten Objektes zurück, muss von den erbenden Klassen bei Parametern überschrieben werden.
		/// </summary>
		protected abstract bool isLinktedItemWriteable
		{
			get;
		}

		/// <summary>
		/// Objektstatus des verlinkten Objektes, muss von den erbenden Klassen bei Parametern überschrieben werden.
		/// </summary>
		protected abstract bool isLinkedItemLocked
		{
			get;
		}

		/// <summary>
		/// Liefert den NotUsedZustand des Baumknotens zurück, muss von ableitenden Klassen überschrieben werden.
		/// </summary>
		public abstract bool isInvalid
		{
			get;
		}

		/// <summary>
		/// Liefert ob der Knoten als Fehlernachricht angezeigt werden soll.
		/// </summary>
		public abstract bool hasErrorMessage
		{
			get;
		}
		#endregion

		#region Function
		/// <summary>
		/// Liefert den aktuellen Wert des verlinkten Hilfetextes zurück.
		/// </summary>
		public virtual string help
		{
			get
			{
				// Passes -1 as the argument to the help link resolver; m_Help must not be null,
				// because it is used without a check.
				return m_Help.getCurrentValue(-1);
			}
		}
		#endregion Function

		#region Virtual Fields

		/// <summary>
		/// Status eines Knoten geändert.
		/// </summary>
		public TTreeItemFlags treeItemFlags
		{
			get
			{
				return m_flags;
			}
			set
			{
				// From version 4.2 the rights come from callbacks or from loadDefaultFlags, which
				// writes m_flags directly, so setting the flags from outside is refused.
				if (m_database.isVersion42OrNewer)
					throw new InvalidOperationException();

				if (m_flags != value)
				{
					m_flags = value;
					// The event is raised only on a real change, so setting the same flags again
					// causes no notification.
					onTreeFlagsChanged();
				}
			}
		}

		/// <summary>
		/// Der Sperrstatus des Parameters.
		/// </summary>
		public bool lockedFlag
		{
			get
			{
				// The flag getters read the stored bits even on version 4.2 or newer, where they
				// reflect only the range defaults and not the callbacks.
				return (treeItemFlags & TTreeItemFlags.Locked) == TTreeItemFlags.Locked;
			}
			set
			{
				if (m_database.isVersion42OrNewer)
					throw new InvalidOperationException();

				if (value)
					treeItemFlags |= TTreeItemFlags.Locked;
				else
					treeItemFlags &= ~TTreeItemFlags.Locked;
			}
		}

		/// <summary>
		/// Der Lesestatus des Parameters.
		/// </summary>
		public bool readFlag
		{
			get
			{
				return (treeItemFlags & TTreeItemFlags.Read) == TTreeItemFlags.Read;
			}
			set
			{
				if (m_database.isVersion42OrNewer)
					throw new InvalidOperationException();

				if (value)
					treeItemFlags |= TTreeItemFlags.Read;
				else
					treeItemFlags &= ~TTreeItemFlags.Read;
			}
		}

		/// <summary>
		/// Der Sichtbarkeitsstatus des Parameters.
		/// </summary>
		public bool visibleFlag
		{
			get
			{
				return (treeItemFlags & TTreeItemFlags.Visible) == TTreeItemFlags.Visible;
			}
			set
			{
				if (m_database.isVersion42OrNewer)
					throw new InvalidOperationException();

				if (value)
					treeItemFlags |= TTreeItemFlags.Visible;
				else
					treeItemFlags &= ~TTreeItemFlags.Visible;
			}
		}

		/// <summary>
		/// Der Schreibstatus des Parameters.
		/// </summary>
		public bool writeFlag
		{
			get
			{
				return (treeItemFlags & TTreeItemFlags.Write) == TTreeItemFlags.Write;
			}
			set
			{
				if (m_database.isVersion42OrNewer)
					throw new InvalidOperationException();

				if (value)
					treeItemFlags |= TTreeItemFlags.Write;
				else
					treeItemFlags &= ~TTreeItemFlags.Write;
			}
		}



		#endregion

		#region Public Methods


		/// <summary>
		/// Liefert eine nachvollziehbare repräsentative Zeichenfolge für das Objekt.
		/// </summary>
		public override string ToString()
		{
			string str = id + "(" + treeItemType + ":";
			switch (treeItemType)
			{
				case TTreeItemTypes.Directory:
					str += treeItemDirectory;
					break;
				case TTreeItemTypes.Parameter:
					str += treeItemParameter;
					break;
				case TTreeItemTypes.Separator:
					str += treeItemSeparator;
					break;
				default:
					// Any node type other than directory, parameter or separator makes ToString
					// throw instead of returning a partial text.
					throw new NotImplementedException();
			}
			return str + ")";
		}


		/// <summary>
		/// Setzt die Default Rechte 
		/// </summary>
		public void loadDefaultFlags()
		{
			TTreeItemFlags flags = 0;
			if (m_database.isVersion42OrNewer)
			{
				// The meaning of the lock range is reversed between versions: from 4.2 the range
				// lists the levels that may edit, so being outside it locks the node; before 4.2
				// it lists the levels that are locked.
				if (!isInIntRange(m_database.userLevel, m_strLockedOrEdit))
					flags |= TTreeItemFlags.Locked;
			}
			else
			{
				if (isInIntRange(m_database.userLevel, m_strLockedOrEdit))
					flags |= TTreeItemFlags.Locked;
			}
			if (isInIntRange(m_database.userLevel, m_strRead))
				flags |= TTreeItemFlags.Read;
			if (isInIntRange(m_database.userLevel, m_strWrite))
				flags |= TTreeItemFlags.Write;
			if (isInIntRange(m_database.userLevel, m_strVisible))
				flags |= TTreeItemFlags.Visible;

			// From 4.2 the field is written directly, because the treeItemFlags setter would throw
			// there. The direct write also raises no change event.
			if (m_database.isVersion42OrNewer)
				m_flags = flags;
			else
				treeItemFlags = flags;
		}
		#endregion
	}
}
