/*
 * Builds one printed page as a WPF FixedPage by placing TextBlocks, lines, rectangles and images
 * at absolute page coordinates taken from a moving cursor. The cursor (m_currPosX, m_currPosY) is
 * relative to the printable origin (the print data's left and top margins), and each cursor-based
 * method adds that origin before calling FixedPage.SetLeft/SetTop. Writers either move X along the
 * current line or raise the running line height, and newLine() turns that height into vertical
 * advance, while RestX/RestY report the space left inside the text margins. A template TextBlock
 * holds the current font settings and tab stops drive horizontal jumps. Header, caption and footer
 * helpers use the absolute margin bounds instead of the cursor, and Init() must run before
 * cursor-based output so writing starts at the top text margin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.PrUtils
{
    public class CPrFixedPage
    {
        /// <summary>
        /// Static, so one pair of header lines is shared by every page object; ShowHeader prints
        /// each one that is not an empty string.
        /// </summary>
        private static string m_line1 = "";
        private static string m_line2 = "";

        private static System.Collections.Generic.List<string> neueTexte = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Margins relative to the printable area; the constructor copies them into fields that
        /// Init, IsFirstLine, RestX and RestY read, so these constants are only starting values.
        /// </summary>
        public const double LEFT_TEXT_MARGIN = 0.0;
        public const double TOP_TEXT_MARGIN = 60.0;
        public const double RIGHT_TEXT_MARGIN = 0.0;
        public const double BOTTOM_TEXT_MARGIN = 40.0;

        // Kopf- und Fußzeilenränder
        public const double TOP_HEADER_MARGIN = 50.0;
        public const double LEFT_HEADER_MARGIN = 0.0;
        public const double RIGHT_HEADER_MARGIN = 0.0;

        public const double LEFT_FOOTER_MARGIN = 0.0;
        public const double RIGHT_FOOTER_MARGIN = 0.0;
        /// <summary>
        /// Footer band height: FootPagination puts its rule 4 units above this band and its text at
        /// the band's top edge, and ShowCaption sits a further 8 units higher.
        /// </summary>
        public const double BOTTOM_FOOTER_MARGIN = 14.0;

        /// <summary>
        /// Supplies paper size and margins; read only by the constructor.
        /// </summary>
        private CPrintDataObject m_PrintDate;

        /// <summary>
        /// Receives every element created by this class and is handed out through the fixedPage
        /// property.
        /// </summary>
        private FixedPage m_FixedPage = new FixedPage();

        /// <summary>
        /// Template whose font settings the FontSize, FontWeight, FontStyle and TextWrapping
        /// properties change; output methods build their blocks from it through MakeTextBlock
        /// instead of adding it to the page.
        /// </summary>
        protected TextBlock m_TextBlock = new TextBlock();

        /// <summary>
        /// Absolute bounds of the printable area in page coordinates; ShowLogo, ShowCaption and
        /// FootPagination place elements with these directly.
        /// </summary>
        private double m_minAbsX;
        private double m_maxAbsX;
        private double m_minAbsY;
        private double m_maxAbsY;
        /// <summary>
        /// Origin and limit for cursor-based output; the constructor sets them equal to the
        /// absolute bounds and they are only readable afterwards.
        /// </summary>
        private double m_minPosX;
        private double m_maxPosX;
        private double m_minPosY;
        private double m_maxPosY;
        /// <summary>
        /// Cursor relative to (m_minPosX, m_minPosY); CR and newLine put X back to 0.
        /// </summary>
        private double m_currPosX;
        private double m_currPosY;
        private double m_usableWidth;
        private double m_usableHeight;
        private double m_TopTextMargin;
        private double m_BottomTextMargin;

        private double m_LeftTextMargin;
        private double m_RightTextMargin;

        /// <summary>
        /// Tallest element seen on the current line; newLine adds it plus 2 to Y.
        /// </summary>
        private double m_maxLineHeight;

        // Page-specific tab-settings
        private double[] pageTabArray = new double[7] { 0.0, 20.0, 336.0, 350.0, 365.0, 530.0, 600.0 };
        /// <summary>
        /// Alternative stops every 20 units, selected with SetContentTabs.
        /// </summary>
        private double[] contentTabArray = new double[11] { 0.0, 20.0, 40.0, 60.0, 80.0, 100.0, 120.0, 140.0, 160.0, 180.0, 200.0 };
        /// <summary>
        /// Active tab stops in cursor X units; starts as pageTabArray.
        /// </summary>
        private double[] TabArray;
        /// <summary>
        /// Index of the next stop Tab_Next looks at; CR, newLine and Tab_Goto set it.
        /// </summary>
        private int TabPos;


        /// <summary>
        /// Derives the printable rectangle from paper size minus the four margins, e.g. a 794 wide
        /// page with 40 left and right margins gives m_minAbsX 40, m_maxAbsX 754 and m_usableWidth
        /// 714. The cursor stays at 0,0 here; Init moves it to the text margins.
        /// </summary>
        public CPrFixedPage(CPrintDataObject a_PrintData)
        {
            m_PrintDate = a_PrintData;

            this.m_minAbsX = this.m_PrintDate.MarginLeft;
            this.m_maxAbsX = this.m_PrintDate.PaperWidth - this.m_PrintDate.MarginRight;

            this.m_minAbsY = this.m_PrintDate.MarginTop;
            this.m_maxAbsY = this.m_PrintDate.PaperHeight - this.m_PrintDate.MarginBottom;

            this.m_FixedPage.Width = this.m_PrintDate.PaperWidth;
            this.m_FixedPage.Height = this.m_PrintDate.PaperHeight;

            this.m_minPosX = m_minAbsX;
            this.m_maxPosX = m_maxAbsX;
            this.m_minPosY = m_minAbsY;
            this.m_maxPosY = m_maxAbsY;

            this.m_usableWidth = this.m_maxPosX - this.m_minPosX;
            this.m_usableHeight = this.m_maxPosY - this.m_minPosY;

            TabArray = pageTabArray;


            // Positionierungen

            m_TopTextMargin = TOP_TEXT_MARGIN;
            m_BottomTextMargin = BOTTOM_TEXT_MARGIN;
            m_LeftTextMargin = LEFT_TEXT_MARGIN;
            m_RightTextMargin = RIGHT_TEXT_MARGIN;
        }

        /// <summary>
        /// Puts the cursor at the left and top text margins and clears the line height; call before
        /// the first cursor-based write on a page, and again after RemoveItems, which leaves the
        /// cursor where it was.
        /// </summary>
        public void Init()
        {
            m_currPosX = this.m_LeftTextMargin;
            m_currPosY = this.m_TopTextMargin;
            m_maxLineHeight = 0;
        }

        /// <summary>
        /// Empties the page but keeps cursor, margins, tab state and template font settings.
        /// </summary>
        public void RemoveItems()
        {
            int c = this.m_FixedPage.Children.Count;
            this.m_FixedPage.Children.Clear();
        }

        /// <summary>
        /// Changes the template block read by MakeTextBlock, so it governs text created after the
        /// call.
        /// </summary>
        public double FontSize
        {
            get { return m_TextBlock.FontSize; }
            set { m_TextBlock.FontSize = value; }
        }
        public System.Windows.FontWeight FontWeight
        {
            get { return m_TextBlock.FontWeight; }
            set { m_TextBlock.FontWeight = value; }
        }
        public System.Windows.FontStyle FontStyle
        {
            get { return m_TextBlock.FontStyle; }
            set { m_TextBlock.FontStyle = value; }
        }
        public System.Windows.TextWrapping TextWrapping
        {
            get { return m_TextBlock.TextWrapping; }
            set { m_TextBlock.TextWrapping = value; }
        }

        /// <summary>
        /// True while the cursor has not moved below the top text margin, i.e. after Init and
        /// before newLine or CenterText has advanced Y.
        /// </summary>
        public Boolean IsFirstLine()
        {
            if (m_currPosY <= m_TopTextMargin)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the template to 12-point normal, non-wrapping text.
        /// </summary>
        public void TextDefault()
        {
            this.FontSize = 12;
            this.FontWeight = FontWeights.Normal;
            this.FontStyle = FontStyles.Normal;
            this.TextWrapping = TextWrapping.NoWrap;
        }
        // Headline - Line
        public int Title1(string strText)
        {
            // 40-unit centred heading; returns the child index from CenterText.
            return this.Title(strText, 40.0);
        }
        // Headline - Part
        public int Title2(string strText)
        {
            return this.Title(strText, 30.0);
        }
        /// <summary>
        /// 20-unit centred heading.
        /// </summary>
        public int Title3(string strText)
        {
            return this.Title(strText, 20.0);
        }
        /// <summary>
        /// Builds a block from the template, overrides only its size and centres it; CenterText
        /// moves Y by the text height plus 4, so successive titles stack without a newLine call.
        /// </summary>
        public int Title(string strText, double Fontsize)
        {
            TextBlock tb = MakeTextBlock();
            tb.FontSize = Fontsize;
            tb.Text = strText;
            return CenterText(tb, strText);
        }

        /// <summary>
        /// Null or empty text adds nothing. Otherwise writes bold, underlined text at the cursor.
        /// Returns 0 in both cases rather than a child index, and X is not advanced; only the line
        /// height rises to text height plus 2.
        /// </summary>
        public int TitleLeftUnderlined(string strText)
        {
            if (strText == null || strText == "")
            {
                return 0;
            }
            else
            {
                TextBlock tb = MakeTextBlock();
                tb.FontWeight = FontWeights.Bold;
                tb.Text = strText;

                this.WriteTextBlockUnderlined(tb);

                return 0;
            }
        }



        // Erzeugen eines unabhängigen TextBlock-Objektes
        private TextBlock MakeTextBlock()
        {
            // A WPF element can belong to only one panel, so each output gets its own block from
            // CTextUtils.Clone on the template rather than the template itself.
            return CTextUtils.Clone(this.m_TextBlock);
        }

        // Erzeugen eines FormattedText
        private FormattedText GetFormattedText(string a_strText, TextBlock a_src)
        {
            // The typeface is built from the family name alone, so the block's weight and style do
            // not enter the measurement; font size, current culture and the block's DPI scale do.
            return new FormattedText(
                a_strText,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(a_src.FontFamily.Source), // Face
                a_src.FontSize,   // Größe
                Brushes.Black,      // Vordergrundfarbe
                VisualTreeHelper.GetDpi(a_src).PixelsPerDip);
        }
        /// <summary>
        /// Swaps the template weight for this one call so the block made inside WriteTextBlock
        /// carries it, then restores the previous weight.
        /// </summary>
        public int WriteTextBlock(string strText, System.Windows.FontWeight weight)
        {
            FontWeight org = m_TextBlock.FontWeight;
            m_TextBlock.FontWeight = weight;
            int x = WriteTextBlock(strText);
            m_TextBlock.FontWeight = org;
            return x;
        }
        /// <summary>
        /// Writes a full line at the cursor and moves to the next one. The block is added before
        /// the space check, so when RestY is 0 it stays on the page, the cursor does not move and 0
        /// is returned instead of its index. Otherwise it is measured against the usable width and
        /// the remaining height, and newLine advances Y by the larger of that height and any height
        /// already recorded on this line, plus 2.
        /// </summary>
        public int WriteTextBlock(string strText)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            FixedPage.SetLeft(tb, this.currPosX + this.minPosX);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            int x = this.m_FixedPage.Children.Add(tb);

            if (this.RestY <= 0) { return 0; }

            Size lsize = new Size(this.maxPosX - this.minPosX, this.RestY);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;
            this.maxLineHeight = size.Height;
            this.newLine();
            return x;
        }

        /// <summary>
        /// Places text at the cursor without measuring it and without moving the cursor or raising
        /// the line height.
        /// </summary>
        public int WriteTextRaw(string strText)
        {
            System.Windows.Controls.TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            return WriteTextBlockAt(tb, currPosX, currPosY);
        }
        /// <summary>
        /// Same as above, shifted by the given offsets from the cursor.
        /// </summary>
        public int WriteTextRaw(string strText, double xOffs, double yOffs)
        {
            System.Windows.Controls.TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            return WriteTextBlockAt(tb, currPosX + xOffs, currPosY + yOffs);
        }
        /// <summary>
        /// Fits text into maxWidth without moving the cursor. Widths below 4 add nothing and return
        /// 0.
        /// </summary>
        public int WriteTextRawTrim(string strText, double xOffs, double yOffs, double maxWidth)
        {
            if (maxWidth < 4) { return 0; }
            System.Windows.Controls.TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            bool ok = false;
            double OldSize = tb.FontSize;

            // Shrinks one point before each test, so the starting size is never tried: from 12 the
            // sizes 11, 10 and 9 are tested. A starting size of 9.5 or less skips the loop.
            while (tb.FontSize > 9.5)
            {
                tb.FontSize -= 1.0;
                if (this.TextSize(strText, tb).Width <= maxWidth) { ok = true; break; }
            }
            // Nothing fitted: the block goes back to its starting size and is cut with an ellipsis
            // at maxWidth.
            if (!ok)
            {
                tb.FontSize = OldSize;
                tb.Width = maxWidth;
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
            }
            return WriteTextBlockAt(tb, currPosX + xOffs, currPosY + yOffs);
        }

        /// <summary>
        /// Adds text at the cursor, then moves X right by its width plus 4 so further items follow
        /// on the same line; Y is unchanged until newLine. The measuring height is capped at 100.
        /// </summary>
        public int WriteText(string strText)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            int x = WriteTextBlockAt(tb, currPosX, currPosY);
            Size lsize = new Size(this.maxPosX - this.minPosX, 100.0);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;
            m_currPosX += size.Width + 4.0;
            this.maxLineHeight = size.Height;
            return x;
        }

        /// <summary>
        /// Wraps text within the space right of and below the cursor, then pins MaxWidth and
        /// MaxHeight to the measured size so the block keeps that wrap when the page lays it out.
        /// Moves X and raises line height like WriteText.
        /// </summary>
        public void WriteTextML(string a_strText)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = a_strText;
            tb.TextWrapping = TextWrapping.Wrap;
            Size lsize = new Size(RestX, RestY);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;
            tb.MaxWidth = size.Width;
            tb.MaxHeight = size.Height;
            WriteTextBlockAt(tb, currPosX, currPosY);
            m_currPosX += size.Width + 4.0;
            this.maxLineHeight = size.Height;
        }

        /// <summary>
        /// Adds nothing; measures the wrapped text at RestX width with unlimited height and returns
        /// true when less than 15 units of RestY would remain below it, e.g. RestY 100 and a
        /// 90-high text leave 10, giving true.
        /// </summary>
        public bool CheckTextBlock(string a_strText)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = a_strText;
            tb.TextWrapping = TextWrapping.Wrap;
            Size lsize = new Size(RestX, double.PositiveInfinity);
            tb.Measure(lsize);
            if ((RestY - tb.DesiredSize.Height) < 15)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like WriteText, but the weight is set on this block only, after it is placed and before
        /// it is measured, leaving the template unchanged.
        /// </summary>
        public void WriteTextWithAttr(string strText, FontWeight fontWeight)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, currPosX, currPosY);
            tb.FontWeight = fontWeight;
            Size lsize = new Size(this.maxPosX - this.minPosX, 100.0);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;
            m_currPosX += size.Width + 4.0;
            this.maxLineHeight = size.Height;
        }

        /// <summary>
        /// Colour variant of the above; the template foreground stays unchanged.
        /// </summary>
        public void WriteTextWithAttr(string strText, System.Windows.Media.Color color)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, currPosX, currPosY);
            tb.Foreground = new SolidColorBrush(color);
            Size lsize = new Size(this.maxPosX - this.minPosX, 100.0);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;
            m_currPosX += size.Width + 4.0;
            this.maxLineHeight = size.Height;
        }

        /// <summary>
        /// Applies both weight and colour to this block only.
        /// </summary>
        public void WriteTextWithAttr(string strText, System.Windows.FontWeight fontWeight, System.Windows.Media.Color color)
        {
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, currPosX, currPosY);
            tb.FontWeight = fontWeight;
            tb.Foreground = new SolidColorBrush(color);
            Size lsize = new Size(this.maxPosX - this.minPosX, 100.0);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;
            m_currPosX += size.Width + 4.0;
            this.maxLineHeight = size.Height;
        }

        /// <summary>
        /// Right-aligns text in a column of width size starting at the cursor.
        /// </summary>
        public int WriteValueRaw(string strText, double size)
        {
            return WriteValueRaw(strText, size, 0.0, 0.0);
        }
        /// <summary>
        /// The text is measured within size by 32, and its left edge is moved right by the unused
        /// width, e.g. size 80 and a 30 wide text shift it 50. Wider text gets no shift and runs
        /// past the column end. X is not moved; line height is raised.
        /// </summary>
        public int WriteValueRaw(string strText, double size, double xOffs, double yOffs)
        {
            System.Windows.Controls.TextBlock tb = MakeTextBlock();
            tb.Text = strText;

            double xOffset = 0;
            Size lsize = new Size(size, 32.0);
            tb.Measure(lsize);
            Size size2 = tb.DesiredSize;
            maxLineHeight = size2.Height;
            if (size > size2.Width) { xOffset = size - size2.Width; }

            FixedPage.SetLeft(tb, currPosX + minPosX + xOffset + xOffs);
            FixedPage.SetTop(tb, currPosY + minPosY + yOffs);
            return m_FixedPage.Children.Add(tb);
        }
        /// <summary>
        /// Uses the same shrink loop as WriteTextRawTrim. Right alignment only acts once Width is
        /// set in the ellipsis fallback; shrunk text starts at xOffs with no shift toward the
        /// column end.
        /// </summary>
        public int WriteValueRawTrim(string strText, double maxWidth, double xOffs, double yOffs)
        {
            if (maxWidth < 4) { return 0; }
            System.Windows.Controls.TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            tb.TextAlignment = TextAlignment.Right;
            bool ok = false;
            double OldSize = tb.FontSize;

            while (tb.FontSize > 9.5)
            {
                tb.FontSize -= 1.0;
                if (this.TextSize(strText, tb).Width <= maxWidth) { ok = true; break; }
            }
            if (!ok)
            {
                tb.FontSize = OldSize;
                tb.Width = maxWidth;
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
            }
            return WriteTextBlockAt(tb, currPosX + xOffs, currPosY + yOffs);
        }


        // Erzeugen eines zentrierten Textes, Return = ID in der Page-Sammlung
        public int CenterText(string strText)
        {
            // Centres text across the usable width regardless of currPosX and returns its child
            // index; Y then moves by the text height plus 4 while the line height is left alone.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;

            Size lsize = new Size(this.maxPosX - this.minPosX, 100.0);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;

            // E.g. usable width 714 and text 200 wide give 257, plus the origin; text wider than
            // the area would give a negative offset and is placed at the left edge instead.
            double x_Offset = (this.maxPosX - this.minPosX - size.Width) / 2;
            x_Offset = (x_Offset < 0.0) ? this.minPosX : x_Offset + this.minPosX;
            FixedPage.SetLeft(tb, x_Offset);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            int x = this.m_FixedPage.Children.Add(tb);
            m_currPosY += size.Height + 4.0;
            return x;
        }

        // Erzeugen eines zentrierten TextBlock, Return = ID in der Page-Sammlung
        public int CenterText(TextBlock tb, string strText)
        {
            // Same centring for a caller-supplied block; its Text is overwritten, and it must not
            // already belong to another panel.
            tb.Text = strText;

            Size lsize = new Size(this.maxPosX - this.minPosX, 100.0);
            tb.Measure(lsize);
            Size size = tb.DesiredSize;

            double x_Offset = (this.maxPosX - this.minPosX - size.Width) / 2;
            x_Offset = (x_Offset < 0.0) ? this.minPosX : x_Offset + this.minPosX;
            FixedPage.SetLeft(tb, x_Offset);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            int x = this.m_FixedPage.Children.Add(tb);
            m_currPosY += size.Height + 4.0;
            return x;
        }

        // Ermittlung der Breite und Höhe eines Textes (Property FontSize)
        public System.Windows.Size TextSize(string a_strText)
        {
            // Null or empty text gives 0 by 0 without building FormattedText; otherwise the
            // template's font size and family are used.
            if (string.IsNullOrEmpty(a_strText)) return new Size(0, 0);
            FormattedText formattedText = GetFormattedText(a_strText, m_TextBlock);
            return new Size(formattedText.Width, formattedText.Height);
        }
        // Ermittlung der Breite und Höhe eines Textes
        public System.Windows.Size TextSize(string a_strText, TextBlock a_tb)
        {
            // Measures with the given block's font size and family.
            if (string.IsNullOrEmpty(a_strText)) return new Size(0, 0);
            FormattedText formattedText = GetFormattedText(a_strText, a_tb);
            return new Size(formattedText.Width, formattedText.Height);
        }
        /// <summary>
        /// Converts cursor-relative coordinates to page coordinates by adding the origin and
        /// returns the child index; the cursor is not moved. Most writers place their blocks
        /// through this.
        /// </summary>
        public int WriteTextBlockAt(TextBlock tb, double posx, double posy)
        {

            FixedPage.SetLeft(tb, posx + this.minPosX);
            FixedPage.SetTop(tb, posy + this.minPosY);
            return this.m_FixedPage.Children.Add(tb);
        }


        // Trennzeile
        public void Trennzeile()
        {
            // Separator one unit thick.
            Trennzeile(1);
        }
        /// <summary>
        /// Draws a separator across the whole usable width on its own band: the first newLine ends
        /// the current line, the rule is drawn at the new Y from X 0, and the second newLine moves
        /// past thickness plus 2. E.g. after a 16-high text line and thickness 1, Y grows by 18 and
        /// then by 3.
        /// </summary>
        public void Trennzeile(double thickness)
        {
            this.newLine();
            this.WriteLineH(0.0, this.currPosY, this.m_usableWidth, thickness);
            this.maxLineHeight = thickness;
            this.newLine();
        }


        // Textausgabe mit Unterstrich
        public void WriteTextUnderlined(string strText)
        {
            // Draws a one-unit rule along the text's bottom by moving Y down by the text height
            // and back, so the cursor ends where it started; X is not advanced and line height
            // rises to height plus 2 to leave room for the rule.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;
            WriteTextBlockAt(tb, currPosX, currPosY);
            Size size = this.TextSize(strText, tb);

            this.maxLineHeight = size.Height + 2;
            this.currPosY += size.Height;
            this.WriteLineH(this.currPosX, this.currPosY, size.Width, 1.0);
            this.currPosY -= size.Height;
        }
        public void WriteTextBlockUnderlined(TextBlock a_textBlock)
        {
            // Block variant: measured with the block's own text and font.
            this.WriteTextBlockAt(a_textBlock, currPosX, currPosY);
            Size size = this.TextSize(a_textBlock.Text, a_textBlock);

            this.maxLineHeight = size.Height + 2;
            this.currPosY += size.Height;
            this.WriteLineH(this.currPosX, this.currPosY, size.Width, 1.0);
            this.currPosY -= size.Height;
        }

        // Textausgabe mit Anschlußlinie
        public void WriteTextWithLine(string strText, double endXPos, TextTrimming a_Trim)
        {
            // Writes text trimmed to end at endXPos, then a leader rule from just after the text
            // to endXPos along the text's bottom. E.g. currPosX 20, endXPos 300 and a 100 wide
            // text move X to 136 and draw a 164 wide rule. X stays advanced while Y is restored.
            // The width comes from the untrimmed text, so text reaching endXPos leaves no rule.
            TextBlock tb = MakeTextBlock();
            tb.Text = strText;

            FixedPage.SetLeft(tb, this.currPosX + this.minPosX);
            FixedPage.SetTop(tb, this.currPosY + this.minPosY);
            tb.Width = endXPos - this.currPosX;
            tb.TextTrimming = a_Trim;

            this.m_FixedPage.Children.Add(tb);
            Size size = this.TextSize(strText, tb);

            this.currPosX += size.Width + 8.0 * 2.0;   //  Längen wurden verdoppelt
            this.currPosY += size.Height;
            double lineWidth = endXPos - this.currPosX;
            if (lineWidth > 0.0)
            {
                this.WriteLineH(this.currPosX, this.currPosY, lineWidth, 1.0);
            }
            this.currPosY -= size.Height;
        }

        // Textausgabe mit Rahmen und CR
        public void WriteTextWithBorder(string strText, double height)
        {
            // Button
            System.Windows.Shapes.Rectangle rctBtn = new Rectangle()
            {
                Fill = Brushes.LightGray,
                Stroke = Brushes.Black,
                StrokeThickness = 1
            };
            // Draws a grey, black-edged box of the given height over the usable width at the start
            // of the line, returns to the line start and writes the text 4 units in on top of the
            // box. Clearing m_maxLineHeight at the end discards both the box and text heights, so
            // the next newLine advances only 2.
            CR();
            rctBtn.Width = this.usableWidth;
            rctBtn.Height = height;
            ShowUIElement(rctBtn, rctBtn.Width, rctBtn.Height);
            CR();
            currPosX += 4.0;
            WriteText(strText);
            m_maxLineHeight = 0;
        }
        /// <summary>
        /// Moves past the current line, draws a 16-high box with the given fill and a red outline,
        /// writes the text 6 units in on top of it, then advances Y by a fixed 13.
        /// </summary>
        public void DrawTextInGrid(string strText, Brush br, double thickness)
        {
            // Button
            System.Windows.Shapes.Rectangle rctBtn = new Rectangle()
            {
                Fill = br,
                Stroke = Brushes.Red,
                StrokeThickness = 1
            };
            CR();
            rctBtn.Width = this.usableWidth;
            rctBtn.Height = 16;
            newLine();
            ShowUIElement(rctBtn, rctBtn.Width, rctBtn.Height);
            CR();
            currPosX += 6.0;
            WriteText(strText);
            m_maxLineHeight = 0;
            newLine(13);
        }
        // Linie horizontal einzeichnen
        public void WriteLineH(double posX, double posY, double width, double thickness)
        {
            // Cursor-relative horizontal rule converted to page coordinates by adding the origin.
            DrawRawLine(posX + this.minPosX, posY + this.minPosY,
                        posX + this.minPosX + width, posY + this.minPosY, Brushes.Black, thickness);
        }
        // Linie vertikal einzeichnen
        public void WriteLineV(double posX, double posY, double height, double thickness)
        {
            // Cursor-relative vertical rule converted to page coordinates by adding the origin.
            DrawRawLine(posX + this.minPosX, posY + this.minPosY,
                        posX + this.minPosX, posY + this.minPosY + height, Brushes.Black, thickness);
        }

        // Linie zeichnen
        public void DrawRawLine(double x1, double y1, double x2, double y2)
        {
            DrawRawLine(x1, y1, x2, y1, Brushes.Black, 1);
        }
        // Linie zeichnen
        public void DrawRawLine(double x1, double y1, double x2, double y2, System.Windows.Media.Brush stroke, double thickness)
        {
            // Endpoints are page coordinates, since a Line draws relative to its own origin and no
            // SetLeft/SetTop is applied. A SystemException while building or adding the line is
            // caught, so it does not stop page output.
            try
            {
                System.Windows.Shapes.Line lin1 = new Line();
                {
                    lin1.X1 = x1;
                    lin1.Y1 = y1;
                    lin1.X2 = x2;
                    lin1.Y2 = y2;
                    lin1.Stroke = stroke;
                    lin1.StrokeThickness = thickness;
                };
                m_FixedPage.Children.Add(lin1);
            }
            catch (SystemException ex)
            {
                string strError = ex.Message;
            }
        }
        /// <summary>
        /// Positions the rectangle through its Margin, with the top-left corner at x1,y1, instead
        /// of SetLeft/SetTop, and sizes it from the corner difference.
        /// </summary>
        public void DrawRawRect(double x1, double y1, double x2, double y2, System.Windows.Media.Brush stroke, double thickness)
        {
            try
            {
                System.Windows.Shapes.Rectangle rct = new Rectangle();
                rct.Stroke = stroke;
                rct.HorizontalAlignment = HorizontalAlignment.Left;
                rct.VerticalAlignment = VerticalAlignment.Top;
                Thickness t = new Thickness(x1, y1, 0, 0);
                rct.Margin = t;
                rct.Height = y2 - y1;
                rct.Width = x2 - x1;
                m_FixedPage.Children.Add(rct);
            }
            catch (SystemException ex)
            {
                string strError = ex.Message;
            }
        }

        // Anzeigen eines Bildes
        public int AddImage(Image Img)
        {
            // Places the caller's Image itself at the cursor, so it must not have another parent.
            // Line height comes from Img.Height; when that is unset it is NaN, NaN > x is false,
            // and the line height stays unchanged. X is not moved.
            FixedPage.SetLeft(Img, this.currPosX + this.minPosX);
            FixedPage.SetTop(Img, this.currPosY + this.minPosY);
            Img.Stretch = Stretch.Uniform;
            int x = this.m_FixedPage.Children.Add(Img);
            maxLineHeight = Img.Height;
            return x;
        }

        public int AddImage(Image Img, double offsX, double offsY)
        {
            // Same, shifted by the given offsets from the cursor.
            FixedPage.SetLeft(Img, this.currPosX + this.minPosX + offsX);
            FixedPage.SetTop(Img, this.currPosY + this.minPosY + offsY);
            Img.Stretch = Stretch.Uniform;
            int x = this.m_FixedPage.Children.Add(Img);
            maxLineHeight = Img.Height;
            return x;
        }


        // Anzeigen einer Kopie eines Bildes an aktueller Position
        public int ShowImage(Image img)
        {
            // Puts a new Image holding a clone of the source on the page, so the caller's element
            // can stay where it is. X moves by the source width plus 4 and line height rises to
            // the source height plus 4.
            Image Img = new Image();
            Img.Source = img.Source.Clone();
            Img.Stretch = Stretch.Fill;
            FixedPage.SetLeft(Img, this.currPosX + this.minPosX);
            FixedPage.SetTop(Img, this.currPosY + this.minPosY);
            int x = this.m_FixedPage.Children.Add(Img);
            m_currPosX += Img.Source.Width + 4.0;
            maxLineHeight = Img.Source.Height + 4.0;
            return x;
        }

        public Size CheckUIElement(FrameworkElement item)
        {
            // Returns the explicit Width and Height, NaN when unset; nothing is measured.
            return new Size(item.Width, item.Height);
        }

        // Anzeigen eines UIElement an aktueller Position
        public int ShowUIElement(FrameworkElement item, double width, double height)
        {
            // The width and height arguments only drive the cursor: X moves by width and line
            // height rises to height, while the element keeps its own size.
            FixedPage.SetLeft(item, this.currPosX + this.minPosX);
            FixedPage.SetTop(item, this.currPosY + this.minPosY);
            int x = this.m_FixedPage.Children.Add(item);
            m_currPosX += width;
            maxLineHeight = height;
            return x;
        }
        // Anzeigen eines UIElement an aktueller Position mit Rahmen drumherum
        public int ShowUIElementWithRect(FrameworkElement item, double width, double height)
        {
            // Draws a one-unit frame from the cursor to width plus 3 and height plus 3, sizes the
            // element to width by height and sets it 1 unit inside the frame; X then moves by
            // width only, not the frame width.
            DrawRawRect(this.currPosX + this.minPosX, this.currPosY + this.minPosY,
                        this.currPosX + this.minPosX + width + 3, this.currPosY + this.minPosY + height + 3,
                        Brushes.Black, 1);

            item.Width = width;
            item.Height = height;
            FixedPage.SetLeft(item, this.currPosX + this.minPosX + 1);
            FixedPage.SetTop(item, this.currPosY + this.minPosY + 1);
            int x = this.m_FixedPage.Children.Add(item);
            m_currPosX += width;
            maxLineHeight = height;
            return x;
        }

        /// <summary>
        /// Space from the cursor to the right text margin, clamped at 0; e.g. minPosX 40, maxPosX
        /// 754 and currPosX 300 give 414.
        /// </summary>
        public double RestX
        {
            get
            {
                double result = maxPosX - m_RightTextMargin - currPosX - minPosX;
                return (result > 0) ? result : 0;
            }
        }
        /// <summary>
        /// Space from the cursor to the bottom text margin, clamped at 0; e.g. minPosY 40, maxPosY
        /// 1082, bottom margin 40 and currPosY 60 after Init give 942.
        /// </summary>
        public double RestY
        {
            get
            {
                double result = maxPosY - m_BottomTextMargin - currPosY - minPosY;
                return (result > 0) ? result : 0;
            }
        }
        /// <summary>
        /// The setter keeps only a larger value, so several items on one line leave the tallest
        /// height; newLine and its callers reset the field directly because the setter cannot lower
        /// it.
        /// </summary>
        public double maxLineHeight
        {
            get { return m_maxLineHeight; }
            set { if (value > m_maxLineHeight) { m_maxLineHeight = value; } }
        }

        /// <summary>
        /// Returns to the line start and the first tab without advancing Y or clearing line height,
        /// so the next element overlaps the current line; the box writers use this to print text
        /// over a box.
        /// </summary>
        public void CR()
        {
            m_currPosX = 0;
            TabPos = 0;
        }
        /// <summary>
        /// E.g. items 16 and 20 high on one line move Y by 22.
        /// </summary>
        public void newLine()
        {
            m_currPosY += maxLineHeight + 2.0;
            m_currPosX = 0.0;
            m_maxLineHeight = 0.0;
            TabPos = 0;
        }

        /// <summary>
        /// Fixed advance that ignores the recorded line height.
        /// </summary>
        public void newLine(double vorschub)
        {
            m_currPosY += vorschub;
            m_currPosX = 0.0;
            m_maxLineHeight = 0.0;
            TabPos = 0;
        }

        /// <summary>
        /// TabPos is not reset here, so switching at a line start (after CR or newLine) begins at
        /// the first stop.
        /// </summary>
        public void SetContentTabs()
        {
            TabArray = contentTabArray;
        }

        public double[] Tabulator
        {
            // Replaces the stop list without resetting TabPos.
            get { return TabArray; }
            set { TabArray = value; }
        }
        /// <summary>
        /// Jumps X to the next stop right of the cursor and returns the new X. After CR with
        /// pageTabArray, stop 0 is not right of X 0, so the scan moves on to 20 and TabPos becomes
        /// 2; a second call finds 336 directly and sets TabPos 3. Once TabPos reaches the array
        /// length, X stays where it is.
        /// </summary>
        public double Tab_Next()
        {
            if (TabPos < TabArray.Length)
            {
                if (TabArray[TabPos] > currPosX)
                {
                    m_currPosX = TabArray[TabPos];
                    TabPos++;
                    return m_currPosX;
                }
                else
                {
                    // Scans forward, consuming stops until one lies right of X; when none is found
                    // X is unchanged.
                    while (TabPos < TabArray.Length - 1)
                    {
                        double lfPos = TabArray[TabPos];
                        TabPos++;
                        if (lfPos > m_currPosX)
                        {
                            m_currPosX = lfPos; break;
                        }
                    }
                }
            }
            return currPosX;
        }
        public double Tab_Goto(int tabIndex)
        {
            // Out-of-range indexes are clamped, e.g. 9 with the 7-entry page stops selects 600 and
            // leaves TabPos at 7, so later Tab_Next calls keep X unchanged.
            if (tabIndex < 0) { tabIndex = 0; }
            if (tabIndex >= TabArray.Length) { tabIndex = TabArray.Length - 1; }
            TabPos = tabIndex;
            m_currPosX = TabArray[TabPos];
            TabPos++;
            return m_currPosX;
        }

        public int ShowLogo()
        {
            // Places a 41 by 49 logo at the top-right of the printable area, e.g. x 713 when
            // m_maxAbsX is 754, independent of the cursor.
            Image img = new Image();
            img.Width = 41.0;
            img.Height = 49.0;
            img.Stretch = Stretch.Fill;
            try
            {
                FrameworkElement fe = new FrameworkElement();
                // TryFindResource on a detached element falls back to application resources; a
                // resource of another type fails the cast and lands in the catch, returning -1.
                System.Windows.Media.DrawingImage lo_drw = (System.Windows.Media.DrawingImage)fe.TryFindResource("ixririoImage");
                // 0 for a missing resource is also a valid child index.
                if (lo_drw == null) { return 0; }
                img.Source = lo_drw;

                double x = this.m_maxAbsX - img.Width - RIGHT_HEADER_MARGIN;
                double y = this.m_minAbsY;
                FixedPage.SetLeft(img, x);
                FixedPage.SetTop(img, y);
                return m_FixedPage.Children.Add(img);
            }
            catch (SystemException ex)
            {
                string strError = ex.Message;
                return -1;
            }
        }

        public void ShowHeader()
        {
            // The logo uses absolute coordinates, while the two lines are written at the cursor
            // and each calls newLine, so call this after Init.
            ShowLogo();
            if (m_line1 != "") { WriteTextBlock(m_line1); }
            if (m_line2 != "") { WriteTextBlock(m_line2); }
        }


        public void ShowCaption(TroDatabasePrinter.CPrLegende Legende)
        {
            // Places the legend just above the footer. E.g. m_maxAbsY 1082 and a 30 high legend
            // put the rule at y 1030 and the legend from 1034 to 1064.
            double x = this.m_minAbsX + LEFT_FOOTER_MARGIN;
            double y = m_maxAbsY - BOTTOM_FOOTER_MARGIN - 8 - Legende.Height;
            DrawRawLine(x, y, this.m_maxAbsX - RIGHT_FOOTER_MARGIN, y + 1.0);
            y += 4.0;
            FixedPage.SetLeft(Legende, x);
            FixedPage.SetTop(Legende, y);
            this.m_FixedPage.Children.Add(Legende);
        }

        public int FootPagination(string strFootLine, int currNum, int maxNum, string Level)
        {
            // E.g. m_maxAbsY 1082 puts the rule at 1064 and the footer text at 1068, the top of
            // the footer band.
            double x = this.m_minAbsX + LEFT_FOOTER_MARGIN;
            double y = m_maxAbsY - BOTTOM_FOOTER_MARGIN - 4;
            DrawRawLine(x, y, this.m_maxAbsX - RIGHT_FOOTER_MARGIN, y + 1.0);
            y += 4.0;
            TextBlock tb = new TextBlock();
            // E.g. strFootLine "S. ", 3 and 10 give "S. 3/10".
            string footLine = strFootLine + currNum.ToString() + "/" + maxNum.ToString();
            tb.Text = footLine;
            tb.FontSize = 12.0;
            FixedPage.SetLeft(tb, this.m_minAbsX + LEFT_FOOTER_MARGIN);
            FixedPage.SetTop(tb, y);
            int nRes = m_FixedPage.Children.Add(tb);

            if (Level != "")
            {
                // Level text is right-aligned to the printable edge by subtracting its measured
                // width; the returned index is then that of the level block.
                TextBlock tb2 = CTextUtils.Clone(tb);
                Size size2 = TextSize(Level, tb2);
                tb2.Text = Level;
                FixedPage.SetLeft(tb2, m_maxAbsX - RIGHT_FOOTER_MARGIN - size2.Width);
                FixedPage.SetTop(tb2, y);
                nRes = m_FixedPage.Children.Add(tb2);
            }
            return nRes;
        }

        // ---------------------------------------------------------
        public FixedPage fixedPage
        {
            // The finished page, to be added to a fixed document by the caller.
            get { return m_FixedPage; }
        }


        internal double currPosX
        {
            // Internal setter; the underline and leader-line methods use it to shift Y
            // temporarily.
            get { return m_currPosX; }
            set { m_currPosX = value; }
        }
        internal double currPosY
        {
            get { return m_currPosY; }
            set { m_currPosY = value; }
        }

        internal double minPosX
        {
            get { return m_minPosX; }
        }
        internal double minPosY
        {
            get { return m_minPosY; }
        }

        internal double maxPosX
        {
            get { return m_maxPosX; }
        }
        internal double maxPosY
        {
            get { return m_maxPosY; }
        }

        internal double TopTextMargin
        {
            // Changing this moves where Init starts and the threshold IsFirstLine compares
            // against.
            get { return m_TopTextMargin; }
            set { m_TopTextMargin = value; }
        }

        internal double BottomTextMargin
        {
            // Changing this alters RestY and so every space check.
            get { return m_BottomTextMargin; }
            set { m_BottomTextMargin = value; }
        }

        internal double usableWidth
        {
            get { return m_usableWidth; }
        }

        internal double usableHeight
        {
            get { return m_usableHeight; }
        }

        public static void SetLine1(string a_strText)
        {
            // Static: affects ShowHeader on every page created afterwards.
            m_line1 = a_strText;
        }

        public static void SetLine2(string a_strText)
        {
            m_line2 = a_strText;
        }

        private bool InitSource(DrawingImage drwImg, string strName)
        {
            // Looks up strName through a fresh FrameworkElement and returns true when found;
            // returns false when missing or when a SystemException, such as a failed cast, occurs.
            try
            {
                string cn = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string[] Res = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

                FrameworkElement fe = new FrameworkElement();
                object obj = fe.TryFindResource(strName);
                var x = System.Windows.Application.Current.TryFindResource(strName);
                if (obj != null)
                {
                    drwImg = (System.Windows.Media.DrawingImage)obj;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (SystemException ex)
            {
                string strError = ex.Message;
                drwImg = null;
                return false;
            }
        }
        private Image GetImage(DrawingImage drwSource)
        {
            // Wraps a non-null drawing in a 12 by 12 Image; null input gives null.
            if (drwSource != null)
            {
                Image img = new Image()
                {
                    Width = 12.0,
                    Height = 12.0,
                    Source = drwSource
                };
                return img;
            }
            return null;
        }


    }
}
