/*
 * Adds the isEnabled property, true by default and flagged to trigger re-rendering, and reports it
 * as owned alongside the base class's properties; derived controls extend the same check by
 * calling this override first.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CControl : CUIElement
    {
        public static readonly CUIDependencyProperty<bool> isEnabledProperty = new CUIDependencyProperty<bool>( "isEnabled", "Sonstiges", true, UIDependencyPropertyFlags.UIDPF_RENDER, true );

        public bool isEnabled
        {
            get { return getValue( isEnabledProperty ); }
            set { setValue( isEnabledProperty, value ); }
        }

        protected override bool isOwnerOfOrAttachedToInheritDependencyProperty( CBaseDependencyProperty a_dependencyProperty )
        {
            if ( base.isOwnerOfOrAttachedToInheritDependencyProperty( a_dependencyProperty ) )
                return true;
            return a_dependencyProperty.Equals( isEnabledProperty );
        }
    }
}
