using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Provides extension methods for class <see cref="CTurboDataTable">.
    /// </summary>
    public static class CTurboDataTableTypeExtension
    {
        #region Public methods

        /// <summary>
        /// For each row of the data table the action is executed.
        /// If an exception occurs while processing, an <see cref="Exception"/> will be thrown that wraps the original
        /// exception.
        /// </summary>
        /// <param name="a_rowAction">
        /// The action that shall be executed for each row of the data table.
        /// The action may have one parameter of type <see cref="String"/>[] that provides the data of the current
        /// row.
        /// </param>
        [DebuggerStepThrough]
        public static void foreachRowDo
        (
          this CTurboDataTable a_turboDataTable,
          Action<string[]>     a_action
        )
        {
            a_turboDataTable.foreachRowDo(0, a_action, true);
        }

        /// <summary>
        /// For each row of the data table the action is executed.
        /// If an exception occurs while processing, an <see cref="Exception"/> will be thrown that wraps the original
        /// exception.
        /// </summary>
        /// <param name="a_turboDataTable">
        /// The current data table.
        /// </param>
        /// <param name="a_action">
        /// The action that shall be executed for each row of the data table.
        /// The action may have one parameter of type <see cref="String"/>[] that provides the data of the current
        /// row.
        /// </param>
        /// <param name="a_wrapException">
        /// If the value of this parameter is true, the original exception will be wrapped in a new <see cref="Exception"/>,
        /// otherwise the original exception will be thrown.
        /// </param>
        [DebuggerStepThrough]
        public static void foreachRowDo
        (
          this CTurboDataTable a_turboDataTable,
          Action<string[]>     a_action,
          bool                 a_wrapException = true
        )
        {
            // A two-argument call binds to the overload above, because C# prefers candidates
            // without omitted optional parameters.
            a_turboDataTable.foreachRowDo(0, a_action, a_wrapException);
        }

        /// <summary>
        /// For each row of the data table the action is executed.
        /// If an exception occurs while processing, an <see cref="Exception"/> will be thrown that wraps the original
        /// exception.
        /// </summary>
        /// <param name="a_startIndex">
        /// The first row of the turbo data table that which to start processing. The first row has an index of <c>0</c>.
        /// </param>
        /// <param name="a_rowAction">
        /// The action that shall be executed for each row of the data table.
        /// The action may have one parameter of type <see cref="String"/>[] that provides the data of the current
        /// row.
        /// </param>
        /// <param name="a_wrapException">
        /// If the value of this parameter is true, the original exception will be wrapped in a new <see cref="Exception"/>,
        /// otherwise the original exception will be thrown.
        /// </param>
        public static void foreachRowDo
        (
          this CTurboDataTable a_turboDataTable,
          int                 a_startIndex,
          Action<string[]>    a_action,
          bool                a_wrapException = true
        )
        {
            // A start equal to rowCount is allowed and processes no rows.
            if (a_startIndex < 0 || a_startIndex > a_turboDataTable.rowCount)
            {
                throw new ArgumentOutOfRangeException("The start index may not be negative or greater than the number of rows!");
            }
            try
            {
                // The row count is read once, so rows the action adds are not visited.
                int rowCount = a_turboDataTable.rowCount;
                for (int rowIndex = a_startIndex; rowIndex < rowCount; rowIndex++)
                {
                    var rowData = a_turboDataTable.getRow(rowIndex);
                    a_action(rowData);
                }
            }
            catch (Exception exception)
            {
                // The wrapper adds the table name. Plain throw keeps the original stack trace.
                if (a_wrapException)
                {
                    throw new Exception("An error occurred while processing Turbo Data Table \"" + a_turboDataTable.name + "\" !", exception);
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the column data of a single row.
        /// </summary>
        /// <param name="a_rowIndex">
        /// The index of the row that is to be queried.
        /// </param>
        /// <param name="a_columnName">
        /// The name of the column that is to be queried.
        /// </param>
        /// <returns>
        /// The column data.
        /// </returns>
        public static string getValue
        (
          this CTurboDataTable a_turboDataTable,
          int a_rowIndex,
          string a_columnName
        )
        {
            int nColumnIndex = a_turboDataTable.indexOfColumn(a_columnName);
            string[] rowData = a_turboDataTable.getRow(a_rowIndex);
            return rowData[nColumnIndex];
        }

        /// <summary>
        /// Returns the index of the data column with the specified name.
        /// </summary>
        /// <param name="a_columnName">
        /// The name of the data column for which to get the index. Column names are case-sensitive.
        /// </param>
        /// <param name="a_throwException">
        /// Flag that controls whether an exception shall be thrown if the data table does not have a column with the
        /// requested name.
        /// </param>
        /// <returns>
        /// An index that maps to the position of the column with the specified name in the 
        /// <see cref="CTurboDataTable"> collection, or -1 if the column is not in the collection.
        /// </returns>
        public static int indexOfColumn
        (
          this CTurboDataTable a_turboDataTable,
          string               a_columnName,
          bool                 a_throwException
        )
        {
            // With the flag true, lookup goes straight to the table's own indexOfColumn, and its
            // handling of a missing column applies.
            if (!a_throwException && !a_turboDataTable.containsColumn(a_columnName))
            {
                return -1;
            }

            return a_turboDataTable.indexOfColumn(a_columnName);
        }

        /// <summary>
        /// Identical means the same name, column count and row count, and every column here exists
        /// there with equal values row by row. Column order may differ, but row order must match.
        /// </summary>
        public static bool isIdenticalTo(this CTurboDataTable a_turboDataTable, CTurboDataTable a_turboDataTableForComparisson)
        {
            if (a_turboDataTableForComparisson == null)
            {
                throw new ArgumentNullException("The argument 'a_turboDataTableForComparisson' shall not be null!");
            }
            if (a_turboDataTable.name != a_turboDataTableForComparisson.name)
            {
                return false;
            }
            if (a_turboDataTable.columnCount != a_turboDataTableForComparisson.columnCount)
            {
                return false;
            }
            if (a_turboDataTable.rowCount != a_turboDataTableForComparisson.rowCount)
            {
                return false;
            }

            foreach (string columnName in a_turboDataTable.columns)
            {
                int index1Column = a_turboDataTable.indexOfColumn(columnName);
                int index2Column = a_turboDataTableForComparisson.indexOfColumn(columnName, false);
                if (index2Column < 0)
                {
                    return false;
                }

                for (int nRow = 0; nRow < a_turboDataTable.rowCount; nRow++)
                {
                    string[] values1 = a_turboDataTable.getRow(nRow);
                    string[] values2 = a_turboDataTableForComparisson.getRow(nRow);
                    // Null and empty count as equal. Other values are compared exactly, with case.
                    if (!(string.IsNullOrEmpty(values1[index1Column]) && string.IsNullOrEmpty(values2[index2Column])))
                    {
                        if (values1[index1Column] != values2[index2Column])
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        public static IList<string> loadColumn
        (
          this CTurboDataTable a_turboDataTable,
          string               a_columnName
        )
        {
            try
            {
                int nColumnIndex = a_turboDataTable.indexOfColumn(a_columnName);
                List<string> data = new List<string>(a_turboDataTable.rowCount);
                a_turboDataTable.foreachRowDo(
                  (string[] rowData) => { data.Add(rowData[nColumnIndex].Trim()); });
                return data;
            }
            catch (Exception exception)
            {
                // Row failures are already wrapped by foreachRowDo, so they arrive wrapped twice.
                throw new Exception("Could not load content from table \"" + a_turboDataTable.name + "\" !", exception);
            }
        }

        /// <summary>
        /// Each row holds a whole key/value pair in one column, parsed by
        /// CStringKeyValuePair.parse. A duplicate key throws.
        /// </summary>
        public static IDictionary<string, string> loadContentToDictionary
        (
          this CTurboDataTable a_turboDataTable,
          string               a_stringKeyValuePairColumnName
        )
        {
            try
            {
                int stringKeyValuePairColumnIndex = a_turboDataTable.indexOfColumn(a_stringKeyValuePairColumnName);
                Dictionary<string, string> dataDic = new Dictionary<string, string>(a_turboDataTable.rowCount);
                a_turboDataTable.foreachRowDo(
                  (string[] a_rowData) =>
                  {
                      CStringKeyValuePair stringKeyValuePair = CStringKeyValuePair.parse(a_rowData[stringKeyValuePairColumnIndex]);
                      dataDic.Add(stringKeyValuePair.key, stringKeyValuePair.value);
                  });
                return dataDic;
            }
            catch (Exception exception)
            {
                throw new Exception("Could not load content from table \"" + a_turboDataTable.name + "\" !", exception);
            }
        }

        /// <summary>
        /// Keys are trimmed but values are kept as stored. Duplicates after trimming throw, e.g.
        /// "a" and "a ".
        /// </summary>
        public static IDictionary<string, string> loadContentToDictionary
        (
          this CTurboDataTable a_turboDataTable,
          string               a_keyColumnName,
          string               a_valueColumnName
        )
        {
            try
            {
                int nIdColumnIndex    = a_turboDataTable.indexOfColumn(a_keyColumnName);
                int nValueColumnIndex = a_turboDataTable.indexOfColumn(a_valueColumnName);
                Dictionary<string, string> dataDic = new Dictionary<string, string>(a_turboDataTable.rowCount);
                a_turboDataTable.foreachRowDo(
                  (string[] rowData) => { dataDic.Add(rowData[nIdColumnIndex].Trim(), rowData[nValueColumnIndex]); });
                return dataDic;
            }
            catch (Exception exception)
            {
                throw new Exception("Could not load content from table \"" + a_turboDataTable.name + "\" !", exception);
            }
        }

        /// <summary>
        /// Both types need a TypeDescriptor converter that accepts strings. ConvertFrom uses the
        /// current culture, so "1,5" may parse differently per machine.
        /// </summary>
        public static IDictionary<KeyType, ValueType> loadContentToDictionary<KeyType, ValueType>
        (
          this CTurboDataTable a_turboDataTable,
          string               a_keyColumnName,
          string               a_valueColumnName
        )
        {
            try
            {
                int nIdColumnIndex    = a_turboDataTable.indexOfColumn(a_keyColumnName);
                int nValueColumnIndex = a_turboDataTable.indexOfColumn(a_valueColumnName);
                Dictionary<KeyType, ValueType> dataDic = new Dictionary<KeyType, ValueType>(a_turboDataTable.rowCount);
                TypeConverter keyTypeConverter   = TypeDescriptor.GetConverter(typeof(KeyType));
                TypeConverter valueTypeConverter = TypeDescriptor.GetConverter(typeof(ValueType));
                a_turboDataTable.foreachRowDo(
                  (string[] rowData) =>
                  {
                      string keyAsString   = rowData[nIdColumnIndex].Trim();
                      string valueAsString = rowData[nValueColumnIndex];

                      KeyType key     = (KeyType)keyTypeConverter.ConvertFrom(keyAsString);
                      ValueType value = (ValueType)valueTypeConverter.ConvertFrom(valueAsString);

                      dataDic.Add(key, value);
                  });
                return dataDic;
            }
            catch (Exception exception)
            {
                throw new Exception("Could not load content from table \"" + a_turboDataTable.name + "\" !", exception);
            }
        }

        /// <summary>
        /// Keeps duplicates and row order, unlike the dictionary overloads. Keys are trimmed.
        /// </summary>
        public static IList<KeyValuePair<string, string>> loadContentToList
        (
          this CTurboDataTable a_turboDataTable,
          string               a_keyColumnName,
          string               a_valueColumnName
        )
        {
            try
            {
                int nIdColumnIndex    = a_turboDataTable.indexOfColumn(a_keyColumnName);
                int nValueColumnIndex = a_turboDataTable.indexOfColumn(a_valueColumnName);
                List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>(a_turboDataTable.rowCount);
                a_turboDataTable.foreachRowDo(
                  (string[] rowData) => { data.Add(new KeyValuePair<string, string>(rowData[nIdColumnIndex].Trim(), rowData[nValueColumnIndex])); });
                return data;
            }
            catch (Exception exception)
            {
                throw new Exception("Could not load content from table \"" + a_turboDataTable.name + "\" !", exception);
            }
        }

        [DebuggerStepThrough]
        public static void saveContentFromDictionary
        (
          this CTurboDataTable       a_turboDataTable,
          IDictionary<string, string> a_content,
          string                     a_keyColumnName,
          string                     a_valueColumnName
        )
        {
            a_turboDataTable.saveContentFromDictionary<string, string>(a_content, a_keyColumnName, a_valueColumnName);
        }

        public static void saveContentFromDictionary<KeyType, ValueType>
        (
          this CTurboDataTable         a_turboDataTable,
          IDictionary<KeyType, ValueType> a_content,
          string                       a_keyColumnName,
          string                       a_valueColumnName
        )
        {
            // Both columns must already exist; the table is never extended.
            if (!a_turboDataTable.containsColumn(a_keyColumnName))
            {
                throw new ArgumentException(String.Format("The turbo data table does not contain a column with name '{0}'!", a_keyColumnName));
            }
            if (!a_turboDataTable.containsColumn(a_valueColumnName))
            {
                throw new ArgumentException(String.Format("The turbo data table does not contain a column with name '{0}'!", a_valueColumnName));
            }

            int nKeyColumnIndex   = a_turboDataTable.indexOfColumn(a_keyColumnName);
            int nValueColumnIndex = a_turboDataTable.indexOfColumn(a_valueColumnName);
            foreach (var entry in a_content)
            {
                // Keys are matched by ToString text. A matching row is updated in place; otherwise
                // a new row is appended.
                int nRowIndex = a_turboDataTable.findRowIndex(nKeyColumnIndex, entry.Key.ToString());
                if (nRowIndex >= 0)
                {
                    a_turboDataTable.setItem(a_valueColumnName, nRowIndex, entry.Value.ToString());
                }
                else
                {
                    // The other columns of the new row stay null. A null dictionary value throws
                    // on ToString.
                    string[] data = new string[a_turboDataTable.columnCount];
                    data[nKeyColumnIndex]   = entry.Key.ToString();
                    data[nValueColumnIndex] = entry.Value.ToString();
                    a_turboDataTable.addRow(data);
                }
            }
        }
        #endregion // Public methods
    }
}
