/*
 * Holds a user-defined table as an ordered list of extra column names plus rows kept sorted by
 * their integer id, and converts it to and from a CTurboDataSet table. loadFrom sorts each source
 * column into either a fixed row field (ID, permission link lists, View, DeviceID, ICON) or a user
 * column, so that row.userColumns[k] lines up with columns[k]. saveTo writes the same layout back,
 * adding each optional fixed column only when some row uses it. Rows and the table reach the
 * database through parent.parent, so parent must be set before rows are built or copied.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// Eine nutzerdefinierte Tabelle. 
    /// </summary>
    public class CUserTable : CTroDBObject, ITroTable
    {
        /// <summary>
        /// Die insgesamt in CUserTable enthaltenen Zeilen. 
        /// </summary>
        public SortedList<int, CUserTableRow> rows { get; } = new SortedList<int, CUserTableRow>();
        /// <summary>
        /// Liste von den insgesamt in CUserTable enthaltenen Spalten. 
        /// </summary>
        public List<string> columns { get; } = new List<string>();

        /// <summary>
        /// Die den nutzerdefinierten Tabelle enthaltende TroDatenbank. 
        /// </summary>
        public override CTroDatabase database { get { return parent.parent; } }
        /// <summary>
        /// Übergeordneter Knoten: Tabellen-Versions-Verwaltung (Sammlung aller nutzerdefinierten Tabellen). 
        /// </summary>
        public CVersionTable parent { get; set; }
        /// <summary>
        /// Tabellen-Name. 
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Konstruktor. Erzeugt eine leere Nutzertabelle im Verwaltungs-Element a_parent. 
        /// Der Name der Nutzertabelle wird erst in CUserTable.load oder CUserTable.copyFrom übergeben. 
        /// </summary>
        /// <param name="a_parent">übergeordneter Knoten: Tabellen-Versions-Verwaltung (Sammlung aller nutzerdefinierten Tabellen) </param>
        public CUserTable(CVersionTable a_parent)
        {
            // name stays null here until loadFrom or copyFrom runs, so ToString returns null for a
            // freshly built table.
            parent = a_parent;
        }

        /// <summary>
        /// Konstruktor. Erzeugt eine neue Nutzerdefinierte Tabelle im Tabellen-Versionsverwaltungselement a_parent und kopiert ihren
        /// Inhalt aus a_ToCopy. 
        /// </summary>
        /// <param name="a_parent">übergeordneter Knoten: Tabellen-Versions-Verwaltung (Sammlung aller nutzerdefinierten Tabellen) </param>
        /// <param name="a_ToCopy">Zu kopierende nutzerdefinierte Nutzertabelle. </param>
        public CUserTable(CVersionTable a_parent, CUserTable a_ToCopy)
        {
            // parent has to be assigned before copyFrom, because the row copy constructor reaches
            // the database through this table's parent.parent.
            parent = a_parent;
            copyFrom(a_ToCopy);
        }

        /// <summary>
        /// Kopiert die Werte einer Tabelle in die Aufrufende Tabelle.
        /// </summary>
        /// <param name="a_ToCopy">Zu kopierende Tabelle.</param>
        public void copyFrom(CUserTable a_ToCopy)
        {
            // Columns are copied as strings and rows through the CUserTableRow copy constructor,
            // which links each new row to this table and keeps its id, so the sorted keys stay the
            // same as in a_ToCopy.
            name = a_ToCopy.name;
            columns.Clear();
            foreach (string strColumn in a_ToCopy.columns)
            {
                columns.Add(strColumn);
            }
            rows.Clear();
            foreach (CUserTableRow utrRow in a_ToCopy.rows.Values)
            {
                CUserTableRow utrNew = new CUserTableRow(this, utrRow);
                rows.Add(utrNew.id, utrNew);
            }
        }

        /// <summary>
        /// Überprüft, ob eine Spalte mit dem angegebenen Namen enthalten ist. 
        /// </summary>
        /// <param name="a_strName">Gesuchter Spaltenname. </param>
        /// <returns>True falls Spalte enthalten, False falls nicht. </returns>
        public bool containsColumn(string a_strName)
        { 
            // A linear, case-sensitive ordinal comparison, so "name" does not match "Name".
            foreach (string strColumn in columns)
            {
                if (strColumn == a_strName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Liest eine TurboDatenbank aus und ließt die Informationen über nutzerdefinierte Tabellen ein.
        /// </summary>
        /// <param name="a_DataSet">Zu lesende TurboDatenbank.</param>
        /// <param name="a_LanguageTable">LanguageTable der Datenbank. </param>
        /// <param name="a_strTableName">Name der einzulesenden Tabelle.</param>
        public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName) 
        {
            // These two checks run outside the try block, so their messages are not prefixed with
            // the table name.
            CTurboDataTable tdtTable = a_DataSet.getTable(a_strTableName);
            if (tdtTable == null)
                throw new Exception("Tabelle " + a_strTableName + " wurde nicht gefunden.");
            if (!tdtTable.containsColumn("ID"))
                throw new Exception("Tabelle " + a_strTableName + " muss eine Spalte ID haben.");
            name = a_strTableName;
            try
            {
                // Both collections are cleared first, so a load replaces any earlier content
                // rather than merging into it.
                columns.Clear();
                rows.Clear();
                for (int i = 0; i < tdtTable.getColumnCount(); i++)
                {
                    string strColumn = tdtTable.getColumnName(i);
                    switch (strColumn)
                    {
                        // The fixed columns are handled per row below and never become user
                        // columns; NameD and CommentD are ignored on load.
                        case "ID":
                        case "NameD":
                        case "CommentD":
                        case "ICON":
                        case "DeviceID":
                            break;
                        case "VISIBLE":
                        case "LOCKED":
                        case "WRITE":
                        case "READ":
                        case "INVALID":
                        case "View":
                            // Permission and View columns are accepted only when the database is
                            // not marked version 42 or newer; for newer databases they throw.
                            if (!parent.parent._STATIC.isVersion42OrNewer)
                                break;
                            else
                                throw new Exception("Spalte " + tdtTable.getColumnName(i) + " in " + a_strTableName + " wird in aktuellen Datenbank nicht mehr unterstützt.");
                        // Every remaining column name is appended in source order, matching the
                        // order in which the row loop appends cells to userColumns.
                        default:
                            columns.Add(tdtTable.getColumnName(i));
                            break;
                    }
                }
                for (int i = 0; i < tdtTable.getRowCount(); i++)
                {
                    string[] ColumnNames = tdtTable.getRow(i);
                    CUserTableRow utrNew = new CUserTableRow(this);
                    string strIDValue = tdtTable.getItem("ID", i);
                    // An ID with a "0x" prefix is read as base 16 (e.g. "0x1F" gives 31),
                    // otherwise as decimal; both go through UInt32 and are cast to int, so in an
                    // unchecked context "4294967295" becomes -1.
                    if (strIDValue.StartsWith("0x"))
                    {
                        // One hex ID is enough to set saveWithHex on the database; nothing here
                        // resets it.
                        parent.parent.saveWithHex = true;
                        utrNew.id = (int)(Convert.ToUInt32(strIDValue, 16));
                    }
                    else
                    {
                        utrNew.id = (int)(UInt32.Parse(strIDValue));
                    }
                    // Cells are visited by index j, and j is mapped back to a column name, so the
                    // switch sees the same classification as the column loop above.
                    for (int j = 0; j < ColumnNames.Length; j++)
                    {
                        string strColumn = tdtTable.getColumnName(j);
                        switch (strColumn)
                        {
                            case "ID":
                            case "NameD":
                            case "CommentD":
                                break;
                            case "VISIBLE":
                                utrNew.VISIBLE.parse(tdtTable.getItem("VISIBLE", i), parent.parent, true);
                                break;
                            case "LOCKED":
                                utrNew.LOCKED.parse(tdtTable.getItem("LOCKED", i), parent.parent, true);
                                break;
                            case "WRITE":
                                utrNew.WRITE.parse(tdtTable.getItem("WRITE", i), parent.parent, true);
                                break;
                            case "READ":
                                utrNew.READ.parse(tdtTable.getItem("READ", i), parent.parent, true);
                                break;
                            case "INVALID":
                                utrNew.INVALID.parse(tdtTable.getItem("INVALID", i), parent.parent, true);
                                break;
                            case "View":
                                // Only the exact text "ON" gives true; "on", "OFF" or an empty
                                // cell all give false.
                                if (tdtTable.getItem("View", i) == "ON")
                                    utrNew.view = true;
                                else
                                    utrNew.view = false;
                                break;
                            case "ICON":
                                utrNew.ICON = new CFunctionLinkedString(tdtTable.getItem(j, i), a_LanguageTable, lstring.Source.ComboboxIcon, null, false);
                                break;
                            case "DeviceID":
                                // DeviceID is the reverse case: it is rejected in databases not
                                // marked version 42 or newer.
                                if (!parent.parent._STATIC.isVersion42OrNewer)
                                    throw new NotSupportedException("DeviceID wird in ältern Datenbanken nicht unterstützt.");
                                utrNew.DeviceID = tdtTable.getItem("DeviceID", i);
                                break;
                            default:
                                // Appended in the same order as columns, so userColumns[k] belongs
                                // to columns[k].
                                utrNew.userColumns.Add(new CFunctionParameterListLinkedString(tdtTable.getItem(j, i), a_LanguageTable, lstring.Source.ComboboxValue, false));
                                break;
                        }
                    }
                    // SortedList.Add throws on a repeated ID, so a table with duplicate IDs fails
                    // to load.
                    rows.Add(utrNew.id, utrNew);
                }
            }
            catch (Exception E)
            {
                // Any failure is rethrown as a plain Exception carrying the table name and the
                // original message; the original exception type is not passed on.
                throw new Exception("Tabelle " + this.name + ", " + E.Message);
            }
            // The source table is removed from the dataset only after every row has loaded; after
            // an exception it stays in a_DataSet.
            a_DataSet.removeTable(a_strTableName);
        }

        /// <summary>
        /// Schreibt die in CUserTable enthaltenen Datensätze unter einer TurboDatenbank mit dem Namen CUserTable.name.
        /// </summary>
        /// <param name="a_DataSet">TurboDatenbank, in die geschrieben wird.</param>
        /// <param name="a_LanguageTable">LanguageTable, die verwendet wird.</param>
        /// <param name="a_bExplain">True, wenn in a_DataSet mit CommentD-Spalten geschrieben werden soll.</param>
        public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
        {
            // nColumns counts the cells each row must have: ID, each user column, NameD if
            // written, and each optional fixed column that is added.
            CTurboDataTable tdt = new CTurboDataTable(name);
            int nColumns = 1;
            tdt.addColumn("ID");
            bool bNameDFound = false;
            foreach (string strColumn in columns)
            {
                tdt.addColumn(strColumn);
                // With a_bExplain, a NameD column goes directly after Name. For example, columns
                // ["Name","Unit"] give ID, Name, NameD, Unit, so nColumns is 4 before the optional
                // columns.
                if (strColumn == "Name" && a_bExplain)
                {
                    tdt.addColumn("NameD");
                    bNameDFound = true;
                    nColumns++;
                }
                nColumns++;
            }
            bool bColForVisibleFound = false;
            bool bColForLockedFound = false;
            bool bColForAccessedFound = false;
            bool bColForModifiedFound = false;
            bool bColForInvalidFound = false;
            bool bColForViewFound = false;
            bool bColForDeviceIDFound = false;
            bool bColForIconFound = false;
            // A first pass over the rows decides which optional columns are needed; each flag
            // turns on as soon as one row uses that field.
            foreach (CUserTableRow utrRow in rows.Values)
            {
                if (utrRow.VISIBLE.Count > 0)
                    bColForVisibleFound = true;
                if (utrRow.LOCKED.Count > 0)
                    bColForLockedFound = true;
                if (utrRow.WRITE.Count > 0)
                    bColForModifiedFound = true;
                if (utrRow.READ.Count > 0)
                    bColForAccessedFound = true;
                if (utrRow.INVALID.Count > 0)
                    bColForInvalidFound = true;
                // View is written only if some row has view false. Rows default to true, so an
                // all-true table omits the column, and loading it back still yields true.
                if (utrRow.view == false)
                    bColForViewFound = true;
                if (utrRow.DeviceID != null && utrRow.DeviceID != "")
                    bColForDeviceIDFound = true;
                if (utrRow.ICON.ToString() != "")
                    bColForIconFound = true;
                // Stops scanning once all eight flags are set, since later rows cannot change the
                // result.
                if (bColForVisibleFound && bColForLockedFound && bColForModifiedFound && bColForAccessedFound && bColForViewFound && bColForInvalidFound 
                    && bColForIconFound && bColForDeviceIDFound)
                    break;
            }
            // The optional columns are added in a fixed order: VISIBLE, LOCKED, READ, WRITE,
            // INVALID, View, DeviceID, ICON. The row loop below fills cells in that same order, so
            // both sequences must change together.
            if (bColForVisibleFound)
            {
                tdt.addColumn("VISIBLE");
                nColumns++;
            }
            if (bColForLockedFound)
            {
                tdt.addColumn("LOCKED");
                nColumns++;
            }
            if (bColForAccessedFound)
            {
                tdt.addColumn("READ");
                nColumns++;
            }
            if (bColForModifiedFound)
            {
                tdt.addColumn("WRITE");
                nColumns++;
            }
            if (bColForInvalidFound)
            {
                tdt.addColumn("INVALID");
                nColumns++;
            }
            if (bColForViewFound)
            {
                tdt.addColumn("View");
                nColumns++;
            }
            if (bColForDeviceIDFound)
            {
                tdt.addColumn("DeviceID");
                nColumns++;
            }
            if (bColForIconFound)
            {
                tdt.addColumn("ICON");
                nColumns++;
            }
            foreach (CUserTableRow utrRow in rows.Values)
            {
                string[] strRow = new string[nColumns];
                int nColumnCount = 0;
                // The ID is written as a decimal int, so a negative id from a large hex value is
                // written as a negative number here.
                strRow[nColumnCount] = utrRow.id.ToString();
                nColumnCount++;
                foreach (CFunctionParameterListLinkedString pllsCell in utrRow.userColumns)
                {
                    // The stored cell uses saveTolken with the language table, while the NameD
                    // cell right after it holds the ToString text.
                    strRow[nColumnCount] = pllsCell.saveTolken(a_LanguageTable);
                    // The check compares the Name column's table index with the current cell
                    // position. With ["Name","Unit"], Name sits at index 1, so cell 2 gets the
                    // NameD text and Unit moves to cell 3.
                    if (bNameDFound && tdt.indexOfColumn("Name") == nColumnCount)
                    {
                        nColumnCount++;
                        strRow[nColumnCount] = pllsCell.ToString();
                    }
                    nColumnCount++;
                }
                if (bColForVisibleFound)
                {
                    strRow[nColumnCount] = utrRow.VISIBLE.ToString();
                    nColumnCount++;
                }
                if (bColForLockedFound)
                {
                    strRow[nColumnCount] = utrRow.LOCKED.ToString();
                    nColumnCount++;
                }
                if (bColForAccessedFound)
                {
                    strRow[nColumnCount] = utrRow.READ.ToString();
                    nColumnCount++;
                }
                if (bColForModifiedFound)
                {
                    strRow[nColumnCount] = utrRow.WRITE.ToString();
                    nColumnCount++;
                }
                if (bColForInvalidFound)
                {
                    strRow[nColumnCount] = utrRow.INVALID.ToString();
                    nColumnCount++;
                }
                if (bColForViewFound)
                {
                    // View is stored as "ON" or "OFF", the same text that loadFrom tests for.
                    string strViewValue = "OFF";
                    if (utrRow.view)
                        strViewValue = "ON";
                    strRow[nColumnCount] = strViewValue;
                    nColumnCount++;
                }
                if (bColForDeviceIDFound)
                {
                    strRow[nColumnCount] = utrRow.DeviceID;
                    nColumnCount++;
                }
                if (bColForIconFound)
                {
                    strRow[nColumnCount] = utrRow.ICON.saveTolken(a_LanguageTable);
                    nColumnCount++;
                }
                tdt.addRow(strRow);
            }
            // The finished table is handed to the dataset under the name taken from name.
            a_DataSet.addTable(tdt);
        }

        /// <summary>
        /// Konvertiert CUserTable zu einem String.
        /// </summary>
        /// <returns>Name der Tabelle. </returns>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// True falls die Tabelle ICONS hat, False sonst. 
        /// </summary>
        public bool hasIcons
        {
            get
            {
                // True when at least one row has non-empty ICON text; a table with no rows gives
                // false, because All over an empty sequence is true.
                return !System.Linq.Enumerable.All(rows.Values, utr => String.IsNullOrEmpty(utr.ICON.ToString()));
            }
        }

        /// <summary>
        /// True falls die Tabelle DeviceIDs hat, False sonst. 
        /// </summary>
        public bool hasDeviceID
        {
            get
            {
                // Same rule as hasIcons, applied to DeviceID: any non-empty value makes it true,
                // and an empty table gives false.
                return !System.Linq.Enumerable.All(rows.Values, utr => String.IsNullOrEmpty(utr.DeviceID));
            }
        }
    }
}
