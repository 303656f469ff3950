using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4
{
	/// <summary>
	/// An entry of the module's own menu (the database's menu table of the current version) as the
	/// main window shows it: a separator, a tool bar button or a menu item, run by the kernel's
	/// executeMENUEntryFunction(index).
	/// </summary>
	public class CModuleMenuEntry
	{
		public int index { get; private set; }
		public string name { get; private set; }
		public bool isSeparator { get; private set; }
		public bool isButton { get; private set; }

		/// <summary>
		/// The entries that the user level sees, in the table's order; none without a menu table.
		/// </summary>
		public static List<CModuleMenuEntry> createEntries(CBaseMenuTable a_menuTable)
		{
			List<CModuleMenuEntry> entries = new List<CModuleMenuEntry>();
			if (a_menuTable == null)
			{
				return entries;
			}
			string[] astrNames = a_menuTable.names;
			for (int i = 0; i < astrNames.Length; i++)
			{
				if (a_menuTable.isVisible(i))
				{
					entries.Add(new CModuleMenuEntry() { index = i, name = astrNames[i], isSeparator = a_menuTable.isSeparator(i), isButton = a_menuTable.isButton(i) });
				}
			}
			return entries;
		}
	}
}
