/*
 * Holds text, a font and a flow direction. size is measured again on each read, from the font's
 * width for the text and its height.
 */
using System;

namespace IXRIRIO.GARNOTEC
{
    public class CTextRun
    {
        public CTextRun(String a_strText, IFont a_font, FlowDirection a_flowDirection)
        {
            this.text = a_strText;
            this.font = a_font;
            this.flowDirection = a_flowDirection;
        }

        public String text { get; private set; }
        public IFont font { get; private set; }
        public FlowDirection flowDirection { get; private set; }

        public TSize size
        {
            get
            {
                return new TSize(font.getTextWidth(text, true), font.height);
            }
        }
    }
}
