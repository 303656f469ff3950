/*
 * Measures and draws multi-line text for subclasses, which supply the string through
 * getTextInternal. The text is split at Environment.NewLine, and each part is laid out either as
 * one line or wrapped by character or at word boundaries. The word helpers move break positions to
 * the end of a word and to the start of the next. measureOverride records the text height it
 * found, and getBaseLineOffset later uses it to place the first line for vertical alignment, both
 * when rendering and for the baseline reported to the parent. renderText stops at the last line
 * that fits when wrapping, and trimming adds ellipses through processTrimming.
 */
namespace IXRIRIO.GARNOTEC
{
  using System;

  public abstract class CTextBlockBase : CUIElement
  {
    /// <summary>
    /// font defaults to null; measuring then returns an empty size and renderText draws nothing.
    /// </summary>
    public static readonly CUIDependencyProperty<IFont>                fontProperty                      = new CUIDependencyProperty<IFont>             ( "font", "Schrift", null, UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE | UIDependencyPropertyFlags.UIDPF_RENDER, true );
    public static readonly CUIDependencyProperty<HorizontalTextAlignment> horizontalTextAlignmentProperty   = new CUIDependencyProperty<HorizontalTextAlignment>( "horizontalTextAlignment", "Layout", HorizontalTextAlignment.Left, UIDependencyPropertyFlags.UIDPF_RENDER, true );
    public static readonly CUIDependencyProperty<VerticalTextAlignment>   verticalTextAlignmentProperty     = new CUIDependencyProperty<VerticalTextAlignment>  ( "verticalTextAlignment", "Layout", VerticalTextAlignment.Top, UIDependencyPropertyFlags.UIDPF_RENDER, true );
    public static readonly CUIDependencyProperty<TThickness>           paddingProperty                   = new CUIDependencyProperty<TThickness>  ( "padding", "Layout", default( TThickness ), UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_ARRANGE, false );
    public static readonly CUIDependencyProperty<TextWrapping>         textWrappingProperty              = new CUIDependencyProperty<TextWrapping>      ( "textWrapping", "Layout", TextWrapping.None, UIDependencyPropertyFlags.UIDPF_MEASURE, true );
    
    public static readonly CUIDependencyProperty<TextTrimming>          textTrimmingProperty              = new CUIDependencyProperty<TextTrimming>      ( "textTrimming", "Sonstiges", TextTrimming.None, UIDependencyPropertyFlags.UIDPF_RENDER, true );
    public static readonly CUIDependencyProperty<bool>                  showClippedLinesProperty          = new CUIDependencyProperty<bool>              ( "showClippedLines", "Layout", true, UIDependencyPropertyFlags.UIDPF_MEASURE | UIDependencyPropertyFlags.UIDPF_RENDER, true );

    protected abstract string   getTextInternal();

    protected override bool isOwnerOfOrAttachedToInheritDependencyProperty(CBaseDependencyProperty a_dependencyProperty )
    {
      if ( base.isOwnerOfOrAttachedToInheritDependencyProperty( a_dependencyProperty ) )
      {
        return true;
      }
      // Reports font and both text alignments in addition to the base's set.
      return a_dependencyProperty.Equals( fontProperty ) || a_dependencyProperty.Equals( horizontalTextAlignmentProperty ) || a_dependencyProperty.Equals( verticalTextAlignmentProperty );
    }

    public IFont font
    {
      get { return getValue<IFont>( fontProperty ); }
      set { setValue( fontProperty, value ); }
    }


    public HorizontalTextAlignment horizontalTextAlignment
    {
      get { return (HorizontalTextAlignment) getValue( horizontalTextAlignmentProperty ); }
      set { setValue( horizontalTextAlignmentProperty, value ); }
    }

    public VerticalTextAlignment verticalTextAlignment
    {
      get { return (VerticalTextAlignment) getValue( verticalTextAlignmentProperty ); }
      set { setValue( verticalTextAlignmentProperty, value ); }
    }

    public TThickness padding
    {
      get { return getValue<TThickness>( paddingProperty ); }
      set { setValue( paddingProperty, value ); }
    }

    public TextWrapping textWrapping
    {
      get { return (TextWrapping) getValue( textWrappingProperty ); }
      set { setValue( textWrappingProperty, value ); }
    }

    public TextTrimming textTrimming
    {
      get { return (TextTrimming) getValue( textTrimmingProperty ); }
      set { setValue( textTrimmingProperty, value ); }
    }

    public bool showClippedLines
    {
      get { return getValue( showClippedLinesProperty ); }
      set { setValue( showClippedLinesProperty, value ); }
    }

