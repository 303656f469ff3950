/*
 * Keeps one shared list of tree nodes, reached through the static clipboard property; data hands
 * out that same list for callers to fill and read.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    internal class CTV4Clipboard
    {
        static CTV4Clipboard m_singelton = new CTV4Clipboard();
        List<IBaseTreeNode> m_data = new List<IBaseTreeNode>();

        /// <summary>
        /// Private, so other classes cannot create instances and must use clipboard.
        /// </summary>
        private CTV4Clipboard()
        {
        }

        public static CTV4Clipboard clipboard
        {
            get
            {
                return m_singelton;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so any caller's changes are seen by all.
        /// </summary>
        public List<IBaseTreeNode> data
        {
            get
            {
                return m_data;
            }
        }
    }
}
