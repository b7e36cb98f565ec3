/*
 * Lays out rows of Cell objects as a grid and draws rectangle borders around groups of cells.
 * ResizeCells sizes the cells, splitting each row's client width by SliceWidth and giving every
 * row an equal height. RebuildLayout then builds one RowGrid per row inside Root, with pixel-wide
 * columns and a ContentControl per cell that shows its content through CellTemplate.
 * DrawGroupLines overlays Rectangles on Root for each CellGroup, locating each cell by scanning
 * Rows for its reference and summing the ActualWidth of the cells before it. Changes to Rows,
 * CellTemplate, DrawLines or the client size rerun this chain; a change to Groups only redraws the
 * borders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Utilities;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for CellGridControl.xaml
    /// </summary>
    public partial class CellGridControl : UserControl
    {
        #region binding stuff

        /// <summary>
        /// Setting Groups redraws only the borders, while Rows and CellTemplate changes rebuild the
        /// whole grid; all three go through the shared Layout_Changed callback.
        /// </summary>
        public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register(
            "Groups",
            typeof(List<CellGroup>),
            typeof(CellGridControl),
            new UIPropertyMetadata(null, Layout_Changed)
        );

        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register(
            "Rows",
            typeof(List<List<Cell>>),
            typeof(CellGridControl),
            new UIPropertyMetadata(null, Layout_Changed)
        );

        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            "CellTemplate",
            typeof(DataTemplate),
            typeof(CellGridControl),
            new UIPropertyMetadata(null, Layout_Changed)
        );

        /// <summary>
        /// Defaults to true; changes go through DrawLines_Changed.
        /// </summary>
        public static readonly DependencyProperty DrawLinesProperty = DependencyProperty.Register(
            "DrawLines",
            typeof(bool),
            typeof(CellGridControl),
            new UIPropertyMetadata(true, DrawLines_Changed)
        );

        /// <summary>
        /// Whole pixels per row, rounded down: 301 px over 3 rows gives 100, and ResizeCells adds
        /// the leftover pixel to the last row. With no rows the full client height is returned.
        /// </summary>
        public double RowHeight
        {
            get
            {
                if (Rows.Count <= 0)
                    return ClientHeight;
                return Math.Floor(ClientHeight / Rows.Count);
            }
        }

        /// <summary>
        /// Height inside the border, rounded up to a whole pixel and never below 0; ClientWidth
        /// rounds down instead.
        /// </summary>
        private double ClientHeight
        {
            get
            {
                double result = ActualHeight - BorderThickness.Top - BorderThickness.Bottom;
                return result < 0 ? 0 : Math.Ceiling(result);
            }
        }

        private double ClientWidth
        {
            get
            {
                double result = ActualWidth - BorderThickness.Left - BorderThickness.Right;
                return result < 0 ? 0 : Math.Floor(result);
            }
        }

        public List<CellGroup> Groups
        {
            get { return (List<CellGroup>)GetValue(GroupsProperty); }
            set
            {
                SetValue(GroupsProperty, value);
                DrawGroupLines();
            }
        }
        /// <summary>
        /// changed is computed before SetValue because Rows returns the new value afterwards. Null,
        /// or the same list again, skips the resize here.
        /// </summary>
        public List<List<Cell>> Rows
        {
            get { return (List<List<Cell>>)GetValue(RowsProperty); }
            set
            {
                bool changed = value != null && !Object.ReferenceEquals(Rows, value);

                SetValue(RowsProperty, value);
                if (changed)
                {
                    ResizeCells();
                    RebuildLayout();
                }
            }
        }

        /// <summary>
        /// Template class used for the arrangement of cell content.
        /// </summary>
        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set
            {
                SetValue(CellTemplateProperty, value);
                RebuildLayout();
            }
        }

        /// <summary>
        /// Sequential list of the content objects in the cells, row by row.
        /// </summary>
        public IEnumerable<Object> CellContents
        {
            get
            {
                // Evaluated lazily, so it reads Rows when it is enumerated rather than when the
                // property is fetched; Rows must not be null at that point.
                foreach (List<Cell> row in Rows)
                    foreach (Cell cell in row)
                        yield return cell.Content;
                yield break;
            }
        }

        /// <summary>
        /// Suggested size of a cell
        /// </summary>
        public Size MinCellSize
        {
            get
            {
                // Uses the full actual size, border included, divided by the cell count of the
                // widest row and by the row count: 400 by 300 with rows of 3 and 4 cells gives 100
                // by 150. Size.Empty is returned when Rows is null or a dimension is NaN.
                double maxHeight = ActualHeight;
                double maxWidth = ActualWidth;

                List<List<Cell>> RowList = Rows;
                if (Double.IsNaN(maxHeight) || Double.IsNaN(maxWidth) || RowList == null)
                    return Size.Empty;

                int maxColumns = 0;
                int rows = 0;
                foreach (List<Cell> row in RowList)
                {
                    rows++;
                    if (maxColumns < row.Count)
                        maxColumns = row.Count;
                }

                if (maxColumns != 0)
                    maxWidth /= maxColumns;
                if (rows != 0)
                    maxHeight /= rows;

                return new Size(maxWidth, maxHeight);
            }
        }

        public bool DrawLines
        {
            get
            {
                return (Boolean)GetValue(DrawLinesProperty);
            }
            set
            {
                SetValue(DrawLinesProperty, value);
            }
        }

        /// <summary>
        /// Turning lines on or off needs the full Updated path: the rebuild clears every rectangle,
        /// and DrawGroupLines redraws them only when DrawLines is true.
        /// </summary>
        public static void DrawLines_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            CellGridControl control = sender as CellGridControl;
            if (control != null)
                control.Updated();
        }

        /// <summary>
        /// Rebuilds the grid when Rows or CellTemplate change, and redraws the group lines when
        /// Groups changes, however they are set. Rows set to null leaves the grid as it is,
        /// matching the Rows setter.
        /// </summary>
        private static void Layout_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CellGridControl control = sender as CellGridControl;
            if (control != null && e.Property == GroupsProperty)
                control.DrawGroupLines();
            else if (control != null && (e.Property != RowsProperty || e.NewValue != null))
                control.Updated();
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public CellGridControl()
        {
            InitializeComponent();
            LayoutUpdated += new EventHandler(CellGridControl_LayoutUpdated);
        }

        /// <summary>
        /// Both start at -1 so the first layout pass always sizes the cells, since client sizes are
        /// never negative.
        /// </summary>
        double lastWidth = -1;
        double lastHeight = -1;

        void CellGridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        void CellGridControl_LayoutUpdated(object sender, EventArgs e)
        {
            // The size check matters because RebuildLayout replaces Root's children, which causes
            // another layout pass; without it the rebuild would repeat on every pass.
            if (lastWidth != ClientWidth || lastHeight != ClientHeight)
            {
                lastWidth = ClientWidth;
                lastHeight = ClientHeight;

                ResizeCells();
                RebuildLayout();
            }
        }

        public void Updated()
        {
            // ResizeCells must run first, because RebuildLayout reads the ActualWidth and
            // ActualHeight values it writes.
            ResizeCells();
            RebuildLayout();
        }

        private void ResizeCells()
        {
            if (Rows == null || Rows.Count <= 0)
                return;

            // just have everything vertically align
            double rowTop = 0;
            // Every cell gets RowHeight. rowTop counts only non-empty rows, so the leftover added
            // to the last row at the end also absorbs the share of any empty rows.
            foreach (List<Cell> row in Rows)
            {
                if (row.Count > 0)
                {
                    double sumOfCellWidths = 0;
                    int sumOfSliceWidths = 0;
                    foreach (Cell cell in row)
                    {
                        sumOfCellWidths += cell.ActualWidth;
                        sumOfSliceWidths += cell.SliceWidth;
                        cell.ActualHeight = RowHeight;
                    }

                    // A row whose SliceWidth values add up to 0 or less is reset to equal slices
                    // of 1.
                    if (sumOfSliceWidths <= 0)
                    {
                        foreach (Cell cell in row)
                            cell.SliceWidth = 1;
                        sumOfSliceWidths = row.Count;
                    }

                    // Widths are recomputed only when the row's current total differs from the
                    // client width. Example: width 305 with slices 1, 1, 1 gives 101.67 per slice,
                    // floored to 101 each; the 2 px left over go to the first cell, giving 103,
                    // 101, 101.
                    if (sumOfCellWidths != ClientWidth)
                    {
                        sumOfCellWidths = ClientWidth;

                        double ppw = ClientWidth / sumOfSliceWidths;

                        foreach (Cell cell in row)
                        {
                            cell.ActualWidth = Math.Floor(cell.SliceWidth * ppw);
                            sumOfCellWidths -= cell.ActualWidth;
                        }
                        row[0].ActualWidth += Math.Floor(sumOfCellWidths);
                    }
                    rowTop += RowHeight;
                }
            }

            // adjust last row to account for the difference in total row height
            foreach (Cell cell in Rows[Rows.Count - 1])
                cell.ActualHeight += ClientHeight - rowTop;
        }

        private void RebuildLayout()
        {
            // Root is emptied entirely, cells and border rectangles alike, and rebuilt with a
            // single column that holds one RowGrid per row.
            Root.Children.Clear();

            Root.ColumnDefinitions.Clear();
            Root.RowDefinitions.Clear();
            if (Rows == null || Rows.Count <= 0)
                return;

            Root.ColumnDefinitions.Add(new ColumnDefinition());

            {
                int rowNumA = 0;

                foreach (List<Cell> row in Rows)
                {
                    int colNumA = 0;

                    // Each row is its own grid, so columns can have different pixel widths in
                    // different rows; the Root row takes the height of the tallest cell.
                    RowGrid rowDisplay = new RowGrid();
                    double height = 0;
                    foreach (Cell cell in row)
                    {
                        if (cell.ActualHeight > height)
                            height = cell.ActualHeight;

                        ColumnDefinition columnDefinition = new ColumnDefinition();
                        columnDefinition.Width = new GridLength(cell.ActualWidth);
                        rowDisplay.ColumnDefinitions.Add(columnDefinition);
                        
                        // The wrapper takes its chrome from the CellControlTemplate resource and
                        // shows the content through CellTemplate. DataContext is also set so that
                        // bindings in the templates resolve against the cell content, and
                        // IsTabStop false keeps the wrappers out of keyboard focus order.
                        ContentControl contentControl = new ContentControl()
                        {
                            Template = (ControlTemplate)Resources["CellControlTemplate"],
                            ContentTemplate = CellTemplate,
                            Content = cell.Content
                        };
                        contentControl.DataContext = cell.Content;
                        contentControl.IsTabStop = false;
                        Grid.SetColumn(contentControl, colNumA);
                        Grid.SetRow(contentControl, 0);
                        rowDisplay.Children.Add(contentControl);
                        
                        contentControl.Visibility = System.Windows.Visibility.Visible;
                        colNumA++;
                    }

                    RowDefinition rowDefinition = new RowDefinition();
                    rowDefinition.Height = new GridLength(height);
                    Root.RowDefinitions.Add(rowDefinition);

                    Grid.SetColumn(rowDisplay, 0);
                    Grid.SetRow(rowDisplay, rowNumA);
                    Root.Children.Add(rowDisplay);

                    rowNumA++;
                }
            }

            // Clearing Root removed every rectangle, so the borders are drawn again over the new
            // rows.
            DrawGroupLines();
        }

        /// <summary>
        /// Cell group bounding box drawing
        /// </summary>
        private void DrawGroupLines()
        {
            // With DrawLines false nothing is cleared or drawn here; existing rectangles go only
            // when Root is rebuilt.
            if (DrawLines == false)
                return;

            // Old rectangles are removed before the checks below, so a null Groups or Rows leaves
            // no borders at all.
            ClearGroupLines();
            if (Groups == null || Rows == null)
                return;

            if (DoubleExtensions.IsNaN(RowHeight))
                return;

            foreach (CellGroup group in Groups)
                DrawMajorGroupLines(group);
        }

        /// <summary>
        /// The sides of a cell. DrawMajorGroupLines visits them in declared order; Up and Down draw
        /// horizontal runs, Left and Right draw vertical lines.
        /// </summary>
        private enum Edge
        {
            Up, Down, Left, Right
        }

        /// <summary>
        /// Draws each group cell's border inset by Padding from its edges. A side facing a single
        /// neighbour that is also in the group gets no line, only short stubs across the padding
        /// gap at its corners so that the outlines of adjacent cells join. Horizontal sides are cut
        /// into runs so that the line is left out exactly where group neighbours lie above or
        /// below.
        /// </summary>
        private void DrawMajorGroupLines(CellGroup group)
        {
            double padding = group.Padding;
            double borderWidth = group.BorderThickness;
            Brush borderColour = group.BorderColour;

            foreach (Cell cell in group)
            {
                // A cell too narrow to hold padding and border on both sides gets no border.
                if (cell.ActualWidth <= padding * 2 + borderWidth * 2)
                    continue;

                int row;
                int column;
                double cellLeft;
                GetCellCoordinates(cell, out row, out column, out cellLeft);
                if (row < 0) continue;

                double cellRight = cellLeft + cell.ActualWidth;
                cellRight -= padding;
                cellLeft += padding;

                // The inset left edge is saved here because each side's pass moves cellLeft and
                // must start again from this point.
                double endedStartPoint = cellLeft;

                foreach (Edge whichEdge in (Edge[])(Enum.GetValues(typeof(Edge))))
                {
                    // Bounds of the current neighbour span on the far side of a horizontal edge;
                    // negative infinity means none has been found yet, and FindNextBorderingCell
                    // fills them in.
                    double otherIndent = Double.NegativeInfinity;
                    double otherEnd = Double.NegativeInfinity;
                    Cell otherCell = null;

                    double top = GetRowTop(row) + padding;

                    cellLeft = endedStartPoint;

                    // A fresh list is fetched for each side; FindNextBorderingCell removes each
                    // neighbour once used, so the next search moves on to the right.
                    List<Cell> otherCells = FindBorderingCells(whichEdge, cell);

                    switch (whichEdge)
                    {
                        case Edge.Left:
                        case Edge.Right:
                            // For Right, cellLeft becomes the inset right edge minus one border
                            // width, which is where the vertical line belongs.
                            if (whichEdge == Edge.Right)
                                cellLeft += cell.ActualWidth - borderWidth - padding * 2;
                            // Joined to a group neighbour: no vertical line is drawn, but with
                            // padding above 0 a padding-wide horizontal stub at the top and bottom
                            // corners bridges the gap. A stub is skipped where IsIsland finds that
                            // corner surrounded by the group.
                            if (otherCells.Count == 1 && group.Contains(otherCells[0]))
                            {
                                if (padding > 0)
                                {
                                    double x = whichEdge == Edge.Right ? cellLeft + borderWidth : cellLeft - padding;

                                    if (IsIsland(group, whichEdge, true, cell) == false)
                                        DrawRectangle(x, top, padding, borderWidth, borderColour);

                                    if (IsIsland(group, whichEdge, false, cell) == false)
                                        DrawRectangle(x, top + cell.ActualHeight - padding * 2 - borderWidth, padding, borderWidth, borderColour);

                                }
                            }
                            else
                                DrawRectangle(cellLeft, top + borderWidth, borderWidth, cell.ActualHeight - padding * 2 - borderWidth * 2, borderColour);
                            // The vertical sides end here; only Up and Down go on to the run loop.
                            continue;

                        case Edge.Up:
                        case Edge.Down:
                            // For Down, top moves to the inset bottom edge less one border width.
                            if (whichEdge == Edge.Down)
                                top += cell.ActualHeight - padding * 2 - borderWidth;
                            break;

                        default:
                            continue;
                    }

                    // Walks the horizontal side from left to right. Each step draws up to the next
                    // group neighbour, draws the rest of the side when no neighbour is left, or
                    // skips across a neighbour's span with stubs at both ends.
                    while (cellLeft < cellRight)
                    {
                        // A new neighbour is looked up only when the current span, shortened by
                        // padding and border at its right end, no longer overlaps the remaining
                        // run.
                        if (!Intersects(cellLeft, cellRight - cellLeft, otherIndent, otherEnd - otherIndent - padding - borderWidth))
                            FindNextBorderingCell(group, otherCells, cellLeft, cellRight, ref otherIndent, ref otherEnd, out otherCell);

                        // The neighbour starts further right, so the line is drawn up to its left
                        // edge plus padding. Example: cellLeft 11, a neighbour at 50 and padding 1
                        // give a run from 11 to 51, and the next step takes the span branch.
                        if (otherIndent > cellLeft)
                        {
                            double width = otherIndent - cellLeft + padding;
                            if (cellLeft + width > cellRight)
                                width = cellRight - cellLeft;
                            // The run is left out when the neighbour's left corner on the side
                            // facing this cell is enclosed by the group.
                            if (IsIsland(group, whichEdge == Edge.Down ? Edge.Up : Edge.Down, true, otherCell) == false)
                                DrawRectangle(cellLeft, top, width, borderWidth, borderColour);
                            cellLeft += width;
                            continue;
                        }
                        else if (otherEnd < cellLeft)
                        {
                            // The neighbour range lies wholly to the left, which is how
                            // FindNextBorderingCell leaves it when it finds none, so the rest of
                            // the side is drawn.
                            DrawRectangle(cellLeft, top, cellRight - cellLeft, borderWidth, borderColour);
                            cellLeft = cellRight;
                            continue;
                        }
                        else if (otherIndent <= cellLeft)
                        {
                            // Inside a neighbour's span, stubs of border-plus-padding height are
                            // drawn where the span begins and where it ends. They reach outward
                            // across the padding gap, from top for Down and from top minus padding
                            // for Up, so this cell's line joins the neighbour's.
                            double tallTop = (whichEdge == Edge.Down ? top : top - padding);

                            // A stub in the middle of the side uses the neighbour's corner for the
                            // island test; at either end of the side, this cell's own corner
                            // decides.
                            if (otherCell != null && endedStartPoint != cellLeft && cellLeft < cellRight - borderWidth)
                            {
                                if (IsIsland(group, whichEdge == Edge.Down ? Edge.Up : Edge.Down, true, otherCell) == false)
                                    DrawRectangle(cellLeft, tallTop, borderWidth, borderWidth + padding, borderColour);
                            }
                            else if (IsIsland(group, whichEdge, true, cell) == false)
                                DrawRectangle(cellLeft, tallTop, borderWidth, borderWidth + padding, borderColour);

                            // Jumps to where the neighbour's line ends, kept at least one border
                            // width inside the run, then steps past the end stub.
                            cellLeft = otherEnd - padding - borderWidth;
                            if (cellLeft > cellRight)
                                cellLeft = cellRight - borderWidth;

                            if (otherCell != null && endedStartPoint != cellLeft && cellLeft < cellRight - borderWidth)
                            {
                                if (IsIsland(group, whichEdge == Edge.Down ? Edge.Up : Edge.Down, false, otherCell) == false)
                                    DrawRectangle(cellLeft, tallTop, borderWidth, borderWidth + padding, borderColour);
                            }
                            else if (IsIsland(group, whichEdge, false, cell) == false)
                                DrawRectangle(cellLeft, tallTop, borderWidth, borderWidth + padding, borderColour);

                            cellLeft += borderWidth;

                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first bordering cell, in left-to-right order, that is in the group and
        /// overlaps the span from thisIndent to finalIndent. It sets otherIndent and otherEnd to
        /// that cell's left and right x and removes it from the list. When there is none, both are
        /// set to thisIndent - 1, a range lying left of the current point.
        /// </summary>
        private void FindNextBorderingCell(CellGroup group, List<Cell> cellsBorderingEdge, double thisIndent, 
            double finalIndent, ref double otherIndent, ref double otherEnd, out Cell otherCell)
        {
            otherCell = null;
            foreach (Cell otherCell2 in cellsBorderingEdge)
            {
                if (group.Contains(otherCell2))
                {
                    int row2;
                    int column2;
                    GetCellCoordinates(otherCell2, out row2, out column2, out otherIndent);

                    if (Intersects(thisIndent, finalIndent - thisIndent, otherIndent, otherCell2.ActualWidth))
                    {
                        otherCell = otherCell2;
                        otherEnd = otherIndent + otherCell.ActualWidth;
                        break;
                    }
                }
            }

            if (otherCell != null)
                cellsBorderingEdge.Remove(otherCell);
            else
            {
                otherIndent = thisIndent - 1;
                otherEnd = otherIndent;
            }
        }

        /// <summary>
        /// Zero or negative sizes become 1 px, so even degenerate stubs show. The rectangle is
        /// placed by its top-left margin from Root's origin and spans all rows and columns, with
        /// Grid clamping the oversized span. It is added after the rows, so it draws on top of
        /// them.
        /// </summary>
        private void DrawRectangle(double left, double top, double width, double height, Brush fill)
        {
            if (height <= 0) height = 1;
            if (width <= 0) width = 1;
            Rectangle border = new Rectangle();
            border.Fill = fill;
            border.Margin = new Thickness(left, top, 0, 0);
            border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            border.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            border.Width = width;
            border.Height = height;
            Grid.SetColumn(border, 0);
            Grid.SetRow(border, 0);
            Grid.SetColumnSpan(border, 65535);
            Grid.SetRowSpan(border, 65535);
            Root.Children.Add(border);
            border.Visibility = System.Windows.Visibility.Visible;
        }

        private void ClearGroupLines()
        {
            // The rectangles are copied to a list first because removing from Children while
            // enumerating it would break the enumeration. Only direct Rectangle children are
            // removed; the RowGrids and their cells stay.
            List<Rectangle> children = Root.Children.OfType<Rectangle>().ToList();
            foreach (UIElement child in children)
                Root.Children.Remove(child);
        }

        /// <summary>
        /// Collects the neighbours on all four sides, in Up, Down, Left, Right order.
        /// </summary>
        private List<Cell> FindBorderingCells(Cell cell)
        {
            List<Cell> result = new List<Cell>();
            foreach (Cell otherCell in FindBorderingCells(Edge.Up, cell))
                result.Add(otherCell);
            foreach (Cell otherCell in FindBorderingCells(Edge.Down, cell))
                result.Add(otherCell);
            foreach (Cell otherCell in FindBorderingCells(Edge.Left, cell))
                result.Add(otherCell);
            foreach (Cell otherCell in FindBorderingCells(Edge.Right, cell))
                result.Add(otherCell);
            return result;
        }

        /// <summary>
        /// Returns true when the corner of cell at the given end of the given side is surrounded by
        /// group cells, so that no border passes there. For Up and Down, upOrLeft picks the left or
        /// right corner; that side's neighbour must be a single group cell, and every cell of the
        /// adjacent row touching the corner's x within 1 px must be in the group. For Left and
        /// Right, the side's neighbour must be a single group cell, and upOrLeft picks the row
        /// above or below for the same touch test. Grid edges and cells not in Rows give false.
        /// </summary>
        private bool IsIsland(CellGroup group, Edge edge, bool upOrLeft, Cell cell)
        {
            List<Cell> edgeCells = new List<Cell>();
            int row;
            int column;
            double columnIndent;
            GetCellCoordinates(cell, out row, out column, out columnIndent);
            if (row < 0)
                return false;

            edgeCells = FindBorderingCells(edge, cell);

            double edgeIndent = 0d;
            int otherRow, otherColumn;
            double otherIndent;

            switch (edge)
            {
                case Edge.Up:
                    if (row == 0)
                        return false;

                    if (upOrLeft)
                    {
                        if (column <= 0)
                            return false;
                        edgeCells = FindBorderingCells(Edge.Left, cell);
                        if (edgeCells.Count != 1)
                            return false;
                        if (group.Contains(edgeCells[0]) == false)
                            return false;
                        edgeIndent = columnIndent;
                    }
                    else
                    {
                        if (column >= Rows[row].Count - 1)
                            return false;
                        edgeCells = FindBorderingCells(Edge.Right, cell);
                        if (edgeCells.Count != 1)
                            return false;
                        if (group.Contains(edgeCells[0]) == false)
                            return false;
                        edgeIndent = columnIndent + cell.ActualWidth;
                    }

                    foreach (Cell otherCell in Rows[row - 1])
                    {
                        GetCellCoordinates(otherCell, out otherRow, out otherColumn, out otherIndent);
                        // The 1 px slack also counts cells whose edge only meets the corner, e.g.
                        // a cell ending at x = 100 for a corner at x = 100.
                        if (edgeIndent + 1 >= otherIndent && edgeIndent - 1 <= otherIndent + otherCell.ActualWidth &&
                            group.Contains(otherCell) == false)
                            return false;
                    }
                    break;

                case Edge.Down:
                    if (row >= Rows.Count - 1)
                        return false;

                    if (upOrLeft)
                    {
                        if (column <= 0)
                            return false;
                        edgeCells = FindBorderingCells(Edge.Left, cell);
                        if (edgeCells.Count != 1)
                            return false;
                        if (group.Contains(edgeCells[0]) == false)
                            return false;
                        edgeIndent = columnIndent;
                    }
                    else
                    {
                        if (column >= Rows[row].Count - 1)
                            return false;
                        edgeCells = FindBorderingCells(Edge.Right, cell);
                        if (edgeCells.Count != 1)
                            return false;
                        if (group.Contains(edgeCells[0]) == false)
                            return false;
                        edgeIndent = columnIndent + cell.ActualWidth;
                    }

                    foreach (Cell otherCell in Rows[row + 1])
                    {
                        GetCellCoordinates(otherCell, out otherRow, out otherColumn, out otherIndent);
                        if (edgeIndent + 1 >= otherIndent && edgeIndent - 1 <= otherIndent + otherCell.ActualWidth &&
                            group.Contains(otherCell) == false)
                            return false;
                    }
                    break;

                case Edge.Left:
                    if (column <= 0)
                        return false;
                    if (edgeCells.Count != 1)
                        return false;
                    if (group.Contains(edgeCells[0]) == false)
                        return false;
                    
                    edgeIndent = columnIndent;

                    if (upOrLeft)
                    {
                        if (row <= 0)
                            return false;

                        foreach (Cell otherCell in Rows[row - 1])
                        {
                            GetCellCoordinates(otherCell, out otherRow, out otherColumn, out otherIndent);
                            if (edgeIndent + 1 >= otherIndent && edgeIndent - 1 <= otherIndent + otherCell.ActualWidth &&
                                group.Contains(otherCell) == false)
                                return false;
                        }
                    }
                    else
                    {
                        if (row >= Rows.Count - 1)
                            return false;

                        foreach (Cell otherCell in Rows[row + 1])
                        {
                            GetCellCoordinates(otherCell, out otherRow, out otherColumn, out otherIndent);
                            if (edgeIndent + 1 >= otherIndent && edgeIndent - 1 <= otherIndent + otherCell.ActualWidth &&
                                group.Contains(otherCell) == false)
                                return false;
                        }
                    }
                    break;

                case Edge.Right:
                    if (column >= Rows[row].Count - 1)
                        return false;
                    if (edgeCells.Count != 1)
                        return false;
                    if (group.Contains(edgeCells[0]) == false)
                        return false;

                    edgeIndent = columnIndent + cell.ActualWidth;

                    if (upOrLeft)
                    {
                        if (row <= 0)
                            return false;

                        foreach (Cell otherCell in Rows[row - 1])
                        {
                            GetCellCoordinates(otherCell, out otherRow, out otherColumn, out otherIndent);
                            if (edgeIndent + 1 >= otherIndent && edgeIndent - 1 <= otherIndent + otherCell.ActualWidth &&
                                group.Contains(otherCell) == false)
                                return false;
                        }
                    }
                    else
                    {
                        if (row >= Rows.Count - 1)
                            return false;

                        foreach (Cell otherCell in Rows[row + 1])
                        {
                            GetCellCoordinates(otherCell, out otherRow, out otherColumn, out otherIndent);
                            if (edgeIndent + 1 >= otherIndent && edgeIndent - 1 <= otherIndent + otherCell.ActualWidth &&
                                group.Contains(otherCell) == false)
                                return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Up and Down return the cells of the adjacent row whose span overlaps this cell's, from
        /// left to right; cells that only touch at an edge are left out. Left and Right return the
        /// single neighbour by index. The result is empty at the grid's edge or for a cell not in
        /// Rows.
        /// </summary>
        private List<Cell> FindBorderingCells(Edge edge, Cell cell)
        {
            List<Cell> result = new List<Cell>();
            int row;
            int column;
            double columnIndent;
            GetCellCoordinates(cell, out row, out column, out columnIndent);
            if (row < 0)
                return result;
            double otherColumnIndent;
            switch (edge)
            {
                case Edge.Up:
                    if (row == 0)
                        return result;
                    otherColumnIndent = 0;
                    foreach (Cell otherCell in Rows[row - 1])
                    {
                        if (Intersects(columnIndent, cell.ActualWidth, otherColumnIndent, otherCell.ActualWidth))
                            result.Add(otherCell);
                        otherColumnIndent += otherCell.ActualWidth;
                    }
                    break;
                case Edge.Down:
                    if (row >= Rows.Count - 1)
                        return result;
                    otherColumnIndent = 0;
                    foreach (Cell otherCell in Rows[row + 1])
                    {
                        if (Intersects(columnIndent, cell.ActualWidth, otherColumnIndent, otherCell.ActualWidth))
                            result.Add(otherCell);
                        otherColumnIndent += otherCell.ActualWidth;
                    }
                    break;
                case Edge.Left:
                    if (column <= 0)
                        return result;
                    result.Add(Rows[row][column - 1]);
                    break;
                case Edge.Right:
                    if (column >= Rows[row].Count - 1)
                        return result;
                    result.Add(Rows[row][column + 1]);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Finds a cell by reference, row by row. indent is the x of its left edge, the sum of the
        /// ActualWidth of the earlier cells in its row. Example: widths 103, 101, 101 give the
        /// third cell column 2 and indent 204. A cell that is not found gives row and column -1 and
        /// indent 0.
        /// </summary>
        private void GetCellCoordinates(Cell cell, out int row, out int column, out double indent)
        {
            for (int rowNum = 0; rowNum < Rows.Count; rowNum++)
            {
                GetCellCoordinates(cell, rowNum, out column, out indent);
                if (column >= 0)
                {
                    row = rowNum;
                    return;
                }
            }

            row = -1;
            column = -1;
            indent = 0;
        }

        /// <summary>
        /// A row number past the end gives column -1.
        /// </summary>
        private void GetCellCoordinates(Cell cell, int row, out int column, out double indent)
        {
            if (Rows.Count > row)
            {
                int pos = 0;
                double current = 0;
                foreach (Cell nextCell in Rows[row])
                {
                    if (ReferenceEquals(nextCell, cell))
                    {
                        column = pos;
                        indent = current;
                        return;
                    }
                    current += nextCell.ActualWidth;
                    pos++;
                }
            }
            indent = 0;
            column = -1;
        }

        /// <summary>
        /// Sums the first cell's height for each earlier row; that cell stands for the row because
        /// ResizeCells gives every cell in a row the same height. Empty rows count as RowHeight,
        /// and a row number past the end gives ClientHeight.
        /// </summary>
        private double GetRowTop(int rowNum)
        {
            if (Rows == null || Rows.Count == 0)
                return 0;

            if (rowNum >= Rows.Count)
            {
                return ClientHeight;
            }

            double rowTop = 0;
            for (int rowNumA = 0; rowNumA < rowNum; rowNumA++)
            {
                if (Rows[rowNumA].Count > 0)
                    rowTop += Rows[rowNumA][0].ActualHeight;
                else
                    rowTop += RowHeight;
            }

            return rowTop;
        }

        /// <summary>
        /// Treats spans as open intervals, so spans that only touch do not intersect: 0 with length
        /// 100 and 100 with length 50 give false.
        /// </summary>
        private bool Intersects(double pos1, double len1, double pos2, double len2)
        {
            if (DoubleExtensions.IsNaN(len1) || DoubleExtensions.IsNaN(len2))
                return false;

            if (pos1 + len1 <= pos2)
                return false;
            if (pos2 + len2 <= pos1)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Holds one row of cells inside Root; as a separate type it adds nothing to Grid.
    /// </summary>
    public class RowGrid : Grid
    {
        public RowGrid()
        {
        }
    }

    /// <summary>
    /// A set of cells that share one border style. Membership uses the default equality of
    /// Collection.Contains. The style setters raise PropertyChanged, while Add, Remove and Clear
    /// raise nothing, and CellGridControl redraws only when Groups is set or the grid is rebuilt.
    /// </summary>
    public class CellGroup : ICollection<Cell>, INotifyPropertyChanged
    {
        #region Properties

        public System.Collections.ObjectModel.Collection<Cell> Cells
        { 
            get { return cells; }
            // Replaces the backing collection itself, so later Add and Contains calls act on the
            // new one.
            set
            {
                cells = value;
                Changed("Cells");
            }
        }

        public double BorderThickness
        {
            get { return borderThickness; }
            set
            {
                borderThickness = value;
                Changed("BorderThickness");
            }
        }

        public double Padding
        {
            get { return padding; }
            set
            {
                padding = value;
                Changed("Padding");
            }
        }

        public System.Windows.Media.Brush BorderColour
        {
            get { return borderColour; }
            set
            {
                borderColour = value;
                Changed("BorderColour");
            }
        }


        #endregion

        System.Collections.ObjectModel.Collection<Cell> cells = new System.Collections.ObjectModel.Collection<Cell>();
        /// <summary>
        /// Defaults are a 1 px border, 1 px padding and black.
        /// </summary>
        double borderThickness = 1;
        double padding = 1;
        System.Windows.Media.Brush borderColour = System.Windows.Media.Brushes.Black;

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region ICollection<Cell> Members

        public void Add(Cell item)
        {
            cells.Add(item);
        }

        public void Clear()
        {
            cells.Clear();
        }

        public bool Contains(Cell item)
        {
            return cells.Contains(item);
        }

        public void CopyTo(Cell[] array, int arrayIndex)
        {
            cells.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return cells.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Cell item)
        {
            return cells.Remove(item);
        }

        #endregion

        #region IEnumerable<Cell> Members

        public IEnumerator<Cell> GetEnumerator()
        {
            return cells.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return cells.GetEnumerator();
        }

        #endregion

        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
    }
}
