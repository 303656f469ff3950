/*
 * Holds one STRUCT_ table: an ordered list of items, each read from the Item ID column into a
 * CFunctionLinkedString. loadFrom sorts the rows by their ID column, appends the items in that
 * order and uses the table name as the struct name. saveTo renumbers the items from 1 in list
 * order. The item list is created once in the constructor for the version table's parent, and
 * later loads and copies reuse it.
 */
using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
   public class CStructTable : CTroDBObject, ITroTable
   {
      public CStructTable(CVersionTable a_parent)
      {
         this.parent = a_parent;
         items = new CFunctionParameterList(a_parent.parent);
      }

      public CStructTable(CVersionTable a_parent, CStructTable a_ToCopy)
      {
         parent = a_parent;
         items = new CFunctionParameterList(a_parent.parent);
         copyFrom(a_ToCopy);
      }

      /// <summary>
      /// Existing items are cleared, and each source item is rebuilt through the
      /// CFunctionLinkedString constructor that takes the original, so the two lists do not share
      /// entries.
      /// </summary>
      public void copyFrom(CStructTable a_ToCopy)
      {
         name = a_ToCopy.name;
         items.parameters.Clear();
         foreach (CFunctionLinkedString fp in a_ToCopy.items.parameters)
         {
            items.parameters.Add(new CFunctionLinkedString(fp));
         }
      }

      public CVersionTable parent
      {
         get;
         set;
      }

      #region TroDBObject Members

      public override CTroDatabase database
      {
         get
         {
            return parent.parent;
         }
      }

      #endregion

      public string name
      {
         get;
         set;
      }

      public CFunctionParameterList items
      {
         get;
         set;
      }

      #region ITroTable Members

      public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
      {
         items.parameters.Clear();

         // The case-sensitive prefix check runs before the lookup, so a wrongly named table fails
         // even if it is present.
         if (!a_strTableName.StartsWith("STRUCT_"))
            throw new System.Exception("Tabelle " + a_strTableName + ": STRUCT Tabellen müssen mit STRUCT_ beginnen !");

         CTurboDataTable table = a_DataSet.getTable(a_strTableName);
         if (table == null)
            throw new System.Exception("Tabelle " + a_strTableName + " wurde nicht gefunden.");

         // Minimalanforderungen
         if (!table.containsColumn("ID"))
            throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte ID haben.");
         if (!table.containsColumn("Item ID"))
            throw new System.Exception(a_strTableName + " Tabelle muss eine Spalte Item ID haben.");

         // Nach spalte ID sortieren
         table.sort(table.indexOfColumn("ID"));

         bool bHasComment = table.containsColumn("CommentD");
         for (int xi = 0; xi < table.getRowCount(); xi++)
         {
            // Without a CommentD column, each item gets a null comment.
            var sComment = bHasComment ? table.getItem("CommentD", xi) : null;
            var newItem = new CFunctionLinkedString(table.getItem("Item ID", xi), a_LanguageTable, lstring.Source.FunctionArgument, sComment, false);
            items.parameters.Add(newItem);

         }

         name = a_strTableName;
         a_DataSet.removeTable(a_strTableName);
      }

      public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
      {
         CTurboDataTable table = new CTurboDataTable(name);
         table.addColumn("ID");
         table.addColumn("Item ID");
         int nColumnCount = 2;
         if (a_bExplain)
         {
            table.addColumn("CommentD");
            nColumnCount++;
         }

         // IDs are regenerated rather than kept, so three items get "1", "2" and "3", and gaps or
         // the original numbers from the loaded file are lost.
         int nCounter = -1;
         foreach (CFunctionLinkedString par in items.parameters)
         {
            nCounter++;
            string[] data = new string[nColumnCount];

            data[0] = (nCounter + 1).ToString();
            data[1] = par.saveTolken(a_LanguageTable);
            if (a_bExplain)
               data[2] = par.getComment();

            table.addRow(data);
         }

         a_DataSet.addTable(table);
      }

      #endregion

      public override string ToString()
      {
         return name;
      }
   }

}