    public override double baseline
    {
      get
      {
        // The font's own baseline shifted by where the first line is placed, so a parent can line
        // up siblings on it.
        return font.baseline + getBaseLineOffset();
      }
    }

    /// <summary>
    /// Returns the y of the first text line. Vertical alignment only applies when the free height
    /// exceeds the height from the last measure. Example: render height 60, padding 4 top and
    /// bottom, measured 32: the free height is 52, Center gives 4 + (52-32)/2 = 14 and Bottom gives
    /// 4 + 20 = 24.
    /// </summary>
    private double getBaseLineOffset()
    {
      var thickness = getEffectiveThickness( padding );
      double freeTextSpaceHeight      = renderRect.height - thickness.height;
      double posY                     = thickness.top;
      if ( freeTextSpaceHeight > m_fLastMeasuredHight )
      {
        switch ( verticalTextAlignment )
        {
          case VerticalTextAlignment.Top:
            break;
          case VerticalTextAlignment.Center:
            {
              posY          += ( freeTextSpaceHeight - m_fLastMeasuredHight ) / 2;
              break;
            }
          case VerticalTextAlignment.Bottom:
            {
              posY          += freeTextSpaceHeight - m_fLastMeasuredHight;
              break;
            }
          case VerticalTextAlignment.BaselineLeft:
            {
              // Baseline alignment asks the parent for the sibling baseline, left or right per the
              // flag, and places the text so its font baseline lands there. It only ever moves the
              // text down, never above the top padding.
              var neededYPos      = uiParent.getSiblingBaseline( this, false ) - font.baseline;
              if ( neededYPos > posY )
              {
                posY             = neededYPos;
              }
              break;
            }
          case VerticalTextAlignment.BaselineRight:
            {
              var neededYPos        = uiParent.getSiblingBaseline( this, true ) - font.baseline;
              if ( neededYPos > posY )
              {
                posY                = neededYPos;
              }
              break;
            }
        }
      }
      return posY;
    }

    /// <summary>
    /// Text height without padding from the latest measureOverride; it stays 0 until the first
    /// measure.
    /// </summary>
    private double m_fLastMeasuredHight;

    public override TSize measureOverride( TSize a_availableSize )
    {
      TSize measuredSize     = internalMeasure( a_availableSize, font );

      // Kept for getBaseLineOffset, which aligns against the text height of the last measure.
      m_fLastMeasuredHight   = measuredSize.height - padding.height;

      return measuredSize;
    }

    private static bool isCJKChar( char a_char )
    {
      // Together with the next four ranges this covers 0x3400 to 0x4DBF and one continuous block
      // from 0x4E00 to 0x9FFF. Every such character counts as a word separator, so word wrap may
      // break after any of them.
      if ( ( a_char >= 0x3400 ) && ( a_char <= 0x4DBF ) )
        return true;

      if ( ( a_char >= 0x4E00 ) && ( a_char <= 0x62FF ) )
        return true;

      if ( ( a_char >= 0x6300 ) && ( a_char <= 0x77FF ) )
        return true;

      if ( ( a_char >= 0x7800 ) && ( a_char <= 0x8CFF ) )
        return true;

      if ( ( a_char >= 0x8D00 ) && ( a_char <= 0x9FFF ) )
        return true;
      return false;
    }

    private static bool isWordSeparator( char a_char )
    {
      // Separators include punctuation that stays on the line, so a line may end with '-' or '/',
      // while a trailing space is stepped over by adjustPosToPreviousWordEnding.
      switch ( a_char )
      {
        case ' ':
        case ',':
        case ';':
        case '/':
        case '\\':
        case '.':
        case '-':
        case '_':
          return true;
      }
      if ( isCJKChar( a_char ) )
      {
        return true;
      }
      return false;
    }

    private static bool isEmptySpace( char a_char )
    {
      return Char.IsWhiteSpace( a_char );
    }

