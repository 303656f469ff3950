/*
 * Renders Markdown into a plain TextBlock. Markdig parses markdownText, the WPF renderer writes
 * the result into a FlowDocument, and a recursive walk over its blocks moves the content into this
 * control's Inlines. The walk shares three counters (text indent, list depth and previous block
 * type), which decide the indentation and where line breaks go. The pipeline, FlowDocument and
 * renderer are static, so every instance renders through the same document, which is cleared
 * before each parse. Hyperlink commands from the rendered content are re-raised as a bubbling
 * hyperlinkClicked routed event.
 */
using System;
using System.Linq;
using Markdig;
using Markdig.Renderers;
using Markdig.Wpf;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;

namespace IXRIRIO.CommonWPF4Controls 
{
  public class CMarkDownTextBlock : System.Windows.Controls.TextBlock
  {
    public CMarkDownTextBlock()
    {
      // Rendered hyperlinks issue Commands.Hyperlink; the handler turns the command parameter into
      // text and raises hyperlinkClicked from this control.
      this.CommandBindings.Add(
        new CommandBinding(Commands.Hyperlink, delegate (object s, ExecutedRoutedEventArgs e)
        {
          CHyperlinkClickedEventArgs que = new CHyperlinkClickedEventArgs(e.Parameter.ToString());
          RaiseEvent(que);
        }
      ));
    }

    int m_nCurrentIntent;
    BlockType m_lastBlockType;
    int m_nListIntent;

    public event EventHandler<CHyperlinkClickedEventArgs> hyperlinkClicked
    {
      add { AddHandler(hyperlinkClickedEvent, value); }
      remove { RemoveHandler(hyperlinkClickedEvent, value); }
    }

    public string markdownText
    {
      get { return (string)GetValue(markdownTextProperty); }
      set { SetValue(markdownTextProperty, value); }
    }

    static void markdownTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CMarkDownTextBlock control = (CMarkDownTextBlock)d;
      control.onMarkDownTextChanged();
    }

    void onMarkDownTextChanged()
    {
      // Inlines are cleared first, so null or empty text leaves the control blank.
      this.Inlines.Clear();

      if (string.IsNullOrEmpty(markdownText))
      {
        // nothing to do 
        return;
      }
      m_flowDocument.Blocks.Clear();

      var document = Markdig.Markdown.Parse(markdownText, m_pipeline);

      m_renderer.Write(document);

      // Reset on every render, because the walk below reads and updates these counters as it
      // recurses.
      m_nCurrentIntent = 0;
      m_nListIntent = 0;
      m_lastBlockType = BlockType.Nothing;

      // Passing true marks only the last top-level block, which then gets no trailing line break.
      addBlocks(m_flowDocument.Blocks, true);
    }

    static Markdig.MarkdownPipeline m_pipeline = new Markdig.MarkdownPipelineBuilder()
      .UseSupportedExtensions()
      .UseEmojiAndSmiley()
      .UseSoftlineBreakAsHardlineBreak()
      .Build();

    static FlowDocument m_flowDocument = new FlowDocument();
    static WpfRenderer m_renderer = new WpfRenderer(m_flowDocument);

    // Declare the event.
    static readonly RoutedEvent hyperlinkClickedEvent =
      EventManager.RegisterRoutedEvent(
      "hyperlinkClicked", RoutingStrategy.Bubble, typeof(EventHandler<CHyperlinkClickedEventArgs>), typeof(CMarkDownTextBlock));

