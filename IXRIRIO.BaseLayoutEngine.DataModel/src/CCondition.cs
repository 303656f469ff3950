/*
 * Holds one condition: its kind (none, if, ifNot), its expression text, a condition type and an
 * else action, and raises PropertyChanged for each change. ifType, condition and isEmpty set one
 * another, and the equality guards end the recursion. checkElse then brings elseType in line with
 * conditionType and emptiness.
 */
namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    public class CCondition : System.ComponentModel.INotifyPropertyChanged
    {
        private ConditionType m_conditionType = ConditionType.None;
        private ElseType m_elseType = ElseType.None;
        private string m_strCondition = "";
        private IfType m_ifType;

        public ConditionType conditionType
        {
            get { return m_conditionType; }
            set
            {
                if (m_conditionType != value)
                {
                    m_conditionType = value;
                    checkElse();
                    onPropertyChanged(a_strProperty: nameof(conditionType));
                }
            }
        }
        /// <summary>
        /// An empty condition or a None or Normal type forces ElseType.None. Visibility with no
        /// else action defaults to Collapse but keeps an existing Hide.
        /// </summary>
        private void checkElse()
        {
            if (isEmpty) { elseType = ElseType.None; return; }
            if (m_conditionType == ConditionType.None) { elseType = ElseType.None; }
            if (m_conditionType == ConditionType.Normal) { elseType = ElseType.None; }
            if (m_conditionType == ConditionType.Visiblity && elseType == ElseType.None)
            {
                elseType = ElseType.Collapse;
            }
        }
        public ElseType elseType
        {
            get { return m_elseType; }
            set
            {
                if (m_elseType != value)
                {
                    m_elseType = value;
                    onPropertyChanged(a_strProperty: nameof(elseType));
                }
            }
        }
        public string condition
        {
            get { return m_strCondition; }
            set
            {
                if (m_strCondition != value)
                {
                    isEmpty = string.IsNullOrEmpty(value);
                    m_strCondition = value;
                    onPropertyChanged(a_strProperty: nameof(condition));
                    checkElse();
                }
            }
        }

        public bool isIfNot
        {
            get { return m_ifType == IfType.IfNot; }
        }
        /// <summary>
        /// Has no field of its own and is derived from ifType, so setting it works through ifType.
        /// </summary>
        public bool isEmpty
        {
            get { return m_ifType == IfType.None; }
            set
            {
                if (value != isEmpty)
                {
                    if (value) { ifType = IfType.None; }
                    else { ifType = IfType.If; }
                    onPropertyChanged(a_strProperty: nameof(isEmpty));
                }
            }
        }
        public IfType ifType
        {
            get { return m_ifType; }
            set
            {
                if (m_ifType != value)
                {
                    m_ifType = value;
                    // Every ifType change, including If to IfNot, replaces the condition text with
                    // "" or "True".
                    if (m_ifType == IfType.None) { condition = ""; } else { condition = "True"; }
                    onPropertyChanged(a_strProperty: nameof(ifType));
                    onPropertyChanged(a_strProperty: nameof(isIfNot));
                    onPropertyChanged(a_strProperty: nameof(isEmpty));
                    checkElse();
                }
            }
        }

        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender: this, e: new System.ComponentModel.PropertyChangedEventArgs(propertyName: a_strProperty));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// For example, IfNot with text "a&gt;b" and Hide gives "ifNot (a&gt;b) else Hide"; an
        /// empty condition gives "".
        /// </summary>
        public override string ToString()
        {
            if (isEmpty) { return ""; }
            string sz = "";
            if (isIfNot) { sz = "ifNot ("; } else { sz = "if ("; }
            sz += m_strCondition + ")";
            if (m_elseType == ElseType.Hide) { sz += " else Hide"; }
            if (m_elseType == ElseType.Collapse) { sz += " else Collapse"; }
            return sz;
        }
    }
}
