/*
 * Holds one application-wide text sharpness setting; the constructor is private, so
 * globalTextOption is the only instance. Setting textOption maps it to a WPF TextFormattingMode
 * and TextRenderingMode pair and notifies listeners.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.CommonWPF4Controls
{
  /// <summary>
  /// The order of these values matters, because CZoomDlgEx casts them to and from combo box indices
  /// 0 to 2.
  /// </summary>
  public enum TTextOption
  {
    normal, sharper, sharpest
  }

  public class CTextOption : System.ComponentModel.INotifyPropertyChanged
  {
    CTextOption()
    {
    }

    public TextFormattingMode textFormattingMode { get; private set; }
    public TextRenderingMode textRenderingMode { get; private set; }

    TTextOption m_textOptions;

    public TTextOption textOption
    {
      get
      {
        return m_textOptions;
      }
      set
      {
        // Assigning the current value does nothing, and a value outside the three named members
        // throws.
        if (m_textOptions != value)
        {
          m_textOptions = value;

          switch (m_textOptions)
          {
            case TTextOption.normal:
              textFormattingMode = TextFormattingMode.Ideal;
              textRenderingMode = TextRenderingMode.ClearType;
              break;

            case TTextOption.sharper:
              textFormattingMode = TextFormattingMode.Display;
              textRenderingMode = TextRenderingMode.ClearType;
              break;

            case TTextOption.sharpest:
              textFormattingMode = TextFormattingMode.Display;
              textRenderingMode = TextRenderingMode.Aliased;
              break;

            default:
              throw new Exception("Unknown TTextOptions");
          }

          // Three notifications are raised: one for the option and one for each of the two derived
          // modes.
          if (PropertyChanged != null)
          {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("textOptions"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("textRenderingMode"));
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("textFormattingMode"));
          }

        }
      }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public readonly static CTextOption globalTextOption = new CTextOption();
  }
}
