/*
 * A check box whose state is a two-way binding property. While canEdit is false, writes through
 * the state setter are dropped without notice, and reads always return the stored value.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CCheckBox : CButton
    {
        public static readonly CBindingProperty stateProperty =
            new CBindingProperty(
                "state",
                typeof(CheckState),
                null,
                new CheckState(),
                CBindingProperty.CBPFlags.BPF_BINDINGTHROUGHPUT,
                BindingDirection.Both,
                null,
                null);

        public CheckState state
        {
            get
            {
                return (CheckState)getValue(stateProperty);
            }
            set
            {
                if (canEdit)
                {
                    setValue(stateProperty, value);
                }
            }
        }
    }
}
