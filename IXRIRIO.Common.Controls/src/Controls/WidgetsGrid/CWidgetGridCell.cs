namespace IXRIRIO.Common.Controls.WidgetsGrid
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A widgets grid cell resides inside a <see cref="CWidgetsGrid"/>.
    /// </summary>   
    ///
    /// <page type="DeveloperGuide">CSAMSONClient_Processes_Extensions_WidgetsGrid</page>
    [DebuggerDisplay("({column},{row})")]
	internal class CWidgetGridCell
    {
        /// <summary>
        /// The reference to the lying aside <see cref="CWidgetsGrid"/>.
        /// </summary>
        private CWidgetsGrid m_parentWidgetsGrid;

        /// <summary>
        /// <para>If the cell has e.g. a span arround 2x3, you could get access to the other cells over this array.</para>
        /// <para> _slaveCells[0,1] can be the cell right to the _slaveCell[0,0]. And so on. </para>
        /// </summary>
        private CWidgetGridCell[,] m_slaveCells;

        /// <summary>
        /// Gets the column of the cell inside a <see cref="CWidgetsGrid"/>.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="int"/>: The column position.
        /// </value>
        internal Int32 column
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the column span of the cell.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="int"/>: How many columns this cell occupies.
        /// </value>
        internal Int32 columnSpan
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a boolean value determining whether the grid cell has a <see cref="CWidgetItem"/> occupied.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="bool"/>: Is there a <see cref="CWidgetItem"/> inside the cell.
        /// </value>
        internal Boolean containsWidget
        {
            // A spanning cell is occupied when any covered cell holds a widget; a single cell
            // checks only its own item.
            get
            {
                if (m_slaveCells != null)
                {
                    CWidgetGridCell[,] cells = m_slaveCells;
                    Int32 upperColumnBound = cells.GetUpperBound(0);
                    Int32 upperRowBound    = cells.GetUpperBound(1);
                    for (Int32 i = cells.GetLowerBound(0); i <= upperColumnBound; i++)
                    {
                        for (Int32 j = cells.GetLowerBound(1); j <= upperRowBound; j++)
                        {
                            if (m_slaveCells[i, j].containsWidget)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (widgetItem != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the master cell.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="CWidgetGridCell"/>: The spanning cell this cell belongs to.
        /// </value>
        internal CWidgetGridCell masterCell
        {
            get;
            private set;
        }

        /// <summary>
        /// gets the cell's row inside a <see cref="CWidgetsGrid"/>.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="int"/>: The row position.
        /// </value>
        internal Int32 row
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the row span of the cell.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="int"/>: How many rows this cell occupies.
        /// </value>
        internal Int32 rowSpan
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the target widget item that is inserted inside this cell.
        /// </summary>
        /// <value>
        /// <see cref="Type"/> = <see cref="CWidgetItem"/>: An inserted widget item.
        /// </value>
        internal CWidgetItem widgetItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new <see cref="CWidgetGridCell"/> instance.
        /// </summary>
        /// <param name="a_parentWidgetsGrid">The parent <see cref="CWidgetsGrid"/> this instance belongs to.</param>
        /// <param name="a_nColumn">The column within the parent <see cref="CWidgetsGrid"/>.</param>
        /// <param name="a_nRow">The row within the parent <see cref="CWidgetsGrid"/>.</param>
        internal CWidgetGridCell(CWidgetsGrid a_parentWidgetsGrid, Int32 a_nColumn, Int32 a_nRow) : this(a_parentWidgetsGrid, a_nColumn, a_nRow, 1, 1) {}

        /// <summary>
        /// Initializes a new <see cref="CWidgetGridCell"/> instance.
        /// </summary>
        /// <param name="a_parentWidgetsGrid">The parent <see cref="CWidgetsGrid"/> this instance belongs to.</param>
        /// <param name="a_nColumn">The column within the <see cref="CWidgetsGrid"/>.</param>
        /// <param name="a_nRow">The row within the <see cref="CWidgetsGrid"/>.</param>
        /// <param name="a_nColumnSpan">The column span of the cell defined by width.</param>
        /// <param name="a_nRowSpan">The row span of the cell defined by height.</param>
        internal CWidgetGridCell(CWidgetsGrid a_parentWidgetsGrid, Int32 a_nColumn, Int32 a_nRow, Int32 a_nColumnSpan, Int32 a_nRowSpan)
        {
            m_parentWidgetsGrid = a_parentWidgetsGrid;

            // don't cross lower border
            if (m_parentWidgetsGrid.columnCount < a_nColumn + a_nColumnSpan)
            {
                throw new ArgumentOutOfRangeException("Cannot create widget grid cell! The cell violates the grid's column range.");
            }
            if (m_parentWidgetsGrid.rowCount < a_nRow + a_nRowSpan)
            {
                throw new ArgumentOutOfRangeException("Cannot create widget grid cell! The cell violates the grid's row range.");
            }

            column     = a_nColumn;
            row        = a_nRow;
            columnSpan = a_nColumnSpan;
            rowSpan    = a_nRowSpan;

            if ((a_nColumnSpan > 1) || (a_nRowSpan > 1))
            {
                m_slaveCells = new CWidgetGridCell[a_nColumnSpan, a_nRowSpan];
                for (Int32 currentSpanningColumn = 0, currentColumn = a_nColumn; currentSpanningColumn < a_nColumnSpan; currentSpanningColumn++, currentColumn++)
                {
                    for (Int32 currentSpanningRow = 0, currentRow = a_nRow; currentSpanningRow < a_nRowSpan; currentSpanningRow++, currentRow++)
                    {
                        // Needs widgetGridCells already built, so spanning cells can be created
                        // only after OnInitialized.
                        CWidgetGridCell currentSlaveCell = m_parentWidgetsGrid.widgetGridCells[currentColumn, currentRow];

                        m_slaveCells[currentSpanningColumn, currentSpanningRow] = currentSlaveCell;
                    }
                }
            }
        }

        /// <summary>
        /// Arranges the widget item inside a cell.
        /// </summary>
        internal void arrange()
        {
            if (widgetItem == null)
            {
                //nothing to do
                return;
            }

            // The height is span times the actual cell height minus the vertical padding. Example:
            // 2 x 100 - (10 + 10) = 180. A value of zero or less, such as before the first
            // arrange, falls back to 50.
            double realHeight = (rowSpan * m_parentWidgetsGrid.actualCellSize.Height) - (m_parentWidgetsGrid.cellPadding.Top + m_parentWidgetsGrid.cellPadding.Bottom);
            if (realHeight <= 0)
            {
                realHeight = 50;
            }

            double realWidth = (columnSpan * m_parentWidgetsGrid.actualCellSize.Width) - (m_parentWidgetsGrid.cellPadding.Left + m_parentWidgetsGrid.cellPadding.Right);
            if (realWidth <= 0)
            {
                realWidth = 50;
            }

            widgetItem.Height = realHeight;
            widgetItem.Width  = realWidth;

            // The item is arranged at the origin here; its place on the canvas comes from Left and
            // Top.
            widgetItem.Arrange(new Rect(new Size(realWidth, realHeight)));

            double xPos = (column * m_parentWidgetsGrid.actualCellSize.Width) + m_parentWidgetsGrid.cellPadding.Left;
            double yPos = (row * m_parentWidgetsGrid.actualCellSize.Height) + m_parentWidgetsGrid.cellPadding.Top;

            Canvas.SetLeft(widgetItem, xPos);
            Canvas.SetTop(widgetItem, yPos);

        }

        /// <summary>
        /// Inserts a <see cref="CWidgetItem"/> inside the cell.
        /// </summary>
        /// <param name="a_widgetItem">The <see cref="CWidgetItem"/> to insert.</param>
        internal void setWidgetItem(CWidgetItem a_widgetItem)
        {
            // Setting the same item again is a no-op, so repeated arrange passes do not throw.
            if (widgetItem == a_widgetItem)
            {
                //already inserted
                return;
            }

            if (containsWidget)
            {
                throw new InvalidOperationException("The cell is already occupied!");
            }

            widgetItem = a_widgetItem;
            
            if (m_slaveCells != null)
            {
                // The item is also written into the covered grid cells, so later searches see them
                // as occupied, and they get this cell as master.
                foreach (CWidgetGridCell slaveCell in m_slaveCells)
                {
                    slaveCell.widgetItem = a_widgetItem;
                    slaveCell.masterCell = this;
                }
            }

            a_widgetItem.occupiedCell = this; // reference from between
        }
    }
}
