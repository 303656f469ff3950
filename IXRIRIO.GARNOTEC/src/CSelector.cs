/*
 * Base for controls that select an item. It keeps the IItemGenerator passed to the constructor for
 * derived classes and stores selectedIndex as a dependency property. The property's change
 * callback calls onSelectedIndexChanged with the previous index, which raises
 * selectedIndexChanged.
 */
namespace IXRIRIO.GARNOTEC
{
  using System;

  public class CSelector : CControl
  {
    public CSelector( IItemGenerator a_itemGenerator )
    {
      itemGenerator             = a_itemGenerator;
    }

    protected IItemGenerator    itemGenerator { get; private set; }

    /// <summary>
    /// Defaults to -1.
    /// </summary>
    public static readonly CUIDependencyProperty<int> selectedIndexProperty = new CUIDependencyProperty<int>( "selectedIndex", "Sonstiges", -1, UIDependencyPropertyFlags.UIDPF_NONE, false, onSelectedIndexPropertyChanged );

    private static void onSelectedIndexPropertyChanged( object sender, CDependencyPropertyChangedEventArgs a_args )
    {
      ( (CSelector) a_args.dependencyObject ).onSelectedIndexChanged( (int) a_args.oldValue );
    }

    /// <summary>
    /// Overrides receive the old index and must call the base to keep selectedIndexChanged firing.
    /// </summary>
    protected virtual void onSelectedIndexChanged( int a_nOldIndex )
    {
      selectedIndexChanged?.Invoke( this, EventArgs.Empty );
    }

    public event EventHandler selectedIndexChanged;

    public int selectedIndex
    {
      get { return getValue( selectedIndexProperty ); }
      set { setValue( selectedIndexProperty, value ); }
    }

  }
}
