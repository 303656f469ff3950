/*
 * Converter that returns each value unchanged in both directions, for bindings whose source and
 * target share one type.
 */
namespace IXRIRIO.GARNOTEC
{
    internal class CNullValueConverter<PropertyType> : IValueConverter<PropertyType, PropertyType>
    {
        public PropertyType convertSourceToTarget( PropertyType a_sourceValue )
        {
            return a_sourceValue;
        }

        public PropertyType convertTargetToSource( PropertyType a_targetValue )
        {
            return a_targetValue;
        }
    }
}
