/*
 * Base for controls that own a private list of child elements. Subclasses add, insert and remove
 * children, and each change sets or clears the child's parent before calling onVisualTreeChanged.
 * Outside code sees only a read-only view of the list.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.GARNOTEC
{
   public abstract class CUserControl : CUIElement
   {

       protected void addChild(CUIElement a_uiElement)
       {
            m_children.Add(a_uiElement);
            a_uiElement.parent = this;
            onVisualTreeChanged();
       }

       protected void insertChildAt(CUIElement a_uiElement, int a_nIndex)
       {
            m_children.Insert(a_nIndex, a_uiElement);
            a_uiElement.parent = this;
            onVisualTreeChanged();
       }

       protected void removeChildAt(int a_nIndex)
       {
            var uiElement = m_children[a_nIndex];
            // The parent is cleared first, so the child's parent-change notifications run while it
            // is still in the list.
            uiElement.parent = null;
            m_children.RemoveAt(a_nIndex);
            onVisualTreeChanged();
       }

       protected void removeChild(CUIElement a_child)
       {
          // IndexOf returns -1 for an element that is not a child, and removeChildAt then throws.
          removeChildAt(m_children.IndexOf(a_child));
       }


       protected void clearChildren()
       {
            foreach (var uiElement in m_children)
                uiElement.parent = null;

            m_children.Clear();
            onVisualTreeChanged();
       }

      private List<CUIElement> m_children = new List<CUIElement>();

      /// <summary>
      /// AsReadOnly wraps the live list, so later changes show through, but callers cannot modify
      /// it.
      /// </summary>
      public override IList<CUIElement> children
      {
         get
         {
             return m_children.AsReadOnly();
         }
      }
   }
}