    static DependencyProperty markdownTextProperty =
      DependencyProperty.Register(
      "markdownText", typeof(string), typeof(CMarkDownTextBlock),
      new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.None, markdownTextChanged));


    public class CHyperlinkClickedEventArgs : RoutedEventArgs
    {
      public CHyperlinkClickedEventArgs(string a_strURL) : base(hyperlinkClickedEvent)
      {
        url = a_strURL;
      }

      public string url { get; private set; }
    }


    void addBlocks(BlockCollection a_blocks, bool a_bRootList = false)
    {
      foreach (Block curBlock in a_blocks.ToArray())
      {
        addBlock(curBlock, a_bRootList && curBlock == a_blocks.LastBlock);
      }
    }


    enum BlockType
    {
      Nothing,
      Paragraph,
      List,
      Section
    }

    BlockType getBlockType(Block a_block)
    {
      if (a_block is Paragraph)
      {
        return BlockType.Paragraph;
      }
      else if (a_block is List)
      {
        return BlockType.List;
      }
      else if (a_block is Section)
      {
        return BlockType.Section;
      }

      return BlockType.Nothing;
    }


    void addBlock(Block a_block, bool a_bLastBlockEver)
    {
      BlockType blockType = getBlockType(a_block);

      // The break is decided before m_lastBlockType is updated, so the new block is compared with
      // the previous one; the first child of a section or list then sees its container's type as
      // the previous one.
      addPreLineBreakIfRequired(blockType);

      m_lastBlockType = blockType;


      switch (blockType)
      {
        case BlockType.Paragraph:
          {
            Paragraph para = (Paragraph)a_block;
            addParagraph(para);
          }
          break;

        case BlockType.List:
          {           
            List lst = (List)a_block;
            addList(lst);
          }
          break; 

        case BlockType.Section:
          {
            Section section = (Section)a_block;
            addSection(section);
          }
          break;

        case BlockType.Nothing:
          break;
      }

      if (a_bLastBlockEver == false)
      {
        addPostLineBreakIfRequired(blockType);
      }
    }


    void addLineBreak()
    {
      this.Inlines.Add(new LineBreak());
    }


    /// <summary>
    /// No break before the first block or before a section. A paragraph gets one unless it follows
    /// a section or sits inside a list, and a list gets one only at top level. Together with the
    /// trailing break after a paragraph, two top-level paragraphs end up separated by two
    /// LineBreaks, that is, one empty line.
    /// </summary>
    void addPreLineBreakIfRequired(BlockType a_currentBlockType)
    {
      if (m_lastBlockType == BlockType.Nothing)
      {
        // nothing to do 
        return;
      }

      switch (a_currentBlockType)
      { 
        case BlockType.Nothing:
        case BlockType.Section:
          // nothing to do 
          break;

        case BlockType.Paragraph:
          if (m_lastBlockType != BlockType.Section &&
              m_nListIntent == 0)
          {
            addLineBreak();
          }
          break;

        case BlockType.List:
          if (m_nListIntent == 0)
          {
            addLineBreak();
          }
          break;
      }
    }

    /// <summary>
    /// Only paragraphs add a trailing break; lists and sections add none of their own, and their
    /// inner paragraphs add theirs.
    /// </summary>
    void addPostLineBreakIfRequired(BlockType a_currentBlockType)
    {
      switch (a_currentBlockType)
      {
        case BlockType.Nothing:
        case BlockType.List:
        case BlockType.Section:
          // nothing to do 
          break;

        case BlockType.Paragraph:
          addLineBreak();
          break;
      }
    }

    void addSection(Section a_section)
    {
      // Only a section with left padding raises the indent level, which addParagraph turns into
      // four spaces per level.
      if (a_section.Padding.Left > 0)
      {
        m_nCurrentIntent++;
      }

      addBlocks(a_section.Blocks);            

      if (a_section.Padding.Left > 0)
      {
        m_nCurrentIntent--;
      }
    }

    void addList(List a_list)
    {
      int nCurrentItem = 0;
      m_nListIntent++;

      foreach (ListItem listItem in a_list.ListItems.ToArray())
      {
        string strPrefix = "";

        nCurrentItem++;

        switch (a_list.MarkerStyle)
        {          
          case TextMarkerStyle.Decimal:
            strPrefix = nCurrentItem.ToString() + ".";
            break;
          case TextMarkerStyle.LowerRoman:
          case TextMarkerStyle.LowerLatin:
            // Roman styles are shown as letters too, derived from the 1-based item number, e.g.
            // item 3 gives c or C.
            strPrefix = ((char)('a' + nCurrentItem - 1)).ToString();
            break;
          case TextMarkerStyle.UpperRoman:
          case TextMarkerStyle.UpperLatin:
            strPrefix = ((char)('A' + nCurrentItem - 1)).ToString();
            break;
          case TextMarkerStyle.Box:
          case TextMarkerStyle.Square:
            strPrefix = "■";
            break;
          case TextMarkerStyle.Circle:
          case TextMarkerStyle.Disc:
            strPrefix = "●";
            break;
          case TextMarkerStyle.None:
            // nothing to do 
            break;
        }

        // Each item starts with four spaces per list level, e.g. 4 for a top-level list and 8 for
        // one nested inside it, then the marker and a space.
        Inlines.Add(new string(' ', m_nListIntent * 4)+strPrefix+" ");

        addBlocks(listItem.Blocks);
      }

      m_nListIntent--;
    }

    void addParagraph(Paragraph a_paragraph)
    {
      // for whatever reason it is required to use an intermediate container 
      // for the paragraph's inlines

      double fFontSize = a_paragraph.FontSize;
      // Sizes above 20 keep only an eighth of the excess and are then scaled relative to 16: a
      // size of 32 becomes 21.5, and at a control FontSize of 12 the span gets 21.5 / 16 * 12 =
      // 16.125.
      if (fFontSize > 20)
      {
        fFontSize = 20 + (fFontSize - 20) / 8;
      }
      Span span = new Span()
      {
        FontSize = fFontSize  / 16 * this.FontSize,
        FontStretch = a_paragraph.FontStretch,
        FontStyle = a_paragraph.FontStyle,
        FontWeight = a_paragraph.FontWeight,
        TextDecorations = a_paragraph.TextDecorations,
        TextEffects = a_paragraph.TextEffects,        
      };

      // Each add moves the paragraph's first inline into the span and out of the paragraph, which
      // is what lets Count reach zero; the indent spaces go in before every moved inline.
      while (a_paragraph.Inlines.Count > 0)
      {
        span.Inlines.Add(new string(' ', m_nCurrentIntent * 4));
        span.Inlines.Add(a_paragraph.Inlines.FirstInline);
      }

      this.Inlines.Add(span);
    }
  }
}
