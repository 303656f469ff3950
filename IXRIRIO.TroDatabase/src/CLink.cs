/*
 * Represents one reference token in the "&..." form, which points to a parameter, a local or group
 * parameter, a tree node, the version or the caller, and may carry a leading "-" and a ".column"
 * suffix. parse splits a token into target, linked ID, group name and column. ToString rebuilds
 * the token, and Equals and GetHashCode compare only that text. ToString can also record each
 * rendered link in a static log shared by every instance. getComment looks the target up in the
 * version table's parameter and tree tables for readable text, and resolveParameterLink finds the
 * referenced absolute parameter relative to a caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace IXRIRIO.TroDatabase
{
	public class CLink : CTroDBObject
	{
		public enum TARGET
		{
			/// <summary>
			/// Marks text that is not a link; parse leaves or sets it for tokens without "&amp;" or
			/// with a non-numeric ID.
			/// </summary>
			EMPTY = 0,
			PARAMETER = 1,
			LOCAL_PARAMETER = 2,
			GROUP_PARAMETER = 3,
			TREE = 4,
			VERSION = 5,
			CALLER = 6,
		}

		/// <summary>
		/// Static, so the on/off switch and the log below are shared by every link in every
		/// database.
		/// </summary>
		private static bool						m_bLogToString			= false;
		private static List<CLink>				m_logedLinks			= new List<CLink>();

		/// <summary>
		/// -1 means no ID has been read; VERSION and CALLER links carry 0.
		/// </summary>
		private int								m_nLinkedID				= -1;

		public override CTroDatabase	database
		{
			get { return parent; }
		}

		// --------------------------------------------------

		public CTroDatabase						parent					{ get; private set; }
		public string							column					{ get; set; }			= "";
		public string							nameInGroup				{ get; set; }			= "";
		public CLink(CTroDatabase a_parent)
		{
			parent = a_parent;

			// Parsing an empty token leaves the link EMPTY.
			parse("", false);
		}

		public CLink(string a_strToken, CTroDatabase a_parent, bool a_bInVersionTable=false)
		{
			parent = a_parent;

			parse(a_strToken, false, a_bInVersionTable);
		}

		public CLink(string a_strToken, bool a_bSpecialComboBoxLink, CTroDatabase a_parent)
		{
			parent = a_parent;

			parse(a_strToken, a_bSpecialComboBoxLink);
		}

		public CLink(CLink a_LinkToCopy)
		{
			copyFrom(a_LinkToCopy);
		}

		public void copyFrom(CLink a_LinkToCopy)
		{
			m_nLinkedID		= a_LinkToCopy.m_nLinkedID;
			target			= a_LinkToCopy.target;
			column			= a_LinkToCopy.column;
			negativLink		= a_LinkToCopy.negativLink;
			parent			= a_LinkToCopy.parent;
			nameInGroup		= a_LinkToCopy.nameInGroup;
		}

		/// <summary>
		/// Worked traces: "&amp;l0x0010.Value" gives LOCAL_PARAMETER with ID 16 and column "Value".
		/// "&amp;[Motor].0x0002" gives GROUP_PARAMETER with nameInGroup "Motor" and ID 2.
		/// "&amp;T40" gives TREE with ID 40.
		/// </summary>
		public void parse(string a_strToken, bool a_bSpecialComboBoxLink, bool a_bInVersionTable=false)
		{
			// Every field is reset so that reusing an instance keeps nothing from an earlier
			// token.
			m_nLinkedID		= -1;
			target			= TARGET.EMPTY;
			column			= "";
			negativLink		= false;
			nameInGroup		= "";

			bool removeNegativeKind = false;

			// Only in combo-box mode is a leading "-" stripped and recorded as a negative link.
			if (a_bSpecialComboBoxLink)
			{
				removeNegativeKind	= a_strToken.StartsWith("-");
				if (removeNegativeKind)
					a_strToken = a_strToken.Substring(1);
			}

			// Outside combo-box mode a token without "&" stays EMPTY. In combo-box mode a bare
			// "T40" is accepted as "&T40".
			if (!a_strToken.StartsWith("&"))
			{
				if (!a_bSpecialComboBoxLink)
					return;

				if (!a_strToken.StartsWith("T"))
					return;

				a_strToken = "&" + a_strToken;
			}
			// Set only once the token is known to be a link, so rejected tokens return with
			// negativLink false.
			negativLink		= removeNegativeKind;
			target			= TARGET.PARAMETER;

			a_strToken = a_strToken.Substring(1);

			// Local
			if (a_strToken.StartsWith("l"))
			{
				// The prefix checks run one after another and do not exclude each other, so a
				// later match overrides target; "&lT5" ends as TREE with ID 5.
				target = TARGET.LOCAL_PARAMETER;

				a_strToken = a_strToken.Substring(1);
			}
			// Group
			if (a_strToken.StartsWith("["))
			{
				target = TARGET.GROUP_PARAMETER;

				// A "[" with no later "]." makes bracket -1, and Substring then throws
				// ArgumentOutOfRangeException.
				int bracket = a_strToken.IndexOf("].");
				nameInGroup = a_strToken.Substring(1, bracket - 1);

				a_strToken = a_strToken.Substring(bracket+2);
			}
			// Tree
			if (a_strToken.StartsWith("T"))
			{
				target = TARGET.TREE;

				a_strToken = a_strToken.Substring(1);
			}

			if (a_strToken.StartsWith("VER"))
			{
				// &VER inside the version table is rejected only for databases of version 4.2 or
				// newer.
				if (parent.database._STATIC.isVersion42OrNewer)
				{
					if( a_bInVersionTable )
						throw new NotSupportedException("&VER Verweise in der _VERSION Tabelle sind nicht erlaubt und auch nicht sinnvoll.");
				}

				target = TARGET.VERSION;

				a_strToken = a_strToken.Substring(3);

				// VERSION and CALLER need no number, so they get ID 0.
				m_nLinkedID = 0;
			}

			if (a_strToken.StartsWith("CALLER"))
			{
				target = TARGET.CALLER;

				a_strToken = a_strToken.Substring(6);

				m_nLinkedID = 0;
			}

			// The text after the first "." is the column: "120.Min" gives ID text "120" and column
			// "Min".
			int p = a_strToken.IndexOf(".");

			if (p < 0)
				column = "";
			else
			{
				column = a_strToken.Substring(p + 1);
				a_strToken = a_strToken.Substring(0, p);
			}

			// Every target except VERSION and CALLER needs an ID.
			if (a_strToken == "" && target != TARGET.VERSION && target != TARGET.CALLER)
				throw new Exception("Es wurde eine ID bei einem solchen Verweis benötigt.");

			if (a_strToken != "")
			{
				if (a_strToken.StartsWith("0x"))
				{
					// A hex ID switches the whole database to hex output, which changes how every
					// PARAMETER link renders afterwards.
					parent.saveWithHex = true;

					// If the text is not a number, e.g. "&abc" or "&VERX", the link becomes EMPTY
					// and TryParse leaves the ID at 0.
					m_nLinkedID	= Convert.ToInt32(a_strToken, 16); // convert hex string to int
				}
				else if (!int.TryParse(a_strToken, out m_nLinkedID))
					target		= TARGET.EMPTY;
			}
		}

		public bool negativLink
		{
			get;
			set;
		}

		public int linkedID
		{
			get { return m_nLinkedID; }
			set { m_nLinkedID = value; }
		}

		public TARGET target
		{
			get;
			set;
		}

		public static IList<CLink> logedLinks
		{
			get { return m_logedLinks; }
		}

		/// <summary>
		/// Switching on from off clears the old log; switching on while already on keeps it.
		/// </summary>
		public static bool logToString
		{
			get { return m_bLogToString; }

			set
			{
				if (value && !m_bLogToString)
					logedLinks.Clear();

				m_bLogToString = value;
			}
		}

		/**
		 * convertIDtoString - convert ID to string using the property "saveWithHex" to decide
		 * format. Return hexadecimal string with leading 0x, or normal decimal string.
		 * a_nID - number to convert.
		 */
		private string convertIDtoString(int a_nID)
		{
			// Used only for PARAMETER targets: 288 becomes "0x00000120" in hex mode and "288"
			// otherwise.
			if (parent.saveWithHex)
				return "0x" + a_nID.ToString("x8");
			
			return a_nID.ToString();
		}

		/// <summary>
		/// Local and group IDs are always four hex digits and tree IDs always decimal; only
		/// PARAMETER follows saveWithHex.
		/// </summary>
		public override string ToString()
		{
			if (target == TARGET.EMPTY)
				return "";

			// Logging happens on every call, so calls through Equals and GetHashCode add repeat
			// entries too.
			if (m_bLogToString)
				m_logedLinks.Add(this);

			string strReturn = "&";
			// The sign goes before the ampersand, e.g. "-&T40".
			if (negativLink)
				strReturn = "-" + strReturn;

			switch (target)
			{
				case TARGET.CALLER:
					{
						strReturn = strReturn + "CALLER";
						if (column != "")
							strReturn = strReturn + "." + column;

						break;
					}
				case TARGET.PARAMETER:
					{
						strReturn = strReturn + convertIDtoString(m_nLinkedID);
						if (column != "")
							strReturn = strReturn + "." + column;

						break;
					}
				case TARGET.LOCAL_PARAMETER:
					{
						strReturn = strReturn +  "l0x" + m_nLinkedID.ToString("x4");
						if (column != "")
							strReturn = strReturn + "." + column;

						break;
					}
				case TARGET.GROUP_PARAMETER:
					{
						strReturn = strReturn + "[" + nameInGroup + "]";
						strReturn = strReturn + ".0x" + m_nLinkedID.ToString("x4");

						if (column != "")
							strReturn = strReturn + "." + column;

						break;
					}
				case TARGET.TREE:
					{
						strReturn = strReturn +  "T" + m_nLinkedID.ToString();
						if (column != "")
							strReturn = strReturn + "." + column;

						break;
					}
				case TARGET.VERSION:
					{
						strReturn = strReturn + "VER";
						if (column != "")
							strReturn = strReturn + "." + column;

						break;
					}
				default:
					// Reached only by a target value outside the declared members.
					throw new NotSupportedException();
			}

			return strReturn;
		}

		/// <summary>
		/// For PARAMETER, the ID with its low 16 bits cleared picks the object parameter entry, and
		/// the low 16 bits pick the parameter. For example, 0x00120003 gives entry 0x00120000 and
		/// parameter 3, and the search stops at the first table that has both.
		/// </summary>
		public string getComment(CVersionTable a_versionTable)
		{
			string strReturn = "";
			switch (target)
			{
				case TARGET.PARAMETER:
					bool found = false;
					foreach (CObjectParameterTable t in a_versionTable.OBJECT_PARAMETERTables)
					{
						CObjectParameterEntry temp;
						t.objectParameters.TryGetValue(linkedID & ~ 0xFFFF, out temp);
						if (temp != null)
						{
							IParameter pm;
							temp._PARAMETER.parameters.TryGetValue(linkedID & 0xFFFF, out pm);
							if (pm != null)
							{
								string tempComment = pm.name.getComment();
								if (strReturn == "")
									strReturn = tempComment;
								break;
							}
						}
					}

					if (!String.IsNullOrEmpty(column))
					{
						if (found)
							strReturn = "(" + strReturn + ")";

						strReturn = strReturn + "." + column;
					}
					break;

				// Local and group links have no lookup here and return their token; VERSION,
				// CALLER and EMPTY give "".
				case TARGET.LOCAL_PARAMETER:
					strReturn = ToString();
					break;
				case TARGET.GROUP_PARAMETER:
					strReturn = ToString();
					break;
				case TARGET.TREE:
					// Tree comments from all tree tables holding the node are joined with "/" when
					// they differ. Then the result is wrapped before the column, e.g. "(A/B).X".
					bool foundTree = false;
					foreach (CTreeTable t in a_versionTable.TREETables)
					{
						CTreeNode node = t.TREENodes.getByID(linkedID);
						if (node != null)
						{
							string tempComment = node.getComment();
							if (strReturn == "")
								strReturn = tempComment;
							else if (strReturn != tempComment)
							{
								strReturn = strReturn + "/" + tempComment;
								foundTree = true;
							}
						}
					}
					if (!String.IsNullOrEmpty(column))
					{
						if (foundTree)
							strReturn = "(" + strReturn + ")";

						strReturn = strReturn + "." + column;
					}
					break;
				case TARGET.EMPTY:
					break;
				case TARGET.VERSION:
					break;
				case TARGET.CALLER:
					break;
			}

			return strReturn;
		}

        public override bool Equals(object obj)
        {
			// Equality is by rendered text, so it depends on each parent's saveWithHex setting and
			// also writes to the log when logging is on.
			return obj is CLink && ToString() == obj.ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		/// <summary>
		/// Works only for 4.2 or newer databases. PARAMETER looks up linkedID directly in the
		/// caller's parameter table. LOCAL ORs the 16-bit ID into the caller's entry ID (0x00120000
		/// | 0x0003 = 0x00120003). GROUP does the same with a sibling entry found by name.
		/// </summary>
		public CAbsolutObjectParameter resolveParameterLink(CAbsolutObjectParameter a_caller, bool a_bThrowException=true)
		{
			if (!parent._STATIC.isVersion42OrNewer)
				throw new InvalidOperationException();

			switch (target)
			{
				case TARGET.PARAMETER:
					if (!a_caller.parent.parameters.ContainsKey(linkedID))
					{
						if (a_bThrowException)
							throw new Exception("Verweis &" + linkedID.ToString("X8") + " konnte nicht gefunden werden.");
						return null;
					}
					else
						return (CAbsolutObjectParameter)a_caller.parent.parameters[linkedID];

				case TARGET.CALLER:
					return a_caller;

				case TARGET.LOCAL_PARAMETER:
					uint localID = (uint)linkedID;
					localID     |= (uint)a_caller.objectParameterEntry.id;
					if (!a_caller.parent.parameters.ContainsKey((int)localID))
					{
						if (a_bThrowException)
							throw new Exception("Verweis &l" + linkedID.ToString("X4") + " konnte nicht gefunden werden.");
						return null;
					}
					else
						return (CAbsolutObjectParameter)a_caller.parent.parameters[(int)localID];

				case TARGET.GROUP_PARAMETER:
					uint groupID  = (uint)linkedID;
					uint objectID;
					if (!getObjectIDFromGroupAndName(a_caller, out objectID))
					{
						if (a_bThrowException)
							throw new Exception("Verweis " + ToString() + " konnte nicht gefunden werden.");
						return null;
					}

					groupID |= objectID;
					if (!a_caller.parent.parameters.ContainsKey((int)groupID))
					{
						if (a_bThrowException)
							throw new Exception("Verweis " + ToString() + " konnte nicht gefunden werden.");
						return null;
					}
					else
						return (CAbsolutObjectParameter)a_caller.parent.parameters[(int)groupID];

				case TARGET.TREE:
				case TARGET.VERSION:
					throw new InvalidOperationException();

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Searches the caller's table for entries with the caller's group name and takes the first
		/// one named nameInGroup, in dictionary order. It reports false with ID 0 when none is
		/// found. The caller's parent must be a CObjectParameterTable, or the member access throws.
		/// </summary>
		public bool getObjectIDFromGroupAndName(CAbsolutObjectParameter a_Caller, out uint a_nObjectID)
		{
			CObjectParameterEntry found = (a_Caller.parent
				as CObjectParameterTable)
				.objectParameters
				.Where(kvp => kvp.Value.groupName == a_Caller.objectParameterEntry.groupName)
				.Select(kvp => kvp.Value)
				.FirstOrDefault(ope => ope.name == nameInGroup);
			if (found == null)
			{
				a_nObjectID = 0;
				return false;
			}
			a_nObjectID = (uint)found.id;
			return true;
		}
	}
}
