/*
 * Keeps the separator entries keyed by ID and converts them to and from a "_SEPARATOR" table in a
 * CTurboDataSet. loadFrom resolves each Name through the language table into an lstring. saveTo
 * turns each name back into a token with saveTolken and can add a readable NameD column. The ID
 * format follows the parent database's shared saveWithHex flag, which loading sets as soon as any
 * ID starts with 0x.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
   public class CSeparatorTable : CTroDBObject, ITroTable
   {
      public CSeparatorTable(CTroDatabase a_parent)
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

      public System.Collections.Generic.SortedList<int, CSeparatorEntry> separatorEntries
      {
         get;
      } = new System.Collections.Generic.SortedList<int, CSeparatorEntry>();

      #region ITroTable Members
      public CTroDatabase parent
      {
         get;
         set;
      }

      public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
      {
         // Clearing first means that a missing _SEPARATOR table leaves the list empty rather than
         // keeping earlier entries.
         separatorEntries.Clear();

         CTurboDataTable table = a_DataSet.getTable("_SEPARATOR");
         if (table == null)
            return;

         // Minimalanforderungen
         if (table.getRowCount() != 0)
         {
            if (!table.containsColumn("ID"))
               throw new System.Exception("_SEPARATOR Tabelle muss eine Spalte ID haben.");
            if (!table.containsColumn("Name"))
               throw new System.Exception("_SEPARATOR Tabelle muss eine Spalte Name haben.");
         }

         try
         {
            for (int xi = 0; xi < table.getRowCount(); xi++)
            {
               CSeparatorEntry item = new CSeparatorEntry(this);

               string strID = table.getItem("ID", xi);
               // Hex IDs such as "0x0000000A" parse to 10. Decimal IDs go through UInt32.Parse, so
               // a negative or non-numeric ID throws and is reported with the table name.
               if (strID.StartsWith("0x"))
               {
                  this.parent.saveWithHex = true;
                  item.id = (int)System.Convert.ToUInt32(strID, 16);
               }
               else
               {
                  item.id = (int)System.UInt32.Parse(strID);
               }
               item.name = a_LanguageTable.getLString(table.getItem("Name", xi), lstring.Source.SeparatorName);

               separatorEntries.Add(item.id, item);
            }
         }
         catch (System.Exception ex)
         {
            throw new System.Exception("Tabelle _SEPARATOR : " + ex.Message);
         }

         a_DataSet.removeTable("_SEPARATOR");
      }

      /// <summary>
      /// With saveWithHex set, an ID is written as 0x plus eight lowercase hex digits, so 10
      /// becomes "0x0000000a"; otherwise it is written in plain decimal.
      /// </summary>
      string convertIDtoString(int a_nID)
      {
         if (this.parent.saveWithHex)
         {
            return "0x" + a_nID.ToString("x8");
         }
         else
         {
            return a_nID.ToString();
         }
      }

      public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
      {
         CTurboDataTable table = new CTurboDataTable("_SEPARATOR");
         table.addColumn("ID");
         table.addColumn("Name");
         int nColumnCount = 2;
         // NameD is only a readable copy of the name for explain output, and loadFrom never reads
         // it.
         if (a_bExplain)
         {
            table.addColumn("NameD");
            nColumnCount++;
         }

         foreach (CSeparatorEntry item in separatorEntries.Values)
         {
            string[] data = new string[nColumnCount];

            data[0] = convertIDtoString(item.id);
            data[1] = a_LanguageTable.saveTolken(item.name);
            if (a_bExplain)
               data[2] = item.name.ToString();

            table.addRow(data);
         }

         a_DataSet.addTable(table);
      }
      #endregion

      public override string ToString()
      {
         return "_SEPARATOR";
      }

   }
}
