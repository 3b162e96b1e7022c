// Stand-in for the ReoGrid spreadsheet library: only the members this program calls.
// A plain view of one worksheet: cells with their image and text, borders, and the selection;
// a mouse drag selects a range when the button is let go.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using unvell.ReoGrid.Actions;

namespace unvell.ReoGrid
{
    public class ReoGridControl : Control
    {
        private RangePosition? drag;
        private int anchorRow;
        private int anchorCol;

        public ReoGridControl()
        {
            CurrentWorksheet = new Worksheet();
            CurrentWorksheet.Changed += InvalidateVisual;
        }

        public Worksheet CurrentWorksheet { get; }

        // The plain view never edits cells.
        public bool Readonly { get; set; }

        // The plain view has no scroll bars.
        public void SetSettings(WorkbookSettings settings, bool value)
        {
        }

        /// <summary>
        /// Only applies the action to the sheet; ReoGrid's DoAction also records it so it can be
        /// undone, which this stub does not do.
        /// </summary>
        public void DoAction(Worksheet sheet, SetRangeBorderAction action)
        {
            action.Do(sheet);
        }

        protected override void OnRender(DrawingContext dc)
        {
            Worksheet sheet = CurrentWorksheet;
            double[] xs = Edges(sheet.ColumnWidths);
            double[] ys = Edges(sheet.RowHeights);
            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            dc.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            for (int r = 0; r < sheet.RowCount; r++)
            {
                for (int c = 0; c < sheet.ColumnCount; c++)
                {
                    Rect rect = new Rect(xs[c], ys[r], xs[c + 1] - xs[c], ys[r + 1] - ys[r]);
                    dc.DrawRectangle(null, new Pen(Brushes.Gainsboro, 1), rect);
                    Worksheet.Cell cell = sheet.Find(r, c);
                    if (cell == null)
                    {
                        continue;
                    }
                    dc.PushClip(new RectangleGeometry(rect));
                    if (cell.Body != null)
                    {
                        dc.DrawImage(cell.Body.Image, rect);
                    }
                    if (cell.Data != null)
                    {
                        WorksheetRangeStyle style = cell.Style;
                        var text = new FormattedText(cell.Data.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                            style == null ? new Typeface(FontFamily, FontStyle, FontWeight, FontStretch) : new Typeface(style.FontName),
                            style == null ? FontSize : style.FontSize,
                            style == null ? Brushes.Black : new SolidColorBrush(style.TextColor.Color), dpi);
                        dc.DrawText(text, new Point(rect.X + 2, rect.Y + 1));
                    }
                    dc.Pop();
                }
            }
            foreach (var border in sheet.Borders)
            {
                int r = border.Key.Item1;
                int c = border.Key.Item2;
                var pen = new Pen(new SolidColorBrush(border.Value.Color.Color), 1);
                if (border.Value.Style == BorderLineStyle.Dotted)
                {
                    pen.DashStyle = DashStyles.Dot;
                }
                dc.DrawLine(pen, new Point(xs[c], ys[r]), border.Key.Item3 ? new Point(xs[c + 1], ys[r]) : new Point(xs[c], ys[r + 1]));
            }
            RangePosition sel = drag ?? sheet.SelectionRange;
            if (sheet.RowCount > 0 && sheet.ColumnCount > 0)
            {
                Point from = new Point(xs[Math.Min(sel.Col, sheet.ColumnCount)], ys[Math.Min(sel.Row, sheet.RowCount)]);
                Point to = new Point(xs[Math.Min(sel.EndCol + 1, sheet.ColumnCount)], ys[Math.Min(sel.EndRow + 1, sheet.RowCount)]);
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(40, 0, 120, 215)), new Pen(Brushes.RoyalBlue, 2), new Rect(from, to));
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CurrentWorksheet.RowCount == 0 || CurrentWorksheet.ColumnCount == 0)
            {
                return;
            }
            Point p = e.GetPosition(this);
            anchorRow = Find(CurrentWorksheet.RowHeights, p.Y);
            anchorCol = Find(CurrentWorksheet.ColumnWidths, p.X);
            drag = new RangePosition(anchorRow, anchorCol, 1, 1);
            CaptureMouse();
            InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drag == null)
            {
                return;
            }
            Point p = e.GetPosition(this);
            int r = Find(CurrentWorksheet.RowHeights, p.Y);
            int c = Find(CurrentWorksheet.ColumnWidths, p.X);
            drag = new RangePosition(Math.Min(r, anchorRow), Math.Min(c, anchorCol), Math.Abs(r - anchorRow) + 1, Math.Abs(c - anchorCol) + 1);
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (drag == null)
            {
                return;
            }
            RangePosition range = drag.Value;
            drag = null;
            ReleaseMouseCapture();
            CurrentWorksheet.SelectionRange = range;
        }

        private static double[] Edges(List<ushort> sizes)
        {
            var edges = new double[sizes.Count + 1];
            for (int i = 0; i < sizes.Count; i++)
            {
                edges[i + 1] = edges[i] + sizes[i];
            }
            return edges;
        }

        // The row or column under a point; points beyond the edges give the first or last one.
        private static int Find(List<ushort> sizes, double pos)
        {
            double end = 0;
            for (int i = 0; i < sizes.Count; i++)
            {
                end += sizes[i];
                if (pos < end)
                {
                    return i;
                }
            }
            return sizes.Count - 1;
        }
    }
}
