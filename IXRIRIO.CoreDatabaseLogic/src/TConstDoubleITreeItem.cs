/*
 * A value-type tree item that wraps one constant double, handed out where a resolver must return a
 * tree item for a number. Only Value, doubleValue and intValue return data. Every other member
 * throws NotSupportedException, so code receiving this item must read only those three. The
 * debugger display shows the double.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerDisplay("{doubleValue}")]
    public struct TConstDoubleITreeItem : ITreeItem
    {
        /// <summary>
        /// The only state; a default instance holds 0.0.
        /// </summary>
        private double m_fValue;
        
        public TConstDoubleITreeItem(double a_fValue)
        {
            m_fValue = a_fValue;
        }
        #region ITreeItem Members

        public IBaseDatabase database
        {
            // A bare constant has no database, name or other metadata, so these descriptive
            // getters throw.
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

        public int iconIndex
        {
            get { throw new System.NotSupportedException(); }
            // The setters throw like the getters, so assigning these members fails too.
            set { throw new System.NotSupportedException(); }
        }

        public string errorMessage
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public string Value
        {
            // Uses the round-trip format with invariant culture, the same as CDoubleLinkResolver,
            // so both give the same text for a value; 2.25 gives 2.25.
            get { return m_fValue.ToString("r", NumberFormatInfo.InvariantInfo); }
            // Assignments are ignored and the constant stays unchanged; doubleValue and intValue
            // behave the same way.
            set {  }
        }

        public double doubleValue
        {
            get { return m_fValue; }
            set { }
        }

        public int intValue
        {
            // Rounds half away from zero: 2.5 gives 3, -2.5 gives -3 and 2.49 gives 2.
            get { return (doubleValue >= 0) ? (int)(doubleValue + 0.5) : (int)(doubleValue - 0.5); }
            set { }
        }

        public double minValue
        {
            // Unlike maxValue, minValue has no setter, but its getter throws the same way.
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

        public TTreeItemFlags treeItemFlags
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        #endregion
    }
}
