using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Searches in the visual tree. The child searches go depth first and return the first match,
    /// or null.
    /// </summary>
    public static class CVisualExtention
    {
        public static DependencyObject getVisualChildByName(this DependencyObject a_parent, string a_strName)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
                if (child is FrameworkElement && ((FrameworkElement)child).Name == a_strName)
                    return child;

                DependencyObject found = getVisualChildByName(child, a_strName);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static DependencyObject getVisualChildByType(this DependencyObject a_parent, Type a_type)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(a_parent, i);
                if (a_type.IsInstanceOfType(child))
                    return child;

                DependencyObject found = getVisualChildByType(child, a_type);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The element itself does not count; the search starts at its parent.
        /// </summary>
        public static DependencyObject getVisualParentByType(this DependencyObject a_child, Type a_type)
        {
            DependencyObject parent = a_child == null ? null : VisualTreeHelper.GetParent(a_child);
            while (parent != null && !a_type.IsInstanceOfType(parent))
                parent = VisualTreeHelper.GetParent(parent);
            return parent;
        }
    }

    /// <summary>
    /// Searches in the logical tree.
    /// </summary>
    public static class CDependencyObjectExtention
    {
        /// <summary>
        /// The nearest logical ancestor of the given type, or null; the element itself does not
        /// count.
        /// </summary>
        public static DependencyObject getLogicalParentByType(this DependencyObject a_child, Type a_type)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(a_child);
            while (parent != null && !a_type.IsInstanceOfType(parent))
                parent = LogicalTreeHelper.GetParent(parent);
            return parent;
        }
    }
}
