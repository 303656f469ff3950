/*
 * Carries one int constant through code that expects an ITreeItem. Reading the value as text,
 * double or int gives the constant, and assigning to those three does nothing. Every metadata
 * member, including name, range, flags, icon and error text, throws instead of returning a
 * default. Code that reads such metadata from tree items it receives will therefore throw on this
 * type. The constructor is the only place the value is set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// Read-only tree item that wraps a single int constant. Only Value, doubleValue and intValue
    /// work; every other member throws NotSupportedException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerDisplay("{intValue}")]
    public struct TConstIntITreeItem : ITreeItem
    {
        /// <summary>
        /// The only state. The constructor sets it and nothing changes it afterwards, so each
        /// instance stays fixed. A default-initialized struct holds 0.
        /// </summary>
        private int m_nValue;
        
        /// <summary>
        /// Any int is accepted unchanged, including zero and negative numbers.
        /// </summary>
        public TConstIntITreeItem(int a_nValue)
        {
            m_nValue = a_nValue;
        }
        #region ITreeItem Members

        /// <summary>
        /// Metadata members throw rather than return null or empty values, so a caller cannot probe
        /// them to see whether they exist.
        /// </summary>
        public IBaseDatabase database
        {
            get { throw new System.NotSupportedException(); }
        }

        public string name
        {
            get { throw new System.NotSupportedException(); }
        }

        public string shortName
        {
            get { throw new System.NotSupportedException(); }
        }

        public string comment
        {
            get { throw new System.NotSupportedException(); }
        }

        public string help
        {
            get { throw new System.NotSupportedException(); }
        }

 
        public string rangeString
        {
            get { throw new System.NotSupportedException(); }
        }

        public string defaultValue
        {
            get { throw new System.NotSupportedException(); }
        }

        public string unit
        {
            get { throw new System.NotSupportedException(); }
        }

        public string edit
        {
            get { throw new System.NotSupportedException(); }
        }

        public string communicationItem
        {
            get { throw new System.NotSupportedException(); }
        }		

        /// <summary>
        /// Both the getter and the setter throw here. Value, doubleValue and intValue instead
        /// ignore assignments silently, so writing iconIndex fails loudly where writing the value
        /// does not.
        /// </summary>
        public int iconIndex
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public string errorMessage
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// Uses ToString() without a culture, so the text follows the current culture's number
        /// format. Assignments are ignored.
        /// </summary>
        public string Value
        {
            get { return m_nValue.ToString(); }
            set { }
        }

        /// <summary>
        /// Widens the int to double without loss. Assignments are ignored.
        /// </summary>
        public double doubleValue
        {
            get { return m_nValue; }
            set { }
        }

        /// <summary>
        /// Returns the stored int unchanged, because there is nothing to round. Assignments are
        /// ignored.
        /// </summary>
        public int intValue
        {
            get { return m_nValue; }
            set { }
        }

        /// <summary>
        /// minValue only has a getter, which throws. maxValue below also has a setter, and that
        /// throws too.
        /// </summary>
        public double minValue
        {
            get { throw new System.NotSupportedException(); }
        }

        public double maxValue
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public TParameterFlags parameterFlags
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public TDirectoryFlags directoryFlags
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public TSeparatorFlags separatorFlags
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// The flag properties throw as well, so any flag test on this item raises
        /// NotSupportedException instead of reporting no flags set.
        /// </summary>
        public TTreeItemFlags treeItemFlags
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        #endregion

    }
}
