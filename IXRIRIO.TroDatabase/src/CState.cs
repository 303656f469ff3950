/*
 * Holds a parameter's flags as separate booleans, parsed from and written back to a string of
 * single-letter codes. parse clears every flag and then sets one flag per letter, and ToString
 * emits the letters in a fixed order. When the database's _STATIC version is 4.2 or newer, read
 * and write always report true and the R and W letters are left out on output, so those two stored
 * flags only matter for older formats. The database is reached from the owning IParameter through
 * four parent steps.
 */
using System;

namespace IXRIRIO.TroDatabase
{
   public class CState : CTroDBObject
   {
      public CState(IParameter a_parent)
      {
         this.parent = a_parent;
      }

      public CState(IParameter a_parent, string a_strToken)
      {
         parent = a_parent;
         parse(a_strToken);
      }

      /// <summary>
      /// Copies the backing fields m_bRead and m_bWrite rather than the read and write properties,
      /// so the stored values survive even while the version rule forces those getters to true.
      /// </summary>
      public CState(IParameter a_parent, CState a_StateToCopy)
      {
         this.parent = a_parent;
         action = a_StateToCopy.action;
         checkDeviceBeforeOpening = a_StateToCopy.checkDeviceBeforeOpening;
         m_bRead = a_StateToCopy.m_bRead;
         status = a_StateToCopy.status;
         keepUnchangedByLoadingDefaults = a_StateToCopy.keepUnchangedByLoadingDefaults;
         m_bWrite = a_StateToCopy.m_bWrite;
         execute = a_StateToCopy.execute;
         info = a_StateToCopy.info;
         direct = a_StateToCopy.direct;
         m_bMutable = a_StateToCopy.m_bMutable;
      }

      public IParameter parent
      {
         get;
         set;
      }

      public override CTroDatabase database
      {
         get
         {
            return parent.parent.parent.parent;
         }
      }

      /// <summary>
      /// Input is case-insensitive and may come in any order, so "rw" and "WR" both set read and
      /// write. An empty string leaves every flag false, a repeated letter throws, and any other
      /// character, such as a space or digit, throws as unknown.
      /// </summary>
      public void parse(string a_strToken)
      {
         // All flags are cleared first, so parsing again replaces the previous state instead of
         // merging with it.
         action = false;
         checkDeviceBeforeOpening = false;
         direct = false;
         m_bRead = false;
         status = false;
         keepUnchangedByLoadingDefaults = false;
         m_bWrite = false;
         execute = false;
         info = false;
         m_bMutable = false;

         a_strToken = a_strToken.ToUpperInvariant();

         foreach (var chr in a_strToken)
         {
            switch (chr)
            {
               case 'A':
                  if (action)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  action = true;
                  break;

               case 'C':
                  if (checkDeviceBeforeOpening)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  checkDeviceBeforeOpening = true;
                  break;

               case 'D':
                  if (direct)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  direct = true;
                  break;

               case 'I':
                  if (info)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  info = true;
                  break;

               case 'M':
                  if (m_bMutable)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  m_bMutable = true;
                  break;

               case 'R':
                  if (m_bRead)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  m_bRead = true;
                  break;

               case 'S':
                  if (status)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  status = true;
                  break;

               case 'U':
                  if (keepUnchangedByLoadingDefaults)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  keepUnchangedByLoadingDefaults = true;
                  break;


               case 'W':
                  if (m_bWrite)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  m_bWrite = true;
                  break;

               case 'X':
                  if (execute)
                     throw new System.Exception("Ein Flag darf immer nur einmal vorkommen.");
                  execute = true;
                  break;

               default:
                  throw new System.Exception("Unbekanntes Tolken für Flags:" + chr);
            }
         }
      }

      /// <summary>
      /// Letters are written in the order A C I R W M S U X D whatever the input order was, so "DA"
      /// is written back as "AD".
      /// </summary>
      public override string ToString()
      {
         string strResult = "";
         if (action)
            strResult = strResult + "A";
         if (checkDeviceBeforeOpening)
            strResult = strResult + "C";
         if (info)
            strResult = strResult + "I";
         // For version 4.2 or newer, R and W are omitted because read and write report true there
         // anyway. Parsing such a string later leaves m_bRead and m_bWrite false.
         if (!parent.parent.parent.parent._STATIC.isVersion42OrNewer)
         {
            if (m_bRead)
               strResult = strResult + "R";
            if (m_bWrite)
               strResult = strResult + "W";
         }
         if (m_bMutable)
            strResult = strResult + "M";
         if (status)
            strResult = strResult + "S";
         if (keepUnchangedByLoadingDefaults)
            strResult = strResult + "U";
         if (execute)
            strResult = strResult + "X";
         if (direct)
            strResult = strResult + "D";
         return strResult;
      }

      public bool action
      {
         get;
         set;
      }

      public bool checkDeviceBeforeOpening
      {
         get;
         set;
      }

      public bool direct
      {
         get;
         set;
      }

      public bool info
      {
         get;
         set;
      }

      bool m_bMutable = false;
      public bool mutable
      {
         set
         {
            m_bMutable = value;
         }
         get
         {
            return m_bMutable;
         }
      }

      bool m_bRead = false;
      public bool read
      {
         set
         {
            m_bRead = value;
         }
         get
         {
            // From version 4.2 on, read always reports true; the stored m_bRead is kept but not
            // returned.
            if (parent.parent.parent.parent._STATIC.isVersion42OrNewer)
               return true;
            else
               return m_bRead;
         }
      }

      public bool status
      {
         get;
         set;
      }

      public bool keepUnchangedByLoadingDefaults
      {
         get;
         set;
      }

      bool m_bWrite = false;
      public bool write
      {
         set
         {
            m_bWrite = value;
         }
         get
         {
            // Same rule as read: from version 4.2 on, write always reports true whatever m_bWrite
            // holds.
            if (parent.parent.parent.parent._STATIC.isVersion42OrNewer)
               return true;
            else
               return m_bWrite;
         }
      }

      public bool execute
      {
         get;
         set;
      }
   };
}
