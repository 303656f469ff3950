/*
 * Holds the reset entries of a database, keyed by numeric ID, and moves them between an in-memory
 * SortedList and a "_RESET" table in a CTurboDataSet. loadFrom clears the list, reads ID, Name and
 * the two optional aspect columns from each row, and removes the table from the data set only
 * after every row has been read. saveTo rebuilds the table from the list. If any loaded ID starts
 * with 0x, the parent database's saveWithHex flag is set, and saveTo then uses that flag to choose
 * how IDs are written.
 */
using System;
using System.Linq;

namespace IXRIRIO.TroDatabase
{
   public class CResetTable : CTroDBObject, ITroTable
   {
      public CResetTable(CTroDatabase a_parent)
      {
         this.parent = a_parent;
      }

      public override CTroDatabase database
      {
         get
         {
            return parent;
         }
      }

      /// <summary>
      /// Keyed by entry ID, so saveTo writes rows in ascending signed order, and a duplicate ID
      /// during load makes Add throw.
      /// </summary>
      public System.Collections.Generic.SortedList<int, CResetEntry> resetEntriesList
      {
         get;
      } = new System.Collections.Generic.SortedList<int, CResetEntry>();

      #region ITroTable Members

      public CTroDatabase parent
      {
         get;
         set;
      }

      public void loadFrom(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
      {
         resetEntriesList.Clear();

         IXRIRIO.TurboDataSet.CTurboDataTable table = a_DataSet.getTable("_RESET");
         if (table == null)
            return;

         // Column checks run only when rows exist, so an empty _RESET table without ID or Name
         // still loads as an empty list.
         if (table.getRowCount() != 0)
         {
            // Min arrangement
            if (!table.containsColumn("ID"))
               throw new System.Exception("_RESET Tabelle muss eine Spalte ID haben.");
            if (!table.containsColumn("Name"))
               throw new System.Exception("_RESET Tabelle muss eine Spalte Name haben.");
         }

         try
         {
            for (int xi = 0; xi < table.getRowCount(); xi++)
            {
               CResetEntry item = new CResetEntry(this);

               string strID = table.getItem("ID", xi);
               // Convert.ToUInt32 with base 16 accepts the 0x prefix: "0x0000000A" gives 10, and
               // "0xFFFFFFFF" becomes -1 after the cast to int. Setting saveWithHex on the parent
               // changes how saveTo writes IDs, both here and in any other table that reads the
               // same flag.
               if (strID.StartsWith("0x"))
               {
                  parent.saveWithHex = true;
                  item.id = (int)System.Convert.ToUInt32(strID, 16);
               }
               else
               {
                  item.id = (int)System.UInt32.Parse(strID);
               }

               item.name = table.getItem("Name", xi);

               if (table.containsColumn("AllTargetAspects"))
                  item.allTargetAspects = table.getItem("AllTargetAspects", xi);

               if (table.containsColumn("AnyTargetAspects"))
                  item.anyTargetAspects = table.getItem("AnyTargetAspects", xi);

               resetEntriesList.Add(item.id, item);
            }
         }
         catch (System.Exception ex)
         {
            // Any failure in the loop, such as a non-numeric or duplicate ID, is rethrown with the
            // table name prefixed. The original exception is not attached, and the table stays in
            // the data set.
            throw new System.Exception("Tabelle _RESET : " + ex.Message);
         }

         a_DataSet.removeTable("_RESET");
      }

      public void saveTo(IXRIRIO.TurboDataSet.CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
      {
         IXRIRIO.TurboDataSet.CTurboDataTable table = new IXRIRIO.TurboDataSet.CTurboDataTable("_RESET");
         table.addColumn("ID");
         table.addColumn("Name");
         int nColumnCount = 2;

         // Each aspect column is added only if at least one entry has a non-empty value for it, so
         // data without aspects keeps the two-column layout.
         bool bWriteAllTargetAspects = resetEntriesList.Any(kvp => !string.IsNullOrEmpty(kvp.Value.allTargetAspects));
         bool bWriteAnyTargetAspects = resetEntriesList.Any(kvp => !string.IsNullOrEmpty(kvp.Value.anyTargetAspects));
         if (bWriteAllTargetAspects)
         {
            table.addColumn("AllTargetAspects");
            nColumnCount++;
         }
         if (bWriteAnyTargetAspects)
         {
            table.addColumn("AnyTargetAspects");
            nColumnCount++;
         }

         foreach (CResetEntry file in resetEntriesList.Values)
         {
            string[] data = new string[nColumnCount];
            // The ID is written unsigned, in hex when saveWithHex is set, otherwise in decimal.
            data[0] = parent.saveWithHex ? "0x" + file.id.ToString("x8") : ((uint)file.id).ToString();
            data[1] = file.name;

            // Optional values fill the slots after Name in the order their columns were added,
            // which keeps each value under its own header.
            int nCurrentCol = 2;
            if (bWriteAllTargetAspects)
            {
               data[nCurrentCol] = file.allTargetAspects;
               nCurrentCol++;
            }
            if (bWriteAnyTargetAspects)
            {
               data[nCurrentCol] = file.anyTargetAspects;
               nCurrentCol++;
            }
            table.addRow(data);
         }

         a_DataSet.addTable(table);
      }

      #endregion
   }

}
