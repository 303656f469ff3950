/*
 * Models one row of a layout table: an ID, an entry type, an optional "if"/"ifNot" condition with
 * an optional else action, an optional brace block of properties, a typed value and a comment.
 * parse splits a type text such as ifNot (c) T{P=1;Q="a;b"} else Hide into these parts, validates
 * them against the entry type, and then lets the type's value object parse the value text.
 * getTypeColumnText builds the same form back for saving. Changes to the ID, the type, the
 * properties, the condition or the value are all raised as entryChangedEvent, which the owning
 * CLayoutTable forwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CLayoutTableEntry : INotifyPropertyChanged
    {
        private int m_nID;
        private CLayoutEntryType m_layoutEntryType;
        private CLayoutTableEntryValue m_Value;
        private string m_strCommentD;

        /// <summary>
        /// Type passed to CLayoutEntryType.isDefined and parse; subclasses can override it to
        /// resolve entry types against their own set.
        /// </summary>
        protected virtual Type typeOfLayoutEntryType
        {
            get
            {
                return typeof(CLayoutEntryType);
            }
        }

        /// <summary>
        /// Type passed to CPropertyType.parse when reading property names.
        /// </summary>
        protected virtual Type typeOfPropertyType
        {
            get
            {
                return typeof(CPropertyType);
            }
        }

        public event EventHandler entryChangedEvent;
        protected void onEntryChanged()
        {
            if (entryChangedEvent != null)
            {
                entryChangedEvent(this, EventArgs.Empty);
            }
        }

        void m_condition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onEntryChanged();
        }

        /// <summary>
        /// Every change runs m_propertiesList_CollectionChanged, which hooks each property's
        /// PropertyChanged and raises entryChangedEvent.
        /// </summary>
        ObservableCollection<CProperty> m_propertiesList = new ObservableCollection<CProperty>();

        CCondition m_condition = new CCondition();

        /// <summary>
        /// layoutTable must be set before layoutEntryType, because the type setter reads the
        /// table's allowed types and passes the table to the value's parse. The condition is hooked
        /// only after that, so the type setter's conditionType assignment raises no entry change.
        /// </summary>
        public CLayoutTableEntry(CLayoutEntryType a_layoutEntryType, CLayoutTable a_layoutTable)
        {
            id = 0;
            layoutTable = a_layoutTable;

            layoutEntryType = a_layoutEntryType;

            m_propertiesList.CollectionChanged += m_propertiesList_CollectionChanged;
            m_condition.PropertyChanged += m_condition_PropertyChanged;
        }

        /// <summary>
        /// The subscriptions come before parse, so properties added while parsing get hooked
        /// through the collection handler.
        /// </summary>
        public CLayoutTableEntry(int a_nID, string a_strType, string a_strValue, CLayoutTable a_layoutTable)
        {
            id = a_nID;
            layoutTable = a_layoutTable;

            m_propertiesList.CollectionChanged += m_propertiesList_CollectionChanged;
            m_condition.PropertyChanged += m_condition_PropertyChanged;

            parse(a_strType, a_strValue);            
        }

        /// <summary>
        /// Both text properties depend on the list, so they are reported on every add, remove or
        /// replace.
        /// </summary>
        void m_propertiesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            onPropertyChanged("propertiesText");
            onPropertyChanged("displayPropertiesText");

            if (e.OldItems != null)
            {
                foreach (CProperty item in e.OldItems)
                {
                    item.PropertyChanged -= property_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CProperty item in e.NewItems)
                {
                    item.PropertyChanged += property_PropertyChanged;                    
                }
            }            
            onEntryChanged();
        }

        void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("propertiesText");
            onPropertyChanged("displayPropertiesText");            
            onEntryChanged();
        }


        /// <summary>
        /// Traces for ifNot (a(b)) T{P=1} else Hide. The condition type becomes IfNot, the
        /// condition becomes "a(b)", the rest is "T{P=1} else Hide", the 10-character " else Hide"
        /// suffix sets Hide, then "{P=1}" gives property P and the type text becomes "T". The else
        /// suffix is stripped before the braces are read, so it must follow the property block.
        /// </summary>
        private void parse(string a_strType, string a_strValue)
        {
            // Clears properties from any earlier parse.
            m_propertiesList.Clear();

            string strEntryType;

            if (a_strType.StartsWith("if"))
            {
                m_condition.ifType = IfType.If;
                if (a_strType.StartsWith("ifNot"))
                {
                    m_condition.ifType = IfType.IfNot;
                }
                int nStart = a_strType.IndexOf('(');
                int nClosingBracketPos = findClosingBrackedPos(a_strType, nStart);
                m_condition.condition = a_strType.Substring(nStart + 1, nClosingBracketPos - nStart - 1);
                strEntryType = a_strType.Substring(nClosingBracketPos + 1).Trim(new char[] { ' ', '\t', '\r', '\n' });

                m_condition.elseType = ElseType.None;
                if (strEntryType.EndsWith(" else Hide"))
                {
                    m_condition.elseType = ElseType.Hide;
                    strEntryType = strEntryType.Substring(0, strEntryType.Length - 10);
                }
                if (strEntryType.EndsWith(" else Collapse"))
                {
                    m_condition.elseType = ElseType.Collapse;
                    strEntryType = strEntryType.Substring(0, strEntryType.Length - 14);
                }
            }
            else
            {
                strEntryType = a_strType;
            }

            // Properties lie between the first '{' and the last '}', so nested braces stay inside
            // the block.
            if (strEntryType.Contains('{'))
            {
                int nopen = strEntryType.IndexOf('{');
                int nclos = strEntryType.LastIndexOf('}');

                string strProperties = strEntryType.Substring(nopen + 1, nclos - nopen - 1);
                
                strEntryType = strEntryType.Substring(0, nopen);

                foreach (string propertyText in splitProperties(strProperties))
                {
                    // Name and value are split at the first '='. The name is trimmed and its dots
                    // become underscores, the reverse of CLStringProperty.ToString. The value is
                    // trimmed and all double quotes are removed, so P.Q = "a;b" gives type P_Q
                    // with value a;b.
                    int n = propertyText.IndexOf('=');

                    CPropertyType propertyType = CPropertyType.parse(propertyText.Substring(0, n).Trim().Replace(".", "_"), typeOfPropertyType);
                    CProperty theProperty;
                    if (propertyType.typeOfProperty == typeof(CLStringProperty))
                    {
                        // Localizable property values are wrapped in a CLString bound to the data
                        // model's resource manager, so layoutTable.dataModel must be set here.
                        theProperty = new CLStringProperty(new CLString(propertyText.Substring(n + 1).Trim().Replace("\"", ""), layoutTable.dataModel.rm)) { propertyType = propertyType };
                    }
                    else
                    {
                        theProperty = new CProperty() { propertyType = propertyType, Value = propertyText.Substring(n + 1).Trim().Replace("\"", "") };
                    }
                    m_propertiesList.Add(theProperty);
                }
            }                        

            strEntryType = strEntryType.Trim(new char[] { ' ', '\t', '\r', '\n' });

            if (!CLayoutEntryType.isDefined(strEntryType, typeOfLayoutEntryType))
            {
                throw new Exception("Unknown type:" + strEntryType);
            }

            // The setter checks the table's allowed types, replaces Value with a fresh object of
            // the type's value class, copies the type's conditionType into condition and drops
            // properties the type does not support. The condition checks below depend on that
            // conditionType, so they must follow.
            layoutEntryType = CLayoutEntryType.parse(strEntryType, typeOfLayoutEntryType);

            // Types with ConditionType.None take no condition, Normal types take a condition
            // without else, and Visiblity types need an else.
            if (!string.IsNullOrEmpty(m_condition.condition) && m_condition.conditionType == ConditionType.None)
            {
                throw new Exception("Condition (if) not allowed at the type :" + layoutEntryType.ToString());
            }

            if (!string.IsNullOrEmpty(m_condition.condition) && m_condition.conditionType == ConditionType.Normal && m_condition.elseType != ElseType.None)
            {
                throw new Exception("Condition with Else is not allowed at the type :" + layoutEntryType.ToString());
            }

            if (!string.IsNullOrEmpty(m_condition.condition) && m_condition.conditionType == ConditionType.Visiblity && m_condition.elseType == ElseType.None)
            {
                throw new Exception("Condition with Else is required at the type :" + layoutEntryType.ToString());
            }

            if (m_propertiesList.Count > 0 && !layoutEntryType.supportsProperties)
            {
                throw new Exception("Properties are not allowed at the type :" + layoutEntryType.ToString());
            }

            // A property type may appear only once; P=1;P=2 throws.
            HashSet<CPropertyType> propertyTypesUsed = new HashSet<CPropertyType>();
            foreach (CProperty property in properties)
            {
                if (!layoutEntryType.supportedPropertyTypes.Contains(property.propertyType))
                {
                    throw new Exception("The Property " + property.propertyType + " is not supported for " + layoutEntryType);
                }
                if (propertyTypesUsed.Contains(property.propertyType))
                {
                    throw new Exception("The Property " + property.propertyType + " occures more than once");
                }

                propertyTypesUsed.Add(property.propertyType);
            }

            // The value text is parsed by the value object created in the type setter, so a value
            // that does not fit the type throws here.
            Value.parse(a_strValue, layoutTable);
        }


        /// <summary>
        /// Starts at the opening '(' with a depth of 1 and scans forward until the depth returns to
        /// 0. For "if (a(b)) T" with a_nStart 3, the scan gives depth 2 at index 5, 1 at 7 and 0 at
        /// 8, so it returns 8. An unbalanced term runs past the end and throws
        /// IndexOutOfRangeException.
        /// </summary>
        private int findClosingBrackedPos(string a_strTerm, int a_nStart)
        {
            int nPos = a_nStart;
            int nOpenPos = 1;
            do
            {
                nPos++;

                if (a_strTerm[nPos] == '(')
                {
                    nOpenPos++;
                }
                if (a_strTerm[nPos] == ')')
                {
                    nOpenPos--;
                }
            }
            while (nOpenPos > 0);
            return nPos;
        }

        /// <summary>
        /// Splits at ';' only outside double quotes, braces and square brackets.
        /// A=1;B="x;y";C={p;q} gives A=1, B="x;y" and C={p;q}. A trailing ';' adds no token, but
        /// ";;" yields an empty one, and an empty input gives an empty list.
        /// </summary>
        public static IList<string> splitProperties(string a_strProperties)
        {
            List<string> tokens = new List<string>();
            bool inQuotes = false;
            int tokenStart = 0;

            int nOpenBraces = 0;
            int nOpenBrackets = 0;

            for (int i = 0; i < a_strProperties.Length; i++)
            {
                char ch = a_strProperties[i];

                if (ch == '"')
                {
                    inQuotes = !inQuotes;
                }
                if (ch == '{')
                {
                    nOpenBraces++;
                }
                if (ch == '}')
                {
                    nOpenBraces--;
                }
                if (ch == '[')
                {
                    nOpenBrackets++;
                }
                if (ch == ']')
                {
                    nOpenBrackets--;
                }

                if (ch == ';' && !inQuotes && nOpenBraces == 0 && nOpenBrackets == 0)
                {
                    tokens.Add(a_strProperties.Substring(tokenStart, i - tokenStart));
                    tokenStart = i + 1;
                }
            }

            if (tokenStart < a_strProperties.Length)
            {
                tokens.Add(a_strProperties.Substring(tokenStart));
            }

            return tokens;
        }

        public int id
        {
            get
            {
                return m_nID;
            }
            // Only a different ID raises notifications.
            set
            {
                if (value != m_nID)
                {
                    m_nID = value;
                    onPropertyChanged("id");
                    onEntryChanged();
                }
            }
        }

        public CLayoutEntryType layoutEntryType
        {
            get
            {
                return m_layoutEntryType;
            }
            set
            {
                // Setting the current type again does nothing, so the value and properties are
                // kept.
                if (m_layoutEntryType != value)
                {
                    if (!possibleLayoutEntryTypes.Contains(value))
                    {
                        throw new Exception("Not allowed Type:" + value + " for this Page/Panel/Choice.");
                    }
                    m_layoutEntryType = value;

                    if (m_Value != null)
                    {
                        m_Value.PropertyChanged -= m_Value_PropertyChanged;
                    }

                    // The value class is created through its parameterless constructor, so the
                    // previous value is discarded on every type change.
                    m_Value = (CLayoutTableEntryValue)Activator.CreateInstance(m_layoutEntryType.valueType);

                    if (m_Value != null)
                    {
                        m_Value.PropertyChanged += m_Value_PropertyChanged;
                    }

                    // Parsing "" sets the type's empty default, such as 0 for int values or false
                    // for bool values.
                    m_Value.parse("", layoutTable);

                    condition.conditionType = m_layoutEntryType.conditionType;

                    filterProperties();

                    onPropertyChanged("layoutEntryType");
                    onEntryChanged();
                }
            }
        }

        /// <summary>
        /// After RemoveAt, i-- checks again the item that moved into slot i. Each removal raises
        /// the collection handler and therefore entryChangedEvent.
        /// </summary>
        private void filterProperties()
        {
            for (int i = 0; i < properties.Count; i++)
            {
                if (!layoutEntryType.supportedPropertyTypes.Contains(properties[i].propertyType))
                {
                    properties.RemoveAt(i);
                    i--;
                }
            }
        }


        public CLayoutTableEntryValue Value
        {
            get
            {
                return m_Value;
            }
            private set
            {
                if (m_Value != value)
                {
                    if (m_Value != null)
                    {
                        m_Value.PropertyChanged -= m_Value_PropertyChanged;
                    }

                    m_Value = value;

                    if (m_Value != null)
                    {
                        m_Value.PropertyChanged += m_Value_PropertyChanged;
                    }
                    onPropertyChanged("Value");
                    onEntryChanged();
                }
            }
        }

        void m_Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onEntryChanged();
        }


        public IList<CLayoutEntryType> possibleLayoutEntryTypes
        {
            get
            {
                return layoutTable.getPossibleLayoutEntryTypes();
            }
        }

        public CLayoutTable layoutTable { get; private set; }

        public IList<CProperty> properties
        {
            get
            {
                return m_propertiesList;
            }
        }

        public string propertiesText
        {
            get
            {
                return getPropertiesTextInternal(false);
            }
        }

        public string displayPropertiesText
        {
            get
            {
                return getPropertiesTextInternal(true);
            }
        }


        /// <summary>
        /// In display mode, highlight properties are left out. Properties without a value are
        /// skipped, and a ';' follows each written property unless it is the last in the full list.
        /// If nothing is written, "{}" collapses to "".
        /// </summary>
        string getPropertiesTextInternal(bool a_bDisplayMode)
        {
            string strProps = "";
            foreach (CProperty property in properties)
            {
                if ((a_bDisplayMode && property.propertyType != CPropertyType.highlight) || !a_bDisplayMode)
                {
                    if (strProps.Length == 0)
                    {
                        strProps += "{";
                    }
                    if (property.hasValue)
                    {
                        strProps += property.ToString();
                        if (property != properties[properties.Count - 1])
                        {
                            strProps += ";";
                        }
                    }                    
                }
            }
            if (strProps.Length > 0)
            {
                strProps += "}";
            }
            if (strProps == "{}")
            {
                return "";
            }
            return strProps;
        }

        
        public CCondition condition
        {
            get
            {
                return m_condition;
            }
        }        

        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gives the type name alone when the value text is empty, otherwise type=value.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Value.ToString()))
            {
                return m_layoutEntryType.ToString();
            }
            return m_layoutEntryType.ToString() + "=" + Value.ToString();
        }

        /// <summary>
        /// Cells are ordered as ID, type text and value text, plus the comment only when it is
        /// non-empty; this matches the CommentD column added by saveToTable.
        /// </summary>
        internal string[] getAsTableRow()
        {
            if (string.IsNullOrEmpty(commentD))
            {
                return new string[] { id.ToString(), getTypeColumnText(), Value.getValueColumnText() };
            }
            else
            {
                return new string[] { id.ToString(), getTypeColumnText(), Value.getValueColumnText(), commentD };
            }
        }

        /// <summary>
        /// Rebuilds the form parse reads. A condition a with IfNot, type T, properties {P=1} and
        /// Hide gives ifNot (a) T{P=1} else Hide.
        /// </summary>
        private string getTypeColumnText()
        {
            string strTypeColumn = "";
            if (!string.IsNullOrEmpty(condition.condition))
            {
                if (condition.isIfNot)
                {
                    strTypeColumn = "ifNot (";
                }
                else
                {
                    strTypeColumn = "if (";
                }
                strTypeColumn += condition.condition;
                strTypeColumn += ") ";
            }

            strTypeColumn += layoutEntryType.ToString();
            strTypeColumn += propertiesText;

            if (condition.elseType == ElseType.Collapse)
            {
                strTypeColumn += " else Collapse";
            }
            if (condition.elseType == ElseType.Hide)
            {
                strTypeColumn += " else Hide";
            }
            return strTypeColumn;
        }


        public string commentD
        {
            get
            {
                return m_strCommentD;
            }
            // Raises only PropertyChanged and not entryChangedEvent, so comment edits do not reach
            // layoutTableChangedEvent.
            set
            {
                if (m_strCommentD != value)
                {
                    m_strCommentD = value;
                    onPropertyChanged("commentD");
                }
            }
        }


        /// <summary>
        /// ToolTip properties get a localizable CLStringProperty with an empty text on the data
        /// model's manager; every other type gets a plain CProperty.
        /// </summary>
        public CProperty generateNewProperty(CPropertyType a_propertyType)
        {
            if (a_propertyType == CPropertyType.ToolTip)
            {
                return new CLStringProperty(new CLString("", layoutTable.dataModel.rm)) { propertyType = a_propertyType };
            }
            else return new CProperty() { propertyType = a_propertyType };
        }
    }
}
