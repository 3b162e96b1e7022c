// Stand-in for the ReoGrid spreadsheet library: only the members this program calls.
// The worksheet keeps its cells, sizes, styles, borders and selection; ReoGridControl draws them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid
{
    public class Worksheet
    {
        internal class Cell
        {
            public object Data;
            public ImageCell Body;
            public WorksheetRangeStyle Style;
        }

        private readonly Dictionary<(int, int), Cell> cells = new Dictionary<(int, int), Cell>();
        private RangePosition selection = new RangePosition(0, 0, 1, 1);

        // Key (row, col, true) is the top edge of cell (row, col), (row, col, false) its left edge;
        // row == RowCount and col == ColumnCount name the last edges.
        internal readonly Dictionary<(int, int, bool), RangeBorderStyle> Borders = new Dictionary<(int, int, bool), RangeBorderStyle>();
        internal readonly List<ushort> RowHeights = new List<ushort>();
        internal readonly List<ushort> ColumnWidths = new List<ushort>();
        internal event Action Changed;

        public event EventHandler<RangeEventArgs> SelectionRangeChanged;

        internal Worksheet()
        {
            // A new sheet has 2 rows and 2 columns in this stub, unlike ReoGrid, whose new
            // worksheets start with many more.
            Resize(2, 2);
        }

        public int RowCount
        {
            get { return RowHeights.Count; }
        }

        public int ColumnCount
        {
            get { return ColumnWidths.Count; }
        }

        public RangePosition SelectionRange
        {
            get { return selection; }
            set
            {
                selection = value;
                Changed?.Invoke();
                SelectionRangeChanged?.Invoke(this, new RangeEventArgs(value));
            }
        }

        /// <summary>Sets the body (an image) of a cell, or else its data.</summary>
        public object this[int row, int col]
        {
            set
            {
                if (value is ImageCell body)
                {
                    At(row, col).Body = body;
                }
                else
                {
                    At(row, col).Data = value;
                }
                Changed?.Invoke();
            }
        }

        // The plain view has no headers and keeps the sizes it is given.
        public void SetSettings(WorksheetSettings settings, bool value)
        {
        }

        public void AutoFitRowHeight(int row, bool byAction)
        {
        }

        public void AutoFitColumnWidth(int col, bool byAction)
        {
        }

        public void SetRows(int rows)
        {
            Resize(rows, ColumnCount);
        }

        public void SetCols(int cols)
        {
            Resize(RowCount, cols);
        }

        /// <summary>Sets the size; new rows and columns get a default size, cells and borders outside are dropped.</summary>
        public void Resize(int rows, int cols)
        {
            Fit(RowHeights, rows, 20);
            Fit(ColumnWidths, cols, 70);
            foreach (var key in cells.Keys.Where(k => k.Item1 >= rows || k.Item2 >= cols).ToList())
            {
                cells.Remove(key);
            }
            foreach (var key in Borders.Keys.Where(k => k.Item1 > rows || k.Item2 > cols || (k.Item3 ? k.Item2 == cols : k.Item1 == rows)).ToList())
            {
                Borders.Remove(key);
            }
            Changed?.Invoke();
        }

        public void SetRowsHeight(int row, int count, ushort height)
        {
            for (int i = row; i < row + count; i++)
            {
                RowHeights[i] = height;
            }
            Changed?.Invoke();
        }

        public void SetColumnsWidth(int col, int count, ushort width)
        {
            for (int i = col; i < col + count; i++)
            {
                ColumnWidths[i] = width;
            }
            Changed?.Invoke();
        }

        public object GetCellData(int row, int col)
        {
            Cell cell;
            return cells.TryGetValue((row, col), out cell) ? cell.Data : null;
        }

        public void SetCellData(int row, int col, object data)
        {
            this[row, col] = data;
        }

        /// <summary>Gives every cell of the range the whole style.</summary>
        public void SetRangeStyles(RangePosition range, WorksheetRangeStyle style)
        {
            // Flag is not read here, so every cell takes all of the style's values, while ReoGrid
            // applies only the parts that Flag names.
            for (int r = range.Row; r <= range.EndRow; r++)
            {
                for (int c = range.Col; c <= range.EndCol; c++)
                {
                    At(r, c).Style = style;
                }
            }
            Changed?.Invoke();
        }

        public void SetRangeBorders(RangePosition range, BorderPositions positions, RangeBorderStyle style)
        {
            for (int r = range.Row; r <= range.EndRow + 1; r++)
            {
                for (int c = range.Col; c <= range.EndCol + 1; c++)
                {
                    bool outerRow = r == range.Row || r == range.EndRow + 1;
                    bool outerCol = c == range.Col || c == range.EndCol + 1;
                    if (c <= range.EndCol && (positions & (outerRow ? BorderPositions.Outside : BorderPositions.Inside)) != 0)
                    {
                        Borders[(r, c, true)] = style;
                    }
                    if (r <= range.EndRow && (positions & (outerCol ? BorderPositions.Outside : BorderPositions.Inside)) != 0)
                    {
                        Borders[(r, c, false)] = style;
                    }
                }
            }
            Changed?.Invoke();
        }

        internal Cell Find(int row, int col)
        {
            Cell cell;
            return cells.TryGetValue((row, col), out cell) ? cell : null;
        }

        private Cell At(int row, int col)
        {
            Cell cell = Find(row, col);
            if (cell == null)
            {
                cell = cells[(row, col)] = new Cell();
            }
            return cell;
        }

        private static void Fit(List<ushort> sizes, int count, ushort size)
        {
            if (sizes.Count > count)
            {
                sizes.RemoveRange(count, sizes.Count - count);
            }
            while (sizes.Count < count)
            {
                sizes.Add(size);
            }
        }
    }

    public struct RangePosition
    {
        public RangePosition(int row, int col, int rows, int cols)
        {
            Row = row;
            Col = col;
            Rows = rows;
            Cols = cols;
        }

        public int Row { get; }
        public int Col { get; }
        public int Rows { get; }
        public int Cols { get; }

        public int EndRow
        {
            get { return Row + Rows - 1; }
        }

        public int EndCol
        {
            get { return Col + Cols - 1; }
        }
    }

    [Flags]
    public enum BorderPositions
    {
        Outside = 1,
        Inside = 2
    }

    public enum BorderLineStyle
    {
        Solid,
        Dotted
    }

    public class RangeBorderStyle
    {
        public SolidColor Color { get; set; }
        public BorderLineStyle Style { get; set; }
    }

    public enum PlainStyleFlag
    {
        All
    }

    public enum ReoGridHorAlign
    {
        Left
    }

    public enum ReoGridVerAlign
    {
        Top
    }

    /// <summary>Text look of cells; the view puts the text at the cell's top left.</summary>
    public class WorksheetRangeStyle
    {
        public PlainStyleFlag Flag { get; set; }
        public ReoGridHorAlign HAlign { get; set; }
        public ReoGridVerAlign VAlign { get; set; }
        public SolidColor TextColor { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
    }

    public enum WorkbookSettings
    {
        View_ShowScrolls
    }

    public enum WorksheetSettings
    {
        View_ShowHeaders
    }
}

namespace unvell.ReoGrid.Events
{
    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(RangePosition range)
        {
            Range = range;
        }

        public RangePosition Range { get; }
    }
}

namespace unvell.ReoGrid.Actions
{
    public class SetRangeBorderAction
    {
        private readonly RangePosition range;
        private readonly BorderPositions positions;
        private readonly RangeBorderStyle style;

        public SetRangeBorderAction(RangePosition range, BorderPositions positions, RangeBorderStyle style)
        {
            this.range = range;
            this.positions = positions;
            this.style = style;
        }

        internal void Do(Worksheet sheet)
        {
            sheet.SetRangeBorders(range, positions, style);
        }
    }
}

namespace unvell.ReoGrid.CellTypes
{
    /// <summary>A cell body that fills the cell with an image, under the cell's text.</summary>
    public class ImageCell
    {
        public ImageCell(ImageSource image)
        {
            Image = image;
        }

        public ImageSource Image { get; }
    }
}

namespace unvell.ReoGrid.Graphics
{
    public struct SolidColor
    {
        public static readonly SolidColor Black = Colors.Black;
        public static readonly SolidColor Silver = Colors.Silver;

        public SolidColor(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public static implicit operator SolidColor(Color color)
        {
            return new SolidColor(color);
        }
    }
}