    /// <summary>
    /// Moves a_nPos, the last character that fits, back to the end of a word. It is left alone when
    /// it already ends a word, either as the last index or because the next character is a
    /// separator. Otherwise it scans back to the previous separator and then past whitespace.
    /// Example: "hello world foo" with index 8 fitting (the 'r') scans back to the space at 5, then
    /// to 4, so the line is "hello".
    /// </summary>
    private void adjustPosToPreviousWordEnding( string a_strText, ref int a_nPos )
    {
      if ( String.IsNullOrEmpty( a_strText ) )
      {
        return;
      }
      int nPos                = a_nPos;
      if ( isWordSeparator( a_strText[ a_nPos ] ) == false )
      {
        if ( a_strText.Length - 1 == a_nPos )
        {
          return;
        }
        if ( isWordSeparator( a_strText[ a_nPos + 1 ] ) == false )
        {
          while ( nPos > 0 && isWordSeparator( a_strText[ nPos ] ) == false )
          {
            nPos--;
          }
        }
        else
        {
          return;
        }
      }
      // No separator lies before the break, so the single word is longer than the line. Rather
      // than split it, the break moves forward to the character before the next separator and the
      // word overflows.
      if ( nPos == 0 )
      {
        while ( isWordSeparator( a_strText[ a_nPos ] ) == false )
        {
          a_nPos = a_nPos + 1;
          if ( a_nPos >= a_strText.Length )
          {
            return;
          }
        }
        a_nPos--;
        return;
      }

      // be sure that we doesn't pos to a black for the next line
      while ( nPos > 0 )
      {
        // If only whitespace precedes it, down to index 1, a_nPos stays unchanged.
        if ( isEmptySpace( a_strText[ nPos ] ) == false )
        {
          a_nPos = nPos;
          return;
        }
        nPos--;
      }
    }

    /// <summary>
    /// Skips whitespace at a_nPos so the next line does not start with a blank. It may stop at
    /// a_strText.Length when only whitespace remains. Positions at or past the last index are
    /// returned unchanged.
    /// </summary>
    private void adjustPosToNextWordBeginning( string a_strText, ref int a_nPos )
    {
      int nTextLength  = a_strText.Length;
      if ( a_nPos >= nTextLength - 1 )
      {
        return;
      }
      while ( isEmptySpace( a_strText[ a_nPos ] ) )
      {
        a_nPos++;
        if ( a_nPos == nTextLength )
        {
          return;
        }
      }
    }

    /// <summary>
    /// Measures with the given font against the available size minus padding, counting lines until
    /// another would not fit. Example: 50 height without padding and a line height of 16 stop after
    /// 3 lines, since a fourth needs 64; the result is 48 plus padding.
    /// </summary>
    private TSize internalMeasure( TSize a_size, IFont a_font )
    {
      if ( a_font == null )
      {
        return new TSize();
      }
      var splitter       = new CStringSplitter( getTextInternal(), Environment.NewLine );
      double measuredWidth    = 0;
      int    nLineCount       = 0;
      bool   bLastPart        = false;
      double lineHeigth       = a_font.height;

      double widthWithoutPadding  = a_size.width - padding.width;
      double heightWithoutPadding = a_size.height - padding.height;

      // With showClippedLines off and not even one whole line fitting, the element asks for no
      // space at all.
      if ( showClippedLines == false && heightWithoutPadding < lineHeigth )
      {
        return new TSize();
      }
      do
      {
        string partString  = splitter.getNextPart( ref bLastPart );      

        // Without wrapping each part takes one line at its full width, an empty part included.
        if ( textWrapping == TextWrapping.None )
        {
          nLineCount++;
          double tempMeasureWidth = a_font.getTextWidth( partString, true );
          measuredWidth = Math.Max( measuredWidth, tempMeasureWidth );
        }
        else
        {
          int textLengthToMeasure      = 0;
          while ( textLengthToMeasure < partString.Length )
          {
            nLineCount++;
            string restText                 = partString.Substring( textLengthToMeasure, partString.Length - textLengthToMeasure );
            // A remainder that is only whitespace adds no line. An empty part never enters this
            // loop, so in wrap modes blank lines add no height.
            if ( String.IsNullOrWhiteSpace( restText ) )
            {
              nLineCount--;
              break;
            }
            int nLastChar;
            // nLastChar comes back as the index of the last character that fits the width. A
            // negative value is taken as 0, so each character-wrap pass consumes at least one
            // character.
            double tempMeasureWidth         = a_font.getTextWidth( restText, true, widthWithoutPadding, out nLastChar );

            if ( nLastChar < 0 )
            {
              nLastChar                     = 0;
            }

            // if word wrap, we can not split the line into two half words, it is not allowed
            // we adjust the measured string to a word
            if ( textWrapping == TextWrapping.WordWrap )
            {
              adjustPosToPreviousWordEnding( restText, ref nLastChar );

              nLastChar++;

              // The width is measured again for just the shortened line, since the first value
              // covered characters up to the raw break.
              tempMeasureWidth              = a_font.getTextWidth( restText.Substring( 0, nLastChar ), true );

              adjustPosToNextWordBeginning( restText, ref nLastChar );
            }
            else
            {
              nLastChar++;
            }
            textLengthToMeasure            += nLastChar;
            measuredWidth                   = Math.Max( measuredWidth, tempMeasureWidth );

            // Stop once another line would overflow; the outer loop checks the same condition
            // before taking the next part.
            if ( ( nLineCount + 1 ) * lineHeigth > heightWithoutPadding )
            {
              break;
            }
          }
        }

      }
      while ( ( ( nLineCount + 1 ) * lineHeigth ) <= heightWithoutPadding && !bLastPart );
      measuredWidth    += padding.width;
      // Height counts whole lines only: 3 lines of 16 with 4 padding give 52.
      double measuredHeight   = lineHeigth * nLineCount + padding.height;

      return new TSize( measuredWidth, measuredHeight );
    }

