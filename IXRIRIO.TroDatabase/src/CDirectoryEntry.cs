/*
 * Holds one directory entry's settings: its linked name and its O/R/W/I state flags. It also holds
 * the function descriptors run for viewing, cyclically, and before or after read, edit and write,
 * plus five SIF_ parameter lists and the SIF_DLL string. The first constructor fills every
 * descriptor with an empty one from the database's language table. The second constructor, like
 * copyFrom, makes separate copies of each nested object, so edits to a copy leave the source
 * untouched. The owning table's parent is the database, and every nested object is created against
 * it.
 */
using System;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    public class CDirectoryEntry : CTroDBObject
    {
        public override CTroDatabase database
        {
            get
            {
                // The table's parent is the database, so the entry reaches it in two steps; parent
                // must be set before this is read.
                return parent.parent;
            }
        }
        /// <summary>
        /// Starts at -1; copyFrom copies it unchanged.
        /// </summary>
        public int id { get; set; } = -1;
        /// <summary>
        /// Assigned directly here, in the constructor and in copyFrom, so the check in cyclicTime
        /// applies only to later assignments through the property.
        /// </summary>
        private int m_nCyclicTime = 10;
        private CFunctionDesc m_PostWrite;
        public string SIF_DLL { get; set; } = "";
        private CFunctionParameterList m_SIF_Write;

        public CDirectoryEntry(CDirectoryTable a_parent)
        {
            parent = a_parent;

            name = new CLinkedString(a_parent.parent, lstring.Source.DirectoryName);
            this.state = new CDirectoryState(this);
            // view goes through the three-argument overload, which passes false for multi-call, so
            // it is an empty single-call descriptor. The other six pass true, so they are empty
            // but flagged multi-call: cyclicAction.multiCallFunctionDesc is true while view's is
            // false, and all seven report isEmpty.
            view = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true);
            cyclicAction = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            m_nCyclicTime = 10;
            preRead = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            preEdit = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            preWrite = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            postRead = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            postEdit = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            m_PostWrite = CFunctionDesc.getFunctionDesc("", a_parent.parent._LANGUAGE, true, true);
            // Each SIF list is built against the database, not the table.
            this.SIF_Create = new CFunctionParameterList(this.parent.parent);
            this.SIF_UpdateToSIF = new CFunctionParameterList(this.parent.parent);
            this.SIF_UpdateFromSIF = new CFunctionParameterList(this.parent.parent);
            this.SIF_Read = new CFunctionParameterList(this.parent.parent);
            this.m_SIF_Write = new CFunctionParameterList(this.parent.parent);
        }

        public CDirectoryEntry(CDirectoryTable a_parent, CDirectoryEntry a_EntryToCopy)
        {
            // parent is set before copying, so the new entry resolves its database through the new
            // table, which may differ from the source's.
            parent = a_parent;
            copyFrom(a_EntryToCopy);
        }

        /// <summary>
        /// Replaces every field with fresh copies of the source's nested objects, while strings and
        /// numbers are copied by value. parent is left as it is, and the new state's parent is this
        /// entry, not the source.
        /// </summary>
        public void copyFrom(CDirectoryEntry a_EntryToCopy)
        {
            this.id = a_EntryToCopy.id;
            this.name = new CLinkedString(a_EntryToCopy.name);
            this.state = new CDirectoryState(this, a_EntryToCopy.state);
            this.view = new CFunctionDesc(a_EntryToCopy.view);
            this.cyclicAction = new CFunctionDesc(a_EntryToCopy.cyclicAction);
            this.m_nCyclicTime = a_EntryToCopy.m_nCyclicTime;
            this.preRead = new CFunctionDesc(a_EntryToCopy.preRead);
            this.preEdit = new CFunctionDesc(a_EntryToCopy.preEdit);
            this.preWrite = new CFunctionDesc(a_EntryToCopy.preWrite);
            this.postRead = new CFunctionDesc(a_EntryToCopy.postRead);
            this.postEdit = new CFunctionDesc(a_EntryToCopy.postEdit);
            this.m_PostWrite = new CFunctionDesc(a_EntryToCopy.m_PostWrite);
            this.SIF_DLL = a_EntryToCopy.SIF_DLL;
            this.SIF_Create=new CFunctionParameterList(a_EntryToCopy.SIF_Create);
            this.SIF_UpdateToSIF=new CFunctionParameterList(a_EntryToCopy.SIF_UpdateToSIF);
            this.SIF_UpdateFromSIF = new CFunctionParameterList(a_EntryToCopy.SIF_UpdateFromSIF);
            this.SIF_Read = new CFunctionParameterList(a_EntryToCopy.SIF_Read);
            this.m_SIF_Write = new CFunctionParameterList(a_EntryToCopy.m_SIF_Write);
        }

		
        public CLinkedString name { get; set; }

        public CDirectoryState state { get; set; }

        public CFunctionDesc view { get; set; }

        public CFunctionDesc cyclicAction { get; set; }

        public int cyclicTime
        {
            get { return m_nCyclicTime; }
            set
            {
                // Values below 1 throw ArgumentOutOfRangeException; 1 and above are stored.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("cyclicTime muss >0 sein.");
                }
                m_nCyclicTime = value;
            }
        }

        public CFunctionDesc preRead { get; set; }

        public CFunctionDesc preEdit { get; set; }

        public CFunctionDesc preWrite { get; set; }

        public CFunctionDesc postRead { get; set; }

        public CFunctionDesc postEdit { get; set; }

        public CFunctionDesc postWrite
        {
            get
            {
                return m_PostWrite;
            }
            set
            {
                this.m_PostWrite = value;
            }
        }

        public CDirectoryTable parent { get; set; }


        public CFunctionParameterList SIF_Read { get; set; }

        public CFunctionParameterList SIF_Write
        {
            get
            {
                return m_SIF_Write;
            }
            set
            {
                this.m_SIF_Write = value;
            }
        }
        public CFunctionParameterList SIF_UpdateFromSIF { get; set; }

        public CFunctionParameterList SIF_UpdateToSIF { get; set; }

        public CFunctionParameterList SIF_Create { get; set; }
        public override string ToString()
        {
            // Displays the entry by its linked name's text.
            return name.ToString();
        }
    }
}
