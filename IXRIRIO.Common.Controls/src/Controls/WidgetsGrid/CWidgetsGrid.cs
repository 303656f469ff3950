namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Canvas that places CWidgetItem children into columnCount x rowCount cells. The cell array is
    /// built in OnInitialized and resized in ArrangeOverride when the counts change.
    /// </summary>
    public class CWidgetsGrid : Canvas
    {
        /// <summary>
        /// <para><see cref="CWidgetsGrid"/> has a dependency property that allows setting the actual cell size.</para>
        /// <para>The value must be set by the grid itself.</para> 
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="Size"/>
        /// </remarks>
        public static DependencyProperty actualCellSizeProperty = DependencyProperty.Register("actualCellSize", typeof(Size), typeof(CWidgetsGrid), new PropertyMetadata(new Size(Double.NaN, Double.NaN)));

        /// <summary>
        /// <para><see cref="CWidgetsGrid"/> has a dependency property that allows setting a padding. </para>
        /// <para>If set to e.g. 9, every item diminishes by 9 wide and 9 high.</para>
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="Thickness"/>
        /// </remarks>
        public static DependencyProperty cellPaddingProperty = DependencyProperty.Register("cellPadding", typeof(Thickness), typeof(CWidgetsGrid), new PropertyMetadata(new Thickness(10.0)));

        /// <summary>
        /// <para><see cref="CWidgetsGrid"/> has a dependency property that allows setting the cell size.</para>
        /// <para>This could be e.g. 50x50 (default) or 200x50. </para>
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = <see cref="Size"/>
        /// </remarks>
        public static DependencyProperty cellSizeProperty = DependencyProperty.Register("cellSize", typeof(Size), typeof(CWidgetsGrid), new PropertyMetadata(new Size(50, 50)));

        /// <summary>
        /// <para><see cref="CWidgetsGrid"/> has a dependency property to define the amount of columns.</para>
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = int
        /// </remarks>
        public static DependencyProperty columnCountProperty = DependencyProperty.Register("columnCount", typeof(Int32), typeof(CWidgetsGrid), new PropertyMetadata(4));

        /// <summary>
        /// <para><see cref="CWidgetsGrid"/> has a dependency property to define the amount of rows.</para>
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = int
        /// </remarks>
        public static DependencyProperty rowCountProperty = DependencyProperty.Register("rowCount", typeof(Int32), typeof(CWidgetsGrid), new PropertyMetadata(4));

        /// <summary>
        /// <para><see cref="CWidgetsGrid"/> has a dependency property that switches drawing the grid.</para>
        /// </summary>
        /// <remarks>
        /// <see cref="DependencyProperty"/> = bool
        /// </remarks>
        public static DependencyProperty showGridProperty = DependencyProperty.Register("showGrid", typeof(Boolean), typeof(CWidgetsGrid), new PropertyMetadata(false));

        /// <summary>
        /// <para>Holds all grid cells arranged in columns and lines.</para>
        /// </summary>
        /// 
        /// <remarks>
        /// If columnCount equal 4 and rowCount equal 3, the first grid line will show grid columns 0-3. 
        /// <para>
        /// To simulate a 3x4 grid, you have to iterate over gridCells[0,2].
        /// Normally you don't need to access this array directly.
        /// </para>
        /// </remarks>
        private CWidgetGridCell[,] m_widgetGridCells;

        /// <summary>
        /// Gets the actual size of a grid cell.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="Size"/>: The size in x and y axis.
        /// </value>
        public Size actualCellSize
        {
            get { return (Size)GetValue(actualCellSizeProperty); }
            private set { SetValue(actualCellSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cell padding.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="Thickness"/>: The padding of each cell in x and y axis. The padding decreases the cell size.
        /// </value>
        public Thickness cellPadding
        {
            get { return (Thickness)GetValue(cellPaddingProperty); }
            set { SetValue(cellPaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cell size.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="Size"/>: The size in x and y axis.
        /// </value>
        public Size cellSize
        {
            get { return (Size)GetValue(cellSizeProperty); }
            set { SetValue(cellSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the amount of columns. The default is 4.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="int"/>: The amount of columns.
        /// </value>
        public Int32 columnCount
        {
            get { return (Int32)GetValue(columnCountProperty); }
            set { SetValue(columnCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the amount of rows. The default is 4.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="int"/>: The amount of rows.
        /// </value>
        public Int32 rowCount
        {
            get { return (Int32)GetValue(rowCountProperty); }
            set { SetValue(rowCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to draw a grid over the widget's area.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="bool"/>: Represents whether to draw the grid.
        /// </value>
        public Boolean showGrid
        {
            get { return (Boolean)GetValue(showGridProperty); }
            set { SetValue(showGridProperty, value); }
        }

        /// <summary>
        /// Gets the array that holds all grid cells.
        /// </summary>
        /// 
        /// <value>
        /// <see cref="Type"/> = <see cref="CWidgetGridCell"/>: An array of grid cells.
        /// </value>
        internal CWidgetGridCell[,] widgetGridCells
        {
            get { return m_widgetGridCells; }
        }

        /// <summary>
        /// This override is the first pass of the arrange process. Here we try to insert CWidgetItems inside empty
        /// WidgetGridCell's.
        /// </summary>
        protected override Size ArrangeOverride(Size a_arrangeSize)
        {
            // The Size passed below is (width, height). Example: an 800x400 area with 4x4
            // cells gives 200x100 cells.
            double heightCell = a_arrangeSize.Height/rowCount;
            double widthCell = a_arrangeSize.Width/columnCount;
            actualCellSize = new Size(widthCell, heightCell);

            if (m_widgetGridCells.GetLength(0) != columnCount || m_widgetGridCells.GetLength(1) != rowCount)
            {
                resizeWidgetGridCells();
            }

            // Every child must be a CWidgetItem, or the cast throws.
            foreach (UIElement child in InternalChildren)
            {
                CWidgetItem childDelegate = (CWidgetItem)child;
                CWidgetGridCell freeCell = childDelegate.occupiedCell;

                if (freeCell == null)
                {
                    // Doesn't have an occupied cell so far. Use desired cell location.
                    Int32 desiredColumn = Grid.GetColumn(childDelegate);
                    Int32 desiredRow = Grid.GetRow(childDelegate);

                    // Grid.Column and Grid.Row on the container take priority. Only when both are
                    // 0 are the attached values on the hosted content used.
                    if (childDelegate.Content != null && 
                        childDelegate.Content is UIElement && 
                        desiredColumn == 0 && 
                        desiredRow == 0) // No attached desire
                    {
                        desiredColumn = Grid.GetColumn((UIElement)childDelegate.Content);
                        desiredRow = Grid.GetRow((UIElement)childDelegate.Content);
                    }
                    
                    freeCell = searchNextFreeCell(childDelegate, desiredColumn, desiredRow);
                }

                // Insert childDelegate into found cell.
                if (freeCell != null)
                {
                    freeCell.setWidgetItem(childDelegate);
                    freeCell.arrange();
                }
            }

            return base.ArrangeOverride(a_arrangeSize);
        }

        /// <summary>
        /// Override to draw whatever a specific <see cref="CWidgetsGrid"/> controller need to draw.
        /// </summary>
        /// <param name="a_drawingContext"></param>
        protected override void OnRender(DrawingContext a_drawingContext)
        {
            // 
            // Actual drawing is happening here
            //
            base.OnRender(a_drawingContext);

            if (showGrid)
            {
                Pen gridPen = new Pen(Brushes.Black, 1)
                {
                    DashStyle = DashStyles.Dash
                };

                // Line spacing comes from the actual size. It matches actualCellSize when the
                // arranged size equals ActualWidth and ActualHeight.
                double verticalCellSize = ActualWidth / columnCount;
                double horizontalCellSize = ActualHeight / rowCount;

                // Horizontal lines
                for (int i = 1; i < rowCount; i++)
                {
                    double yPos = horizontalCellSize * i;
                    a_drawingContext.DrawLine(gridPen, new Point(0, yPos), new Point(ActualWidth, yPos));
                }

                // Vertical lines
                for (int i = 1; i < columnCount; i++)
                {
                    double xPos = verticalCellSize * i;
                    a_drawingContext.DrawLine(gridPen, new Point(xPos, 0), new Point(xPos, ActualHeight));
                }

                // Box
                Point topLeft = new Point(0, 0);
                Point topRight = new Point(ActualWidth, 0);
                Point bottomLeft = new Point(0, ActualHeight);
                Point bottomRight = new Point(ActualWidth, ActualHeight);

                a_drawingContext.DrawLine(gridPen, topLeft, topRight);
                a_drawingContext.DrawLine(gridPen, topRight, bottomRight);
                a_drawingContext.DrawLine(gridPen, bottomRight, bottomLeft);
                a_drawingContext.DrawLine(gridPen, bottomLeft, topLeft);
            }
        }

        /// <summary>
        /// Initializes a new <see cref="CWidgetsGrid"/> instance.
        /// </summary>
        public CWidgetsGrid() : base() {}

        /// <summary>
        /// Initializes the <see cref="CWidgetGridCell"/> array.
        /// </summary>
        /// <param name="a_eventArgs">Specifies some event data.</param>
        protected override void OnInitialized(EventArgs a_eventArgs)
        {
            base.OnInitialized(a_eventArgs);
            // Initialize cell grid
            m_widgetGridCells = new CWidgetGridCell[columnCount, rowCount];
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    m_widgetGridCells[column, row] = new CWidgetGridCell(this, column, row);
                }
            }

            // The minimum size keeps every cell at least cellSize.
            MinHeight  = rowCount * cellSize.Height;
            MinWidth = columnCount * cellSize.Width;
        }

        /// <summary>
        /// Search in the m_widgetGridCells array and find the next cell which is not yet occupied.
        /// </summary>
        /// <param name="a_widgetItem">The widget item that may be inserted if the next cell be empty.</param>
        /// <param name="a_nDesiredColumn">The desired column of the target cell. If not empty, the next cell will be taken.</param>
        /// <param name="a_nDesiredRow">The desired row of the target cell. If not empty, the next cell will be taken.</param>
        /// <returns><see cref="Type"/> = <see cref="CWidgetGridCell"/>: a cell that may contain a <see cref="CWidgetItem"/>.</returns>
        private CWidgetGridCell searchNextFreeCell(CWidgetItem a_widgetItem, Int32 a_nDesiredColumn, Int32 a_nDesiredRow)
        {
            // A desired position outside the grid falls back to 0.
            if (a_nDesiredColumn >= columnCount)
            {
                a_nDesiredColumn = 0;
            }
            if (a_nDesiredRow >= rowCount)
            {
                a_nDesiredRow = 0;
            }

            // Last grid cell index where the widget can be set.
            int gridCellLockColumn = columnCount - a_widgetItem.columnSpan;
            int gridCellLockRow = rowCount - a_widgetItem.rowSpan;

            // The search is column-major from the desired cell. Each later column restarts at row
            // 0, and the desired column is visited again at the end to cover rows above the desired row.
            for (int columnIndex = 0; columnIndex <= columnCount; columnIndex++)
            {
                for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                {
                    if (a_nDesiredColumn > gridCellLockColumn)
                    {
                        a_nDesiredColumn = 0;
                    }
                    // A start row that leaves no room for the span ends this column.
                    if (a_nDesiredRow > gridCellLockRow)
                    {
                        break;
                    }

                    CWidgetGridCell cell;
                    if (a_widgetItem.columnSpan == 1 && a_widgetItem.rowSpan == 1)
                    {
                        cell = m_widgetGridCells[a_nDesiredColumn, a_nDesiredRow];
                    }
                    else
                    {
                        // Spanning candidates are built as new cells; only the one a widget is set
                        // into becomes the master of the covered cells.
                        cell = new CWidgetGridCell(this, a_nDesiredColumn, a_nDesiredRow, a_widgetItem.columnSpan, a_widgetItem.rowSpan);
                    }

                    if (!cell.containsWidget)
                    {
                        return cell;
                    }
                    a_nDesiredRow++;
                }
                a_nDesiredColumn++;
                a_nDesiredRow = 0;
            }
            return null;
        }

        /// <summary>
        /// Resizes the cell array to the current counts, keeping the existing cells that still fit.
        /// </summary>
        private void resizeWidgetGridCells()
        {
            CWidgetGridCell[,] cells = new CWidgetGridCell[columnCount, rowCount];
            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    cells[column, row] = (column < m_widgetGridCells.GetLength(0) && row < m_widgetGridCells.GetLength(1))
                        ? m_widgetGridCells[column, row]
                        : new CWidgetGridCell(this, column, row);
                }
            }
            m_widgetGridCells = cells;
        }

    }
}
