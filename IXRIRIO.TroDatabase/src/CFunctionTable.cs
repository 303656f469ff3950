/*
 * Holds the functions of one version table, keyed by ID, and moves them between this object and a
 * _FUNCTION table of a CTurboDataSet. loadFrom checks the table name and columns, builds one
 * CFunction per row and then removes the source table from the data set. saveTo writes ID, Name
 * and Filename, and adds the Structure and Call_DEV columns only when some function uses them.
 * copyFrom rebuilds every function with this table as its owner.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    public class CFunctionTable : CTroDBObject, ITroTable
    {
        /// <summary>
        /// The database is reached through the owning version table, so parent must be set.
        /// </summary>
        public override CTroDatabase database{get{ return parent.parent;}}

        /// <summary>
        /// Kept sorted by ID; adding a second function with an ID already present throws.
        /// </summary>
        public SortedList<int, CFunction> functions { get; } = new SortedList<int, CFunction>();
        public string name { get; set; } = "_FUNCTION";
        public CFunctionTable(CVersionTable a_parent)
        {
            parent = a_parent;
        }
        public CFunctionTable(CVersionTable a_parent, CFunctionTable a_TableToCopy)
        {
            parent = a_parent;
            copyFrom(a_TableToCopy);
        }
        public
        void copyFrom(CFunctionTable a_TableToCopy)
        {
            this.name = a_TableToCopy.name;
            functions.Clear();
            for(int i=0; i < a_TableToCopy.functions.Count; i++)
            {
                // Each function is copied with this table as its new owner, and the copy's id
                // becomes its key.
                CFunction newFunction = new CFunction(this, a_TableToCopy.functions.Values[i]);
                functions.Add(newFunction.id, newFunction);
            }
        }
        /*interface ITroTable*/
        public CVersionTable parent{ get; set; }
        public override string ToString(){return name;}

        public 
        bool isIDUnique(CFunction a_function)
        {
            // Returns false only when some entry other than the given function carries the same
            // id, so the given function may already be in the table itself.
            foreach(CFunction currentFunction in functions.Values)
                if(currentFunction.id == a_function.id)
                    if(currentFunction != a_function)
                        return false;

            return true;
        }

        public 
        void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
        {
            if(!a_strTableName.StartsWith("_FUNCTION"))
                throw new Exception("Tabelle " + a_strTableName + ": FUNCTION Tabellen müssen mit _FUNCTION beginnen !");
            name = a_strTableName;

            CTurboDataTable functionTable = a_DataSet.getTable(name);
            // A missing table is not an error: nothing is loaded, although name has already been
            // set.
            if( functionTable == null)
                return;

            // Column checks apply only when there are rows, so an empty table without these
            // columns is accepted.
            if(functionTable.getRowCount() != 0)
            {
                if (!functionTable.containsColumn("ID") )
                    throw new Exception(name + " Tabelle muss eine Spalte ID haben.");
                if (!functionTable.containsColumn("Name") )
                    throw new Exception(name + " Tabelle muss eine Spalte Name haben.");
                if (!functionTable.containsColumn("Filename") )
                    throw new Exception(name + " Tabelle muss eine Spalte Filename haben.");
            }

            try
            {
                for(int i=0; i < functionTable.getRowCount(); ++i)
                {
                    CFunction newFunction = new CFunction(this);
                    // The ID is parsed as unsigned, so a negative or non-numeric value throws;
                    // this happens outside the inner try, so that error gets only the table prefix
                    // and no row ID.
                    newFunction.id = (int)uint.Parse(functionTable.getItem("ID", i));

                    try
                    {
                        newFunction.name = functionTable.getItem("Name", i);
                        newFunction.fileName = functionTable.getItem("Filename", i);
                        if(functionTable.containsColumn("Structure"))
                        {
                            // When isVersion42OrNewer is set, any Structure column aborts loading.
                            if(parent.parent._STATIC.isVersion42OrNewer)
                                throw new System.NotSupportedException("Funktionsargumente bitte direkt beim Funktionsaufruf angeben und nicht in der _FUNCTION Tabelle.");

                            newFunction.parameterList = new CFunctionParameterList(functionTable.getItem("Structure", i), a_LanguageTable);
                        }

                        if (functionTable.containsColumn("Call_DEV"))
                            newFunction.call_DEV = functionTable.getItem("Call_DEV", i);
                    }
                    catch(Exception e)
                    {
                        // Row errors get the row ID as a prefix, then the table name from the
                        // outer catch, for example Tabelle _FUNCTION, Zeile ID 7: followed by the
                        // original message.
                        throw new Exception( "Zeile ID " + newFunction.id.ToString() + ": " + e.Message);
                    }
                    functions.Add(newFunction.id, newFunction);
                }  
            }
            catch(Exception e)
            {
                throw new Exception("Tabelle " + name + ", " + e.Message);
            }
            // The table is removed from the data set only after every row has loaded; on failure
            // it stays there.
            a_DataSet.removeTable(name);
        }
        public 
        void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            CTurboDataTable functionTable = new CTurboDataTable(name);

            int numColumns = 3;
            functionTable.addColumn("ID");
            functionTable.addColumn("Name");
            functionTable.addColumn("Filename");

            // Optional columns are added only if at least one function needs them, so a table with
            // no arguments and no Call_DEV values keeps three columns.
            bool addStructure=false;
            bool addCall_DEV =false;
            foreach(CFunction function in functions.Values)
            {
                if(function.parameterList.parameters.Count > 0 )
                    addStructure=true;
                if (!String.IsNullOrEmpty(function.call_DEV))
                    addCall_DEV =true;
            }
            if(addStructure)
            {
                functionTable.addColumn("Structure"); 
                numColumns++;
            }
            if (addCall_DEV)
            {
                functionTable.addColumn("Call_DEV"); 
                numColumns++;
            }
            
            foreach(CFunction currentFunction in functions.Values)
            {
                string[] newRow = new string[numColumns];
                // i tracks the next free slot, so the optional values land in the same column
                // order chosen above.
                int i=0;
                newRow[i] = currentFunction.id.ToString();     i ++;
                newRow[i] = currentFunction.name;              i ++;
                newRow[i] = currentFunction.fileName;          i ++;
                if(addStructure)
                {
                    newRow[i] = currentFunction.parameterList.saveTolken(a_LanguageTable);
                    i ++;
                }
                if (addCall_DEV)
                {
                    newRow[i] = currentFunction.call_DEV;
                    i ++;
                }

                functionTable.addRow(newRow);
            }

            a_DataSet.addTable(functionTable);
        }
    }
}
