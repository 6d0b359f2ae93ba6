// Stand-in for DevExpress XtraGrid, second half of GridView: our own code, written from the
// program's calls. Layout (column widths, row heights, scroll bars), painting of only the visible
// rows, and mouse and keyboard input.
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView
    {
        private const int MinColumnWidth = 10;
        [ThreadStatic] private static Graphics? _measure;
        private readonly Dictionary<object, int> _heights = new(RefEq.Instance);
        private readonly List<(int Row, int Y, int H)> _shown = new();
        private List<GridColumn> _cols = new();
        private int[] _widths = Array.Empty<int>();
        private Rectangle _dataRect;
        private int _top, _hOffset, _resizeIndex = -1, _resizeStartX, _resizeStartWidth;
        private bool _syncing;

        /// <summary>Recomputes fonts, widths and heights and repaints.</summary>
        public void LayoutChanged()
        {
            _heights.Clear();
            UpdateLayout();
            if (_editColumn != null && _text is { Visible: true }) _text.Font = Appearance.Row.Font;
            _grid?.Invalidate();
        }

        /// <summary>Sizes each visible column to its caption and the text of (up to 500 of) the rows.</summary>
        public void BestFitColumns()
        {
            var g = MeasureGraphics;
            foreach (var column in VisibleColumns)
            {
                int width = (int)g.MeasureString(column.HeaderText, AppearanceObject.DefaultFont).Width + 20;
                if (column.IsCheck) width = Math.Max(width, 30);
                else if (_rows.Count == 0) width = Math.Max(width, column.Width);  // nothing to fit yet: only grow
                else
                    for (int i = 0; i < Math.Min(_rows.Count, 500); i++)
                        width = Math.Max(width, (int)g.MeasureString(Cap(GetDisplayText(_rows[i], column), 400), Appearance.Row.Font).Width + 10);
                column.Width = column.MaxWidth > 0 ? Math.Min(width, column.MaxWidth) : width;
            }
        }

        private static Graphics MeasureGraphics => _measure ??= Graphics.FromImage(new Bitmap(1, 1));
        private int GroupPanelHeight => OptionsView.ShowGroupPanel ? AppearanceObject.DefaultFont.Height + 18 : 0;
        private int HeaderHeight => AppearanceObject.DefaultFont.Height + 10;
        private int RowsTop => GroupPanelHeight + HeaderHeight;
        private int IndicatorWidth => OptionsView.ShowIndicator ? 20 : 0;
        private int UniformHeight => _rowHeight > 0 ? _rowHeight : Appearance.Row.Font.Height + 8;

        private int HeightOf(int row)
        {
            if (!OptionsView.RowAutoHeight) return UniformHeight;
            var obj = _rows[row];
            if (_heights.TryGetValue(obj, out int h)) return h;
            h = UniformHeight;
            using var format = new StringFormat();
            for (int i = 0; i < _cols.Count && i < _widths.Length; i++)
                if (!_cols[i].IsCheck)
                {
                    var size = MeasureGraphics.MeasureString(Cap(GetDisplayText(obj, _cols[i]), 20000), Appearance.Row.Font, Math.Max(1, _widths[i] - 6), format);
                    h = Math.Max(h, (int)Math.Ceiling(size.Height) + 6);
                }
            return _heights[obj] = h;
        }

        private static string Cap(string text, int length) => text.Length > length ? text.Substring(0, length) : text;

        /// <summary>The first top row at which the last row is still fully shown.</summary>
        private int MaxTop(int available)
        {
            if (!OptionsView.RowAutoHeight) return Math.Max(0, _rows.Count - Math.Max(1, available / UniformHeight));
            int sum = 0, r = _rows.Count - 1;
            for (; r >= 0; r--) if ((sum += HeightOf(r)) > available) break;
            return Math.Max(0, Math.Min(_rows.Count - 1, r + 1));
        }

        private int FullRowsFrom(int top, int available)
        {
            int n = 0, sum = 0;
            for (int r = top; r < _rows.Count && (sum += HeightOf(r)) <= available; r++) n++;
            return Math.Max(1, n);
        }

        private void MakeVisible(int row)
        {
            if (row < _top) { _top = row; return; }
            int available = _dataRect.Height - RowsTop, sum = 0, r = row;
            for (; r >= _top; r--) if ((sum += HeightOf(r)) > available) break;
            if (r >= _top) _top = Math.Min(row, r + 1);
        }

        private void MakeColumnVisible(GridColumn column)
        {
            int i = _cols.IndexOf(column);
            if (i < 0) return;
            int x = _widths.Take(i).Sum(), width = _dataRect.Width - IndicatorWidth;
            if (x < _hOffset) _hOffset = x;
            else if (x + _widths[i] > _hOffset + width) _hOffset = Math.Max(0, x + _widths[i] - width);
            UpdateLayout();
        }

        /// <summary>Computes column widths, the scroll bars and the data area from the control's size.</summary>
        internal void UpdateLayout()
        {
            if (_grid == null) return;
            var size = _grid.ClientSize;
            int vw = SystemInformation.VerticalScrollBarWidth, hh = SystemInformation.HorizontalScrollBarHeight;
            _cols = VisibleColumns.ToList();
            int availableH = size.Height - RowsTop;
            _dataRect = new Rectangle(0, 0, size.Width, size.Height);
            var oldWidths = _widths;
            CalcWidths(size.Width - IndicatorWidth - vw);  // provisional widths, for measuring wrapped rows
            bool needV = _rows.Count > 0 && MaxTop(availableH) > 0;
            if (!needV) CalcWidths(size.Width - IndicatorWidth);
            if (!oldWidths.SequenceEqual(_widths)) _heights.Clear();
            int total = _widths.Sum(), availableW = size.Width - IndicatorWidth - (needV ? vw : 0);
            bool needH = total > availableW && availableW > 0 && availableH > hh;
            if (needH)
            {
                availableH -= hh;
                if (!needV && _rows.Count > 0 && MaxTop(availableH) > 0) { needV = true; availableW -= vw; }
            }
            _dataRect = new Rectangle(0, 0, size.Width - (needV ? vw : 0), size.Height - (needH ? hh : 0));
            int maxTop = _rows.Count == 0 ? 0 : MaxTop(availableH);
            _top = Math.Max(0, Math.Min(_top, maxTop));
            _hOffset = Math.Max(0, Math.Min(_hOffset, total - availableW));
            _syncing = true;
            try
            {
                var v = _grid.VBar;
                v.Visible = needV;
                if (needV)
                {
                    v.SetBounds(_dataRect.Right, RowsTop, vw, Math.Max(0, _dataRect.Height - RowsTop));
                    v.LargeChange = FullRowsFrom(_top, availableH);
                    v.Maximum = Math.Max(0, maxTop + v.LargeChange - 1);
                    v.Value = Math.Min(_top, v.Maximum);
                }
                var h = _grid.HBar;
                h.Visible = needH;
                if (needH)
                {
                    h.SetBounds(IndicatorWidth, _dataRect.Bottom, _dataRect.Width - IndicatorWidth, hh);
                    h.LargeChange = Math.Max(1, availableW);
                    h.Maximum = Math.Max(0, total - 1);
                    h.Value = Math.Min(_hOffset, h.Maximum);
                }
            }
            finally { _syncing = false; }
        }

        /// <summary>Widths from Width/MaxWidth; with ColumnAutoWidth scaled to fill the available width.</summary>
        private void CalcWidths(int available)
        {
            _widths = _cols.Select(c => Math.Max(MinColumnWidth, c.MaxWidth > 0 ? Math.Min(c.Width, c.MaxWidth) : c.Width)).ToArray();
            if (!OptionsView.ColumnAutoWidth || _cols.Count == 0 || available <= 0) return;
            var capped = new bool[_cols.Count];
            for (bool again = true; again;)
            {
                again = false;
                int free = available - Enumerable.Range(0, _cols.Count).Where(i => capped[i]).Sum(i => _widths[i]);
                var flexible = Enumerable.Range(0, _cols.Count).Where(i => !capped[i]).ToList();
                double natural = flexible.Sum(i => (double)Math.Max(MinColumnWidth, _cols[i].Width));
                if (flexible.Count == 0) return;
                int used = 0;
                foreach (int i in flexible)
                {
                    int w = Math.Max(MinColumnWidth, (int)(Math.Max(MinColumnWidth, _cols[i].Width) * free / natural));
                    if (i == flexible[flexible.Count - 1]) w = Math.Max(MinColumnWidth, free - used);
                    if (_cols[i].MaxWidth > 0 && w > _cols[i].MaxWidth) { _widths[i] = _cols[i].MaxWidth; capped[i] = again = true; break; }
                    _widths[i] = w;
                    used += w;
                }
            }
        }

        private void LayoutRows()
        {
            _shown.Clear();
            int y = RowsTop;
            for (int r = _top; r < _rows.Count && y < _dataRect.Bottom; r++)
            {
                int h = HeightOf(r);
                _shown.Add((r, y, h));
                y += h;
            }
        }

        private Rectangle CellBounds(int row, GridColumn column)
        {
            LayoutRows();
            int i = _cols.IndexOf(column);
            foreach (var s in _shown)
                if (s.Row == row && i >= 0)
                    return new Rectangle(IndicatorWidth - _hOffset + _widths.Take(i).Sum(), s.Y, _widths[i], s.H);
            return Rectangle.Empty;
        }

        private Rectangle EditorBounds(Control editor)
        {
            var cell = _editColumn == null ? Rectangle.Empty : CellBounds(_focused, _editColumn);
            if (editor is CheckBox) return new Rectangle(cell.X + (cell.Width - 16) / 2, cell.Y + (cell.Height - 16) / 2, 16, 16);
            editor.Font = Appearance.Row.Font;
            int h = Math.Min(Math.Max(editor.PreferredSize.Height, cell.Height - 2), cell.Height);
            return new Rectangle(cell.X + 1, cell.Y + (cell.Height - h) / 2, Math.Max(10, cell.Width - 2), h);
        }

        // ---- Painting ----

        internal void Paint(Graphics g)
        {
            if (_grid == null) return;
            var size = _grid.ClientSize;
            Color back = SkinColors.Back, fore = SkinColors.Fore, line = SkinColors.Blend(back, fore, 0.15), muted = SkinColors.Blend(back, fore, 0.55);
            g.Clear(back);
            using var lineBrush = new SolidBrush(line);
            using var linePen = new Pen(line);
            using var foreBrush = new SolidBrush(fore);
            using var mutedBrush = new SolidBrush(muted);
            using var format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            var headerFont = AppearanceObject.DefaultFont;

            if (GroupPanelHeight > 0)
            {
                using var panel = new SolidBrush(SkinColors.Panel);
                g.FillRectangle(panel, 0, 0, size.Width, GroupPanelHeight);
                // The panel is only painted: nothing in this stub lets a header be dragged onto
                // it, so rows are never grouped, unlike DevExpress XtraGrid, where dropping a
                // column header on the group panel groups the rows by that column.
                g.DrawString("Drag a column header here to group by that column", headerFont, mutedBrush,
                    new RectangleF(8, 0, size.Width - 16, GroupPanelHeight), format);
            }

            using (var header = new SolidBrush(SkinColors.Header))
                g.FillRectangle(header, 0, GroupPanelHeight, _dataRect.Width, HeaderHeight);
            g.SetClip(new Rectangle(IndicatorWidth, 0, Math.Max(0, _dataRect.Width - IndicatorWidth), size.Height));
            int x = IndicatorWidth - _hOffset;
            for (int i = 0; i < _cols.Count; x += _widths[i], i++)
            {
                var column = _cols[i];
                var cell = new Rectangle(x, GroupPanelHeight, _widths[i], HeaderHeight);
                if (cell.Right < IndicatorWidth || cell.Left > _dataRect.Right) continue;
                bool sorted = column.SortOrder != Data.ColumnSortOrder.None;
                g.DrawString(column.HeaderText, headerFont, foreBrush, new RectangleF(x + 4, cell.Y, cell.Width - (sorted ? 20 : 8), cell.Height), format);
                if (sorted)
                {
                    int cx = cell.Right - 11, cy = cell.Y + cell.Height / 2;
                    g.FillPolygon(mutedBrush, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) });
                }
                g.DrawLine(linePen, cell.Right - 1, cell.Y + 3, cell.Right - 1, cell.Bottom - 4);
            }
            g.ResetClip();
            g.DrawLine(linePen, 0, RowsTop - 1, _dataRect.Width, RowsTop - 1);

            LayoutRows();
            foreach (var s in _shown) PaintRow(g, s.Row, s.Y, s.H, format, linePen);
            if (_grid.VBar.Visible && _grid.HBar.Visible)
                using (var panel = new SolidBrush(SkinColors.Panel))
                    g.FillRectangle(panel, _dataRect.Right, _dataRect.Bottom, size.Width - _dataRect.Right, size.Height - _dataRect.Bottom);
        }

        private void PaintRow(Graphics g, int row, int y, int height, StringFormat noWrap, Pen linePen)
        {
            var obj = _rows[row];
            bool focused = row == _focused, selected = focused || IsSelected(row);
            var source = focused ? Appearance.FocusedRow : selected ? Appearance.SelectedRow : Appearance.Row;
            var rowAppearance = new AppearanceObject
            {
                Font = source.HasFont ? source.Font : Appearance.Row.Font,
                BackColor = !selected ? Appearance.Row.BackColor : source.BackColor.IsEmpty ? SkinColors.Selection : source.BackColor,
                ForeColor = !selected ? Appearance.Row.ForeColor : source.ForeColor.IsEmpty ? Color.White : source.ForeColor,
            };
            RowStyle?.Invoke(this, new RowStyleEventArgs(row, rowAppearance));

            var area = new Rectangle(IndicatorWidth, y, Math.Max(0, _dataRect.Width - IndicatorWidth), Math.Min(height, _dataRect.Bottom - y));
            using var wrap = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            int x = IndicatorWidth - _hOffset;
            for (int i = 0; i < _cols.Count; x += _widths[i], i++)
            {
                var column = _cols[i];
                var cell = new Rectangle(x, y, _widths[i], height);
                if (cell.Right <= IndicatorWidth || cell.Left >= _dataRect.Right) continue;
                var a = new AppearanceObject { Font = rowAppearance.Font, BackColor = rowAppearance.BackColor, ForeColor = rowAppearance.ForeColor };
                a.TextOptions.HAlignment = rowAppearance.TextOptions.HAlignment;
                RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(row, column, a));
                g.SetClip(Rectangle.Intersect(cell, area));
                if (!a.BackColor.IsEmpty) using (var b = new SolidBrush(a.BackColor)) g.FillRectangle(b, cell);
                var foreColor = a.ForeColor.IsEmpty ? SkinColors.Fore : a.ForeColor;
                bool editing = ReferenceEquals(_editRow, obj) && _editColumn == column;
                if (column.IsCheck && !editing) PaintCheck(g, cell, GetValue(obj, column) is true, foreColor);
                else if (!editing)
                {
                    var value = GetValue(obj, column);
                    var format = OptionsView.RowAutoHeight ? wrap : noWrap;
                    format.Alignment = a.TextOptions.HAlignment == HorzAlignment.Center ? StringAlignment.Center
                        : value is int or long or short or decimal or double or float ? StringAlignment.Far : StringAlignment.Near;
                    var text = column.DisplayFormat.Format(value);
                    text = Cap(text, OptionsView.RowAutoHeight ? 20000 : cell.Width / 2 + 4);
                    using var brush = new SolidBrush(foreColor);
                    g.DrawString(text, a.Font, brush, new RectangleF(cell.X + 3, cell.Y, cell.Width - 6, cell.Height), format);
                }
                if (focused && OptionsSelection.EnableAppearanceFocusedCell && column == FocusedColumn)
                    ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(cell, -1, -1), foreColor, Color.Empty);
                g.DrawLine(linePen, cell.Right - 1, cell.Y, cell.Right - 1, cell.Bottom - 1);
            }
            g.ResetClip();
            g.DrawLine(linePen, IndicatorWidth, y + height - 1, _dataRect.Width, y + height - 1);
            if (focused)
                using (var pen = new Pen(SkinColors.Blend(SkinColors.Selection, Color.White, 0.35)))
                    g.DrawRectangle(pen, IndicatorWidth, y, area.Width - 1, height - 1);
            if (IndicatorWidth > 0)
            {
                using var indicator = new SolidBrush(SkinColors.Header);
                g.FillRectangle(indicator, 0, y, IndicatorWidth, height);
                if (focused)
                    using (var mark = new SolidBrush(SkinColors.Fore))
                        g.FillPolygon(mark, new[] { new Point(7, y + height / 2 - 4), new Point(7, y + height / 2 + 4), new Point(12, y + height / 2) });
            }
        }

        private static void PaintCheck(Graphics g, Rectangle cell, bool value, Color color)
        {
            var box = new Rectangle(cell.X + (cell.Width - 13) / 2, cell.Y + (cell.Height - 13) / 2, 12, 12);
            using var pen = new Pen(color, 1);
            g.DrawRectangle(pen, box);
            if (!value) return;
            using var tick = new Pen(color, 2);
            g.DrawLines(tick, new[] { new Point(box.X + 2, box.Y + 6), new Point(box.X + 5, box.Y + 9), new Point(box.X + 10, box.Y + 3) });
        }

        // ---- Input ----

        internal void OnResized()
        {
            CloseEditor();
            _heights.Clear();
            UpdateLayout();
            _grid?.Invalidate();
        }

        internal void OnScrolled()
        {
            if (_syncing || _grid == null) return;
            CloseEditor();
            _top = _grid.VBar.Visible ? _grid.VBar.Value : 0;
            _hOffset = _grid.HBar.Visible ? _grid.HBar.Value : 0;
            _grid.Invalidate();
        }

        internal void OnWheel(int delta)
        {
            CloseEditor();
            _top -= delta / 120 * 3;
            UpdateLayout();
            _grid?.Invalidate();
        }

        private (int Row, GridColumn? Column) HitTest(Point p)
        {
            if (p.Y < RowsTop || !_dataRect.Contains(p)) return (-1, null);
            LayoutRows();
            foreach (var s in _shown)
                if (p.Y >= s.Y && p.Y < s.Y + s.H)
                {
                    int x = IndicatorWidth - _hOffset;
                    for (int i = 0; i < _cols.Count; x += _widths[i], i++)
                        if (p.X >= x && p.X < x + _widths[i] && p.X >= IndicatorWidth) return (s.Row, _cols[i]);
                    return (s.Row, null);
                }
            return (-1, null);
        }

        private int HeaderBorderAt(Point p)
        {
            if (p.Y < GroupPanelHeight || p.Y >= RowsTop) return -1;
            int x = IndicatorWidth - _hOffset;
            for (int i = 0; i < _cols.Count; i++)
                if (Math.Abs(p.X - (x += _widths[i])) <= 3 && _cols[i].OptionsColumn.AllowSize) return i;
            return -1;
        }

        internal void OnMouseDown(MouseEventArgs e)
        {
            CloseEditor();
            if (e.Button == MouseButtons.Left && (_resizeIndex = HeaderBorderAt(e.Location)) >= 0)
            {
                _resizeStartX = e.X;
                _resizeStartWidth = _cols[_resizeIndex].Width;
                return;
            }
            // HitTest gives no hit above RowsTop, so a click on a column header here only starts a
            // width resize at a border and never changes sorting, unlike XtraGrid, where a header
            // click sorts by that column by default.
            var (row, column) = HitTest(e.Location);
            if (row < 0 || (e.Button == MouseButtons.Right && IsSelected(row))) return;
            if (column != null) FocusedColumn = column;
            var keys = Control.ModifierKeys;
            FocusRow(row, (keys & Keys.Shift) != 0, (keys & Keys.Control) != 0 && (keys & Keys.Shift) == 0);
            if (e.Button == MouseButtons.Left && column is { IsCheck: true } && keys == Keys.None && row < _rows.Count && CanEdit(_rows[row], column))
                Commit(_rows[row], column, GetValue(_rows[row], column) is not true);
        }

        internal void OnMouseMove(MouseEventArgs e)
        {
            if (_grid == null) return;
            if (_resizeIndex >= 0 && _resizeIndex < _cols.Count && e.Button == MouseButtons.Left)
            {
                double scale = _widths[_resizeIndex] / (double)Math.Max(1, _cols[_resizeIndex].Width);
                _cols[_resizeIndex].Width = Math.Max(MinColumnWidth, _resizeStartWidth + (int)((e.X - _resizeStartX) / Math.Max(0.1, scale)));
            }
            else _grid.Cursor = HeaderBorderAt(e.Location) >= 0 ? Cursors.VSplit : Cursors.Default;
        }

        internal void OnMouseUp() => _resizeIndex = -1;

        internal void OnDoubleClick(MouseEventArgs e)
        {
            var (row, column) = HitTest(e.Location);
            if (row >= 0 && row == _focused && column is { IsCheck: false }) ShowEditor();
        }

        internal void OnKeyDown(KeyEventArgs e)
        {
            int page = Math.Max(1, FullRowsFrom(_top, _dataRect.Height - RowsTop) - 1);
            int target = e.KeyCode switch
            {
                Keys.Up => _focused - 1,
                Keys.Down => _focused + 1,
                Keys.PageUp => _focused - page,
                Keys.PageDown => _focused + page,
                Keys.Home when e.Control => 0,
                Keys.End when e.Control => _rows.Count - 1,
                _ => InvalidRow,
            };
            if (target != InvalidRow && _rows.Count > 0)
                FocusRow(Math.Max(0, Math.Min(_rows.Count - 1, target)), e.Shift, false);
            else if (e.KeyCode is Keys.Left or Keys.Right or Keys.Home or Keys.End && _cols.Count > 0)
            {
                int i = e.KeyCode switch
                {
                    Keys.Home => 0,
                    Keys.End => _cols.Count - 1,
                    _ => Math.Max(0, Math.Min(_cols.Count - 1, _cols.IndexOf(FocusedColumn) + (e.KeyCode == Keys.Left ? -1 : 1))),
                };
                FocusedColumn = _cols[i];
            }
            else if (e.KeyCode is Keys.Enter or Keys.F2) ShowEditor();
            else if (e.KeyCode == Keys.Space && FocusedColumn is { IsCheck: true } c && GetFocusedRow() is { } row && CanEdit(row, c))
                Commit(row, c, GetValue(row, c) is not true);
            else if (e.Control && e.KeyCode == Keys.C) CopySelection();
            else if (e.Control && e.KeyCode == Keys.A && OptionsSelection.MultiSelect)
            {
                _selected.UnionWith(_rows);
                _grid?.Invalidate();
            }
            else return;
            e.Handled = true;
        }

        internal void OnKeyPress(KeyPressEventArgs e)
        {
            var column = FocusedColumn;
            if (char.IsControl(e.KeyChar) || column == null || column.IsCheck) return;
            ShowEditor();
            if (_editColumn == null || _text is not { Visible: true }) return;
            _text.Text = e.KeyChar.ToString();
            _text.SelectionStart = 1;
            e.Handled = true;
        }

        /// <summary>Copies the selected rows' visible texts, tab-separated, a header line first unless CopyColumnHeaders is False.</summary>
        private void CopySelection()
        {
            var lines = new List<string>();
            if (OptionsClipboard.CopyColumnHeaders != DefaultBoolean.False) lines.Add(string.Join("\t", _cols.Select(c => c.HeaderText)));
            for (int r = 0; r < _rows.Count; r++)
                if (IsSelected(r)) lines.Add(string.Join("\t", _cols.Select(c => GetDisplayText(_rows[r], c))));
            try { Clipboard.SetText(string.Join(Environment.NewLine, lines)); }
            catch (Exception ex) when (ex is System.Runtime.InteropServices.ExternalException or ThreadStateException) { }
        }
    }
}
