/*
 * Loads and saves a help table. loadFrom reads a data-set table whose name starts with _HELP,
 * turning each row into a CHelpEntry keyed by ID, and saveTo writes a table of the same shape
 * back. Each entry holds a linked file string, a localized name and an optional group, all
 * converted through the language table passed in. Entries point back to their table, and both
 * classes reach the database by walking up the parent chain. Copy construction and copyFrom
 * rebuild every entry under the receiving table.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    public class CHelpEntry : CTroDBObject
    {
        private string m_strGroup;
        /// <summary>
        /// Walks entry to help table to version table to its parent, so it only works once parent
        /// is set.
        /// </summary>
        public override CTroDatabase database{get{return parent.parent.parent;}}
        public 
        CHelpEntry(CHelpTable a_parent)
        {
            parent  = a_parent;
            // New entries start with an empty file link, an empty name in the database language
            // and an empty group, so none of them is null.
            file    = new CLinkedString(a_parent.parent.parent, lstring.Source.HelpFile);
            name    = new lstring(a_parent.parent.parent._LANGUAGE, lstring.Source.HelpName);
            m_strGroup = "";
        }
        public 
        CHelpEntry(CHelpTable a_parent, CHelpEntry a_ToCopy)
        {
            // Builds new file and name objects from the source's values and keeps its ID and
            // group, so the copy can belong to a different table.
            parent = a_parent;
            file   = new CLinkedString(a_ToCopy.file);
            name   = new lstring(a_ToCopy.name);
            id     = a_ToCopy.id;
            m_strGroup = a_ToCopy.m_strGroup;
        }
        public int           id {get; set;}
        public CHelpTable parent {get; set;}
        public CLinkedString file {get; set;}
        public lstring       name {get; set;}
        public string       group { 
                                        get { return m_strGroup; }
                                        set { m_strGroup = value; }
                                    }
    }

    public class CHelpTable : CTroDBObject, ITroTable
    {
        public override CTroDatabase database{get{ return parent.parent;}}

        /// <summary>
        /// Keyed by entry ID, so Values runs in ascending ID order and adding an ID that is already
        /// present throws.
        /// </summary>
        public SortedList<int, CHelpEntry> helpEntries { get; } = new SortedList<int, CHelpEntry>();
        public CHelpTable(CVersionTable a_parent)
        {
            parent = a_parent;
        }
        public CHelpTable(CVersionTable a_parent, CHelpTable a_ToCopy)
        {
            parent = a_parent;
            copyFrom(a_ToCopy);
        }
        public 
        void copyFrom(CHelpTable a_ToCopy)
        {
            // Existing entries are dropped, and each copied entry is re-parented to this table
            // rather than the source's.
            this.name = a_ToCopy.name;
            helpEntries.Clear();
            foreach(CHelpEntry helpEntry in a_ToCopy.helpEntries.Values)
            {
                CHelpEntry newEntry = new CHelpEntry(this, helpEntry);
                helpEntries.Add(newEntry.id, newEntry);
            }

        }
        /*from ITroTable*/      
        public  CVersionTable parent{get; set;}
        public string name { get; set; }

        //-------------------------------------------
        // Load from TurboDataSet...
        //-------------------------------------------
        public 
        void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
        {
            // The prefix check runs before anything is read, so a wrongly named table leaves the
            // current entries untouched.
            if(!a_strTableName.StartsWith("_HELP"))
                throw new Exception("Tabelle " + a_strTableName + ": HELP Tabellen müssen mit _HELP beginnen !");

            name = a_strTableName;
            CTurboDataTable helpTable = a_DataSet.getTable(name);

            // Unlike the function and icon tables, a missing help table is an error.
            if(helpTable == null)
                throw new Exception("Tabelle " + name + " wurde nicht gefunden.");

            // ID, File and Name are required. Group is optional and checked per row further down.
            if (!helpTable.containsColumn("ID") )
                throw new Exception(name + " Tabelle muss eine Spalte ID haben.");
            if (!helpTable.containsColumn("File") )
                throw new Exception(name + " Tabelle muss eine Spalte File haben.");
            if (!helpTable.containsColumn("Name") )
                throw new Exception(name + " Tabelle muss eine Spalte Name haben.");

            int i=0;
            try
            {
                // Clearing first means a reload replaces the entries rather than merging them; a
                // duplicate ID makes Add throw.
                helpEntries.Clear();
                for(i=0; i < helpTable.getRowCount(); ++i)
                {
                    CHelpEntry helpEntry = new CHelpEntry(this);
                    // Parsing as uint rejects text that is not a non-negative whole number. The
                    // exception is then rewrapped by the catch below.
                    helpEntry.id     = (int)uint.Parse(helpTable.getItem("ID", i));
                    helpEntry.file   = new CLinkedString(helpTable.getItem("File", i), a_LanguageTable, lstring.Source.HelpFile);
                    helpEntry.name   = a_LanguageTable.getLString(helpTable.getItem("Name", i), lstring.Source.HelpName);
                    // Without a Group column the entry keeps the empty group set by its
                    // constructor.
                    if(helpTable.containsColumn("Group"))
                        helpEntry.group = helpTable.getItem("Group", i);
                    helpEntries.Add(helpEntry.id, helpEntry);
                }   
            }
            catch(Exception e)
            {
                // Entries read before the failing row stay in helpEntries, since the list was
                // already cleared and filled up to that point.
                throw new Exception("Tabelle " + name + ": " + e.Message);
            }
            // The source table is removed only after a full successful load, so on error it stays
            // in the data set.
            a_DataSet.removeTable(a_strTableName);
        }
        //-------------------------------------------
        public 
        void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            // A fresh table is built under the name recorded at load time, so a round trip writes
            // back to the same table name.
            CTurboDataTable helpTable = new CTurboDataTable(name);

            helpTable.addColumn("ID");
            helpTable.addColumn("File");
            helpTable.addColumn("Name");
            // Each row array is sized by this count: 3 normally, 4 once the Group column is added.
            int numColumns=3;
            bool addGroup = false;
            foreach(CHelpEntry helpEntry in helpEntries.Values)
            {
                // The Group column is added once, as soon as any entry has a group.
                if(!String.IsNullOrEmpty(helpEntry.group))
                {
                    addGroup=true; 
                    helpTable.addColumn("Group");
                    numColumns++;
                    break;
                }
            }
            int index = 0;
            foreach(CHelpEntry helpEntry in helpEntries.Values)
            {
                index ++;
                string[] newRow = new string[numColumns];
                // IDs are written as loaded, in key order, so stored IDs like 3,7 stay 3,7.
                newRow[0] = helpEntry.id.ToString();
                newRow[1] = helpEntry.file.saveTolken(a_LanguageTable);
                newRow[2] = a_LanguageTable.saveTolken(helpEntry.name);
                if(addGroup)
                    newRow[3] = helpEntry.group;
                helpTable.addRow(newRow);
            }

            // Every entry goes out, even when the help table is empty, in which case only the
            // column headers are written.
            a_DataSet.addTable(helpTable);
        }
    }
}
