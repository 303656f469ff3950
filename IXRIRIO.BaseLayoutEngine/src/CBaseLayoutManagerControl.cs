/*
 * Builds a WPF element tree from a layout table of flat entries and keeps it current against data
 * supplied by a value resolver. loadFromDataModel stores the table and resolvers and calls
 * rebuildContent. rebuildContent clears the tracking collections, turns each entry into an element
 * through parseFrameworkElementEntry and createFrameworkElement, nests the elements with
 * fillFrameworkElementWithContent, and sets the result as the decorator's Child. While building,
 * it records entries with volatile text, properties with volatile values and visibility conditions
 * in shared lists and dictionaries. updateContent later replays only those records, so it has
 * nothing to refresh until a rebuild has filled them. Property values may start with a ~{...}
 * animation prefix, which setProperties turns into WPF animations instead of direct assignments,
 * and any exception during a build or an update replaces the content with a red TextBlock that
 * shows the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TermResolver;
using System.Windows.Media.Animation;
using IXRIRIO.CommonWPFControls;
using System.Reflection;
using ShaderEffectLibrary;
using System.ComponentModel;
using System.Globalization;

namespace IXRIRIO.BaseLayoutEngine
{
  public class CBaseLayoutManagerControl : Decorator
  {
    #region Members

    /// <summary>
    /// Shared background brush for highlighted elements. The static constructor builds it once and
    /// freezes it, so every highlighted element can reference the same instance.
    /// </summary>
    static readonly Brush HIGHLIGHT_BACKGROUND_BRUSH;

    /// <summary>
    /// Table that rebuildContent reads. It is set only through loadFromDataModel.
    /// </summary>
    private CLayoutTable m_layoutTable;
    /// <summary>
    /// Resolves value text and reports whether a raw string is volatile. It is used for element
    /// values, property values and animation settings.
    /// </summary>
    protected IValueResolver m_valueResolver;
    protected ILinkResolver m_linkResolver;
    protected string m_strImageDirectory;

    /// <summary>
    /// Evaluators whose result drives a Visibility binding. Only entries whose condition hides or
    /// collapses the element are added, and updateVisiblityConditions re-evaluates each of them.
    /// </summary>
    protected List<CConditionEvaluator> m_visibilityConditions = new List<CConditionEvaluator>();
    /// <summary>
    /// Entries whose element value text is volatile. updateVolatileValueElements looks each one up
    /// in m_layoutEntryToFrameworkElementDict and re-applies its value.
    /// </summary>
    List<CLayoutTableEntry> m_volatileValueLayoutEntries = new List<CLayoutTableEntry>();
    /// <summary>
    /// Maps each parsed entry to the elements created for it. The value is a list, so one entry
    /// object parsed more than once keeps all its elements.
    /// </summary>
    Dictionary<CLayoutTableEntry, List<FrameworkElement>> m_layoutEntryToFrameworkElementDict = new Dictionary<CLayoutTableEntry, List<FrameworkElement>>();
    /// <summary>
    /// Per element, only the properties whose value was volatile when first applied.
    /// updateVolatileProperties re-applies exactly these and nothing else.
    /// </summary>
    Dictionary<FrameworkElement, List<CProperty>> m_volatilePropertiesDict = new Dictionary<FrameworkElement, List<CProperty>>();

    #endregion

    static CBaseLayoutManagerControl()
    {
      // Grey at both edges and a lighter grey in the middle. With the 90 degree angle below, the
      // gradient runs vertically, light-dark-light from top to bottom.
      Color light = Color.FromArgb(255, 192, 192, 192);
      Color dark = Color.FromArgb(255, 234, 234, 234);
      GradientStop gs1 = new GradientStop(light, 0);
      GradientStop gs2 = new GradientStop(dark, 0.5);
      GradientStop gs3 = new GradientStop(light, 1);

      HIGHLIGHT_BACKGROUND_BRUSH = new LinearGradientBrush(new GradientStopCollection() { gs1, gs2, gs3 }, 90);
      // Frozen so the one static brush can be shared by many elements without being changed.
      HIGHLIGHT_BACKGROUND_BRUSH.Freeze();
    }

    /// <summary>
    /// Entry point: stores the inputs and builds the whole tree at once. Calling it again replaces
    /// all previous state, because rebuildContent clears every tracking collection.
    /// </summary>
    public void loadFromDataModel( CLayoutTable a_layoutTable, IValueResolver a_IValueResolver, ILinkResolver a_linkResolver, string a_strImageDirectory )
    {
      m_layoutTable = a_layoutTable;
      m_valueResolver = a_IValueResolver;
      m_linkResolver = a_linkResolver;
      m_strImageDirectory = a_strImageDirectory;
      rebuildContent();
    }

    /// <summary>
    /// Refreshes an already built tree in place, without recreating elements. Conditions are
    /// updated first, then the values of volatile entries, then volatile properties. An exception
    /// swaps the content for the error text.
    /// </summary>
    public void updateContent()
    {
      try
      {
        updateVisiblityConditions();
        updateVolatileValueElements();
        updateVolatileProperties();
      }
      catch( Exception ex )
      {
        Child = new TextBlock() { Text = ex.Message, Foreground = Brushes.Red };
      }
    }

    private void updateVolatileProperties()
    {
      // Passes false so that re-applying a property does not add it to m_volatilePropertiesDict a
      // second time.
      foreach( KeyValuePair<FrameworkElement, List<CProperty>> kvp in m_volatilePropertiesDict )
      {
        setProperties( kvp.Key, kvp.Value, false );
      }
    }

    private void updateVolatileValueElements()
    {
      foreach( CLayoutTableEntry entry in m_volatileValueLayoutEntries )
      {
        // The indexer throws if an entry is missing. Every volatile entry was added to the
        // dictionary in parseFrameworkElementEntry right after being marked volatile.
        foreach( FrameworkElement frameworkElement in m_layoutEntryToFrameworkElementDict[entry] )
        {
          setValueForFrameworkElement( frameworkElement, entry );
        }
      }
    }

    /// <summary>
    /// Recreates the whole tree from m_layoutTable. Building appends to all four tracking
    /// collections, so they are cleared first; otherwise updates would keep acting on elements that
    /// are no longer displayed.
    /// </summary>
    public void rebuildContent()
    {
      try
      {

        // Starts as null so fillFrameworkElementWithContent creates the root itself and hands it
        // back through the ref parameter.
        FrameworkElement mainFrameworkElement = null;
        m_visibilityConditions.Clear();
        m_volatileValueLayoutEntries.Clear();
        m_layoutEntryToFrameworkElementDict.Clear();
        m_volatilePropertiesDict.Clear();

        fillFrameworkElementWithContent( m_layoutTable, ref mainFrameworkElement );
        Child = mainFrameworkElement;
        // Evaluates each condition once after building, so the currentValue that the Visibility
        // bindings read is computed for the first display.
        updateVisiblityConditions();
      }
      catch( Exception ex )
      {
        Child = new TextBlock() { Text = ex.Message, Foreground = Brushes.Red };
      }
    }

    protected virtual void updateVisiblityConditions()
    {
      foreach( CConditionEvaluator visibiltyCondition in m_visibilityConditions )
      {
        visibiltyCondition.updateResult();
      }
    }

    /// <summary>
    /// Turns the flat entry list into a tree. A stack of open parents is kept next to a stack of
    /// how many children each still accepts. When a_mainElement is given (a nested panel table), it
    /// becomes a parent with int.MaxValue slots, so every entry becomes its child. Example:
    /// StackPanel(count 2), Text, Border(count 1), Text. The StackPanel becomes root with 2 slots;
    /// the first Text leaves 1; the Border leaves 0, which pops the StackPanel, and the Border is
    /// pushed with 1 slot; the last Text fills it.
    /// </summary>
    void fillFrameworkElementWithContent( CLayoutTable a_layoutTable, ref FrameworkElement a_mainElement )
    {
      Stack<IAddChild> parentPanelStack = new Stack<IAddChild>();
      Stack<int> parentChildCountStack = new Stack<int>();
      if( a_mainElement != null )
      {
        parentPanelStack.Push( (IAddChild)a_mainElement );
        // int.MaxValue stands for an open-ended parent. Subtracting one per child never reaches
        // zero in practice, so this parent is never popped.
        parentChildCountStack.Push( int.MaxValue );
      }

      try
      {
        foreach( CLayoutTableEntry entry in a_layoutTable.layoutEntries )
        {
          // An evaluator is built for every entry, but it is kept only when the else branch below
          // actually binds it.
          CConditionEvaluator currentConditionEvaluator = new CConditionEvaluator( entry.condition, m_valueResolver );
          Visibility elseVisibility = Visibility.Visible;
          if( entry.condition.elseType == ElseType.Hide )
            elseVisibility = Visibility.Hidden;
          if( entry.condition.elseType == ElseType.Collapse )
            elseVisibility = Visibility.Collapsed;
          int childCountForCurrentFrameworkElement;
          // Returns null for entry types that createFrameworkElement does not know. Such entries
          // are skipped entirely and take no slot in the parent.
          FrameworkElement currentFrameworkElement = parseFrameworkElementEntry( entry, out childCountForCurrentFrameworkElement );

          if( currentFrameworkElement != null )
          {
            if( elseVisibility != Visibility.Visible )
            {
              // The converter receives the else visibility as its parameter. The element's
              // Visibility then follows the evaluator's currentValue and falls back to Hidden or
              // Collapsed.
              Binding visibilityBinding = new Binding()
              {
                Source = currentConditionEvaluator,
                Path = new PropertyPath( "currentValue" ),
                Converter = new CFlexBoolToVisibilityConverter(),
                ConverterParameter = elseVisibility
              };

              currentFrameworkElement.SetBinding( FrameworkElement.VisibilityProperty, visibilityBinding );
              m_visibilityConditions.Add( currentConditionEvaluator );
            }

            // No open parent yet, so this entry decides the root.
            if( parentPanelStack.Count == 0 )
            {
              if( childCountForCurrentFrameworkElement == 0 )
              {
                // A first element that takes no following children (a leaf, or a panel filled from
                // its own table) cannot be the root. It is wrapped in an open-ended StackPanel and
                // then added to it below.
                a_mainElement = new StackPanel();
                parentPanelStack.Push( (IAddChild)a_mainElement );
                parentChildCountStack.Push( int.MaxValue );
              }
              else
              {
                a_mainElement = currentFrameworkElement;
                parentPanelStack.Push( (IAddChild)currentFrameworkElement );
                parentChildCountStack.Push( childCountForCurrentFrameworkElement );
                // The root takes no slot from a parent, so the add-and-count step is skipped.
                continue;
              }
            }

            parentPanelStack.Peek().AddChild( currentFrameworkElement );
            // Consumes one slot of the current parent. At zero the parent is closed; its count is
            // already popped here, so only the panel stack is popped.
            int parentCount = parentChildCountStack.Pop();
            parentCount -= 1;
            if( parentCount == 0 )
              parentPanelStack.Pop();
            else
              parentChildCountStack.Push( parentCount );

            // An element announcing following children becomes the new innermost parent after it
            // has been attached to its own parent.
            if( childCountForCurrentFrameworkElement > 0 )
            {
              parentPanelStack.Push( (IAddChild)currentFrameworkElement );
              parentChildCountStack.Push( childCountForCurrentFrameworkElement );
            }
          }
        }

        // Reached when the table has no entries or only entries of unknown types.
        if( a_mainElement == null )
          throw new Exception( "No valid Layout-Root Element!" );
      }
      catch( Exception ex )
      {
        // The table name is prepended, so errors from nested panel tables show a chain such as
        // "Table: outer Error: Table: inner Error: ...".
        throw new Exception( "Table: " + a_layoutTable.name + " Error: " + ex.Message, ex );
      }
    }

    /// <summary>
    /// Creates the element for one entry type. It reports whether the entry's value text is
    /// volatile and how many following entries become its children: Border, ScrollViewer and
    /// Viewbox take exactly one; panels take the count from getPanelChildElementCount, or zero when
    /// they carry their own CPanelTable and are filled recursively here. Unknown types yield null.
    /// </summary>
    protected virtual FrameworkElement createFrameworkElement( CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount )
    {
      a_nAddChildrenCount = 0;
      a_bVolatile = false;

      if( a_entry.layoutEntryType == CLayoutEntryType.Text )
      {
        TextBlock textBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap };
        setValueForFrameworkElement( textBlock, a_entry );
        // Volatility is checked on the raw string, before any resolving, so the entry is
        // re-evaluated on each updateContent when its text refers to changing data.
        a_bVolatile = m_valueResolver.isVolatile( ((CLString)a_entry.Value.entryValue).rawValue );
        return textBlock;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.MarkdownText )
      {
        CommonWPF4Controls.CMarkDownTextBlock textBlock = new CommonWPF4Controls.CMarkDownTextBlock() { TextWrapping = TextWrapping.Wrap };
        
        setValueForFrameworkElement( textBlock, a_entry );
        a_bVolatile = m_valueResolver.isVolatile( ((CLString)a_entry.Value.entryValue).rawValue );

        return textBlock;

      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Image )
      {
        System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Stretch = Stretch.None };
        setValueForFrameworkElement( image, a_entry );
        a_bVolatile = m_valueResolver.isVolatile( ((CLString)a_entry.Value.entryValue).rawValue );
        return image;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.StackPanel )
      {
        FrameworkElement frameworkElement = new StackPanel();
        // A panel value is either a nested table, which is built straight into this panel, or a
        // child count for the entries that follow in the current table.
        CPanelTable panelTable = a_entry.Value.entryValue as CPanelTable;
        if( panelTable != null )
          fillFrameworkElementWithContent( panelTable, ref frameworkElement );
        else
          a_nAddChildrenCount = getPanelChildElementCount( a_entry.Value );
        return frameworkElement;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.DockPanel )
      {
        FrameworkElement frameworkElement = new DockPanel();
        CPanelTable panelTable = a_entry.Value.entryValue as CPanelTable;
        if( panelTable != null )
          fillFrameworkElementWithContent( panelTable, ref frameworkElement );
        else
          a_nAddChildrenCount = getPanelChildElementCount( a_entry.Value );
        return frameworkElement;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.WrapPanel )
      {
        FrameworkElement frameworkElement = new WrapPanel();
        CPanelTable panelTable = a_entry.Value.entryValue as CPanelTable;
        if( panelTable != null )
          fillFrameworkElementWithContent( panelTable, ref frameworkElement );
        else
          a_nAddChildrenCount = getPanelChildElementCount( a_entry.Value );
        return frameworkElement;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.OverlapPanel )
      {
        FrameworkElement frameworkElement = new Grid();
        CPanelTable panelTable = a_entry.Value.entryValue as CPanelTable;
        if( panelTable != null )
          fillFrameworkElementWithContent( panelTable, ref frameworkElement );
        else
          a_nAddChildrenCount = getPanelChildElementCount( a_entry.Value );
        return frameworkElement;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.TablePanel )
      {
        FrameworkElement frameworkElement = new CTablePanel();
        CPanelTable panelTable = a_entry.Value.entryValue as CPanelTable;
        if( panelTable != null )
          fillFrameworkElementWithContent( panelTable, ref frameworkElement );
        else
          a_nAddChildrenCount = getPanelChildElementCount( a_entry.Value );
        return frameworkElement;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Border )
      {
        a_nAddChildrenCount = 1;
        return new Border();
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Rectangle )
      {
        return new Rectangle();
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Ellipse )
      {
        return new Ellipse();
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Needle )
      {
        // The needle's image name is read from the entry value as a plain string, without the
        // value resolver, so a needle is never marked volatile.
        CNeedle needle = new CNeedle();
        setValueForFrameworkElement( needle, a_entry );
        return needle;
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Line )
      {
        return new Line();
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.ScrollViewer )
      {
        a_nAddChildrenCount = 1;
        return new ScrollViewer();
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Viewbox )
      {
        Viewbox viewBox = new Viewbox();
        // Ideal formatting and automatic rendering are set on the Viewbox and inherited by its
        // content, which is scaled.
        viewBox.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Ideal);
        viewBox.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.Auto);
        a_nAddChildrenCount = 1;
        return viewBox;
      }

      return null;
    }

    /// <summary>
    /// Returns the stored int as the number of following entries that become children. Any other
    /// value gives int.MaxValue, which makes the panel take all remaining entries of the table. A
    /// stored 0 makes the panel a leaf.
    /// </summary>
    private int getPanelChildElementCount( CLayoutTableEntryValue a_LayoutTableEntryPanelValue )
    {
      if( a_LayoutTableEntryPanelValue.entryValue is int )
        return (int)a_LayoutTableEntryPanelValue.entryValue;
      else
        return int.MaxValue;
    }
    /// <summary>
    /// Wraps createFrameworkElement. It applies the entry's properties with volatile tracking on
    /// and registers the entry and its element for later updates.
    /// </summary>
    protected FrameworkElement parseFrameworkElementEntry( CLayoutTableEntry a_entry, out int a_nAddChildrenCount )
    {
      bool bVolatile;
      FrameworkElement frameworkElement = createFrameworkElement( a_entry, out bVolatile, out a_nAddChildrenCount );
      if( frameworkElement != null )
      {
        // Properties are applied before the element is attached to a parent, since the caller adds
        // it to the tree afterwards.
        setProperties( frameworkElement, a_entry.properties, true );
        if( bVolatile )
          m_volatileValueLayoutEntries.Add( a_entry );
        if( !m_layoutEntryToFrameworkElementDict.ContainsKey( a_entry ) )
          m_layoutEntryToFrameworkElementDict.Add( a_entry, new List<FrameworkElement>( 1 ) );
        m_layoutEntryToFrameworkElementDict[a_entry].Add( frameworkElement );
      }
      return frameworkElement;
    }


    /// <summary>
    /// Sets an element's value from its entry, both at creation and on each updateContent. The
    /// casts assume the element was created by createFrameworkElement for the same entry type.
    /// Text, markdown and image names go through parseText; other types are left unchanged.
    /// </summary>
    protected virtual void setValueForFrameworkElement( FrameworkElement a_frameworkElement, CLayoutTableEntry a_entry )
    {
      if( a_entry.layoutEntryType == CLayoutEntryType.Text )
      {
        ((TextBlock)a_frameworkElement).Text = m_valueResolver.parseText( ((CLString)a_entry.Value.entryValue).rawValue, true );
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.MarkdownText )
      {
        ((IXRIRIO.CommonWPF4Controls.CMarkDownTextBlock)a_frameworkElement).markdownText = m_valueResolver.parseText( ((CLString)a_entry.Value.entryValue).rawValue, true );
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Image )
      {
        // The resolved text is a file name that CIconManager loads from m_strImageDirectory.
        string strFileName = m_valueResolver.parseText( ((CLString)a_entry.Value.entryValue).rawValue, true );
        ((System.Windows.Controls.Image)a_frameworkElement).Source = CIconManager.getImage( strFileName, m_strImageDirectory );
      }
      else if( a_entry.layoutEntryType == CLayoutEntryType.Needle )
      {
        ((CNeedle)a_frameworkElement).imageSource = CIconManager.getImage( (string)a_entry.Value.entryValue, m_strImageDirectory );
      }
    }

    /// <summary>
    /// Maps the prefix of an attached property name to the class that defines the
    /// DependencyProperty field. It is virtual so derived controls can add more parent types; null
    /// makes setProperties throw.
    /// </summary>
    protected virtual System.Type getAttachtedParentFromName( string a_strParentName )
    {
      switch( a_strParentName )
      {
        case "DockPanel":
          return typeof( DockPanel );
        case "TablePanel":
          return typeof( CTablePanel );
        default:
          return null;
      }
    }



    /// <summary>
    /// Applies a list of properties to one element. a_bBuildVolatileList is true on the first build
    /// and false on updates. The four margin sides and the four border sides are collected over the
    /// whole list and applied once at the end, so several side properties become a single
    /// assignment or a single animation.
    /// </summary>
    private void setProperties( FrameworkElement a_frameworkElement, IList<CProperty> a_properties, bool a_bBuildVolatileList )
    {
      // An empty list returns here, before Margin or BorderThickness is rewritten.
      if( a_properties.Count == 0 )
        return;

      Type frameworkElementType = a_frameworkElement.GetType();
      // Starts from the current margin, so sides not named in the list (for example during an
      // update with only some volatile sides) keep their values.
      Thickness margin = a_frameworkElement.Margin;

      bool topValid = false;
      bool leftValid = false;
      bool rightValid = false;
      bool bottomValid = false;
      string strMarginAnimationToken = "";

      Thickness borderThickness = new Thickness();
      bool topBThickValid = false;
      bool leftBThickValid = false;
      bool rightBThickValid = false;
      bool bottomBThickValid = false;
      string strBThickAnimationToken = "";

      // Looked up by reflection because only some element types, such as Border, have
      // BorderThickness. For other types the border side properties are computed but then
      // discarded.
      PropertyInfo borderThicknessPropInfo = frameworkElementType.GetProperty( "BorderThickness" );
      if( borderThicknessPropInfo != null )
      {
        borderThickness = (Thickness)borderThicknessPropInfo.GetValue( a_frameworkElement, null );
      }


      foreach( CProperty entryProperty in a_properties )
      {
        try
        {
          string strAnimationToken = "";
          bool bVolatile = false;
          if( entryProperty.propertyType.ToString().Contains( '_' ) )
          {
            //AttachedProperty
            string strParentType = entryProperty.propertyType.ToString().Substring( 0, entryProperty.propertyType.ToString().IndexOf( '_' ) );
            // A name such as DockPanel_Dock splits into the parent DockPanel and the property
            // Dock, which is then resolved as the public static field DockProperty.
            string strPropertyName = entryProperty.propertyType.ToString().Substring( entryProperty.propertyType.ToString().IndexOf( '_' ) + 1 );
            Type parentType = getAttachtedParentFromName( strParentType );
            if( parentType == null )
              throw new Exception( "Unknown Attached Property:" + entryProperty.propertyType );
            var attachedPropField = parentType.GetField( strPropertyName + "Property" );
            if( attachedPropField == null )
              throw new Exception( "Unknown Attached Property:" + entryProperty.propertyType );
            DependencyProperty dp = (DependencyProperty)attachedPropField.GetValue( null );

            // The current attached value is passed along as the last value.
            object newValue = getValueForProperty( dp.PropertyType, entryProperty.Value, out bVolatile, out strAnimationToken, a_frameworkElement.GetValue( dp ) );

            if( !String.IsNullOrEmpty( strAnimationToken ) )
              throw new NotSupportedException( "Animations for attached Properties are currently not supportet." );

            a_frameworkElement.SetValue( dp, newValue );
          }
          else
          {
            if( entryProperty.propertyType == CPropertyType.LeftMargin )
            {
              // Even when animated, the new side is written into margin; the animated-side flags
              // later restore the current value as the animation's starting point.
              margin.Left = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, a_frameworkElement.Margin.Left );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                leftValid = true;
                // Only the first animation token among the margin sides is kept, and it drives the
                // one margin animation.
                if( String.IsNullOrEmpty( strMarginAnimationToken ) )
                  strMarginAnimationToken = strAnimationToken;
              }
            }
            else if( entryProperty.propertyType == CPropertyType.TopMargin )
            {
              margin.Top = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, a_frameworkElement.Margin.Top );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                topValid = true;
                if( String.IsNullOrEmpty( strMarginAnimationToken ) )
                  strMarginAnimationToken = strAnimationToken;
              }
            }
            else if( entryProperty.propertyType == CPropertyType.RightMargin )
            {
              margin.Right = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, a_frameworkElement.Margin.Right );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                rightValid = true;
                if( String.IsNullOrEmpty( strMarginAnimationToken ) )
                  strMarginAnimationToken = strAnimationToken;
              }
            }
            else if( entryProperty.propertyType == CPropertyType.BottomMargin )
            {
              margin.Bottom = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, a_frameworkElement.Margin.Bottom );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                bottomValid = true;
                if( String.IsNullOrEmpty( strMarginAnimationToken ) )
                  strMarginAnimationToken = strAnimationToken;
              }
            }

            else if( entryProperty.propertyType == CPropertyType.LeftBorderThickness )
            {
              // Border sides accumulate in the same way as margin sides, starting from the value
              // read by reflection above.
              borderThickness.Left = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, borderThickness.Left );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                leftBThickValid = true;
                if( String.IsNullOrEmpty( strBThickAnimationToken ) )
                  strBThickAnimationToken = strAnimationToken;
              }
            }
            else if( entryProperty.propertyType == CPropertyType.TopBorderThickness )
            {
              borderThickness.Top = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, borderThickness.Top );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                topBThickValid = true;
                if( String.IsNullOrEmpty( strBThickAnimationToken ) )
                  strBThickAnimationToken = strAnimationToken;
              }
            }
            else if( entryProperty.propertyType == CPropertyType.RightBorderThickness )
            {
              borderThickness.Right = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, borderThickness.Right );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                rightBThickValid = true;
                if( String.IsNullOrEmpty( strBThickAnimationToken ) )
                  strBThickAnimationToken = strAnimationToken;
              }
            }
            else if( entryProperty.propertyType == CPropertyType.BottomBorderThickness )
            {
              borderThickness.Bottom = (Double)getValueForProperty( typeof( Double ), entryProperty.Value, out bVolatile, out strAnimationToken, borderThickness.Bottom );
              if( !String.IsNullOrEmpty( strAnimationToken ) )
              {
                bottomBThickValid = true;
                if( String.IsNullOrEmpty( strBThickAnimationToken ) )
                  strBThickAnimationToken = strAnimationToken;
              }
            }

            else if( entryProperty.propertyType == CPropertyType.highlight )
            {
              // Only a true value highlights. A false value does nothing, so it does not undo an
              // earlier highlight.
              if( (bool)getValueForProperty( typeof( bool ), entryProperty.Value, out bVolatile, out strAnimationToken, null ))
              {
                highlightElement( a_frameworkElement );
              }
            }
            else
            {
              // Any other property is found by the enum value's name as a public CLR property of
              // the element's runtime type.
              PropertyInfo propertyInfo = frameworkElementType.GetProperty( entryProperty.propertyType.ToString() );

              if( propertyInfo == null )
                throw new System.ArgumentException( "Unknown Argument :" + entryProperty.propertyType );

              object value = getValueForProperty( propertyInfo.PropertyType, entryProperty.Value, out bVolatile, out strAnimationToken, propertyInfo.GetValue( a_frameworkElement, null ) );

              if( String.IsNullOrEmpty( strAnimationToken ) )
              {
                if( entryProperty.propertyType == CPropertyType.ToolTip )
                {
                  // An empty tooltip string does not touch the ToolTip. Any other value is shown
                  // as markdown in a CMarkDownTextBlock instead of being assigned directly.
                  if( value is string && value as string == "" )
                  {
                    value = null;
                  }
                  else
                  {
                    a_frameworkElement.ToolTip = new CommonWPF4Controls.CMarkDownTextBlock()
                    {
                      markdownText = value as string
                    };
                  }
                }
                else
                {
                  propertyInfo.SetValue( a_frameworkElement, value, null );
                }
              }
              else
              {
                // Animations need the DependencyProperty behind the CLR property, which is found
                // by the same name on the element's type.
                DependencyPropertyDescriptor depPropDescriptor = DependencyPropertyDescriptor.FromName( entryProperty.propertyType.ToString(), frameworkElementType, frameworkElementType );
                createAnimation( a_frameworkElement, depPropDescriptor.DependencyProperty, a_frameworkElement.GetValue( depPropDescriptor.DependencyProperty ), value, strAnimationToken );
              }
            }
          }

          // Only the first pass records volatility; update passes run with false so a property is
          // not listed twice.
          if( a_bBuildVolatileList )
          {
            if( bVolatile )
            {
              if( !m_volatilePropertiesDict.ContainsKey( a_frameworkElement ) )
                m_volatilePropertiesDict.Add( a_frameworkElement, new List<CProperty>() );
              m_volatilePropertiesDict[a_frameworkElement].Add( entryProperty );
            }
          }
        }
        catch( Exception ex )
        {
          // Wraps the failure with the property, its raw value and the element type. The first
          // failing property stops all remaining ones, including the deferred margin and border
          // assignments.
          throw new Exception( "Failed to set Property " + entryProperty.propertyType + " with Value " + entryProperty.Value + " on WPF Element of type:" + a_frameworkElement.GetType().Name, ex );
        }
      }

      if( borderThicknessPropInfo != null )
      {
        if( String.IsNullOrEmpty( strBThickAnimationToken ) )
        {
          borderThicknessPropInfo.SetValue( a_frameworkElement, borderThickness, null );
        }
        else
        {
          DependencyPropertyDescriptor depPropDescriptor = DependencyPropertyDescriptor.FromName( "BorderThickness", frameworkElementType, frameworkElementType );

          // The animation runs from a thickness in which animated sides hold the current value and
          // other sides already hold their new value, to the full new thickness. Non-animated
          // sides therefore change at once.
          Thickness toBorderThicknes = borderThickness;
          Thickness currentBorderThickness = (Thickness)a_frameworkElement.GetValue( depPropDescriptor.DependencyProperty );
          if( topBThickValid )
            toBorderThicknes.Top = currentBorderThickness.Top;
          if( leftBThickValid )
            toBorderThicknes.Left = currentBorderThickness.Left;
          if( bottomBThickValid )
            toBorderThicknes.Bottom = currentBorderThickness.Bottom;
          if( rightBThickValid )
            toBorderThicknes.Right = currentBorderThickness.Right;

          createAnimation( a_frameworkElement, depPropDescriptor.DependencyProperty, toBorderThicknes, borderThickness, strBThickAnimationToken );
        }
      }

      if( String.IsNullOrEmpty( strMarginAnimationToken ) )
      {
        a_frameworkElement.Margin = margin;
      }
      else
      {
        // Example: current left margin 0, LeftMargin "~{Duration=500}10" and TopMargin "5". margin
        // is (10,5,..) and toMargin is (0,5,..), so the animation runs from left 0 to 10 while top
        // is 5 from the start.
        Thickness toMargin = margin;
        if( topValid )
          toMargin.Top = a_frameworkElement.Margin.Top;
        if( leftValid )
          toMargin.Left = a_frameworkElement.Margin.Left;
        if( bottomValid )
          toMargin.Bottom = a_frameworkElement.Margin.Bottom;
        if( rightValid )
          toMargin.Right = a_frameworkElement.Margin.Right;
        createAnimation( a_frameworkElement, FrameworkElement.MarginProperty, toMargin, margin, strMarginAnimationToken );
      }

    }

    /// <summary>
    /// Builds and starts an animation for the three supported property types; any other type
    /// throws. a_oldValue is used as From only for Thickness, and it is also passed to the token
    /// parser as the last value.
    /// </summary>
    private void createAnimation( FrameworkElement a_frameworkElement, DependencyProperty a_depProp, object a_oldValue, object a_newValue, string a_strAnimationToken )
    {
      if( a_depProp.PropertyType == typeof( Double ) )
      {
        // Without From, the animation starts from the property's current value.
        DoubleAnimation animation = new DoubleAnimation() { To = (Double)a_newValue };
        applyAnimationToken( a_strAnimationToken, animation, a_oldValue );
        a_frameworkElement.BeginAnimation( a_depProp, animation );
      }
      else if( a_depProp.PropertyType == typeof( Thickness ) )
      {
        ThicknessAnimation animation = new ThicknessAnimation() { From = (Thickness)a_oldValue, To = (Thickness)a_newValue };
        applyAnimationToken( a_strAnimationToken, animation, a_oldValue );
        a_frameworkElement.BeginAnimation( a_depProp, animation );
      }
      else if( a_depProp.PropertyType == typeof( Brush ) )
      {
        // The new brush must be a SolidColorBrush, because the cast fails for other brush types.
        // The color, not the brush, is animated.
        Color toColor = ((SolidColorBrush)a_newValue).Color;
        ColorAnimation animation = new ColorAnimation() { To = toColor };
        applyAnimationToken( a_strAnimationToken, animation, a_oldValue );

        SolidColorBrush solidColorBrush = a_frameworkElement.GetValue( a_depProp ) as SolidColorBrush;
        // A frozen brush cannot be animated, and a missing one has nothing to animate. Each case
        // is replaced by a new unfrozen brush of the same color (transparent when missing) before
        // the color animation starts.
        if( solidColorBrush == null || solidColorBrush.IsFrozen )
        {
          if( solidColorBrush == null )
            solidColorBrush = new SolidColorBrush( Colors.Transparent );
          else
            solidColorBrush = new SolidColorBrush( solidColorBrush.Color );
          a_frameworkElement.SetValue( a_depProp, solidColorBrush );
        }

        solidColorBrush.BeginAnimation( SolidColorBrush.ColorProperty, animation );
      }
      else
      {
        throw new System.ArgumentException( "Objects of type " + a_newValue.GetType() + " are not animatable." );
      }
    }


    /// <summary>
    /// Reads the text inside ~{...} as items of the form Name=Value and sets the matching Timeline
    /// property. An item without '=' fails in Substring, and an unknown name throws.
    /// </summary>
    private void applyAnimationToken( string a_strAnimationToken, Timeline a_timeline, object a_lastPropertyValue )
    {
      IList<string> properties = CLayoutTableEntry.splitProperties( a_strAnimationToken );
      foreach( string property in properties )
      {
        int splitIndex = property.IndexOf( '=' );
        string strPropertyName = property.Substring( 0, splitIndex ).Trim();
        string strValue = property.Substring( splitIndex + 1 ).Trim();
        switch( strPropertyName )
        {
          case "Duration":
            // Values are milliseconds: an item "Duration=500" gives a half-second animation.
            a_timeline.Duration = new Duration( TimeSpan.FromMilliseconds( getAnimationDouble( strValue, a_lastPropertyValue ) ) );
            break;
          case "BeginTime":
            a_timeline.BeginTime = TimeSpan.FromMilliseconds( getAnimationDouble( strValue, a_lastPropertyValue ) );
            break;
          case "AccelerationRatio":
            a_timeline.AccelerationRatio = getAnimationDouble( strValue, a_lastPropertyValue );
            break;
          case "DecelerationRatio":
            a_timeline.DecelerationRatio = getAnimationDouble( strValue, a_lastPropertyValue );
            break;
          case "RepeatBehavior":
            a_timeline.RepeatBehavior = getAnimationRepeatBehavior( strValue, a_lastPropertyValue );
            break;
          case "AutoReverse":
            a_timeline.AutoReverse = getAnimationBool( strValue, a_lastPropertyValue );
            break;
          default:
            throw new ArgumentException( "Unknown Animation Propetry: " + strPropertyName );
        }
      }
    }

    private bool getAnimationBool( string a_strValue, object a_lastPropertyValue )
    {
      // Each value goes through parseText with the property's last value, so it can be resolved
      // text rather than a literal.
      a_strValue = m_valueResolver.parseText( a_strValue, true, a_lastPropertyValue );
      return Boolean.Parse( a_strValue );
    }

    private RepeatBehavior getAnimationRepeatBehavior( string a_strValue, object a_lastPropertyValue )
    {
      a_strValue = m_valueResolver.parseText( a_strValue, true, a_lastPropertyValue );
      // "Forever" repeats endlessly. Any other value is an iteration count, for example "2,5"
      // gives 2.5 iterations.
      if( a_strValue == "Forever" )
        return RepeatBehavior.Forever;

      return new RepeatBehavior( Double.Parse( a_strValue.Replace( ',', '.' ), CultureInfo.InvariantCulture ) );
    }

    private double getAnimationDouble( string a_strValue, object a_lastPropertyValue )
    {
      a_strValue = m_valueResolver.parseText( a_strValue, true, a_lastPropertyValue );
      // Commas become dots and invariant parsing follows, so "0,3" and "0.3" both give 0.3
      // whatever the current culture.
      return Double.Parse( a_strValue.Replace( ',', '.' ), CultureInfo.InvariantCulture );
    }


    /// <summary>
    /// Resolves a raw property string into a value of a_type. A leading ~{...} is split off first
    /// as the animation token. Volatility is judged on the remaining raw text before parseText, and
    /// Object targets get the resolved string itself.
    /// </summary>
    private object getValueForProperty( Type a_type, string a_strValue, out bool a_bVolatile, out string a_strAnimationToken, object a_lastPropertyValue )
    {
      a_strAnimationToken = "";
      object returnValue;

      if( a_strValue.StartsWith( "~{" ) )
      {
        // Brace matching starts just after "~{" with one open brace, so nested braces inside the
        // token are allowed. Example: "~{Duration=300}Red" ends at index 14, giving the token
        // "Duration=300" and the value "Red".
        int startCount = 1;
        int currentIndex = 1;
        while( startCount > 0 )
        {
          currentIndex++;
          // Runs off the end when the opening brace is never closed.
          if( currentIndex >= a_strValue.Length )
            throw new ArgumentException( "Error with { }" );
          if( a_strValue[currentIndex] == '{' )
            startCount++;
          if( a_strValue[currentIndex] == '}' )
            startCount--;
        }
        a_strAnimationToken = a_strValue.Substring( 2, currentIndex - 2 );
        a_strValue = a_strValue.Substring( currentIndex + 1 );
      }

      a_bVolatile = false;
      a_bVolatile = m_valueResolver.isVolatile( a_strValue );

      a_strValue = m_valueResolver.parseText( a_strValue, true );

      if( a_type == typeof( Object ) )
        returnValue = a_strValue;
      else
        returnValue = TypeDescriptor.GetConverter( a_type ).ConvertFrom( null, CultureInfo.InvariantCulture, a_strValue );
      return returnValue;
    }

    /// <summary>
    /// Marks an element with a pulsing color-tone effect and, when the element has a Background
    /// property, the shared gradient brush. It replaces any effect the element already had.
    /// </summary>
    private static void highlightElement( FrameworkElement a_frameworkElement )
    {
      Type frameworkElementType = a_frameworkElement.GetType();

      ColorToneEffect effect = new ColorToneEffect()
      {
        DarkColor = Colors.DarkBlue,
        LightColor = Colors.White
      };
      // The dark color swings from DarkBlue to LightBlue in one second and back, endlessly.
      ColorAnimation animation = new ColorAnimation()
      {
        To = Colors.LightBlue,
        RepeatBehavior = RepeatBehavior.Forever,
        Duration = new Duration( TimeSpan.FromSeconds( 1 ) ),
        AutoReverse = true
      };

      effect.BeginAnimation( ColorToneEffect.DarkColorProperty, animation );
      a_frameworkElement.Effect = effect;

      PropertyInfo backgroundPropInfo = frameworkElementType.GetProperty( "Background" );
      if( backgroundPropInfo != null )
      {
        backgroundPropInfo.SetValue( a_frameworkElement , HIGHLIGHT_BACKGROUND_BRUSH , null);
      }
    }
  }
}
