/*
 * Keeps the icon entries of one version table, keyed by ID, and moves them between this object and
 * an _ICON table of a CTurboDataSet. loadFrom reads each row's ID, resolves its Name through the
 * language table into a file name, checks that the IDs run from 0 without gaps, and then removes
 * the table from the data set. saveTo writes the entries back in ID order, adding the Name_DEV
 * column only when some entry has a value for it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    public class CIconEntry : CTroDBObject
    {
        private CIconTable m_parent;
        /// <summary>
        /// Goes through the icon table and its version table, so an entry needs a parent icon table
        /// that is itself attached to a version table.
        /// </summary>
        public override CTroDatabase database{get{ return m_parent.parent.parent;}}

        //--------------------------------
        public int id                       { get; set; }= -1;
        /// <summary>
        /// Holds the text resolved from the Name column on load, and is written back to the Name
        /// column on save.
        /// </summary>
        public string fileName              { get; set; } = "";
        public string name_DEV              { get; set; } = "";
        //--------------------------------
        public
        CIconEntry(CIconTable a_parent)
        {
            m_parent = a_parent;
        }
        //--------------------------------
        public
        CIconEntry(CIconTable a_parent, CIconEntry a_ToCopy)
        {
            m_parent = a_parent;
            id = a_ToCopy.id;
            fileName = a_ToCopy.fileName;
            name_DEV = a_ToCopy.name_DEV;
        }
    }

    public class CIconTable : CTroDBObject, ITroTable
    {
        public override CTroDatabase database{get{ return parent.parent;}}
        public SortedList<int, CIconEntry> iconEntries { get; } = new SortedList<int, CIconEntry>();
        //--------------------------------
        public
        CIconTable(CVersionTable a_parent)
        {
            parent = a_parent;
        }
        //--------------------------------
        public
        CIconTable(CVersionTable a_parent, CIconTable a_IconTableToCopy)
        {
            parent = a_parent;
            copyFrom(a_IconTableToCopy);
        }
        //--------------------------------
        public
        void copyFrom(CIconTable a_IconTableToCopy)
        {
            iconEntries.Clear();
            foreach(CIconEntry oldEntry in a_IconTableToCopy.iconEntries.Values)
            {
                CIconEntry newEntry = new CIconEntry(this, oldEntry);
                // Entries are keyed by their copied id, so the copy keeps the source's order and
                // any gaps in it.
                iconEntries.Add(newEntry.id, newEntry);
            }
            name = a_IconTableToCopy.name;
        }
        /*interface ITroTable*/
        public  CVersionTable parent{get; set;} 
        public string name { get; set; }
        //-------------------------------------------
        // Load from TurboDataSet...
        //-------------------------------------------
        public 
        void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
        {
            // Existing entries are dropped first, so a failed load leaves the table empty or only
            // partly filled.
            iconEntries.Clear();

            if(!a_strTableName.StartsWith("_ICON"))
                throw new Exception("Icon Tabelle " + a_strTableName + " hat keinen gültigen Namen. Name muss mit _ICON beginnen.");

            CTurboDataTable iconTable = a_DataSet.getTable(a_strTableName);
            // name is set before the null check, so a missing table still renames this one while
            // loading nothing.
            name = a_strTableName;
            if(iconTable == null)
                return;

            // Unlike the function table, these columns are required even when the table has no
            // rows.
            if (!iconTable.containsColumn("ID") )
                throw new Exception(name + " Tabelle muss eine Spalte ID haben.");
            if (!iconTable.containsColumn("Name") )
                throw new Exception(name + " Tabelle muss eine Spalte Name haben.");

            try
            {
                for(int i=0; i < iconTable.getRowCount(); ++i)
                {
                    CIconEntry iconEntry = new CIconEntry(this);
                    iconEntry.id = (int)uint.Parse(iconTable.getItem("ID", i));
                    // The Name cell is resolved through the language table as an icon file name,
                    // and the result is stored as a string.
                    iconEntry.fileName = (string)a_LanguageTable.getLString(iconTable.getItem("Name", i), lstring.Source.IconFileName);
                    if(iconTable.containsColumn("Name_DEV"))
                        iconEntry.name_DEV = iconTable.getItem("Name_DEV", i);
                    // A repeated ID makes SortedList.Add throw, and the catch below reports the
                    // error with the table name.
                    iconEntries.Add(iconEntry.id, iconEntry);
                }

                // The SortedList indexer looks up entries by key, so each key from 0 to Count-1 is
                // fetched. With IDs 0,2,3, the lookup of key 1 throws, and the catch reports it
                // with the table name.
                for(int i=0; i < iconEntries.Count; ++i)
                {
                    if(iconEntries[i].id != i)
                        throw new Exception("Die IDs müssen von 0 an aufsteigend sein und alle Vorkommen (z.B. 0,1,2,3,4 ist erlaubt, 0,2,3,4 nicht.)");
                }
            }
            catch(Exception e)
            {
                throw new Exception("Tabelle " + a_strTableName +": " + e.Message);
            }
            // Only a fully loaded table is removed from the data set.
            a_DataSet.removeTable(a_strTableName);
        }
        //-------------------------------------------
        public 
        void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            bool Name_DEV=false;
            foreach(CIconEntry iconEntry in iconEntries.Values)
                if(!String.IsNullOrEmpty(iconEntry.name_DEV))
                    Name_DEV = true;
                    
            CTurboDataTable iconTable = new CTurboDataTable(name);
            iconTable.addColumn("ID");
            iconTable.addColumn("Name");
            int numColumns = 2;
            if(Name_DEV)
            {
                iconTable.addColumn("Name_DEV");
                numColumns ++;
            }

            int index=0;
            foreach(CIconEntry iconEntry in iconEntries.Values)
            {
               string[] newRow = new string[numColumns];
               // The written ID is the entry's position in key order, not its stored id; after a
               // load these are equal because the IDs run from 0 without gaps.
               newRow[0]   = index.ToString();
               index++;
               newRow[1]   = iconEntry.fileName; 
               // Name_DEV is written only when that column was added above, which keeps the row
               // width equal to numColumns.
               if(Name_DEV)
               newRow[2]   = iconEntry.name_DEV; 
               iconTable.addRow(newRow);
            }
            a_DataSet.addTable(iconTable);
        }
    }
}
