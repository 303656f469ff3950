/*
 * Draws a radio button as a 12-pixel circle beside its content, or hands measure, arrange and
 * render to the toggle-button base when its nearest panel ancestor is a CToolBar. The group is
 * that nearest CPanel: the other radio buttons among the panel's direct children. Whenever this
 * button becomes checked, every one of them is set to Unchecked. A parent change runs reinit,
 * which unchecks this button if it is checked and the new group already has a checked one, then
 * recomputes the toolbar style; a visual tree change only recomputes the style.
 */
namespace IXRIRIO.GARNOTEC
{
  using System.Linq;

  public class CRadioButton : CToggleButton
  {
    public CRadioButton()
    {
    }

    protected override void onPropertyChanged( string a_strName )
    {
      base.onPropertyChanged( a_strName );
      // Reparenting can bring an already checked button into a group that has its own checked
      // button, so the group is checked again here.
      if ( a_strName == "parent")
      {
        reinit();
      }
    }

    protected override void onVisualTreeChanged()
    {
      base.onVisualTreeChanged();
      checkStyle();
    }

    public override TSize measureOverride( TSize a_availableSize )
    {
      // Toolbar style uses the base layout unchanged; otherwise the circle claims a
      // RADIO_RADIUS_OUTER-wide strip and the content gets the rest.
      if ( isToolBarButtonStyle )
      {
        return base.measureOverride( a_availableSize );
      }
      if ( content == null )
      {
        // Without content only the circle is measured, 12 by 12.
        return new TSize( RADIO_RADIUS_OUTER, RADIO_RADIUS_OUTER );
      }
      // Example: available 100 by 30 with padding 4 by 2 measures the content at 84 by 28. If the
      // content wants 50 by 16, the result is 12+4+50 = 66 wide and max(12, 2+16) = 18 high, so
      // the height never drops below the circle.
      double widthIfBlockSpace       = a_availableSize.width - RADIO_RADIUS_OUTER - padding.width;
      double heightIfBlockSpace      = a_availableSize.height - padding.height;
      {
        content.measure( new TSize( widthIfBlockSpace, heightIfBlockSpace ) );
      }
      return new TSize( RADIO_RADIUS_OUTER + padding.width+ content.desiredSize.width, System.Math.Max( RADIO_RADIUS_OUTER, padding.height + content.desiredSize.height ) );
    }

    public override void arrangeOverride( TSize a_finalSize )
    {
      if( isToolBarButtonStyle )
      {
        base.arrangeOverride( a_finalSize );
        return;
      }
      if ( content == null )
      {
        return;
      }
      TThickness thickness = getEffectiveThickness( padding );
      // Left-to-right puts the circle on the left, so content starts RADIO_RADIUS_OUTER after the
      // left padding. Right-to-left keeps content at the left padding and leaves the circle's
      // width free on the right, matching posX in renderOverride.
      if ( flowDirection == FlowDirection.LeftToRight )
      {
        content.arrange( new TRectangle( new TPoint( thickness.left + RADIO_RADIUS_OUTER, thickness.top ), new TSize( a_finalSize.width - thickness.width - RADIO_RADIUS_OUTER, a_finalSize.height - thickness.height ) ) );
      }
      else
      {
        content.arrange( new TRectangle( new TPoint( thickness.left, thickness.top ), new TSize( a_finalSize.width - thickness.width - RADIO_RADIUS_OUTER, a_finalSize.height - thickness.height ) ) );
      }
    }


    /// <summary>
    /// A click on a checked button is ignored, so a click cannot uncheck it; only checking another
    /// button in the group does.
    /// </summary>
    protected override void onClick()
    {
      if ( checkState == CheckState.Checked )
      {
        return;
      }
      base.onClick();
    }

    private void reinit()
    {
      // Only a checked button can conflict, and then the sibling's check wins. Setting Unchecked
      // does not cascade, because onCheckStateChanged only acts on Checked.
      if( checkState == CheckState.Checked )
      {
        if( otherRadioButtons.Any( rb => rb.checkState == CheckState.Checked ) )
        {
          checkState = CheckState.Unchecked;
        }
      }
      checkStyle();
    }

