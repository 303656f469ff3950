/*
 * Supplies a named separator for the options menu, which the add-on lists just before the
 * scripting menu item.
 */
using IXRIRIO.TV4Interfaces;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    internal class CSeparatorMenuItem : IAddOnMenuItem
    {
        Separator m_separator = new Separator() { Name = "m_ctrlScriptingSeperatorMenuItem" };

        public string parentMenuItemName
        {
            get { return "m_ctrlOptionMenuItem"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            // One below the scripting menu item's 3001, under the same parent.
            get { return 3000; }
        }

        public object menuItem
        {
            get { return m_separator; }
        }
    }
}