    protected override void renderOverride( IRenderContext a_renderContext )
    {
      var brush   = getRenderingForeground();
      var padding = getEffectiveThickness( this.padding );

      // Clips to the padded area, so text past the bottom or sides is cut off. The pop in finally
      // keeps the context stack balanced if drawing throws.
      a_renderContext.pushClipping( new TRectangle( padding.left, padding.top, new TSize( renderRect.width - padding.width, renderRect.height - padding.height ) ) );
      try
      {
        renderText( a_renderContext, brush, font );
      }
      finally
      {
        a_renderContext.pop();
      }
    }

    protected void renderText( IRenderContext a_renderContext , IBrush a_brush , IFont a_font )
    {
      if ( a_brush == null )
      {
        return;
      }
      if ( a_font == null )
      {
        return;
      }
      var padding                   = getEffectiveThickness( this.padding );
      double heightWithoutPadding   = renderRect.height - padding.height;
      double widthWithoutPadding    = renderRect.width - padding.width;
      double lineHeigth             = a_font.height;
      if ( showClippedLines == false && lineHeigth > heightWithoutPadding )
      {
        return;
      }
      var splitter                  = new CStringSplitter( getTextInternal(), Environment.NewLine );

      bool bLastPart                = false;

      // Starts at the aligned first-line position, not at the top padding.
      double currentRenderTextPosY  = getBaseLineOffset();
      do
      {
        string partString   = splitter.getNextPart( ref bLastPart );

        if ( textWrapping == TextWrapping.None )
        {
          // Without wrapping, each part is one line trimmed to the width. Lines below the area are
          // still drawn, and the clip set in renderOverride cuts them off.
          string strTrimmedLine = processTrimming( partString, a_font, textTrimming, widthWithoutPadding );
          renderLine( strTrimmedLine, a_renderContext, a_brush, a_font, currentRenderTextPosY );
          currentRenderTextPosY = currentRenderTextPosY + lineHeigth;
        }
        else
        {
          int nCharToMeasure           = 0;
          while ( nCharToMeasure < partString.Length )
          {
            // True when the line after this one would pass the bottom, making this the last
            // visible line. Example: top 0, height 50, line height 16: the lines at 0 and 16 pass,
            // while the line at 32 has 32+32 > 50 and is the last.
            bool bIsClipped = currentRenderTextPosY - padding.top + lineHeigth * 2 > heightWithoutPadding;

            string restText = partString.Substring( nCharToMeasure, partString.Length - nCharToMeasure );
            // With trimming on, trailing whitespace is dropped first so an ellipsis does not
            // follow blanks; a remainder that is only whitespace ends this part.
            if ( textTrimming != TextTrimming.None )
            {
              while ( restText.Length > 0 && isEmptySpace( restText[ restText.Length - 1 ] ) )
              {
                restText = restText.Substring( 0, restText.Length - 1 );
              }
              if ( restText.Length == 0 )
              {
                break;
              }
            }
            int lastChar;
            a_font.getTextWidth( restText, true, widthWithoutPadding, out lastChar );
            if ( lastChar < 0 )
            {
              lastChar = 0;
            }

            if ( textWrapping == TextWrapping.WordWrap )
            {
              adjustPosToPreviousWordEnding( restText, ref lastChar );
            }

            // More text remains in this part when the break falls before its final character.
            var textIsClipped   = ( lastChar < ( restText.Length - 1 ) );

            string strLine = restText.Substring( 0, lastChar + 1 );

            // The last visible line gets an ellipsis when this part continues or more parts
            // follow. Appending "..." and then trimming again keeps the line within the width.
            if ( bIsClipped )
            {
              if ( textIsClipped || !bLastPart )
              {
                if ( textTrimming != TextTrimming.None )
                {
                  strLine += "...";
                  strLine = processTrimming( strLine, a_font, textTrimming, widthWithoutPadding );
                }
              }
            }

            renderLine( strLine, a_renderContext, a_brush, a_font, currentRenderTextPosY );

            // Advances past the drawn characters and, for word wrap, past the whitespace before
            // the next line, mirroring internalMeasure.
            lastChar++;

            if ( textWrapping == TextWrapping.WordWrap )
            {
              adjustPosToNextWordBeginning( restText, ref lastChar );
            }
            nCharToMeasure                  += lastChar;

            currentRenderTextPosY           += lineHeigth;

            // Nothing after the last visible line is drawn, including any remaining parts.
            if( bIsClipped )
            {
              return;
            }
          }
        }
      }
      while ( !bLastPart );
    }

