/*
 * Keeps a value in sync between two binding points and passes it through a value converter on
 * every transfer. Depending on the direction, the constructor subscribes to the change event of
 * the source, the target or both. For each subscribed side it pushes the current value once, so
 * both points agree right away. Each later change event copies the converted value of the changed
 * side into the other side. unregister detaches the handlers the constructor attached, using the
 * same direction check.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public class CBinding<TargetPropertyType, SourcePropertyType>
    {
        private CBindingPoint<TargetPropertyType> m_bindingTarget;

        private CBindingPoint<SourcePropertyType> m_bindingSource;

        private BindingDirection m_bindingDirection;

        private IValueConverter<SourcePropertyType, TargetPropertyType> m_valueConverter;

        internal CBinding(CBindingPoint<SourcePropertyType> a_bindingSource, CBindingPoint<TargetPropertyType> a_bindingTarget, BindingDirection a_bindingDirection, IValueConverter<SourcePropertyType, TargetPropertyType> a_converter)
        {
            m_bindingTarget = a_bindingTarget;
            m_bindingSource = a_bindingSource;
            m_bindingDirection = a_bindingDirection;
            m_valueConverter = a_converter;

            // With Both, the source-to-target push runs first, so the target gets the converted
            // source value. The target-to-source push that follows then writes that value,
            // converted back, into the source.
            if (a_bindingDirection == BindingDirection.SourceToTarget || a_bindingDirection == BindingDirection.Both)
            {
                m_bindingSource.bindingPointValueChanged += bindingSourceValueChanged;
                updateSourceToTarget();
            }

            if (a_bindingDirection == BindingDirection.TargetToSource || a_bindingDirection == BindingDirection.Both)
            {
                m_bindingTarget.bindingPointValueChanged += bindingTargetValueChanged;
                updateTargetToSource();
            }
        }

        private void bindingSourceValueChanged(object sender, EventArgs e)
        {
            updateSourceToTarget();
        }

        private void updateSourceToTarget()
        {
            // The source value is read fresh on each call, so only the latest value is
            // transferred; the converter's return value becomes the target value.
            m_bindingTarget.currentValue = m_valueConverter.convertSourceToTarget(m_bindingSource.currentValue);
        }

        private void bindingTargetValueChanged(object sender, EventArgs e)
        {
            updateTargetToSource();
        }

        private void updateTargetToSource()
        {
            m_bindingSource.currentValue = m_valueConverter.convertTargetToSource(m_bindingTarget.currentValue);
        }

        /// <summary>
        /// Uses the stored direction to pick the handlers added in the constructor, so after this
        /// call changes on neither point reach the other.
        /// </summary>
        internal void unregister()
        {
            if (m_bindingDirection == BindingDirection.SourceToTarget || m_bindingDirection == BindingDirection.Both)
                m_bindingSource.bindingPointValueChanged -= bindingSourceValueChanged;

            if (m_bindingDirection == BindingDirection.TargetToSource || m_bindingDirection == BindingDirection.Both)
                m_bindingTarget.bindingPointValueChanged -= bindingTargetValueChanged;
        }
    }
}
