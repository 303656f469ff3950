/*
 * Stores a layout entry's value either as a panel table reference or as a "#n" number, keeping the
 * raw text in m_strLinkedString and the resolved panel in m_link. parse records the data model,
 * resolves the text to a panel through it, and subscribes to the model's table list so that later
 * changes resolve it again. entryValue reads and writes either form, and every change raises
 * notifications for both entryValue and isNumericEntry. The convert methods switch between the
 * forms, and getValueColumnText produces the text for the table row.
 */
using System;
using System.Collections.Specialized;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// Holds either a linked panel, looked up by name, or a number written as "#n". For example
    /// "#3" is numeric and entryValue returns 3.
    /// </summary>
    public class CLayoutTableEntryPanelValue : CLayoutTableEntryValue
    {
        string m_strLinkedString;
        CPanelTable m_link;
        CBaseLayoutEngineDataModel m_dataModel;

        public bool isNumericEntry
        {
            get
            {
                return m_strLinkedString != null && m_strLinkedString.StartsWith("#");
            }
        }

        public override object entryValue
        {
            get
            {
                if (isNumericEntry)
                {
                    // The digits after "#" are parsed on each read, so "#12" gives 12; a
                    // non-numeric suffix makes int.Parse throw FormatException.
                    return int.Parse(m_strLinkedString.Substring(1));
                }
                return m_link;
            }
            set
            {
                if (value is int)
                {
                    // For example 7 becomes "#7"; notifications fire only when that text differs,
                    // and m_link is cleared so ToString falls back to the number.
                    string strVal = "#" + (int)value;
                    if (strVal != m_strLinkedString)
                    {
                        m_strLinkedString = strVal;
                        m_link = null;
                        onPropertyChanged("entryValue");
                        onPropertyChanged("isNumericEntry");
                    }
                }
                else if (value is string)
                {
                    // Strings must be numeric and are always stored as a number. The "#" prefix is
                    // added here, so "5" becomes "#5".
                    m_strLinkedString = "#" + int.Parse((string)value);

                    onPropertyChanged("entryValue");
                    onPropertyChanged("isNumericEntry");
                }
                else
                {
                    // Any other value is cast to CPanelTable, so null clears the link and other
                    // types throw InvalidCastException; m_strLinkedString is left as is, so
                    // isNumericEntry still follows that text.
                    if (m_link != (CPanelTable)value)
                    {
                        m_link = (CPanelTable)value;
                        onPropertyChanged("entryValue");
                        onPropertyChanged("isNumericEntry");
                    }
                }
            }
        }

        public override string ToString()
        {
            // The resolved panel's name wins; without a link the raw text is returned, which may
            // be null.
            if (m_link != null)
            {
                return m_link.name;
            }
            else
            {
                return m_strLinkedString;
            }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_dataModel = a_parentLayoutTable.dataModel;
            // Parsing the same text again skips the lookup, and without a data model the text is
            // stored but no panel is resolved.
            if (m_strLinkedString != a_strValue)
            {
                m_strLinkedString = a_strValue;
                if (m_strLinkedString != null && m_dataModel != null)
                {
                    entryValue = m_dataModel.getPanelFromName(m_strLinkedString);
                }
            }
            // Each parse call adds another subscription, so the link is looked up again whenever
            // the set of tables changes.
            if (m_dataModel != null)
            {
                a_parentLayoutTable.dataModel.layoutTables.CollectionChanged += layoutTables_CollectionChanged;
            }
        }

        void layoutTables_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A numeric entry also calls the panel lookup with its "#n" text.
            if (m_strLinkedString != null)
            {
                entryValue = m_dataModel.getPanelFromName(m_strLinkedString);
            }
            onPropertyChanged("entryValue");
            onPropertyChanged("isNumericEntry");
        }

        public void convertToPanelValue()
        {
            // An empty string rather than null makes isNumericEntry false, and the row text
            // becomes "" until a panel is set.
            m_strLinkedString = "";
            m_link = null;
            onPropertyChanged("entryValue");
            onPropertyChanged("isNumericEntry");
        }

        public void convertToNumberValue()
        {
            // A switched entry starts at the number 1.
            m_strLinkedString = "#1";
            m_link = null;
            onPropertyChanged("entryValue");
            onPropertyChanged("isNumericEntry");
        }

        public override string getValueColumnText()
        {
            if (isNumericEntry)
            {
                // Numeric entries are written with their "#" prefix, so parse reads them back as
                // numbers.
                return m_strLinkedString;
            }
            if (entryValue == null)
            {
                return "";
            }
            return entryValue.ToString();
        }
    }
}
