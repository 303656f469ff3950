/*
 * Records a set of tree table names under one new table name, which CTreeNode.getComment matches
 * against a table's name when looking up parameters.
 */
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
    public class CTreeOptimizeItem
    {
        public List<string> treeTables { get; } = new List<string>();

        /// <summary>
        /// Without an explicit name, each instance gets a unique name built from "_TREE_" and a new
        /// GUID.
        /// </summary>
        public string newTableName { get; set; } = "_TREE_" + System.Guid.NewGuid().ToString();

        public CTreeOptimizeItem() { }

        public CTreeOptimizeItem(IEnumerable<string> a_strTreeTables, string a_strNewTableName)
        {
            this.treeTables.AddRange(a_strTreeTables);
            this.newTableName = a_strNewTableName;
        }
        internal bool containsTable(string a_strTree)
        {
            foreach (string s in treeTables)
            {
                if (s == a_strTree)
                    return true;
            }
            return false;
        }
    }

}
