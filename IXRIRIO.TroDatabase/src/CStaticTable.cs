/*
 * Holds the database-wide settings from the "_STATIC" table: a display name, whether a file with a
 * mismatching version may still be loaded, the message for that case, and the database format
 * version. Rows are key/value pairs, with the key in Type and the value in Name. loadFrom requires
 * the table to exist, and saveTo always writes the name but writes the other rows only when they
 * differ from the load defaults. isVersion42OrNewer is the switch that CState reads to choose the
 * newer format.
 */
using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
   public class CStaticTable : CTroDBObject, ITroTable
   {
      public CStaticTable(CTroDatabase a_parent)
      {
         this.parent = a_parent;
         name = new lstring(a_parent._LANGUAGE, lstring.Source.StaticName);
         loadFileWithMissmatchVersionMessage = new lstring(a_parent._LANGUAGE, lstring.Source.StaticLoadFileWithMissmatchVersionMessage);
         databaseVersion = new Version(4, 0);
      }

      public CTroDatabase parent
      {
         get;
         set;
      }

      
      public override CTroDatabase database
      {
         get
         {
            return parent;
         }
      }

      public lstring name
      {
         get;
         set;
      }

      public bool loadFileWithMissmatchVersion
      {
         get;
         set;
      }

      public lstring loadFileWithMissmatchVersionMessage
      {
         get;
         set;
      }

      Version m_version;
      public Version databaseVersion
      {
         get { return m_version; }
         set
         {
            // Only Major and Minor are checked, so a loaded DATABASE_VERSION of "4.1" or "4.1.3"
            // throws NotSupportedException.
            if (value.Major == 4 && value.Minor == 1)
               throw new NotSupportedException("Das Datenbankformat 4.1 gilt als veraltet. Bitte 4.0 oder (besser) 4.2 verwenden.");

            m_version = value;
         }
      }

      public bool isVersion42OrNewer
      {
         get
         {
            // For example, 4.0 gives false, while 4.2 and 5.0 give true.
            return ((databaseVersion.Major > 4) || ((databaseVersion.Major == 4) && (databaseVersion.Minor >= 2)));
         }
      }

      #region ITroTable Members

      public void loadFrom(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, string a_strTableName)
      {
         CTurboDataTable table = a_DataSet.getTable("_STATIC");
         if (table == null)
            throw new System.Exception("Tabelle _STATIC wurde nicht gefunden.");

         // Minimalanforderungen
         if (!table.containsColumn("Type"))
            throw new System.Exception("_STATIC Tabelle muss eine Spalte Type haben.");
         if (!table.containsColumn("Name"))
            throw new System.Exception("_STATIC Tabelle muss eine Spalte Name haben.");

         // Defaults
         databaseVersion = new Version(4, 0);
         loadFileWithMissmatchVersion = true;

         // The defaults are set before the rows are read, so a file with no DATABASE_VERSION row
         // loads as 4.0, and a file with no flag row allows mismatched versions.
         for (int xi = 0; xi < table.getRowCount(); xi++)
         {
            // Type values are compared exactly and case-sensitively. Unknown types are skipped,
            // and if a type appears twice, the later row wins.
            if (table.getItem("Type", xi) == "NAME")
            {
               name = a_LanguageTable.getLString(table.getItem("Name", xi), lstring.Source.StaticName);
            }
            if (table.getItem("Type", xi) == "LOAD_FILE_WITH_MISSMATCH_VERSION")
            {
               loadFileWithMissmatchVersion = System.Boolean.Parse(table.getItem("Name", xi));
            }
            if (table.getItem("Type", xi) == "LOAD_FILE_WITH_MISSMATCH_VERSION_MESSAGE")
            {
               loadFileWithMissmatchVersionMessage = a_LanguageTable.getLString(table.getItem("Name", xi), lstring.Source.StaticLoadFileWithMissmatchVersionMessage);
            }
            if (table.getItem("Type", xi) == "DATABASE_VERSION")
            {
               // Version(string) needs at least major.minor, such as "4.2"; a single number or
               // non-numeric text throws.
               databaseVersion = new Version(table.getItem("Name", xi));
            }
         }

         a_DataSet.removeTable("_STATIC");
      }

      public void saveTo(CTurboDataSet a_DataSet, CLanguageTable a_LanguageTable, bool a_bExplain)
      {
         CTurboDataTable table = new CTurboDataTable("_STATIC");
         table.addColumn("Type");
         table.addColumn("Name");

         table.addRow(new string[] { "NAME", a_LanguageTable.saveTolken(name) });
         // The flag and its message are written only when loading mismatched versions is disabled.
         // Because true is the load default, leaving the rows out still restores the same value.
         if (loadFileWithMissmatchVersion == false)
         {
            table.addRow(new string[] { "LOAD_FILE_WITH_MISSMATCH_VERSION", loadFileWithMissmatchVersion.ToString() });
            table.addRow(new string[] { "LOAD_FILE_WITH_MISSMATCH_VERSION_MESSAGE", a_LanguageTable.saveTolken(loadFileWithMissmatchVersionMessage) });
         }
         // A version below 4.2 is not written, and loading then falls back to 4.0.
         if (isVersion42OrNewer)
         {
            table.addRow(new string[] { "DATABASE_VERSION", databaseVersion.ToString() });
         }

         a_DataSet.addTable(table);
      }

      #endregion

   };
}
