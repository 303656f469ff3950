/*
 * Binding end that reads and writes one dependency property on a dependency object. The
 * constructor listens to the object's PropertyChanged event. It forwards only notifications whose
 * name matches the property's name, so changes to other properties of the same object do not
 * trigger the binding.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CDepBindingPoint<PropertyType> : CBindingPoint<PropertyType>
    {
        private CDependencyObject m_bindingPointObject;

        private CDependencyProperty<PropertyType> m_bindingPointProperty;

        internal override PropertyType currentValue
        {
            get
            {
                return m_bindingPointObject.getValue( m_bindingPointProperty );
            }
            set
            {
                m_bindingPointObject.setValue( m_bindingPointProperty, value );
            }
        }

        public CDepBindingPoint(CDependencyObject a_bindingPointObject, CDependencyProperty<PropertyType> a_bindingPointProperty)
        {
            m_bindingPointObject = a_bindingPointObject;
            m_bindingPointProperty = a_bindingPointProperty;

            m_bindingPointObject.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == m_bindingPointProperty.name)
                    onBindingPointValueChanged();
            };
        }
    }
}
