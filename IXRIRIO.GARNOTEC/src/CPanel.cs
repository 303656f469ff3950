/*
 * Holds an ordered, privately owned list of child elements and exposes it read-only, so children
 * change only through the add, insert and remove methods. Each change calls onVisualTreeChanged,
 * which invalidates measure here and on every UI ancestor. The baseline members look through the
 * children for the first one whose baseline is not NaN.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IXRIRIO.GARNOTEC
{
    /// <summary>
    /// Klasse CPanel implementiert die Panel.
    /// </summary>
    public class CPanel
        : CUIElement
    {
        /// <summary>
        /// Methode, die ein UI-Element (<see cref="CUIElement"/>) zu den <see cref="CUIElement.children"/> hinzufügt.
        /// </summary>
        /// <param name="a_uiElement">UI-Element</param>
        public void addChild(CUIElement a_uiElement)
        {
            m_children.Add(a_uiElement);
            a_uiElement.parent = this;
            this.onVisualTreeChanged();
        }

        public void insertChildAt(CUIElement a_uiElement, int a_nIndex)
        {
            m_children.Insert(a_nIndex, a_uiElement);
            // Setting parent makes the panel visible to the child's uiParent lookup; indexes
            // outside 0 to Count throw ArgumentOutOfRangeException.
            a_uiElement.parent = this;
            this.onVisualTreeChanged();
        }

        public void removeChildAt(int a_nIndex)
        {
            m_children.RemoveAt(a_nIndex);
            this.onVisualTreeChanged();
        }

        public void removeChild(CUIElement a_child)
        {
            // A child not in the list gives IndexOf -1, so RemoveAt throws
            // ArgumentOutOfRangeException.
            this.removeChildAt(m_children.IndexOf(a_child));
        }

        public override IList<CUIElement> children
        {
            get
            {
                return m_children.AsReadOnly();
            }
        }

        /// <summary>
        /// With a_bSearchBackwards true the scan moves to later children, otherwise to earlier
        /// ones, and the element itself is skipped; an element that is not a child throws
        /// InvalidOperationException, and NaN means no sibling had a baseline.
        /// </summary>
        public override double getSiblingBaseline(CUIElement a_uiElement, bool a_bSearchBackwards)
        {
            var num = children.IndexOf(a_uiElement);
            if (num < 0)
            {
                throw new System.InvalidOperationException();
            }
            if (a_bSearchBackwards)
            {
                num = num + 1;
                while (num < children.Count)
                {
                    var baseline = children[num].baseline;
                    if (!double.IsNaN(baseline))
                    {
                        return baseline;
                    }
                    num++;
                }
            }
            else
            {
                num = num - 1;
                while (num >= 0)
                {
                    var baseline2 = children[num].baseline;
                    if (!double.IsNaN(baseline2))
                    {
                        return baseline2;
                    }
                    num--;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Empty panels, and panels whose children all report NaN, return NaN.
        /// </summary>
        public override double baseline
        {
            get
            {
                foreach (var uiElement in children)
                {
                    double baseline = uiElement.baseline;
                    if (!double.IsNaN(baseline))
                    {
                        return baseline;
                    }
                }
                return double.NaN;
            }
        }

        private List<CUIElement> m_children = new List<CUIElement>();
    }
}
