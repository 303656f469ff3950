/*
 * Maps a bool to one of two configurable Visibility values and back. Without inversion, true maps
 * to the enum's default value and false maps to Collapsed. The inverse constructor changes this so
 * true maps to Collapsed and false maps to Visible.
 */
namespace IXRIRIO.GARNOTEC
{
    public class CBoolToVisibilityConverter : IValueConverter<bool, Visibility>
    {
        public CBoolToVisibilityConverter()
        {
        }

        public CBoolToVisibilityConverter(bool a_bInverse)
        {
            if (a_bInverse)
            {
                trueVisibility = Visibility.Collapsed;
                falseVisibility = Visibility.Visible;
            }
        }

        public Visibility trueVisibility
        {
            set;
            get;
        }

        public Visibility falseVisibility
        {
            set;
            get;
        } = Visibility.Collapsed;

        public Visibility convertSourceToTarget(bool a_sourceValue)
        {
            return a_sourceValue ? trueVisibility : falseVisibility;
        }

        /// <summary>
        /// Any value other than trueVisibility yields false; with inversion, Visible and every
        /// other non-Collapsed value give false.
        /// </summary>
        public bool convertTargetToSource(Visibility a_targetValue)
        {
            return a_targetValue == trueVisibility;
        }
    }
}