    private void checkStyle()
    {
      isToolBarButtonStyle = (useablePanelElement is CToolBar);
    }

    /// <summary>
    /// Siblings are unchecked before the base notification runs, so handlers of this change already
    /// see them unchecked.
    /// </summary>
    protected override void onCheckStateChanged( CheckState a_oldValue )
    {
      if( checkState == CheckState.Checked )
      {
        foreach ( var otherButton in otherRadioButtons )
        {
          otherButton.checkState = CheckState.Unchecked;
        }
      }
      base.onCheckStateChanged( a_oldValue );
    }

    private CPanel useablePanelElement
    {
      get { return searchRootUIElement( this ); }
    }

    /// <summary>
    /// Walks up the parent chain, starting with this element itself, and returns the first CPanel
    /// found, which is the nearest one. Returns null when the chain ends without one.
    /// </summary>
    private CPanel searchRootUIElement( IDependencyObjectParent a_parent )
    {
      if( a_parent == null )
      {
        return null;
      }
      else if ( a_parent is CPanel )
      {
        return a_parent as CPanel;
      }
      else
      {
        return searchRootUIElement( a_parent.parent );
      }
    }

    /// <summary>
    /// Only direct children of the nearest panel are yielded; radio buttons nested inside other
    /// containers are not in the group. The panel is looked up again on each enumeration, so the
    /// group follows the current tree.
    /// </summary>
    private System.Collections.Generic.IEnumerable<CRadioButton> otherRadioButtons
    {
      get
        {
        if( useablePanelElement == null )
        {
          yield break;
        }
        foreach( var element in useablePanelElement.children )
        {
          if( element != this && element is CRadioButton )
          {
            yield return (CRadioButton) element;
          }
        }
      }
    }

    private bool isToolBarButtonStyle
    {
      get { return getValue<bool>( isToolBarButtonStyleProperty ); }
      set { setValue( isToolBarButtonStyleProperty, value ); }
    }

    /// <summary>
    /// Kept as a dependency property flagged for measure, arrange and render, so switching between
    /// toolbar and radio drawing reruns all three.
    /// </summary>
    public static readonly CUIDependencyProperty    <bool> isToolBarButtonStyleProperty = new CUIDependencyProperty    <bool>
      ( "isToolBarButtonStyle" , "Layout", false , UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER, false );

    protected override void renderOverride( IRenderContext a_renderContext )
    {
      if ( isToolBarButtonStyle )
      {
        base.renderOverride( a_renderContext );
        return;
      }
      var foreground = getRenderingForeground();
      if ( foreground == null )
      {
        return;
      }
      var thickness       = getEffectiveThickness( padding );
      double posX         = 0;
      // Centres the 12-pixel circle vertically, since 6 is half of RADIO_RADIUS_OUTER. In
      // right-to-left flow the circle moves to the right edge, one pixel inside it.
      double posY         = renderRect.height / 2 - 6;
      if ( flowDirection == FlowDirection.RightToLeft )
      {
        posX += renderRect.width - RADIO_RADIUS_OUTER - 1;
      }
      var borderPen       = a_renderContext.factory.createPen( foreground, 1 );
      a_renderContext.drawEllipse( borderPen, new TRectangle( posX, posY, RADIO_RADIUS_OUTER, RADIO_RADIUS_OUTER ) );
      switch( checkState )
      {
        case CheckState.Checked:
          // The dot is inset RADIO_RADIUS_INNER_SUB on every side: 12 - 2*3 gives a 6 by 6 dot at
          // offset 3. Other states draw only the ring.
          a_renderContext.fillEllipse( foreground, new TRectangle( posX + RADIO_RADIUS_INNER_SUB, posY + RADIO_RADIUS_INNER_SUB, RADIO_RADIUS_OUTER - 2 * RADIO_RADIUS_INNER_SUB, RADIO_RADIUS_OUTER - 2 * RADIO_RADIUS_INNER_SUB ) );
          break;
      }
    }

    private const double RADIO_RADIUS_OUTER           = 12;
    private const double RADIO_RADIUS_INNER_SUB       = 3;
  }
}
