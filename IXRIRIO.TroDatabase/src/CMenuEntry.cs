/*
 * One entry of a menu table: a numeric id, a localized name, a menu type, a function description
 * and a visibility range. Entries order by id through CompareTo, which CMenuTable uses when it
 * sorts its list.
 */
using System;

namespace IXRIRIO.TroDatabase
{
	public class CMenuEntry : CTroDBObject, IComparable<CMenuEntry>
	{
		#region constructors
		public CMenuEntry(CMenuTable a_parent)
		{
			parent = a_parent;
			name = new lstring(parent.parent.parent._LANGUAGE, lstring.Source.MenuName);
			m_function = CFunctionDesc.getFunctionDesc("", a_parent.parent.parent._LANGUAGE, true);
			visible = new CIntRange(parent.parent.parent);
		}

		public CMenuEntry(CMenuTable a_parent, CMenuEntry a_ToCopy)
		{
			parent = a_parent;
			visible = new CIntRange(parent.parent.parent);
			copyFrom(a_ToCopy);

		}

		#endregion

		public void copyFrom(CMenuEntry a_ToCopy)
		{
			this.name = new lstring(a_ToCopy.name);
			this.id = a_ToCopy.id;
			this.type = a_ToCopy.type;
			this.m_function = new CFunctionDesc(a_ToCopy.m_function);
			this.visible = new CIntRange(a_ToCopy.visible);
		}

		#region --attributes--

		CFunctionDesc m_function;

		public CIntRange visible { get; set; }

		public CFunctionDesc function
		{
			get
			{
				return m_function;
			}

			set
			{
				m_function = value;
			}
		}

		public CMenuType type { get; set; }

		public int id { get; set; }

		public CMenuTable parent { get; set; }

		public lstring name { get; set; }

		/// <summary>
		/// Reaches the database through the menu table and then its version table.
		/// </summary>
		public override CTroDatabase database
		{
			get
			{
				return parent.parent.parent;
			}
		}
		#endregion
		/// <summary>
		/// Sorts ascending by id. Equal ids compare as 0, and List.Sort is not stable, so entries
		/// sharing an id may end up in any order.
		/// </summary>
		public int CompareTo(CMenuEntry a_other)
		{
			return this.id.CompareTo(a_other.id);
		}
	}
}
