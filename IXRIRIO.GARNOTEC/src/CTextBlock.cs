/*
 * Supplies the string that CTextBlockBase measures and draws from its own text property, which
 * defaults to an empty string and is flagged to redo measure, arrange and render when it changes.
 */
namespace IXRIRIO.GARNOTEC
{

  public class CTextBlock : CTextBlockBase
  {
    public static readonly CUIDependencyProperty<string> textProperty = new CUIDependencyProperty<string>( "text", "Sonstiges", "", UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER, false );

    public string text
    {
      get { return getValue( textProperty ); }
      set { setValue( textProperty, value ); }
    }

    protected override string getTextInternal()
    {
      return text;
    }

  }
}
