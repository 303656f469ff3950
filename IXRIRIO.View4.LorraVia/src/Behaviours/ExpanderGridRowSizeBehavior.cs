/*
 * Resizes the Grid row holding the attached Expander. On attach it finds the Expander's parent
 * Grid and its Grid.Row index, then hooks Expanded and Collapsed. Collapsing saves the row's
 * current height and sets it to Auto so the row shrinks to the header. Expanding writes the saved
 * height back.
 */
using Microsoft.Xaml.Behaviors;

using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.LorraVia.Behaviours {
  public class ExpanderGridRowSizeBehavior : Behavior<Expander> {
    #region Fields

    /// <summary>
    /// Starts at one star, so expanding before any collapse gives the row a 1* height.
    /// </summary>
    private GridLength              m_gridRowHeight = new GridLength(1.0f,GridUnitType.Star);
    private Grid                    m_parentGrid;
    private Int32                   m_position;

    #endregion
    #region Methods

    void Expander_Collapsed(Object a_sender,RoutedEventArgs a_routedEventArgs) {
      m_gridRowHeight = m_parentGrid.RowDefinitions[m_position].Height;
      m_parentGrid.RowDefinitions[m_position].Height = new GridLength(0.0f,GridUnitType.Auto);
    }
    void Expander_Expanded(Object a_sender,RoutedEventArgs a_routedEventArgs) {
      m_parentGrid.RowDefinitions[m_position].Height = m_gridRowHeight;
    }
    protected override void OnAttached() {
      base.OnAttached();

      // Exact type match, so subclasses of Expander attach without any effect.
      if(AssociatedObject.GetType() != typeof(Expander))
        return;

      m_parentGrid = AssociatedObject.Parent as Grid;

      if(m_parentGrid == null)
        return;

      // Read once here, so a later change to Grid.Row is not followed.
      m_position = (Int32)AssociatedObject.GetValue(Grid.RowProperty);
      AssociatedObject.Expanded += Expander_Expanded;
      AssociatedObject.Collapsed += Expander_Collapsed;
    }
    protected override void OnDetaching() {
      base.OnDetaching();
      AssociatedObject.Expanded -= Expander_Expanded;
      AssociatedObject.Collapsed -= Expander_Collapsed;
    }

    #endregion
  }
}
