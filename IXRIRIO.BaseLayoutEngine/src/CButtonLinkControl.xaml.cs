using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

using IXRIRIO.TermResolver;

namespace IXRIRIO.BaseLayoutEngine
{
  /// <summary>
  /// A Button or TextBlock that allows to open a Link to an assossiated object
  /// </summary>
  public partial class CButtonLinkControl : UserControl, IAddChild
  {
    /// <summary>
    /// delegate to check the link and update if required
    /// </summary>
    public delegate void TCheckLinkDelegate(  CButtonLinkControl a_sender );

    /// <summary>
    /// Delegate to invoce the link action
    /// </summary>
    public delegate void TDoLinkActionDelegate( CButtonLinkControl a_sender );

    /// <summary>
    /// Link we are associated to
    /// </summary>
    public static readonly DependencyProperty linkProperty = DependencyProperty.Register( "link", typeof( string ), typeof( CButtonLinkControl ), new FrameworkPropertyMetadata( string.Empty, FrameworkPropertyMetadataOptions.None, onLinkChanged ) );

    /// <summary>
    /// Is link editable?
    /// </summary>
    public static readonly DependencyProperty isLinkEditableProperty = DependencyProperty.Register( "isLinkEditable", typeof( bool ), typeof( CButtonLinkControl ), new FrameworkPropertyMetadata( false ) );

    /// <summary>
    /// Do we want to see the link content on the image?
    /// </summary>
    public static readonly DependencyProperty isLinkVisibleProperty = DependencyProperty.Register( "isLinkVisible", typeof( bool ), typeof( CButtonLinkControl ), new FrameworkPropertyMetadata( false ) );

    // delegates    
    public TCheckLinkDelegate checkLinkCallback { get; set; }
    /// <summary>
    /// Invoked on a button click or a left mouse release over the decorator, with this control as
    /// sender.
    /// </summary>
    public TDoLinkActionDelegate doLinkActionCallback { get; set; }

    // data holder
    private ILinkResolver m_linkResolver;

    /// <summary>
    /// handle changing link
    /// </summary>
    private static void onLinkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ( (CButtonLinkControl) d ).checkLink();
    }

    /// <summary>
    /// gets a value indicating whether image control is button or a decorator
    /// </summary>
    public Boolean isButton
    {
      // Fixed by the constructor; decides which inner control receives children and is shown.
      get;
      private set;
    }

    /// <summary>
    /// The resolver that is assosiated with the link
    /// </summary>
    /// <seealso cref="link"/>
    public ILinkResolver linkResolver
    {
      get
      {
        return m_linkResolver;
      }

      set
      {
        // Assigning the same resolver again is a no-op, so the event is never subscribed twice and
        // no extra link check runs.
        if ( m_linkResolver != value )
        {
          if ( m_linkResolver != null )
          {
            // Detach from the old resolver before replacing it, otherwise its data events would
            // keep re-checking this control.
            m_linkResolver.applyDataEvent -= new EventHandler( m_linkResolver_applyDataEvent );
          }

          m_linkResolver = value;

          if ( m_linkResolver != null )
          {
            m_linkResolver.applyDataEvent += new EventHandler( m_linkResolver_applyDataEvent );
          }

          // A new or cleared resolver can change how the link resolves, so the host is asked to
          // re-check straight away.
          checkLink();
        }
      }
    }

    /// <summary>
    /// Linker data changed, the Link will get re-evaluated
    /// </summary>
    /// <seealso cref="linkResolver"/>
    void m_linkResolver_applyDataEvent( object sender, EventArgs e )
    {
      checkLink();
    }

    /// <summary>
    /// Initialise the button to open the assosiated link, is it has one
    /// </summary>
    /// <param name="a_bIsButton">to indicate if the image control is a button or a decorator</param>
    public CButtonLinkControl(Boolean a_bIsButton)
    {

      // The XAML starts both inner controls collapsed, so exactly one of them becomes visible here
      // and the other stays hidden for the life of the control.
      InitializeComponent();

      isButton = a_bIsButton;
      if (isButton)
      {
        m_ctrlButton.Visibility = System.Windows.Visibility.Visible;
      }
      else
      {
        m_ctrlDecorator.Visibility = System.Windows.Visibility.Visible;
      }

    }

    /// <summary>
    /// Link that we are associated with
    /// </summary>
    public string link
    {
      get
      {
        return (string)GetValue( linkProperty );
      }
      set
      {
        SetValue( linkProperty, value );
      }
    }

    
    /// <summary>
    /// Is link editable?
    /// </summary>
    /// <seealso cref="linkResolver"/>
    public bool isLinkEditable
    {
      get
      {
        return (bool)GetValue( isLinkEditableProperty );
      }
      set
      {
        SetValue( isLinkEditableProperty, value );
      }
    }

    /// <summary>
    /// Do we want to see the link content on the image?
    /// </summary>
    public bool isLinkVisible
    {
      get
      {
        return (bool)GetValue( isLinkVisibleProperty );
      }
      set
      {
        SetValue( isLinkVisibleProperty, value );
      }
    }

    /// <summary>
    /// Checks for link and adjust the button accordingly
    /// </summary>
    private void checkLink()
    {
      // With no host callback set, link changes and resolver data events have no effect.
      if ( checkLinkCallback != null )
      {
        checkLinkCallback( this );
      }
    }

    /// <summary>
    /// Open the link
    /// </summary>
    private void m_ctrlButton_Click(object sender, RoutedEventArgs e)
    {
      doLinkAction();
    }

    public Decorator decorator 
    {
      get
      {
        return m_ctrlDecorator;
      }
    }

    #region IAddChild implementation
    /// <summary>
    /// implement adding a child to the control that way we can support xaml forms
    /// </summary>
    /// <param name="a_value"></param>
    void IAddChild.AddChild(object a_value)
    {
      // Content goes to whichever inner control is shown, so children added from XAML stay
      // visible.
      if ( isButton )
      {
        ( (IAddChild)m_ctrlButton ).AddChild( a_value );
      }
      else
      {
        ( (IAddChild)m_ctrlDecorator ).AddChild( a_value );
      }
    }

    void IAddChild.AddText(string a_strText)
    {
      // Text is passed on as a plain child of the active inner control.
      if ( isButton )
      {
        ( (IAddChild)m_ctrlButton ).AddChild( a_strText );
      }
      else
      {
        ( (IAddChild)m_ctrlDecorator ).AddChild( a_strText );
      }
    }
    #endregion

    /// <summary>
    /// The decorator has no click event, so releasing the left mouse button over it acts as the
    /// click.
    /// </summary>
    private void m_ctrlDecorator_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
    {
      doLinkAction();
    }

    private void doLinkAction()
    {
      if ( doLinkActionCallback != null )
      {
        doLinkActionCallback( this );
      }
    }

  }
}
