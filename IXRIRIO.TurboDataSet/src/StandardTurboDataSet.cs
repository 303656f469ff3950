/*
 * Holds in-memory tables of string rows under named columns and offers lookup by value,
 * multi-column AND searches, sorting, console printing and a light row view. Rows may be shorter
 * than the column list, and reads treat missing cells as empty strings. A CTurboDataSet can mark a
 * table for delayed loading: until the load, getRowCount reports a preset count, and the first
 * method that needs rows hands the table to that data set's loadTable. Sorting records the sorted
 * column in m_nSortIndex, which lets the find methods use binary search on it. Methods that change
 * cells or add rows reset it to -1, and the searches then fall back to linear scans.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// With column 1 sorted the debugger shows e.g. "Name = T; Zeilen = 3; Spalten =
    /// 0:Id;1:Name(sortiert)".
    /// </summary>
    [DebuggerDisplay("Name = {name}; Zeilen = {rowCount}; Spalten = {columnDebugDisplay}")]
    public class CTurboDataTable : IComparer<string[]>
    {
        /// <summary>
        /// True when every cell of the sorted column parsed as an integer, so Compare and the
        /// binary searches compare ints instead of strings; it only matters while m_nSortIndex is
        /// not -1.
        /// </summary>
        private bool m_bNumericSort;
        /// <summary>
        /// Non-null while the rows still wait to be loaded by this data set; loadDataFromTemp
        /// clears it.
        /// </summary>
        private CTurboDataSet m_parentLoadDataSet;
        /// <summary>
        /// Row count that getRowCount reports and loadTable receives while the load is pending;
        /// after loading, m_rows.Count is used instead.
        /// </summary>
        private int m_nEmptyRowCount;
        private List<string> m_columns = new List<string>();
        /// <summary>
        /// Maps each column name to its position in m_columns; the two must stay in step, which is
        /// why deleteColumn rebuilds this map after positions shift.
        /// </summary>
        private Dictionary<string, int> m_columnsDict = new Dictionary<string, int>();
        /// <summary>
        /// Each row is its own array, and its length may differ from the column count.
        /// </summary>
        private List<string[]> m_rows = new List<string[]>();
        private string m_strName = "";
        /// <summary>
        /// Column the rows are currently ordered by, or -1 for none.
        /// </summary>
        private int m_nSortIndex = -1;
        public CTurboDataTable()
        {
            // Generate Unique Name to get a (nearly) unique hash code.
            m_strName = "__" + Guid.NewGuid().ToString("D");
        }
        public CTurboDataTable(string name)
        {
            m_strName = name;
        }
        /// <summary>
        /// From here until the first row access the table holds only its columns and the count set
        /// by addEmptyRows.
        /// </summary>
        internal void setDelayLoad(CTurboDataSet a_parentLoadDataSet)
        {
            m_parentLoadDataSet = a_parentLoadDataSet;
        }

        [ComVisible(false)]
        private void loadDataFromTemp()
        {
            CTurboDataSet temp = m_parentLoadDataSet;
            // The field is cleared before loadTable runs, so any table method reached during
            // loading sees the table as loaded and starts no second load.
            m_parentLoadDataSet = null;
            temp.loadTable(this, m_nEmptyRowCount, m_columns.Count);
        }

        public string name { get { return m_strName; } }
        /// <summary>
        /// Renaming changes GetHashCode, so a table must not be renamed while it sits in a
        /// hash-based collection.
        /// </summary>
        internal string nameInternal { set { m_strName = value; } }

        /**
* 	@param	none
* 	@return	number[integer](>=0) - Anzahl der in der Tabelle vorhandenen Spalten
*/
        public int getColumnCount()
        {
            return m_columns.Count;
        }

        //Spaltenname -> Index
        public int indexOfColumn(string a_strColumnName)
        {
            // Unknown names throw ArgumentException rather than returning -1, so callers never get
            // a negative index from here.
            if (!m_columnsDict.ContainsKey(a_strColumnName))
                throw new ArgumentException("Tabelle :" + m_strName + ": Spalte " + a_strColumnName + " wurde nicht gefunden.");
            return m_columnsDict[a_strColumnName];
        }

        //Index -> Spaltenname
        public string getColumnName(int a_nColumnIndex)
        {
            return m_columns[a_nColumnIndex];
        }

        public void setColumnName(int a_nColumnIndex, string a_strColumnName)
        {
            // Renaming a column to its own current name passes this check and leaves the mapping
            // as it was.
            if (m_columnsDict.ContainsKey(a_strColumnName) && (m_columnsDict[a_strColumnName] != a_nColumnIndex))
            {
                throw new ArgumentException("Es existiert bereits eine Spalte mit diesem Namen.");
            }
            // The old name is removed before the new one is added, so the dictionary keeps exactly
            // one entry per column.
            m_columnsDict.Remove(m_columns[a_nColumnIndex]);
            m_columns[a_nColumnIndex] = a_strColumnName;
            m_columnsDict.Add(a_strColumnName, a_nColumnIndex);
        }

        public bool containsColumn(string a_strColumnName)
        {
            return m_columnsDict.ContainsKey(a_strColumnName);
        }

        public void addColumn(string a_strColumnName)
        {
            // Members that touch columns or rows first finish a pending load, so loadTable gets
            // the column count from before this change.
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            // A duplicate name throws here from Dictionary.Add before m_columns changes, keeping
            // both collections in step. Existing rows are not widened; their new cell reads as ""
            // until it is set.
            m_columnsDict.Add(a_strColumnName, m_columns.Count);

            m_columns.Add(a_strColumnName);
        }

        public void deleteColumn(int a_nColumnIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            // Sort order is dropped because column positions shift.
            m_nSortIndex = -1;
            string column = m_columns[a_nColumnIndex];
            m_columns.RemoveAt(a_nColumnIndex);
            // Every column after the removed one moves down by one, so the whole name map is
            // rebuilt.
            m_columnsDict.Clear();
            int i = 0;
            foreach (string a_colname in m_columns)
            {
                m_columnsDict.Add(a_colname, i);
                i++;
            }
            // With no columns left, all rows are discarded as well.
            if (m_columns.Count == 0)
            {
                m_rows.Clear();
                return;
            }
            //alle datensaetze anpassn
            for (int i_row = 0; i_row < m_rows.Count; i_row++)
            {
                string[] old_row = m_rows[i_row];
                // Each row is rebuilt to exactly the new column count, skipping the removed slot.
                // Example: for columns A,B,C, deleting index 1 from row [a,b,c] copies a, then
                // target_index jumps from 1 to 2 and copies c, giving [a,c]; a short row [a]
                // becomes [a,""].
                string[] new_row = new string[m_columns.Count];

                //daten in row kopieren bis auf index, der weggelassen wird
                int target_index = 0;
                for (int i_row_index = 0; i_row_index < new_row.Length; i_row_index++)
                {
                    new_row[i_row_index] = "";
                    if (target_index == a_nColumnIndex)
                        target_index++;
                    if (target_index < old_row.Length)
                        new_row[i_row_index] = old_row[target_index];
                    target_index++;
                }
                m_rows[i_row] = new_row;
            }

        }

        public void deleteColumn(string a_strColumnName)
        {
            deleteColumn(indexOfColumn(a_strColumnName));
        }

        /// <summary>
        /// When an array is passed, that array itself is stored, so later changes to it by the
        /// caller show in the table.
        /// </summary>
        public void addRow(params string[] a_strItems)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            m_rows.Add(a_strItems);
            m_nSortIndex = -1;
        }

        /// <summary>
        /// Returns the stored array, which may be shorter than the column count; getRowCopy returns
        /// a padded copy instead.
        /// </summary>
        public string[] getRow(int a_nRowIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            return m_rows[a_nRowIndex];
        }

        public void setRow(string[] a_strRow, int a_nRowIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            m_rows[a_nRowIndex] = a_strRow;
            // Replacing a row can break the order, so the sort index is dropped.
            m_nSortIndex = -1;
        }

        public int getRowCount()
        {
            if (m_parentLoadDataSet != null)
            {
                // While loading is pending this reports the preset count without triggering the
                // load.
                return m_nEmptyRowCount;
            }
            return m_rows.Count;
        }

        public void addEmptyRows(int a_nCount)
        {
            // Sets the pending count rather than adding to it; once rows are loaded it no longer
            // affects getRowCount.
            m_nEmptyRowCount = a_nCount;
        }

        public string getItem(int a_nColumnIndex, int a_nRowIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            string[] row = getRow(a_nRowIndex);
            // Cells past the end of a short row and null cells both read as "".
            if (row.Length <= a_nColumnIndex)
                return "";
            string item = row[a_nColumnIndex];
            if (item == null)
                item = "";
            return item;
        }

        public string getItem(string a_strColumnName, int a_nRowIndex)
        {
            return getItem(indexOfColumn(a_strColumnName), a_nRowIndex);
        }

        public void setItem(string a_strColumnName, int a_nRowIndex, string a_strItem)
        {
            setItem(indexOfColumn(a_strColumnName), a_nRowIndex, a_strItem);
        }

        public void setItem(int a_nColumnIndex, int a_nRowIndex, string a_strItem)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            // Sort order is dropped before the checks below, even if they then throw.
            m_nSortIndex = -1;
            if (a_nColumnIndex >= m_columns.Count)
                throw new ArgumentException("Diese Spalte existiert nicht.");
            if (a_nColumnIndex < 0)
                throw new ArgumentException("a_nColumnIndex darf nicht <0 sein.");
            string[] strRow = m_rows[a_nRowIndex];
            // Example: a row of length 2 written at column 4 is replaced by a length-5 array with
            // slots 2 and 3 set to "".
            if (a_nColumnIndex >= strRow.Length)
            {
                string[] strNew = new string[a_nColumnIndex + 1];
                for (int i = 0; i < strNew.Length; i++)
                {
                    if (i < strRow.Length)
                    {
                        strNew[i] = strRow[i];
                    }
                    else
                    {
                        strNew[i] = "";
                    }
                }
                strRow = strNew;
                m_rows[a_nRowIndex] = strRow;
            }
            strRow[a_nColumnIndex] = a_strItem;
        }

        public void addRow()
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            // Adds a zero-length row; each of its cells reads as "" until setItem widens it.
            m_rows.Add(new string[0]);
            m_nSortIndex = -1;
        }

        public string[] findRow(int a_nColumnIndex, string a_strSearchItem)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            if (a_strSearchItem == null)
                throw new ArgumentNullException("Suchstring war null!");
            if (a_strSearchItem.Length <= 0)
                throw new ArgumentException("Suchstring war leer!");

            // On the sorted column a binary search is used, and it may return any of several equal
            // rows, not necessarily the first.
            if (a_nColumnIndex == m_nSortIndex)
            {
                if (m_rows.Count == 0)
                    return null;
                int Start = 0;
                int End = m_rows.Count - 1;
                int i;
                string temp;
                int tempToInt = 0;
                if (m_bNumericSort)
                {
                    try
                    {
                        // In numeric mode a search text that is not an integer can match no cell,
                        // so null is returned at once.
                        tempToInt = int.Parse(a_strSearchItem);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                // Each pass keeps the half that can still hold the value. Example: with sorted
                // cells "1","3","5" and a search for "5", i=1 reads "3" and Start becomes 2; i=2
                // reads "5" and the loop ends on a match.
                do
                {
                    i = (Start + End) / 2;
                    temp = getItem(a_nColumnIndex, i);
                    if (!m_bNumericSort)
                    {
                        // Uses the same culture-sensitive string comparison as Compare, so the
                        // search follows the order that sort produced.
                        if (a_strSearchItem.CompareTo(temp) < 0)
                            End = i - 1;
                        else
                            Start = i + 1;
                    }
                    else
                    {
                        if (tempToInt.CompareTo(int.Parse(temp)) < 0)
                            End = i - 1;
                        else
                            Start = i + 1;
                    }
                } while ((a_strSearchItem != temp) && (Start <= End));
                // A match needs exact string equality even in numeric mode, so searching "05"
                // never finds a cell holding "5".
                if (a_strSearchItem == temp)
                    return m_rows[i];
            }
            else
            {
                // Unsorted columns are scanned from the top and the first match is returned; rows
                // too short to hold the column never match.
                foreach (string[] row in m_rows)
                {
                    if (row.Length > a_nColumnIndex && row[a_nColumnIndex] == a_strSearchItem)
                    {
                        return row;
                    }
                }
            }
            return null;
        }

        //Spaltenname -> Index
        public string[] findRow(string a_strColumnName, string a_strSearchItem)
        {
            return findRow(indexOfColumn(a_strColumnName), a_strSearchItem);
        }

        internal int sortIndex
        {
            get
            {
                return m_nSortIndex;
            }
            set
            {
                m_nSortIndex = value;
            }
        }

        internal bool numericSort
        {
            get
            {
                return m_bNumericSort;
            }
            set
            {
                m_bNumericSort = value;
            }
        }
        /// <summary>
        /// Each cell, with missing ones read as "", must parse as Int32; an empty table counts as
        /// integer.
        /// </summary>
        public bool isColumnOfIntegerType(int a_nColumnIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            foreach (string[] current_row in m_rows)
            {
                string strVal = "";
                if (a_nColumnIndex < current_row.Length)
                    strVal = current_row[a_nColumnIndex];
                int res;
                if (!Int32.TryParse(strVal, out res))
                    return false;
            }
            return true;
        }

        public bool isColumnOfNumber(int a_nColumnIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            foreach (string[] current_row in m_rows)
            {
                string strVal = "";
                if (a_nColumnIndex < current_row.Length)
                    strVal = current_row[a_nColumnIndex];
                double res;
                // Invariant culture means "1.5" and "1e3" pass while "1,5" fails; missing cells
                // fail.
                if (!Double.TryParse(strVal, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
                    return false;
            }
            return true;
        }
        public bool isColumnOfBool(int a_nColumnIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            foreach (string[] current_row in m_rows)
            {
                string strVal = "";
                if (a_nColumnIndex < current_row.Length)
                    strVal = current_row[a_nColumnIndex];
                if (strVal == null)
                {
                    return false;
                }
                // The comparison ignores case, so "TRUE" and "False" both pass; missing cells,
                // read as "", fail.
                if (strVal.ToLowerInvariant() != Boolean.TrueString.ToLowerInvariant()
                    && strVal.ToLowerInvariant() != Boolean.FalseString.ToLowerInvariant())
                {
                    return false;
                }
            }
            return true;
        }

        public bool isEmptryColumn(int a_nColumnIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            //prüfen, ob eine Spalte komplett leer ist (für Excel Workaround)
            foreach (string[] row in m_rows)
            {
                // Missing, null and empty cells all count as empty; a table with no rows counts as
                // an empty column.
                if (a_nColumnIndex < row.Length && !String.IsNullOrEmpty(row[a_nColumnIndex]))
                {
                    return false;
                }
            }
            return true;
        }

        //Index(starting at 0)
        public void sort(int a_nColumnNr)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            //die Vergleichsfunktion (Compare) benötigt auch die Kenntnis darüber, ob die Spalte numerisch ist
            //daher muss dies auf jeden Fall vor dem Sortieren prüfen:
            m_nSortIndex = a_nColumnNr;
            // Example: cells "10","9","2" sort numerically to 2, 9, 10; if any cell were not an
            // integer they would sort as strings to "10", "2", "9".
            m_bNumericSort = isColumnOfIntegerType(m_nSortIndex);
            //Array sortieren
            m_rows.Sort(this);
        }

        public void insertRow(int a_nRowIndex, string[] a_strRow)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            m_rows.Insert(a_nRowIndex, a_strRow);

            m_nSortIndex = -1;
        }

        public void deleteRow(int a_nRowIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            // Removing a row leaves the rest in order, so the sort index stays valid.
            m_rows.RemoveAt(a_nRowIndex);
        }

        public int findRowIndex(int a_nColumnIndex, string a_strSearchItem)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            if (a_strSearchItem == null)
                throw new ArgumentNullException("Suchstring war null!");
            if (a_strSearchItem.Length <= 0)
                throw new ArgumentException("Suchstring war leer!");

            // Same search as findRow but returns the position; findRowIndexes widens this hit to
            // cover every equal cell.
            if (a_nColumnIndex == m_nSortIndex)
            {
                if (m_rows.Count == 0)
                    return -1;
                int Start = 0;
                int End = m_rows.Count - 1;
                int i;
                string temp;
                int tempToInt = 0;
                if (m_bNumericSort)
                {
                    try
                    {
                        tempToInt = int.Parse(a_strSearchItem);
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                do
                {
                    i = (Start + End) / 2;
                    temp = getItem(a_nColumnIndex, i);
                    if (!m_bNumericSort)
                    {
                        if (a_strSearchItem.CompareTo(temp) < 0)
                            End = i - 1;
                        else
                            Start = i + 1;
                    }
                    else
                    {
                        if (tempToInt.CompareTo(int.Parse(temp)) < 0)
                            End = i - 1;
                        else
                            Start = i + 1;
                    }
                } while ((a_strSearchItem != temp) && (Start <= End));
                if (a_strSearchItem == temp)
                    return i;
            }
            else
            {
                // Starts at -1 because it is incremented before the test, giving the zero-based
                // position of the matching row.
                int iRow = -1;
                foreach (string[] row in m_rows)
                {
                    iRow++;
                    if (row.Length > a_nColumnIndex && row[a_nColumnIndex] == a_strSearchItem)
                    {
                        return iRow;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Ordering used by m_rows.Sort; it reads m_nSortIndex and m_bNumericSort, so sort must set
        /// both before sorting.
        /// </summary>
        public int Compare(string[] x, string[] y)
        {
            // Missing and null cells compare as "", and in numeric mode "" then counts as 0, so
            // empty cells sort together with zeros.
            string strLeft = "";
            if (x.Length > m_nSortIndex)
                strLeft = x[m_nSortIndex] ?? "";
            string strRight = "";
            if (y.Length > m_nSortIndex)
                strRight = y[m_nSortIndex] ?? "";
            if (!m_bNumericSort)
                return strLeft.CompareTo(strRight);

            //Hier die Zahlen vergleichen:
            if (strLeft == "")
                strLeft = "0";
            if (strRight == "")
                strRight = "0";
            // A non-integer cell would make int.Parse throw; sort turns numeric mode on only after
            // isColumnOfIntegerType has passed every cell.
            return int.Parse(strLeft).CompareTo(int.Parse(strRight));
        }

        public override string ToString()
        {
            return m_strName;
        }
        //Geerbet von object
        public override int GetHashCode()
        {
            return m_strName.GetHashCode();
        }
        //Geerbet von object
        public override bool Equals(object obj)
        {
            // Equality is by reference; equal references always share a name, so this agrees with
            // the name-based GetHashCode.
            return this == obj;
        }

        //Zum Erzeugen neuer Tabellen
        public string[] getRowCopy(int a_nRowIndex)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }

            string[] row = m_rows[a_nRowIndex];
            // Rows shorter than the column count are padded with "" to full width, and longer rows
            // are cloned at their own length. Either way the caller gets a new array, so editing
            // it leaves the table unchanged.
            if (row.Length < m_columns.Count)
            {
                string[] copy = new string[m_columns.Count];
                for (int i = 0; i < m_columns.Count; i++)
                {
                    if (i < row.Length)
                    {
                        copy[i] = row[i];
                    }
                    else
                    {
                        copy[i] = string.Empty;
                    }
                }
                return copy;
            }
            return (string[])row.Clone();
        }

        //Liefert eine Liste von Zeilenindices, die allen a_strCompares entsprechen
        public List<int> findRowIndexesAND(IList<string> a_strColumnNames, IList<string> a_strSearchStrings)
        {
            // Unknown column names throw from indexOfColumn before any search runs.
            int[] columnIndices = convertColumnNamesToIndexes(a_strColumnNames);
            return findRowIndexesAND(columnIndices, a_strSearchStrings);
        }
        /// <summary>
        /// Example: for columns [0,2] and items ["x","y"] with column 2 sorted, the binary-search
        /// path collects the rows with "y" in column 2, then the loop below drops those whose
        /// column 0 is not "x".
        /// </summary>
        public List<int> findRowIndexesAND(IList<int> a_nColumnNrs, IList<string> a_strSearchItems)
        {
            if (a_nColumnNrs.Count < 1)
                throw new ArgumentException("Bei der Suchfunktion muss mind. eine Spalte angegeben werden, in der gesucht wird.");
            if (a_nColumnNrs.Count != a_strSearchItems.Count)
                throw new ArgumentException("Bei der Suchfunktion muss die gleiche Anzahl an Spalten und Suchstrings angegeben werden.");

            //die Spalte ist optimal, in der wir am schnellsten Treffer finden. -> 1.Spalte ist sortierte Spalte
            int nPrimaryIndex = a_nColumnNrs[0];
            string strPrimarySearchItem = a_strSearchItems[0];
            for (int i = 0; i < a_nColumnNrs.Count; i++)
            {
                if (a_nColumnNrs[i] == m_nSortIndex)
                {
                    //Diese Spalte ist sortiert. Der Suchstring der Suchitem der primären Index-Spalte ändert sich auch hier
                    nPrimaryIndex = m_nSortIndex; //es ist also die sortierte Spalte!
                    strPrimarySearchItem = a_strSearchItems[i];
                    break;
                }
            }
            // Candidates come from the primary column alone, and each further column can only
            // shrink the list.
            List<int> liResult = findRowIndexes(nPrimaryIndex, strPrimarySearchItem);
            //Alle anderen Spalten durchgehen und die Items von liResult herausfiltern, die nicht auf den Suchstring passen
            for (int iSearch = 0; iSearch < a_nColumnNrs.Count; iSearch++)
            {
                if (liResult.Count == 0)
                    return liResult;

                int nColumnNr = a_nColumnNrs[iSearch];
                if (nColumnNr == nPrimaryIndex)
                    continue; //hier muss nichts mehr gemacht werden, da der Primärindex bereits den korrekten Wert hat.

                //alle Spalten, die nicht mit dem Primär-Feld übereinstimmen aus der Liste entfernen
                for (int iIndex = 0; iIndex < liResult.Count; iIndex++)
                {
                    // getItem reads missing cells as "", so searching for "" matches rows too
                    // short to hold the column.
                    if (getItem(nColumnNr, liResult[iIndex]) != a_strSearchItems[iSearch])
                    {
                        liResult.RemoveAt(iIndex);
                        // The index steps back after a removal so the element that slid into this
                        // slot is tested too.
                        iIndex--;
                    }
                }
            }
            return liResult;
        }

        //Liefert eine Liste von Zeilen, die allen a_strCompares entsprechen
        public List<string[]> findRowsAND(IList<string> a_strColumnNames, IList<string> a_strSearchItems)
        {
            int[] columnIndices = convertColumnNamesToIndexes(a_strColumnNames);
            return findRowsAND(columnIndices, a_strSearchItems);
        }
        /// <summary>
        /// Returns padded copies, so changes to them do not reach the table.
        /// </summary>
        public List<string[]> findRowsAND(IList<int> a_nColumnNrs, IList<string> a_strSearchStrings)
        {
            List<int> indexes = findRowIndexesAND(a_nColumnNrs, a_strSearchStrings);
            List<string[]> result = new List<string[]>(indexes.Count);
            for (int i = 0; i < indexes.Count; i++)
            {
                result.Add(getRowCopy(indexes[i]));
            }
            return result;
        }

        //Liefert eine Liste von Zeilen, die alle mit der Spalte, in der der Suchstring stehen soll.
        public List<string[]> findRows(string a_strColumnName, string a_strSearchItem)
        {
            return findRows(indexOfColumn(a_strColumnName), a_strSearchItem);
        }
        public List<string[]> findRows(int a_nColumnNr, string a_strSearchItem)
        {
            List<int> indexes = findRowIndexes(a_nColumnNr, a_strSearchItem);
            List<string[]> result = new List<string[]>(indexes.Count);
            for (int i = 0; i < indexes.Count; i++)
            {
                result.Add(getRowCopy(indexes[i]));
            }
            return result;
        }

        /**
         * Index(starting at 0)
         */
        public List<int> findRowIndexes(string a_strColumnName, string a_strSearchItem)
        {
            return findRowIndexes(indexOfColumn(a_strColumnName), a_strSearchItem);
        }
        /**
* Index(starting at 0)
*/
        public List<int> findRowIndexes(int a_nColumnNr, string a_strSearchItem)
        {
            // findRowIndex may land anywhere inside a run of equal cells, so the run is extended
            // both ways. Example: for cells "a","b","b","b","c" and a hit at 2, the result is 1,
            // 2, 3.
            if (a_nColumnNr == m_nSortIndex)
            {
                //Hier können wir auf eine sortierte Spalte zugreifen und damit den schnellen findRow-Mechanismus benutzen:
                int foundIndex = findRowIndex(a_nColumnNr, a_strSearchItem);
                if (foundIndex < 0)
                {
                    return new List<int>();
                }

                int startIndex = foundIndex;
                while (startIndex > 0 && getItem(a_nColumnNr, startIndex - 1) == a_strSearchItem)
                {
                    startIndex--;
                }
                int endIndex = foundIndex;
                while (endIndex < m_rows.Count - 1 && getItem(a_nColumnNr, endIndex + 1) == a_strSearchItem)
                {
                    endIndex++;
                }
                List<int> result = new List<int>(endIndex - startIndex + 1);
                for (int i = 0; i < endIndex - startIndex + 1; i++)
                {
                    result.Add(startIndex + i);
                }
                return result;
            }
            //Hier hilft leider nur ein manueller Vergleich der einzelnen Items:
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            // Only this unsorted path accepts an empty search item, which matches empty cells and
            // short rows; the sorted path throws for it.
            List<int> liResult = new List<int>();

            int iRow = 0;
            foreach (string[] row in m_rows)
            {
                string item = string.Empty;
                if (row.Length > a_nColumnNr)
                {
                    item = row[a_nColumnNr];
                }
                if (item == a_strSearchItem)
                {
                    liResult.Add(iRow);
                }
                iRow++;
            }

            return liResult;
        }
        /// <summary>
        /// The result keeps the order of the given names.
        /// </summary>
        private int[] convertColumnNamesToIndexes(IList<string> a_strColumns)
        {
            int[] res = new int[a_strColumns.Count];
            int i = 0;
            foreach (string strColName in a_strColumns)
            {
                res[i] = indexOfColumn(strColName);
                i++;
            }
            return res;
        }
        private static void printFixedLength(string a_strText, int a_nWidth)
        {
            // Right-aligns the text by padding on the left; the width must be at least the text
            // length, or the String constructor throws.
            Console.Write(new String(' ', a_nWidth - a_strText.Length));
            Console.Write(a_strText);
        }
        private static void printFixedLengthCenter(string a_strText, int a_nWidth)
        {
            //für größere Zeichen-Sets vielleicht besser die MeasureString-Funktion benutzen:
            int rest = (a_nWidth - a_strText.Length) / 2;
            // Splits the slack with the smaller half on the left. Example: width 10 and "abc" give
            // 3 spaces, the text, then 4 spaces.
            Console.Write(new String(' ', rest));
            Console.Write(a_strText);
            Console.Write(new String(' ', a_nWidth - rest - a_strText.Length));
        }
        public void printToConsole()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(name);
            //Spaltenbreiten ermitteln:
            int[] colWidth = new int[columnCount];
            for (int iCol = 0; iCol < colWidth.Length; iCol++)
            {
                // Each width is the longest of the header and every cell, plus one. This leaves at
                // least one space between right-aligned columns and keeps printFixedLength's
                // padding non-negative.
                colWidth[iCol] = getColumnName(iCol).Length + 1;
                for (int iRow = 0; iRow < rowCount; iRow++)
                {
                    if (getItem(iCol, iRow).Length + 1 > colWidth[iCol])
                    {
                        colWidth[iCol] = getItem(iCol, iRow).Length + 1;
                    }
                }
            }
            //Header:
            for (int iCol = 0; iCol < colWidth.Length; iCol++)
            {
                printFixedLength(getColumnName(iCol), colWidth[iCol]);
            }
            Console.WriteLine();
            // The header prints white and the cells gray, and the console color stays gray
            // afterwards.
            Console.ForegroundColor = ConsoleColor.Gray;
            //content:
            for (int iRow = 0; iRow < rowCount; iRow++)
            {
                for (int iCol = 0; iCol < colWidth.Length; iCol++)
                {
                    printFixedLength(getItem(iCol, iRow), colWidth[iCol]);
                }
                Console.WriteLine();
            }
        }

        public int rowCount
        {
            get
            {
                return getRowCount();
            }
        }
        public int columnCount
        {
            get
            {
                return getColumnCount();
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string columnDebugDisplay
        {
            get
            {
                string result = "";
                int i = 0;
                // Builds text such as "0:Id;1:Name(sortiert)", marking the sorted column.
                foreach (string column in m_columns)
                {
                    if (result != "")
                        result += ";";
                    result = result + i + ":" + column;
                    if (i == m_nSortIndex) result += "(sortiert)";
                    i++;
                }
                return result;
            }
        }

        //Wir rufen hier nur die spezialisierten Fkts. auf
        public int findRowIndex(string a_strColumnName, string a_strSearchItem)
        {
            return findRowIndex(indexOfColumn(a_strColumnName), a_strSearchItem);
        }
        public void sort(string a_strColumnName)
        {
            sort(indexOfColumn(a_strColumnName));
        }
        public IEnumerable<string> columns
        {
            get
            {
                return m_columns;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void copyDataFrom(CTurboDataTable a_tableCopyFrom)
        {
            if (m_parentLoadDataSet != null)
            {
                loadDataFromTemp();
            }
            if (a_tableCopyFrom.m_parentLoadDataSet != null)
            {
                a_tableCopyFrom.loadDataFromTemp();
            }

            // The column lists and rows become shared with the source table by reference, not
            // copied, so later changes through either table show in both; the sort index and
            // numeric flag stay this table's own.
            m_columns = a_tableCopyFrom.m_columns;
            m_columnsDict = a_tableCopyFrom.m_columnsDict;
            m_rows = a_tableCopyFrom.m_rows;

            //Hier muss neu sortiert werden, da kopierte Eigenschaften auf noch nicht kopierten Objekten basieren
            if (m_nSortIndex >= 0)
            {
                // Re-sorting also recomputes m_bNumericSort for the new data.
                sort(m_nSortIndex);
            }
        }
        /// <summary>
        /// As an iterator, it loads and loops only once enumeration starts, and it re-reads
        /// m_rows.Count on each step.
        /// </summary>
        public IEnumerable<CTurboDataTableRow> rows
        {
            get
            {
                if (m_parentLoadDataSet != null)
                {
                    loadDataFromTemp();
                }
                for (int i = 0; i < m_rows.Count; i++)
                {
                    yield return new CTurboDataTableRow(i, this);
                }
            }
        }
    }
    /// <summary>
    /// A view of one row by position that holds no data of its own, so it shows whatever the table
    /// holds at that index when read, which shifts after rows are inserted or deleted.
    /// </summary>
    public class CTurboDataTableRow
    {
        private readonly int m_nRow;
        private readonly CTurboDataTable m_table;
        internal CTurboDataTableRow(int a_nRow, CTurboDataTable a_table)
        {
            m_nRow = a_nRow;
            m_table = a_table;
        }

        public string this[string a_strValue]
        {
            get
            {
                int nColumn = m_table.indexOfColumn(a_strValue);
                if (nColumn < 0)
                {
                    throw new Exception("Missing Column '" + a_strValue + "' in " + m_table.name);
                }
                // Unknown names throw from indexOfColumn; short rows yield String.Empty, but a
                // null cell comes back as null, unlike getItem.
                string[] row = m_table.getRow(m_nRow);
                if (nColumn < row.Length)
                {
                    return row[nColumn];
                }
                return String.Empty;
            }
        }
    }
}
