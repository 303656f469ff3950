/*
 * Keeps object-parameter entries sorted by id, reads them from and writes them to a CTurboDataSet
 * table, and maintains a derived list, parameters, with one CAbsolutObjectParameter for every pair
 * of an entry and a parameter in that entry's parameter table. update rebuilds that list after
 * loadFrom, while updateAddedParameters and updateRemovedParameters patch it when parameters are
 * added to or removed from parameter tables. loadFrom resolves each entry's parameter table by
 * name through parent, so those tables must already be loaded; saveTo writes them back by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    public class CObjectParameterTable : CTroDBObject, ITroTable, IParameterTable
    {
        public override CTroDatabase database
        {
            get { return parent.parent; }
        }

        #region member variables

        private string m_strName = "_OBJECT_PARAMETER";

        #endregion member variables

        #region properties

        public SortedList<int, CObjectParameterEntry> objectParameters
        {
            get;
        } = new SortedList<int, CObjectParameterEntry>();

        #endregion properties

        public CObjectParameterTable(CVersionTable a_parent)
        {
            parent = a_parent;
            parameters = new SortedList<int, IParameter>();

            // objectParameters is still empty here, so parameters starts empty until loadFrom
            // fills it.
            update();
        }

        #region ITroTable

        public CVersionTable parent
        {
            get;
        }

        public string name
        {
            get { return m_strName; }
            set
            {
                // loadFrom assigns the source table name here, so a table with another prefix
                // fails with ArgumentException before any row is read.
                if (!value.StartsWith("_OBJECT_PARAMETER"))
                    throw new ArgumentException("Name muss mit '_OBJECT_PARAMETER' beginnen.");
                m_strName = value;
            }
        }

        private void update()
        {
            // Rebuilt from scratch: e.g. two entries sharing a table with three parameters yield
            // six items. A null _PARAMETER makes this throw, and Add throws if two pairs report
            // the same id.
            parameters.Clear();
            foreach (CObjectParameterEntry entry in objectParameters.Values)
            {
                foreach (CParameter param in entry._PARAMETER.parameters.Values)
                {
                    IParameter absOPE = new CAbsolutObjectParameter(entry, param);

                    parameters.Add(absOPE.id, absOPE);
                }
            }
        }

        private IEnumerable<CParameterTable> getAllParameterTables()
        {
            // The GroupBy keys give each referenced parameter table once, in order of first
            // appearance by entry id.
            return objectParameters.Values
                                   .GroupBy(ope => ope._PARAMETER)
                                   .Select(g => g.Key);
        }
        
        public void loadFrom(CTurboDataSet a_DataSet,
                             CLanguageTable a_LanguageTable,
                             string a_strTableName)
        {
            // Entries are cleared before reading, so a failure part-way leaves only the rows read
            // so far.
            objectParameters.Clear();
            CTurboDataTable tableTemp = a_DataSet.getTable(a_strTableName);

            name = a_strTableName;

            if (!tableTemp.containsColumn("ID"))
                throw new System.Exception("Die Tabelle " + name + " muss eine Spalte ID haben");
            if (!tableTemp.containsColumn("_PARAMETER"))
                throw new System.Exception("Die Tabelle " + name + " muss eine Spalte _PARAMETER haben");

            for (int i = 0; i < tableTemp.rowCount; i++)
            {
                int nID;
                {
                    string strTemp = tableTemp.getItem("ID", i);
                    // A 0x prefix sets saveWithHex on parent.parent and parses the value as
                    // hexadecimal; otherwise it is parsed as decimal. Both parse an unsigned value
                    // and cast it to int, so e.g. 0xFFFFFFFF becomes -1.
                    if (strTemp.StartsWith("0x"))
                    {
                        parent.parent.saveWithHex = true;
                        nID = (int)(Convert.ToUInt32(strTemp, 16));
                    }
                    else
                        nID = (int)uint.Parse(strTemp);
                }

                CObjectParameterEntry entry = new CObjectParameterEntry(nID, this);

                // Columns are matched by exact name; unknown columns are ignored, and missing
                // optional ones leave the constructor's empty strings.
                for (int j = 0; j < tableTemp.getColumnCount(); j++)
                {
                    string strName = tableTemp.getColumnName(j);
                    string strItem = tableTemp.getItem(j, i);
                    switch (strName)
                    {
                        case "Name":
                            entry.name = strItem;
                            break;
                        case "ClassIdentifier":
                            entry.classIdentifier = strItem;
                            break;
                        case "Group":
                            entry.groupName = strItem;
                            break;
                        case "_PARAMETER":
                            // With no table of that name, _PARAMETER stays null, which makes the
                            // update at the end throw.
                            entry._PARAMETER = parent.PARAMETERTables.FirstOrDefault(p => p.name == strItem);
                            break;
                        case "Aspects":
                            entry.aspects = strItem;
                            break;
                    }
                }

                // A duplicate ID makes Add throw ArgumentException.
                objectParameters.Add(entry.id, entry);
            }

            // The table leaves the data set only after all its rows have been read.
            a_DataSet.removeTable(a_strTableName);

            update();
        }

        public void saveTo(CTurboDataSet a_DataSet,
                           CLanguageTable a_LanguageTable,
                           bool a_bExplain)
        {
            CTurboDataTable table = new CTurboDataTable(name);

            // Optional columns are written only when at least one entry has a non-empty value; for
            // Aspects, any value other than the empty string counts.
            bool bName = objectParameters.Values.Any(entry => !String.IsNullOrEmpty(entry.name));
            bool bClassIdent = objectParameters.Values.Any(entry => !String.IsNullOrEmpty(entry.classIdentifier));
            bool bGroupName = objectParameters.Values.Any(entry => !String.IsNullOrEmpty(entry.groupName));
            bool bAspect = objectParameters.Values.Any(entry => entry.aspects != "");

            table.addColumn("ID");
            // Starts at two for ID and _PARAMETER, which are always written; each optional column
            // adds one, and row slots are filled in the same order as the columns.
            int columCount = 2;
            if (bName)
            {
                table.addColumn("Name");
                columCount++;
            }
            if (bClassIdent)
            {
                table.addColumn("ClassIdentifier");
                columCount++;
            }
            if (bGroupName)
            {
                table.addColumn("Group");
                columCount++;
            }
            table.addColumn("_PARAMETER");
            if (bAspect)
            {
                table.addColumn("Aspects");
                columCount++;
            }

            foreach (CObjectParameterEntry entry in objectParameters.Values)
            {
                int nSize = 0;
                string[] astrRow = new string[columCount];

                // IDs are always written as 0x plus eight lowercase hex digits, e.g. 255 becomes
                // 0x000000ff and -1 becomes 0xffffffff.
                astrRow[nSize] = "0x" + entry.id.ToString("x8");
                nSize++;

                if (bName)
                {
                    astrRow[nSize] = entry.name;
                    nSize++;
                }
                if (bClassIdent)
                {
                    astrRow[nSize] = entry.classIdentifier;
                    nSize++;
                }
                if (bGroupName)
                {
                    astrRow[nSize] = entry.groupName;
                    nSize++;
                }
                // Requires a non-null _PARAMETER; this name is what loadFrom later matches against
                // the parameter tables.
                astrRow[nSize] = entry._PARAMETER.name;
                nSize++;
                if (bAspect)
                {
                    astrRow[nSize] = entry.aspects;
                    nSize++;
                }

                table.addRow(astrRow);
            }

            a_DataSet.addTable(table);
        }

        #endregion ITroTable

        #region IParameterTable

        public SortedList<int, IParameter> parameters
        {
            get;
            private set;
        }

        CVersionTable IParameterTable.parent
        {
            get { return parent; }
            // The parent is fixed at construction; setting it through the interface throws
            // NotSupportedException.
            set { throw new NotSupportedException(); }
        }

        public IList<CAbsolutObjectParameter> updateAddedParameters(IEnumerable<CParameter> a_AddedParameter)
        {
            List<CAbsolutObjectParameter> added = new List<CAbsolutObjectParameter>();

            foreach (CParameter parameter in a_AddedParameter)
            {
                // Entries are matched by reference to the added parameter's parent table; e.g. one
                // new parameter in a table used by two entries adds two items, which are also
                // returned.
                var objectParameterEntries = objectParameters.Values
                                                             .Where(ope => ope._PARAMETER == parameter.parent);

                foreach (CObjectParameterEntry entry in objectParameterEntries)
                {
                    CAbsolutObjectParameter absOPE = new CAbsolutObjectParameter(entry, parameter);

                    parameters.Add(absOPE.id, absOPE);
                    added.Add(absOPE);
                }
            }

            return added;
        }

        public IList<CAbsolutObjectParameter> updateRemovedParameters(IEnumerable<CParameter> a_RemovedParameter)
        {
            // Items are matched through their orgParameter, and the cast assumes every value is a
            // CAbsolutObjectParameter. ToArray gathers the matches before the loop, so the list
            // isn't changed while it is being enumerated.
            CAbsolutObjectParameter[] removedOPE = parameters.Values
                                                             .Where(p => a_RemovedParameter.Contains(((CAbsolutObjectParameter)p).orgParameter))
                                                             .Cast<CAbsolutObjectParameter>()
                                                             .ToArray();

            foreach (CAbsolutObjectParameter absOPE in removedOPE)
            {
                int nIndex = parameters.IndexOfValue(absOPE);
                parameters.RemoveAt(nIndex);
            }

            return removedOPE;
        }
        #endregion IParameterTable

        public override string ToString()
        {
            return name;
        }
    }
}