    private void renderLine( string a_strLine, IRenderContext a_renderContext, IBrush a_brush, IFont a_font, double a_fY )
    {
      var padding                 = getEffectiveThickness( this.padding );
      double widthWithoutPadding  = renderRect.width;

      var textToRender            = new CTextRun( a_strLine, a_font, flowDirection );

      // Alignment compares the full render width with the text width plus both paddings, so the
      // text ends up aligned inside the padded box. Example: width 100, padding 4 on each side,
      // text 40: Center offset (100-48)/2 = 26 puts the text at 30..70, and Right offset 52 puts
      // it at 56..96.
      double horizontalAlignedPosX     = 0;

      double measuredWidth        = a_font.getTextWidth( a_strLine, true ) + padding.width;
      switch ( horizontalTextAlignment )
      {
        case HorizontalTextAlignment.Center:
          {
            horizontalAlignedPosX   += ( widthWithoutPadding - measuredWidth ) / 2;
            break;
          }
        case HorizontalTextAlignment.Right:
          {
            horizontalAlignedPosX   += widthWithoutPadding - measuredWidth;
            break;
          }
        case HorizontalTextAlignment.Left:
          break;
      }

      if ( flowDirection == FlowDirection.LeftToRight )
      {
        a_renderContext.drawText( a_brush, new TPoint( padding.left + horizontalAlignedPosX, a_fY ), textToRender );
      }
      else
      {
        // Right-to-left anchors the text from the right edge inside the right padding and mirrors
        // the offset.
        a_renderContext.drawText( a_brush, new TPoint( widthWithoutPadding - padding.right - horizontalAlignedPosX, a_fY ), textToRender );
      }
    }

    /// <summary>
    /// Returns the text unchanged when trimming is off or the text fits, "" for a negative width,
    /// and "..." when not even one character fits. Otherwise it shortens the fitting prefix until
    /// the prefix plus "..." fits: one character per pass for CharacterEllipsis, one word per pass
    /// otherwise.
    /// </summary>
    protected string processTrimming( string a_strText, IFont a_font, TextTrimming a_trimming, double a_fMaxWidth )
    {
      if ( a_trimming == TextTrimming.None )
      {
        return a_strText;
      }
      if ( a_fMaxWidth < 0 )
      {
        return "";
      }
      double measuredWidth;
      int lastChar;
      measuredWidth         = a_font.getTextWidth( a_strText, true, a_fMaxWidth, out lastChar );


      if ( lastChar == a_strText.Length - 1 )
      {
        return a_strText;
      }

      if ( lastChar < 0 )
      {
        return "...";
      }

      string smallerText    = a_strText.Substring( 0, lastChar + 1 );
      do
      {
        if ( a_trimming == TextTrimming.CharacterEllipsis )
        {
          smallerText       = smallerText.Substring( 0, smallerText.Length - 1 );
        }
        else
        {
          // Word trimming cuts from two characters before the end back to a word ending. Example:
          // the prefix "Hello wonder" cuts at index 10, scans back to the space at 5 and gives
          // "Hello", then measures "Hello...". If no word boundary shortens the text, only "..."
          // remains.
          int nTextLength   = smallerText.Length - 2;
          if ( nTextLength <= 0 )
          {
            return "...";
          }
          adjustPosToPreviousWordEnding( smallerText, ref nTextLength );
          string newText    = smallerText.Substring( 0, nTextLength + 1 );
          if ( smallerText == newText )
          {
            return "...";
          }
          smallerText       = newText;
        }
        if ( smallerText.Length == 0 )
        {
          return "...";
        }
        measuredWidth       = a_font.getTextWidth( smallerText + "...", true );
      }
      while ( measuredWidth > a_fMaxWidth );

      return smallerText + "...";
    }

  }
}
