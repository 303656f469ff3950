/*
 * Represents one separator with a numeric ID and a language-dependent name, tied to its
 * CSeparatorTable, which also supplies the database.
 */
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
   public class CSeparatorEntry : CTroDBObject
   {
      public CSeparatorEntry(CSeparatorTable a_parent)
      {
         this.parent = a_parent;
         // Each new entry gets a fresh lstring bound to the database's language table.
         name = new lstring(a_parent.parent._LANGUAGE, lstring.Source.SeparatorName);
      }

      public CSeparatorEntry(CSeparatorTable a_parent, CSeparatorEntry a_ItemToCopy)
      {
         parent = a_parent;
         copyFrom(a_ItemToCopy);
      }

      public void copyFrom(CSeparatorEntry a_ItemToCopy)
      {
         id = a_ItemToCopy.id;
         // The name is rebuilt as a new lstring from the source instead of being assigned, so the
         // two entries do not hold the same instance.
         name = new lstring(a_ItemToCopy.name);
      }

      #region CTroDBObject Members

      public CSeparatorTable parent
      {
         get;
         set;
      }

      public override CTroDatabase database
      {
         get
         {
            return parent.parent;
         }
      }

      #endregion

      public int id
      {
         get;
         set;
      }

      public lstring name
      {
         get;
         set;
      }

      public override string ToString()
      {
         return name.ToString();
      }
   }
}
