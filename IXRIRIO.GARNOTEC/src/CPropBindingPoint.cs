/*
 * Binding end that reads and writes a plain .NET property through reflection. The constructor
 * looks up the property by name on the object's runtime type once. PropertyChanged notifications
 * are forwarded only when their name matches that property. Reading casts the boxed value to
 * PropertyType.
 */
using System.Reflection;
using System.ComponentModel;

namespace IXRIRIO.GARNOTEC
{
    public class CPropBindingPoint<ObjectType, PropertyType> : CBindingPoint<PropertyType>
        where ObjectType : INotifyPropertyChanged
    {
        private INotifyPropertyChanged m_bindingPointObject;

        private PropertyInfo m_bindingPointProperty;

        internal override PropertyType currentValue
        {
            get
            {
                return (PropertyType)m_bindingPointProperty.GetValue(m_bindingPointObject);
            }
            set
            {
                m_bindingPointProperty.SetValue(m_bindingPointObject, value);
            }
        }

        public CPropBindingPoint(INotifyPropertyChanged a_bindingPointObject, string a_strPropertyName)
        {
            m_bindingPointObject = a_bindingPointObject;

            m_bindingPointProperty = m_bindingPointObject.GetType().GetProperty(a_strPropertyName);

            m_bindingPointObject.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == m_bindingPointProperty.Name)
                    onBindingPointValueChanged();
            };
        }
    }
}
