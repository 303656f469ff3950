namespace IXRIRIO.GARNOTEC {
    /// <summary>
    /// Render context that can be used to draw the UI within its OnRender method.
    /// </summary>
    public interface IRenderContext {

        /// <summary>
        /// Draws a line with this pen, from point1 to point2.
        /// </summary>
        /// <param name="a_pen">Pen used for drawing.</param>
        /// <param name="a_point1">From.</param>
        /// <param name="a_point2">To.</param>
        void drawLine(IPen a_pen, TPoint a_point1, TPoint a_point2);
        /// <summary>
        /// Draws an outline of rectangle with current pen and the line starts in its parent's rectangle's top-left corner.
        /// </summary>
        /// <param name="a_pen">Pen used for drawing.</param>
        void drawRectangle(IPen a_pen, TRectangle a_rectangle);
        /// <summary>
        /// Fills the given rectangle with given brush.
        /// </summary>
        /// <param name="a_brush">Brush used for filling.</param>
        void fillRectangle(IBrush a_brush, TRectangle a_rectangle);
        /// <summary>
        /// Draws a closed outline of an ellipse having boundaries matching the given rectangle.
        /// </summary>
        /// <param name="a_pen">Pen used for drawing.</param>
        void drawEllipse(IPen a_pen, TRectangle a_rectangle);
        /// <summary>
        /// Fills the given ellipse with given brush. The ellipse has boundaries matching the given rectangle.
        /// </summary>
        /// <param name="a_brush">Brush used for filling.</param>
        void fillEllipse(IBrush a_brush, TRectangle a_rectangle);
        /// <summary>
        /// Draws the given text run at specified point with given brush.
        /// </summary>
        /// <param name="a_brush">Brush used for painting of text.</param>
        /// <param name="a_point">Text left-bottom coordinates.</param>
        /// <param name="a_textRun">Text object to be drawn.</param>
        void drawText(IBrush a_brush, TPoint a_point, CTextRun a_textRun);
        /// <summary>
        /// Draws the given text run at specified point with given brush.
        /// </summary>
        /// <param name="a_brush">Brush used for painting of text.</param>
        /// <param name="a_point">Text left-bottom coordinates.</param>
        /// <param name="a_font">Font used for rendering.</param>
        /// <param name="a_strText">Text to be drawn.</param>
        void drawText(IBrush a_brush, TPoint a_point, IFont a_font, string a_strText);
        /// <summary>
        /// Adds a new offset to the graphics stack. All drawing operations will be translated relatively to given translation (relative).
        /// </summary>
        /// <param name="a_offset">Offset to be added.</param>
        void pushOffset(TPoint a_offset);
        /// <summary>
        /// Modifies the graphics clipping rectangle by intersecting it with given rectangle. This can be reverted with pop.
        /// </summary>
        /// <param name="a_rect">Rectangle to intersect with current graphics clipping rectangle.</param>
        void pushClipping(TRectangle a_rect);
        /// <summary>
        /// Pops the last item from graphics stack, i.e. restores original graphics state after last pushOffset/pushClipping.
        /// </summary>
        void pop();
        /// <summary>
        /// Gets the render factory that can be used for creation of new pens, fonts and other useful objects.
        /// </summary>
        /// <value>The factory.</value>
        IRenderObjectFactory factory { get; }
        /// <summary>
        /// Draws a geometry, filling it with the brush and outlining it with the pen. Like every
        /// other draw call on this context, it is placed relative to all offsets pushed so far and
        /// is cut to the intersection of all pushed clipping rectangles. Each pushOffset or
        /// pushClipping adds one entry to the graphics stack, and each pop removes only the most
        /// recent entry. A caller must therefore match every push with exactly one pop before it
        /// returns, otherwise later drawing by other elements inherits a shifted origin or a
        /// narrowed clip. For example, pushOffset (10, 5) then pushOffset (2, 3) moves a point at
        /// (0, 0) to (12, 8). A single pop brings that point back to (10, 5). Offsets add up, while
        /// clipping rectangles only ever shrink the visible area until popped.
        /// </summary>
        void drawGeometry(IBrush a_brush, IPen a_pen, CGeometry a_geometry);
        /// <summary>
        /// Draws an image source aligning it to its top-left corner and scaling to given rectangle.
        /// </summary>
        /// <param name="a_imageSource">Image source to be drawn.</param>
        void drawImage(CImageSource a_imageSource, TRectangle a_rect);
    }
}
