using System;
using System.Collections.Generic;

namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// Eine Zeile in der nutzerdefinierten Tabelle (CUserTable). 
    /// </summary>
    public class CUserTableRow : CTroDBObject
    {
        /// <summary>
        /// Die nutzerdefinierten Spalten. 
        /// </summary>
        public List<CFunctionParameterListLinkedString> userColumns { get; } = new List<CFunctionParameterListLinkedString>();
        //Standardspalten:.
        private bool m_bView = true;
        /// <summary>
        /// Die DeviceID, falls sie verwendet wird. 
        /// </summary>
        public String DeviceID { get; set; } = "";

        /// <summary>
        /// Die gesamte Datenbank, in der diese Nutzerdefinierte Tabelle enthalten ist. 
        /// </summary>
        public override CTroDatabase database { get { return parent.parent.parent; } }

        /// <summary>
        /// Konstruktor. Erzeugt eine neue Zeile.
        /// </summary>
        /// <param name="a_parent">Die Nutzertabelle, in der die neue Zeile enthalten ist.</param>
        public CUserTableRow(CUserTable a_parent)
        {
            // Set first, because the link collections and ICON below read the database through
            // this parent.
            parent = a_parent;
            VISIBLE = new CLinkCollection(a_parent.database);
            LOCKED = new CLinkCollection(a_parent.database);
            READ = new CLinkCollection(a_parent.database);
            WRITE = new CLinkCollection(a_parent.database);
            INVALID = new CLinkCollection(a_parent.database);
            // The icon starts empty, so saveTo writes no ICON column unless a row gets one.
            ICON = new CFunctionLinkedString(a_parent.parent.parent, lstring.Source.ComboboxIcon);
        }

        /// <summary>
        /// Konstruktor. Erzeugt eine neue Zeile im Namensverwaltungseelement a_parent und kopiert ihren
        /// Inhalt aus a_ToCopy. 
        /// </summary>
        /// <param name="a_parent">Die Nutzertabelle, in der die neue Zeile enthalten ist.</param>
        /// <param name="a_ToCopy">Zu kopierende Zeile der Nutzertabelle.</param>
        public CUserTableRow(CUserTable a_parent, CUserTableRow a_ToCopy)
        {
            // The new row belongs to a_parent, not to the copied row's table, so the links resolve
            // against the target database.
            parent = a_parent;
            VISIBLE = new CLinkCollection(a_parent.database);
            LOCKED = new CLinkCollection(a_parent.database);
            READ = new CLinkCollection(a_parent.database);
            WRITE = new CLinkCollection(a_parent.database);
            INVALID = new CLinkCollection(a_parent.database);
            // userColumns is already empty here; each cell is copied so that edits do not reach
            // a_ToCopy.
            userColumns.Clear();
            foreach (CFunctionParameterListLinkedString pllsUserColumn in a_ToCopy.userColumns)
            {
                userColumns.Add(new CFunctionParameterListLinkedString(pllsUserColumn));
            }
            // The collections were just created, so Clear only resets them; each link is copied
            // individually.
            VISIBLE.Clear();
            foreach (CLink lnkLink in a_ToCopy.VISIBLE)
            {
                VISIBLE.Add(new CLink(lnkLink));
            }
            LOCKED.Clear();
            foreach (CLink lnkLink in a_ToCopy.LOCKED)
            {
                LOCKED.Add(new CLink(lnkLink));
            }
            READ.Clear();
            foreach (CLink lnkLink in a_ToCopy.READ)
            {
                READ.Add(new CLink(lnkLink));
            }
            WRITE.Clear();
            foreach (CLink lnkLink in a_ToCopy.WRITE)
            {
                WRITE.Add(new CLink(lnkLink));
            }
            INVALID.Clear();
            foreach (CLink lnkLink in a_ToCopy.INVALID)
            {
                INVALID.Add(new CLink(lnkLink));
            }
            m_bView = a_ToCopy.view;
            // The id is taken over unchanged, so the target table must not already hold it.
            id = a_ToCopy.id;
            ICON = new CFunctionLinkedString(a_ToCopy.ICON);
            DeviceID = a_ToCopy.DeviceID;
        }

        /// <summary>
        /// Die Nutzertabelle, in der die Zeile enthalten ist.
        /// </summary>
        public CUserTable parent { get; set; }

        /// <summary>
        /// Id der Zeile in der Nutzertabelle. 
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Liste der Permissions, die diese Row auf visible schalten.
        ///  Permissions sind als Names in den einzelnen Links enthalten.
        ///  Das Zeichen @ ist als Wildcard für die Versionsnummern erlaubt.
        /// </summary>
        public CLinkCollection VISIBLE { get; set; }

        /// <summary>
        /// Liste der Permissions, die diese Row auf locked schalten.
        ///  Permissions sind als Names in den einzelnen Links enthalten.
        ///  Das Zeichen @ ist als Wildcard für die Versionsnummern erlaubt.
        /// </summary>
        public CLinkCollection LOCKED { get; set; }

        /// <summary>
        /// Liste der Permissions, die diese Row auf read schalten.
        ///  Permissions sind als Names in den einzelnen Links enthalten.
        ///  Das Zeichen @ ist als Wildcard für die Versionsnummern erlaubt.
        /// </summary>
        public CLinkCollection READ { get; set; }

        /// <summary>
        /// Liste der Permissions, die diese Row auf write schalten.
        ///  Permissions sind als Names in den einzelnen Links enthalten.
        ///  Das Zeichen @ ist als Wildcard für die Versionsnummern erlaubt.
        /// </summary>
        public CLinkCollection WRITE { get; set; }

        /// <summary>
        /// Liste der Permissions, die diese Row auf invalid schalten.
        ///  Permissions sind als Names in den einzelnen Links enthalten.
        ///  Das Zeichen @ ist als Wildcard für die Versionsnummern erlaubt.
        /// </summary>
        public CLinkCollection INVALID { get; set; }

        /// <summary>
        /// Optionale View-Spalte
        /// </summary>
        public bool view { get { return m_bView; } set { m_bView = value; } }

        /// <summary>
        /// Wandelt die Nutzerdefinierte Zeile in einen String um. 
        /// </summary>
        /// <returns>Id der Zeile & Wert der Spalte Name. </returns>
        public override string ToString()
        {
            if (parent == null)
                return "ID " + id.ToString();
            // userColumns is indexed by the position in columns, so both lists must stay aligned.
            if (parent.columns.Contains("Name"))
                return id.ToString() + " '" + userColumns[parent.columns.IndexOf("Name")] + "'";
            return "ID " + id.ToString();
        }

        /// <summary>
        /// Das ICON, falls die Tabelle eine ICON-Spalte hat. 
        /// </summary>
        public CFunctionLinkedString ICON { get; set; }
    }
}
