/*
 * Paints the whole table onto a Graphics in one pass. It clears the surface, decides whether
 * vertical scrolling is needed and computes a column scale. Headers are laid out and drawn, then
 * the visible rows and their cells, then sort and filter markers, grid lines, group rows, the
 * footer, the drag and resize markers, the scroll bars, the empty-table text and the border. While
 * painting it writes layout back into shared fields: header, row and cell bounds, hit regions,
 * scroll-bar rectangles, columnScale, horizontalOffset, cachedRows and the first and last column
 * indexes. Other members therefore see the geometry of the last paint. Later passes depend on
 * earlier ones: markers, grid lines and group aggregates read the HeaderBounds set in the header
 * pass, and group rows are drawn from bounds assigned in the row pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using App.Shared;
using ItemInfo = QuickTableControls.ColumnSetting;

namespace QuickTableControls
{
    [Controls2.ScreenName("QuickTable")]
    public partial class QuickTable : Control, ILocalizable, Resources.IPropertyProvider, Resources.IThemeable,
        IQuickTableHost, IColumnSource, IColumnStateProvider, CellBase, ICommandHandler<QuickTableCommand>, IChartQuantityHost
    {
        /// <summary>
        /// rowHeight is used as a divisor when deciding on vertical scrolling, so a zero row height
        /// throws here. tableColumns and columns are read in parallel by index, so both lists must
        /// be the same length as columns.Count.
        /// </summary>
        private void PaintTable(Graphics gr)
        {
            // Everything below draws over this fill, so nothing from the previous frame survives.
            gr.Clear(backgroundColor);

            // Base font for headers, cells, group aggregates and the footer wherever a column does
            // not supply its own HeaderFont or CellFont.
            Font font1 = Font;

            // Collects the rows actually laid out on screen in this paint. It is published as
            // cachedRows near the end.
            List<TableRow> list1 = new List<TableRow>();

            // The count covers all rows regardless of scroll position. It feeds the scroll
            // decision, the content height and the horizontal grid-line loop.
            int num1 = CountRowsOfKind(ColumnSearchMode.All);
            totalRowCount = num1;

            // num2 is the vertical space rows may use. When the footer row is drawn at the bottom
            // (not top-aligned and hasHeaderRow), one row height is held back for it.
            int num2 = clientHeight;
            if (isTopAligned == false && hasHeaderRow)
                num2 -= rowHeight;

            // Integer division gives the number of whole rows that fit, less one for the header.
            // Example: clientHeight 200, rowHeight 20, footer present gives num2 180, 9 slots, 8
            // after the header, so 9 rows turn the scroll bar on.
            verticalScrollVisible = totalRowCount > (num2 / rowHeight) - (showHeader ? 1 : 0);

            // num3 is the width the columns may fill. Eight pixels (a 6 px track plus 2) are
            // reserved when space must be kept for a visible vertical bar, and another 8 when the
            // bars do not overlay the content. Example: clientWidth 400 with both gives 384.
            int num3 = reserveScrollBarSpace && verticalScrollVisible ? clientWidth - 6 - 2 : clientWidth;
            if (scrollBarsOverlay == false)
                num3 -= 8;

            // num4 is the running y and num5 the running x. num5 starts at minus the horizontal
            // offset so scrolled content shifts left, and it is kept as a double so rounding
            // happens per column rather than accumulating.
            int num4 = 0;
            double num5 = -horizontalOffset;
            // rectangle1 is reused as the inset text area and rectangle2 as the full cell area.
            // Both are exactly one row tall.
            Rectangle rectangle1 = new Rectangle();
            rectangle1.Height = rowHeight;
            Rectangle rectangle2 = new Rectangle();
            rectangle2.Height = rowHeight;

            // Total content height: every row plus the header row when it is shown.
            int height1 = (num1 + (showHeader ? 1 : 0)) * rowHeight;

            // num6 is the scale applied to non-fixed column widths. It stays 1 outside interactive
            // mode, where columns keep their natural widths and the table scrolls horizontally
            // instead.
            double num6 = 1;
            totalColumnWidth = 0;

            // In interactive mode the columns are stretched to fill num3. Fixed-width columns are
            // summed separately (num7) and only the remaining stretchable width is scaled.
            if (IsInteractive)
            {
                double num7 = 0;

                for (int index1 = 0; index1 < columns.Count; ++index1)
                {
                    if (tableColumns[index1].Visible && !columns[index1].Hidden)
                    {
                        if (tableColumns[index1].IsFixedWidth)
                            num7 += columns[index1].Width;
                        else
                            totalColumnWidth += columns[index1].Width;
                    }
                }

                // The scale is (available width − fixed widths) / stretchable width, and 0 when
                // nothing is stretchable, which avoids dividing by zero. Example: num3 400, a 100
                // px fixed column and two 100 px stretchable columns give (400 − 100) / 200 = 1.5.
                if (totalColumnWidth == 0)
                    num6 = 0;
                else
                    num6 = (num3 - num7) / totalColumnWidth;
            }
            else
            {
                // Outside interactive mode totalColumnWidth includes fixed columns as well. The
                // horizontal scroll bar later compares this full width with num3.
                for (int index2 = 0; index2 < columns.Count; ++index2)
                {
                    if (tableColumns[index2].Visible && !columns[index2].Hidden)
                        totalColumnWidth += columns[index2].Width;
                }
            }

            // Published so other members can map between natural and drawn column widths.
            columnScale = num6;

            // Заголовки
            gr.FillRectangle(tableBackBrush, 0, 0, IsInteractive ? num3 : (int) totalColumnWidth, height1);

            // headerBounds covers only the column area (num3), while the header background fill
            // spans the full client width, including the area over the scroll bar.
            if (showHeader)
            {
                headerBounds.X = 0;
                headerBounds.Y = 0;
                headerBounds.Height = rowHeight;
                headerBounds.Width = num3;
                gr.FillRectangle(headerBackBrush, 0, 0, clientWidth, rowHeight);
            }
            else
                headerBounds.Width = 0;

            // Drawn width of the current column in the header pass.
            double num8 = 0;

            // These track the first and last visible columns in display order. They also gate the
            // row pass and the grid lines, and are published as indexes at the end.
            QuickTableColumn lastColumn = null;
            QuickTableColumn firstColumn = null;

            // The header pass walks columns in display order. HeaderBounds are assigned even when
            // the header is hidden, because rows, sort markers, filter buttons, grid lines, group
            // aggregates and column dragging all read their X and Width.
            for (int index3 = 0; index3 < displayOrderColumns.Count; ++index3)
            {
                QuickTableColumn column = displayOrderColumns[index3];

                if (column.Visible && !column.Hidden)
                {
                    lastColumn = column;

                    if (firstColumn == null)
                        firstColumn = column;

                    // Fixed columns keep their width and the others are multiplied by the scale
                    // computed above.
                    if (column.IsFixedWidth)
                        num8 = column.Width;
                    else
                        num8 = column.Width * num6;

                    // The position is rounded from the unrounded running x, so the accumulated
                    // rounding error never exceeds half a pixel per column.
                    column.HeaderBounds.X = (int) Math.Round(num5);
                    column.HeaderBounds.Y = num4;
                    column.HeaderBounds.Width = (int) Math.Round(num8);
                    if (showHeader)
                    {
                        column.HeaderBounds.Height = rowHeight;
                        SolidBrush solidBrush = null;

                        // A column's separator brush fills its whole header cell before the text
                        // is drawn.
                        if (column.SeparatorBrush != null)
                            solidBrush = column.SeparatorBrush;

                        if (solidBrush != null)
                            gr.FillRectangle(solidBrush, column.HeaderBounds);

                        // The text area is inset by SpacingWidth on both sides. Header text is
                        // skipped entirely when that area is 10 px wide or less.
                        rectangle1.X = (int) Math.Round(num5 + SpacingWidth);
                        rectangle1.Y = num4;
                        rectangle1.Width = (int) Math.Round(num8 - 2 * SpacingWidth);
                        if (rectangle1.Width > 10)
                        {
                            SolidBrush _headerBrush = headerForeDrawColor;
                            Font font2 = font1;

                            if (column.HeaderFont != null)
                                font2 = column.HeaderFont;

                            // The default is wrapped, centred text, or the column's own format.
                            // Text measuring wider than the area minus 20 px switches to left
                            // alignment so its start stays visible. Example: an area of 100 and
                            // text of 85 px selects leftFormat.
                            StringFormat sf = wrapCenterFormat;
                            if (column.HeaderFormat != null)
                                sf = column.HeaderFormat;

                            SizeF sizeF = gr.MeasureString(column.HeaderText, font2);
                            if (sizeF.Width > rectangle1.Width - 20.0)
                                sf = leftFormat;

                            // A header check box is centred horizontally when the header has no
                            // text, and otherwise sits at the left of the text area. It is always
                            // centred vertically. Text is drawn to its right only when there is
                            // text and the area is wider than 21 px.
                            if (column.HasHeaderCheckBox)
                            {
                                bool flag = !string.IsNullOrEmpty(column.HeaderText);
                                column.HeaderCheckBoxBounds.X = rectangle1.X + (flag ? 0 : (rectangle1.Width / 2 - 8));
                                column.HeaderCheckBoxBounds.Y = rectangle1.Y + (rectangle1.Height / 2 - 8);
                                column.HeaderCheckBoxBounds.Width = 16;
                                column.HeaderCheckBoxBounds.Height = 17;
                                DrawCheckState(gr, column.HeaderCheckBoxBounds, true, column.HeaderCheckState, false, false);
                                if (flag && rectangle1.Width > column.HeaderCheckBoxBounds.Width + 5)
                                {
                                    Rectangle r = rectangle1;
                                    r.X += column.HeaderCheckBoxBounds.Width;
                                    r.Width -= column.HeaderCheckBoxBounds.Width;
                                    GraphicsHelper.DrawText(gr, column.HeaderText, font2, _headerBrush, r,
                                        sf, 2);
                                }
                            }
                            else
                            {
                                // Cleared so the check-box hit area from an earlier layout does
                                // not linger on a column without a check box.
                                column.HeaderCheckBoxBounds = Rectangle.Empty;

                                // Makes room for the 16 px sort marker drawn later at the header's
                                // left edge on the sorted column.
                                if (sortMarkersEnabled && SortColumnIndex == column.Index)
                                {
                                    rectangle1.X += 15;
                                    rectangle1.Width -= 15;
                                }

                                // The filter button shows on hover or when the column is filtered.
                                // If text and button together do not fit, the text area loses 14
                                // px and the text is left-aligned.
                                if (filterEnabled && column.Enabled)
                                {
                                    if (column.HeaderBounds.Contains(mouseLocation) || column.IsFiltered)
                                    {
                                        if (rectangle1.Width < sizeF.Width + column.FilterButtonBounds.Width)
                                        {
                                            rectangle1.Width -= 14;
                                            sf = leftFormat;
                                        }
                                    }
                                }

                                // When the column supplies a PaintCell handler, that handler draws
                                // the header instead of the default text.
                                if (rectangle1.Width > 5)
                                {
                                    if (column.PaintCell != null)
                                    {
                                        column.PaintCell(gr, column, font2, _headerBrush, rectangle1, sf);
                                    }
                                    else
                                        GraphicsHelper.DrawText(gr, column.HeaderText, font2, _headerBrush, rectangle1,
                                            sf, 2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a header the column keeps its X and Width for layout but has
                        // zero height and no check-box hit area.
                        column.HeaderBounds.Height = 0;
                        column.HeaderCheckBoxBounds = Rectangle.Empty;
                    }

                    // A column BackBrush paints a vertical stripe from one row below the header
                    // top down to the content height. It starts 1 px right of the column edge,
                    // leaving room for a grid line.
                    if (column.BackBrush != null)
                        gr.FillRectangle(column.BackBrush, column.HeaderBounds.X + 1, column.HeaderBounds.Y + rowHeight, column.HeaderBounds.Width, height1 - rowHeight);

                    // Advances by the unrounded width, so header positions match the x positions
                    // the row pass computes.
                    num5 += num8;
                }
            }

            // Rows start under the header, or 1 px down when there is none.
            num4 = showHeader ? rowHeight : 1;
            // Index of the first row to draw. Rows before it are scrolled out of view.
            int num9 = GetCurrentRowIndex();
            // Group rows are only collected here and painted later, after the grid lines.
            // rectangle3 remembers the hovered row for its outline.
            List<GroupRow> list2 = new List<GroupRow>();
            Rectangle rectangle3 = new Rectangle();

            // Rows are laid out only when at least one column is visible.
            if (lastColumn != null)
            {
                // Toggles once for each displayed row, group rows included, to drive alternate row
                // shading.
                bool flag1 = false;
                bool flag4 = global::Charting.Localization2.IsRightToLeft();

                for (int index4 = 0; index4 < rows.Count; ++index4)
                {
                    TableRow row = rows[index4];

                    // Rows scrolled above the view, or starting where less than one pixel of row
                    // space remains, are marked not shown. The loop still visits every row so that
                    // each one gets its IsShown flag updated.
                    if (index4 < num9 || (num4 + 1) >= num2)
                    {
                        row.IsShown = false;
                        continue;
                    }

                    num5 = -horizontalOffset;
                    GroupRow groupRow = row as GroupRow;

                    // Hidden, filtered-out and item-less non-group rows, and rows under a
                    // collapsed parent, get zero width, take up no vertical space and do not
                    // toggle the alternate shading.
                    if (!row.Visible || !row.MatchesFilter || ((row.Item == null && groupRow == null) || !row.ParentExpanded))
                    {
                        row.Bounds.Width = 0;
                        row.IsShown = false;
                    }
                    else
                    {
                        // The toggle is placed after the visibility test, so shading alternates
                        // only across rows that are actually drawn.
                        flag1 = !flag1;

                        int num10 = 0;

                        // Row bounds start at x 1 and span num3 − 1 in interactive mode, or the
                        // full natural column width otherwise. num10 is always 0 here, so the row
                        // takes its full height.
                        row.Bounds = new Rectangle(1, num4 + num10, IsInteractive ? num3 - 1 : (int) totalColumnWidth, rowHeight - num10);
                        row.IsShown = true;
                        list1.Add(row);

                        // Group rows only get their bounds and vertical space in this pass. Their
                        // drawing happens in the group pass further down.
                        if (groupRow != null)
                        {
                            list2.Add(groupRow);
                            num4 += rowHeight;
                        }
                        else
                        {
                            // The check at the top of this branch guarantees that a non-group row
                            // reaching here has an Item. Selection is looked up by its ItemId.
                            bool flag2 = selectedItemIds.Contains(row.Item.ItemId);
                            bool flag3 = flag1 && alternateRows;
                            Brush solidBrush1 = null;

                            // Row background priority, first match wins: selected in a row
                            // selection mode, then a parent row in hierarchical mode, then a
                            // hovered selectable row (remembered for the outline), then the row's
                            // own brush, then alternate shading.
                            if (flag2 && (selectionMode == TableSelectionMode.Row || selectionMode.HasFlag(TableSelectionMode.ExtendedRow) ||
                                          selectionMode.HasFlag(TableSelectionMode.MultiRow)))
                                solidBrush1 = selectionBackBrush;
                            else if (isHierarchical && row.HasChildren)
                                solidBrush1 = parentRowBrush;
                            else if (row.Bounds.Contains(mouseLocation) && row.Selectable)
                            {
                                rectangle3 = row.Bounds;
                                solidBrush1 = hoverRowBrush;
                            }
                            else if (row.BackBrush != null)
                                solidBrush1 = row.BackBrush;
                            else if (flag3)
                                solidBrush1 = alternateRowBrush;

                            if (solidBrush1 != null)
                                gr.FillRectangle(solidBrush1, row.Bounds);

                            // The PaintRow handler runs after the row background and before the
                            // cells, so cells are drawn over whatever it paints.
                            if (PaintRow != null)
                                PaintRow(gr, row);

                            // Cells are drawn in display order. A visible column whose Index is
                            // beyond the row's cell count is skipped, but x still advances for it,
                            // so later cells stay under their headers.
                            for (int index5 = 0; index5 < displayOrderColumns.Count; ++index5)
                            {
                                QuickTableColumn tableColumn = displayOrderColumns[index5];

                                if (tableColumn != null && tableColumn.Visible &&
                                    !tableColumn.Hidden &&
                                    tableColumn.Index < row.Cells.Count)
                                {
                                    QuickTableCell cell = row.Cells[tableColumn.Index, true];

                                    // Fixed widths are truncated and scaled widths rounded.
                                    // Example: width 100, scale 1.25, SpacingWidth 3 gives a 125
                                    // px cell and a 119 px text area.
                                    rectangle1.X = (int) Math.Round(num5 + SpacingWidth);
                                    rectangle1.Y = num4;

                                    if (tableColumn.IsFixedWidth)
                                        rectangle1.Width = (int) tableColumn.Width - 2 * SpacingWidth;
                                    else
                                        rectangle1.Width = (int) Math.Round(tableColumn.Width * num6) - 2 * SpacingWidth;

                                    rectangle2.X = (int) Math.Round(num5);
                                    rectangle2.Y = num4;

                                    if (tableColumn.IsFixedWidth)
                                        rectangle2.Width = (int) tableColumn.Width;
                                    else
                                        rectangle2.Width = (int) Math.Round(tableColumn.Width * num6);

                                    // Stored for hit testing and for the active-cell outline drawn
                                    // near the end of the method.
                                    cell.Bounds = rectangle2;

                                    // Text brush priority: selected row, then a row needing
                                    // refresh, then the cell's, row's or column's brush, and
                                    // finally the alternate or normal text brush.
                                    SolidBrush solidBrush2 = (flag3 && alternateRows ? alternateTextBrush : textBrush);

                                    if (flag2 && (selectionMode == TableSelectionMode.Row || selectionMode.HasFlag(TableSelectionMode.ExtendedRow) ||
                                                  selectionMode.HasFlag(TableSelectionMode.MultiRow)))
                                        solidBrush2 = selectionForeBrush;
                                    else if (row.NeedsRefresh)
                                        solidBrush2 = refreshTextBrush;
                                    else if (cell.ForeBrush != null)
                                        solidBrush2 = cell.ForeBrush;
                                    else if (row.ForeBrush != null)
                                        solidBrush2 = row.ForeBrush;
                                    else if (tableColumn.ForeBrush != null)
                                        solidBrush2 = tableColumn.ForeBrush;

                                    SolidBrush solidBrush3 = null;

                                    // Cell and column backgrounds are applied only when the row is
                                    // not selected or selection is off, so the selection fill
                                    // stays visible.
                                    if (!flag2 || selectionMode == TableSelectionMode.None)
                                    {
                                        if (cell.BackBrush != null)
                                            solidBrush3 = cell.BackBrush;
                                        else if (flag3 && tableColumn.BackBrush != null)
                                        {
                                            // The column stripe on alternate rows is filled one
                                            // pixel to the right. X is restored afterwards because
                                            // rectangle2 is reused below.
                                            ++rectangle2.X;
                                            gr.FillRectangle(tableColumn.BackBrush, rectangle2);
                                            --rectangle2.X;
                                        }
                                    }

                                    if (solidBrush3 != null)
                                    {
                                        // Without vertical grid lines the fill is widened by one
                                        // pixel so neighbouring cell fills meet without a gap. The
                                        // width is restored because rectangle2 is used afterwards.
                                        if (borderStyle == CellBorderStyle2.None || borderStyle == CellBorderStyle2.HGrid)
                                            ++rectangle2.Width;

                                        gr.FillRectangle(solidBrush3, rectangle2);
                                        if (borderStyle == CellBorderStyle2.None || borderStyle == CellBorderStyle2.HGrid)
                                            --rectangle2.Width;
                                    }

                                    // Cell content is drawn only when the text area is wider than
                                    // 5 px. x still advances for narrower cells.
                                    if (rectangle1.Width > 5)
                                    {
                                        // Alignment choice: the column's FooterFormat wins, then
                                        // right alignment, else left. The same choice is made for
                                        // group aggregates and for the footer.
                                        StringFormat stringFormat = leftFormat;
                                        if (tableColumn.FooterFormat != null)
                                            stringFormat = tableColumn.FooterFormat;
                                        else if (tableColumn.Alignment == AccountSelection.ColumnAlignment.Right)
                                            stringFormat = rightFormat;

                                        stringFormat.SetTabStops(0, new[]
                                        {
                                            20f
                                        });

                                        // For right-to-left layouts a copy of the format with the
                                        // RTL flag is made for non-zero alignment. That copy, not
                                        // the shared format, is disposed after the cell is drawn.
                                        if (flag4 && tableColumn.Alignment != 0)
                                            stringFormat = new StringFormat(stringFormat)
                                            {
                                                FormatFlags =
                                                    stringFormat.FormatFlags | StringFormatFlags.DirectionRightToLeft
                                            };

                                        Font font3 = font1;
                                        if (tableColumn.CellFont != null)
                                            font3 = tableColumn.CellFont;

                                        // Only the first display column is indented: 17 px when an
                                        // expander may be drawn, 6 px otherwise. The indent
                                        // applies when scrollDirection is set and the column
                                        // stretches, or when the table is hierarchical.
                                        if (index5 == 0)
                                        {
                                            if ((scrollDirection != -1 && !tableColumn.IsFixedWidth) || isHierarchical)
                                            {
                                                if (showGroupExpanders || row.HasChildren)
                                                {
                                                    rectangle1.X += 17;
                                                    rectangle1.Width -= 17;
                                                }
                                                else
                                                {
                                                    rectangle1.X += 6;
                                                    rectangle1.Width -= 6;
                                                }

                                                // The expander box is drawn from the row's
                                                // ExpanderBounds, shrunk by one pixel because
                                                // DrawRectangle covers one pixel beyond the given
                                                // size. Inside, a horizontal bar is always drawn,
                                                // and a vertical bar is added for a collapsed row,
                                                // giving a plus.
                                                if (row.HasChildren)
                                                {
                                                    Rectangle rectangle4 = row.ExpanderBounds;
                                                    bool flag5 = rectangle4.Contains(mouseLocation);
                                                    --rectangle4.Width;
                                                    --rectangle4.Height;

                                                    Pen pen = flag5 ? expanderHotPen : expanderPen;
                                                    gr.DrawRectangle(pen, rectangle4);

                                                    rectangle4.Inflate(-3, -3);

                                                    gr.DrawLine(pen, rectangle4.Left, rectangle4.Top + rectangle4.Height / 2, rectangle4.Right,
                                                        rectangle4.Top + rectangle4.Height / 2);

                                                    if (!row.IsExpanded)
                                                        gr.DrawLine(pen, rectangle4.Left + rectangle4.Width / 2, rectangle4.Top,
                                                            rectangle4.Left + rectangle4.Width / 2, rectangle4.Bottom);
                                                }
                                            }
                                        }

                                        // r is the area used for search-match highlighting. Some
                                        // branches below replace it with the area they actually
                                        // drew in.
                                        Rectangle r = rectangle1;

                                        // Styled drawing applies only to cells that are disabled
                                        // or checkable and whose style is active. Everything else
                                        // uses the plain path further down.
                                        if ((!cell.IsEnabled || cell.IsCheckable) && cell.Style != null && cell.Style.IsActive)
                                        {
                                            // For kind 4 the boolean Value is drawn as a 15 px
                                            // check box centred in the text area. It shows hover
                                            // when the pointer is over the cell and reflects the
                                            // style's read-only flag.
                                            if (cell.Style.Kind == 4 && cell.Value != null)
                                                DrawCheckState(gr,
                                                    new Rectangle(rectangle1.X + (rectangle1.Width - 16) / 2,
                                                        rectangle1.Y + (rectangle1.Height - 17) / 2, 15,
                                                        15),
                                                    true, (bool) cell.Value ? CheckState.Checked : CheckState.Unchecked,
                                                    rectangle2.Contains(mouseLocation), cell.Style.IsReadOnly);
                                            else if (cell.Style.Kind == 51 && cell.Value != null)
                                            {
                                                // For kind 51 the text is drawn as a link. Hit
                                                // region 0 is replaced on every paint with the
                                                // measured text width plus 2 px, so hit tests match
                                                // the latest layout.
                                                cell.Style.HitRegions = new Dictionary<int, Rectangle>();

                                                SizeF sizeF2 = gr.MeasureString(cell.Text, font3);

                                                Rectangle rectangle6 = new Rectangle(rectangle1.X, rectangle1.Y,
                                                    (int) sizeF2.Width + 2, rectangle1.Height);

                                                cell.Style.HitRegions[0] = rectangle6;

                                                // The underlined Font made for a hovered paint is
                                                // disposed once the text is drawn.
                                                Font linkFont = rectangle6.Contains(mouseLocation)
                                                        ? new Font(font3, FontStyle.Underline)
                                                        : null;
                                                ThemeManager.DrawShadowedText(cell.Text,
                                                    linkFont ?? font3,
                                                    gr,
                                                    ThemeManager.Instance.ActiveTheme.Brushes.LinkBrush,
                                                    ThemeManager.Instance.ActiveTheme.Brushes.LinkShadowBrush,
                                                    rectangle1, stringFormat, App.Runtime.ImageAlignment.None);
                                                linkFont?.Dispose();
                                            }
                                            else if (cell.Style.Kind == 208 && cell.Value != null)
                                            {
                                                // Kind 208 draws the cell text normally and records
                                                // it as hit region 1. The translated link string
                                                // follows 10 px after the text and is recorded as
                                                // region 0. The link is drawn across the rest of the
                                                // text area and underlined on hover.
                                                cell.Style.HitRegions = new Dictionary<int, Rectangle>();

                                                SizeF sizeF3 = gr.MeasureString(cell.Text, font3);

                                                Rectangle rectangle7 = new Rectangle(rectangle1.X, rectangle1.Y,
                                                    (int) sizeF3.Width + 2, rectangle1.Height);

                                                cell.Style.HitRegions[1] = rectangle7;

                                                gr.DrawString(cell.Text, font3, solidBrush2,
                                                    rectangle1, stringFormat);

                                                string s = Charting.Localization2.Translate("InstrumentDetailsPanel.YTM.RefreshLink");
                                                SizeF sizeF4 = gr.MeasureString(s, font3);
                                                int num11 = rectangle7.Width + 10;
                                                Rectangle rectangle8 = new Rectangle(rectangle1.X + num11,
                                                    rectangle1.Y, (int) sizeF4.Width + 2, rectangle1.Height);

                                                cell.Style.HitRegions[0] = rectangle8;

                                                Rectangle rectangle9 = new Rectangle(rectangle1.X + num11,
                                                    rectangle1.Y, rectangle1.Width - num11, rectangle1.Height);
                                                ThemeManager.DrawShadowedText(s,
                                                    rectangle8.Contains(mouseLocation)
                                                        ? new Font(font3, FontStyle.Underline)
                                                        : font3,
                                                    gr,
                                                    ThemeManager.Instance.ActiveTheme.Brushes.LinkBrush,
                                                    ThemeManager.Instance.ActiveTheme.Brushes.LinkShadowBrush,
                                                    rectangle9, stringFormat, App.Runtime.ImageAlignment.None);
                                            }
                                            else if (cell.Style.Kind == 174)
                                            {
                                                // Kind 174 uses the full cell inset by 2 px. A
                                                // custom-painted style hands the cell to PaintCell.
                                                // Otherwise an image is picked: the active image for
                                                // enabled checkable cells (hot on hover), else the
                                                // hover image, else the default image.
                                                r = new Rectangle(rectangle2.Left + 2, rectangle2.Top + 2,
                                                    rectangle2.Width - 2, rectangle2.Height - 3);

                                                if (cell.Style.IsCustomPainted)
                                                {
                                                    PaintCell(gr, cell, rectangle2);
                                                }
                                                else
                                                {
                                                    CellStyle cellStyle = cell.Style;

                                                    bool flag5 = cell.Bounds.Contains(mouseLocation) && hitInfo != null &&
                                                                 hitInfo.Area != HitArea.None;

                                                    Image image;

                                                    if (cell.IsEnabled && cell.IsCheckable)
                                                        image = flag5 ? cellStyle.ActiveHotImage : cellStyle.ActiveImage;
                                                    else if (flag5 && cellStyle.HoverImage != null)
                                                        image = cellStyle.HoverImage;
                                                    else
                                                        image = cellStyle.Image;

                                                    // A cell's own button pictures (the positions table's remove
                                                    // buttons) take the place of the style's.
                                                    CellButton cellButton = cell.ExistingButton;
                                                    if (cellButton != null && cellButton.Image != null)
                                                        image = flag5 && cellButton.HoverImage != null
                                                            ? cellButton.HoverImage
                                                            : cellButton.Image;

                                                    // The image is centred with a 2 px upward bias.
                                                    // Example: a 40 px wide area and a 16 px image give
                                                    // x = r.X + 12. Without any image the cell text is
                                                    // centred instead.
                                                    if (image != null)
                                                    {
                                                        int x = r.X + (r.Width - image.Width) / 2;
                                                        int y = r.Y + (r.Height - image.Height - 2) / 2;
                                                        Rectangle rectangle5 =
                                                            new Rectangle(x, y, image.Width, image.Height);
                                                        gr.DrawImageUnscaledAndClipped(image, rectangle5);
                                                    }
                                                    else
                                                        gr.DrawString(cell.Text != null ? cell.Text : string.Empty,
                                                            Font, ThemeManager.Instance.ActiveTheme.Brushes.TextBoxForegroundBrush, r,
                                                            RenderResources.CenteredFormat);
                                                }
                                            }
                                            else if (cell.Style.Kind == 2 && cell.Value != null)
                                            {
                                                // For kind 2 the Value may be an int holding ARGB or
                                                // a Color. It is drawn as a 47 px colour button at
                                                // the cell's left edge.
                                                Color color = cell.Value is int
                                                    ? Color.FromArgb((int) cell.Value)
                                                    : (Color) cell.Value;

                                                Rectangle rectangle10 = new Rectangle(rectangle2.Left + 1, rectangle2.Top, 47, rectangle2.Height);

                                                DrawColorButton(gr, rectangle10, color, cell.Style.ButtonText, font3);
                                            }
                                            else if (tableColumn.CellRenderer != null)
                                            {
                                                // A column renderer draws the cell. When it does not
                                                // mark the event Handled, the default text is drawn
                                                // as a fallback.
                                                CellPaintEventArgs cellDrawInfo = new CellPaintEventArgs(this, row.Item,
                                                    tableColumn.Index, cell, font3, stringFormat, solidBrush2,
                                                    rectangle1)
                                                    {
                                                        RowIndex = index4
                                                    };
                                                tableColumn.CellRenderer.DrawCell(gr, cellDrawInfo);
                                                if (!cellDrawInfo.Handled)
                                                    gr.DrawString(cell.Text, font3, solidBrush2, rectangle1,
                                                        stringFormat);
                                            }
                                            else
                                                gr.DrawString(cell.Text, font3, solidBrush2, rectangle1, stringFormat);
                                        }
                                        else
                                        {
                                            // Measuring with a 100000 px layout width keeps the
                                            // text on one line, so TextFits records whether the
                                            // unwrapped text fits the text area.
                                            if (checkTextFits)
                                                cell.TextFits = gr.MeasureString(cell.Text, font3, 100000, stringFormat).Width <=
                                                                rectangle1.Width;

                                            // The table-wide DrawCell handler runs only for
                                            // columns without a renderer; a renderer always takes
                                            // precedence. SkipDefaultText suppresses the fallback
                                            // text in both paths.
                                            if (DrawCell != null && tableColumn.CellRenderer == null)
                                            {
                                                CellPaintEventArgs cellDrawInfo = new CellPaintEventArgs(this, row.Item,
                                                    tableColumn.Index, cell, font3, stringFormat, solidBrush2,
                                                    rectangle1)
                                                {
                                                    RowIndex = index4
                                                };
                                                DrawCell(gr, cellDrawInfo);
                                                if (!cellDrawInfo.Handled && !tableColumn.SkipDefaultText)
                                                    gr.DrawString(cell.Text, font3, solidBrush2, rectangle1,
                                                        stringFormat);
                                            }
                                            else if (tableColumn.CellRenderer != null)
                                            {
                                                CellPaintEventArgs cellDrawInfo = new CellPaintEventArgs(this, row.Item,
                                                    tableColumn.Index, cell, font3, stringFormat, solidBrush2,
                                                    rectangle1)
                                                {
                                                    RowIndex = index4
                                                };
                                                // When the renderer handled the cell or default text
                                                // is skipped, the highlight area follows the Bounds
                                                // the renderer left in the event args.
                                                tableColumn.CellRenderer.DrawCell(gr, cellDrawInfo);
                                                if (!cellDrawInfo.Handled && !tableColumn.SkipDefaultText)
                                                    gr.DrawString(cell.Text, font3, solidBrush2, rectangle1,
                                                        stringFormat);
                                                else
                                                    r = cellDrawInfo.Bounds;
                                            }
                                            else if (!tableColumn.SkipDefaultText)
                                            {
                                                // Text whose measured width, floored, reaches the
                                                // area width is moved down 3 px. Example: a 50 px
                                                // area and 50.6 px of text give floor 50 ≥ 50, so it
                                                // is shifted.
                                                r = rectangle1;

                                                if (Math.Floor(gr.MeasureString(cell.Text, font3).Width) >= rectangle1.Width)
                                                {
                                                    r.Y += 3;
                                                    r.Height -= 3;
                                                }

                                                gr.DrawString(cell.Text, font3, solidBrush2, r, stringFormat);
                                            }
                                        }

                                        // The column's cell button (its AdditionalAction) is drawn over the cell's right end.
                                        if (tableColumn.AdditionalAction != null)
                                            PaintAdditionalAction(gr, tableColumn.AdditionalAction, row, rectangle2);

                                        // The search highlight uses the alternate brush pair when
                                        // useAlternateHighlight is set. It is drawn over r after
                                        // the cell content.
                                        Brush solidBrush4 = highlightBrush;
                                        Brush solidBrush5 = highlightTextBrush;

                                        if (useAlternateHighlight)
                                        {
                                            solidBrush4 = alternateHighlightBrush;
                                            solidBrush5 = alternateHighlightTextBrush;
                                        }

                                        if (HighlightSearchMatches)
                                            HighlightMatches(gr, solidBrush4, solidBrush5, cell.Text, searchText,
                                                font3, r, stringFormat, true);
                                        if (flag4 && tableColumn.Alignment != 0)
                                            stringFormat.Dispose();
                                    }

                                    // Advances by the unrounded width so cells stay aligned with
                                    // the header positions computed earlier.
                                    num5 += tableColumn.Width * (tableColumn.IsFixedWidth ? 1 : num6);
                                }
                                else if (tableColumn != null && tableColumn.Visible && !tableColumn.Hidden)
                                    num5 += tableColumn.Width * (tableColumn.IsFixedWidth ? 1 : num6);
                            }

                            // Only non-group rows advance here; group rows advanced when they were
                            // collected.
                            num4 += rowHeight;
                        }
                    }
                }
            }

            int num12;

            // This second column pass runs after the rows, so sort markers, filter buttons and
            // vertical grid lines are drawn on top of cell content.
            for (int index6 = 0; index6 < displayOrderColumns.Count; ++index6)
            {
                QuickTableColumn column = displayOrderColumns[index6];

                if (column != null && column.Visible && !column.Hidden)
                {
                    if (sortMarkersEnabled)
                    {
                        // Sort-marker bounds are set for every visible column while markers are
                        // enabled. The image itself is drawn only on the sorted column, and only
                        // when that column has no header check box.
                        column.SortMarkerBounds.X = column.HeaderBounds.X + 2;
                        column.SortMarkerBounds.Y = column.HeaderBounds.Top + 1;
                        column.SortMarkerBounds.Width = 16;
                        column.SortMarkerBounds.Height = column.HeaderBounds.Height - 2;
                        if (!column.HasHeaderCheckBox && SortColumnIndex == column.Index)
                        {
                            Bitmap bitmap;

                            if (sortMarkerHoverEnabled && column.SortMarkerBounds.Contains(mouseLocation))
                                bitmap = sortDescending ? sortDescendingHotImage : sortAscendingHotImage;
                            else
                                bitmap = sortDescending ? sortDescendingImage : sortAscendingImage;

                            gr.DrawImageUnscaledAndClipped(bitmap,
                                new Rectangle(ThemeManager.CenterImageOrigin(
                                        column.SortMarkerBounds,
                                        bitmap.Size),
                                    bitmap.Size));
                        }
                    }

                    if (filterButtonsHidden == false && (filterEnabled && column.Enabled))
                    {
                        // Filter-button bounds are always laid out 17 px in from the header's
                        // right edge. The button is drawn only while the header is hovered or the
                        // column is filtered, hot when the pointer is on the button.
                        column.FilterButtonBounds.X = column.HeaderBounds.Right - 17;
                        column.FilterButtonBounds.Y = column.HeaderBounds.Top + 1;
                        column.FilterButtonBounds.Width = 16;
                        column.FilterButtonBounds.Height = column.HeaderBounds.Height - 2;

                        Image image = column.FilterButtonBounds.Contains(mouseLocation) ? filterHotImage : filterImage;

                        if (column.HeaderBounds.Contains(mouseLocation) || column.IsFiltered)
                            gr.DrawImageUnscaledAndClipped(image, new Rectangle(ThemeManager.CenterImageOrigin(
                                column.FilterButtonBounds, image.Size), image.Size));
                    }

                    // Vertical grid lines reach the lower of content height and available height.
                    // Without borders they span only the header row, and extendGridLines overrides
                    // both to the full control height.
                    num12 = Math.Min(height1, num2);

                    if (borderStyle == CellBorderStyle2.None)
                        num12 = rowHeight;

                    if (extendGridLines)
                        num12 = Height;

                    if (borderStyle == CellBorderStyle2.VGrid || borderStyle == CellBorderStyle2.Both)
                    {
                        // In interactive mode the last column ends at the drawing edge, so its
                        // right-hand line is left out.
                        if (column != lastColumn || !IsInteractive)
                            gr.DrawLine(gridPen, column.HeaderBounds.Right, 0, column.HeaderBounds.Right, num12 - 1);
                    }

                    if (showHeaderSeparators)
                        gr.DrawLine(gridPen, column.HeaderBounds.Right, 0, column.HeaderBounds.Right, column.HeaderBounds.Height - 1);
                }
            }

            // The horizontal grid pass restarts at y 0. It draws one line per row plus header, and
            // one more (the loop runs to num7 inclusive), each one pixel above the row's top.
            num4 = 0;

            if (borderStyle != CellBorderStyle2.None && lastColumn != null)
            {
                int num7 = num1 + (showHeader ? 1 : 0);
                bool flag = borderStyle == CellBorderStyle2.HGrid || borderStyle == CellBorderStyle2.Both;

                for (int index5 = 0; index5 <= num7; ++index5)
                {
                    // The top line and the line under the header are drawn for every border style.
                    // Lines between rows appear only for HGrid or Both.
                    if (index5 == 0 || index5 == (showHeader ? 1 : 0))
                        gr.DrawLine(gridPen, 0, num4 - 1, clientWidth, num4 - 1);
                    else if (flag)
                        gr.DrawLine(gridPen, 0, num4 - 1, clientWidth, num4 - 1);

                    num4 += rowHeight;
                }

                // With vertical-only grid lines the bottom of the content gets a closing line.
                // Example: 3 rows plus header at 20 px end the loop at 100, and stepping back one
                // row gives 80, the bottom of the last row.
                if (borderStyle == CellBorderStyle2.VGrid && extendGridLines == false)
                {
                    num4 -= rowHeight;
                    gr.DrawLine(gridPen, 0, num4, IsInteractive ? num3 : (int) totalColumnWidth, num4);
                }
            }
            else if (showHeader)
                gr.DrawLine(gridPen, 0, 0, num3, 0);

            ++num4;
            // The hover outline is drawn after the grid lines so they cannot cover it.
            if (rectangle3 != Rectangle.Empty && hoverRowPen != null)
                Charting.DrawingHelper.DrawRectangle(gr, hoverRowPen, rectangle3, 0, 0, -1, 0);

            // Reset on every paint and set again only while the pointer is over a group's button,
            // so a stale button area never stays active.
            groupButtonBounds = Rectangle.Empty;

            // Group labels come from the group key. With groupByDate a non-empty key is parsed as
            // an int and formatted as a date. Otherwise the formatter is used if set, else the
            // first child's text in the scrollDirection column when that column compares by text,
            // else the raw key.
            for (int index = 0; index < list2.Count; ++index)
            {
                GroupRow group = list2[index];
                string s = group.GroupKey;

                if (groupByDate)
                {
                    if (!string.IsNullOrEmpty(s))
                        s = AccountSelection.GroupedDataGridView.FormatDateNumber(int.Parse(s));
                }
                else if (groupKeyFormatter != null)
                    s = groupKeyFormatter(s);
                else if (scrollDirection != -1 && ColumnDataTypes[scrollDirection] == QuickTableComparingType.ByText && group.ChildRows.Count > 0)
                    s = group.ChildRows[0].Cells[scrollDirection, true].Text;

                Rectangle rectangle12 = group.Bounds;
                bool flag = group.Bounds.Contains(mouseLocation);

                Brush solidBrush;
                Pen pen;

                // The hot fill and pen are used only when the group is hovered and expanders are
                // shown.
                if (flag && showGroupExpanders)
                {
                    solidBrush = groupHotBrush;
                    pen = groupHotPen;
                }
                else
                {
                    solidBrush = groupBackBrush;
                    pen = groupPen;
                }

                gr.FillRectangle(solidBrush, rectangle12);
                Charting.DrawingHelper.DrawRectangle(gr, pen, rectangle12, 0, 0, -1, 0);

                // The expander image is centred in a 10 px slot starting 9 px into the group row.
                Rectangle rectangle13 = group.Bounds;
                rectangle13.Width = 10;
                rectangle13.X += 9;

                if (showGroupExpanders)
                {
                    Bitmap image = null;

                    if (group.IsExpanded)
                        image = (flag ? expandedHotImage : expandedImage);
                    else
                        image = (flag ? collapsedHotImage : collapsedImage);

                    gr.DrawImageUnscaled(image, ThemeManager.CenterImageOrigin(rectangle13, image.Size));
                }

                // The label is sized to the measured text plus 5 px and placed at the absolute x
                // 26, or 9 without expanders, so it does not scroll horizontally. It is inset 2 px
                // top and bottom.
                Rectangle rectangle4 = group.Bounds;

                rectangle4.Width = (int) gr.MeasureString(s, Font).Width + 5;
                rectangle4.X = showGroupExpanders ? 26 : 9;
                rectangle4.Y += 2;
                rectangle4.Height -= 4;
                ThemeManager.DrawShadowedText(s, Font, gr, group.IsExpanded ? expandedGroupTextBrush : groupTextBrush, null,
                    rectangle4, leftFormat, App.Runtime.ImageAlignment.None);

                ItemInfo itemInfo;
                // A column setting whose name equals the group key adds a 17 px button 28 px from
                // the row's right end. Hovering it records groupButtonBounds for click handling.
                if (ColumnSettingsByName.TryGetValue(group.GroupKey, out itemInfo))
                {
                    Rectangle rectangle5 = new Rectangle(group.Bounds.Right - 28, group.Bounds.Top + 4, 17, 17);
                    Image image;

                    if (rectangle5.Contains(mouseLocation))
                    {
                        image = itemInfo.HotImage;
                        groupButtonBounds = rectangle5;
                    }
                    else
                        image = itemInfo.Image;

                    gr.DrawImageUnscaledAndClipped(image, rectangle5);
                }

                // Aggregated values are drawn under their column headers, except for
                // firstColumnIndex. This method assigns that index only at its end, so here it
                // holds the previous value. A value overlapping the group label is skipped.
                for (int index2 = 0; index2 < aggregatedColumnIndexes.Count; ++index2)
                {
                    int index3 = aggregatedColumnIndexes[index2];

                    if (index3 != firstColumnIndex)
                    {
                        QuickTableColumn column = columns[index3];
                        if (column.Visible)
                        {
                            Rectangle rectangle6 = new Rectangle(column.HeaderBounds.Left, group.Bounds.Y,
                                column.HeaderBounds.Width, rowHeight);
                            if (!rectangle6.IntersectsWith(rectangle4))
                            {
                                StringFormat stringFormat = leftFormat;

                                if (column.FooterFormat != null)
                                    stringFormat = column.FooterFormat;
                                else if (column.Alignment == AccountSelection.ColumnAlignment.Right)
                                    stringFormat = rightFormat;

                                Font font2 = font1;
                                gr.DrawString(group.Cells[index3, true].Text, font2, groupTextBrush, rectangle6, stringFormat);
                            }
                        }
                    }
                }
            }

            // Without borders the grid pass was skipped, so this draws the header's bottom line.
            if (borderStyle == CellBorderStyle2.None && showHeader)
                gr.DrawLine(gridPen, 0, rowHeight - 1, num3, rowHeight - 1);

            num5 = -horizontalOffset;
            // The footer sits directly above the horizontal bar. horizontalScrollVisible still
            // holds its value from the previous paint here, because it is recomputed further down.
            if (isTopAligned == false && hasHeaderRow)
            {
                int num7 = num2 - (horizontalScrollVisible ? 6 : 0);
                Rectangle invalid = new Rectangle(0, num7, clientWidth, rowHeight);
                if (footerBackBrush != null)
                    gr.FillRectangle(footerBackBrush, invalid);

                for (int index1 = 0; index1 < displayOrderColumns.Count; ++index1)
                {
                    QuickTableColumn column = displayOrderColumns[index1];
                    if (column.Visible && !column.Hidden)
                    {
                        // Footer text is drawn only for columns that show a footer, have one and
                        // are not aggregated. x advances for every visible column so footers line
                        // up with their headers.
                        if (column.ShowFooter && column.HasFooter)
                        {
                            Rectangle r = new Rectangle((int) Math.Round(num5),
                                num7,
                                (int) Math.Round(column.IsFixedWidth ? column.Width : column.Width * num6), rowHeight);
                            r.Inflate(-SpacingWidth, 0);

                            SolidBrush brush = null;

                            StringFormat format = leftFormat;
                            if (column.FooterFormat != null)
                                format = column.FooterFormat;
                            else if (column.Alignment == AccountSelection.ColumnAlignment.Right)
                                format = rightFormat;

                            brush = textBrush;
                            if (footerTextBrush != null)
                                brush = footerTextBrush;

                            Font font = font1;

                            if (!column.ShowAggregated)
                                gr.DrawString(column.FooterText, font, brush, r, format);
                        }

                        num5 += column.IsFixedWidth ? column.Width : column.Width * num6;
                    }
                }

                // The footer's top edge line spans the full client width.
                gr.DrawLine(gridPen, 0, num7, clientWidth, num7);
            }

            if (InteractionMode == InteractionMode.ColumnResizing && activeColumnIndex != -1)
            {
                // While a column is being resized, a marker runs down its current right edge.
                // Without a horizontal bar any leftover offset is reset to 0.
                gr.DrawLine(dropMarkerPen, columns[activeColumnIndex].HeaderBounds.Right, 0, columns[activeColumnIndex].HeaderBounds.Right,
                    num2);

                if (horizontalScrollVisible == false && horizontalOffset > 0)
                    horizontalOffset = 0;
            }

            // In cell selection mode the row under the pointer gets a focus outline, but only when
            // a focus colour is set.
            if (selectionMode == TableSelectionMode.Cell && hitInfo != null && hitInfo.RowIndex != -1 && focusColor != Color.Empty)
                gr.DrawRectangle(focusPen, rows[hitInfo.RowIndex].Bounds.X, rows[hitInfo.RowIndex].Bounds.Y,
                    rows[hitInfo.RowIndex].Bounds.Width - 2, rows[hitInfo.RowIndex].Bounds.Height);

            if (InteractionMode == InteractionMode.ColumnMoving && activeColumnIndex != -1)
            {
                int num7 = -1;

                if (hitInfo != null)
                    num7 = hitInfo.ColumnIndex;

                SolidBrush solidBrush = headerBackBrush;
                // The dragged column's header is drawn as a floating copy at the pointer plus
                // dragOffset. Its outline uses the target pen while the pointer is still over the
                // column itself.
                Rectangle rectangle6 = new Rectangle(mouseLocation.X + (int) dragOffset, 0, columns[activeColumnIndex].HeaderBounds.Width,
                    columns[activeColumnIndex].HeaderBounds.Height);
                gr.FillRectangle(solidBrush, rectangle6);
                gr.DrawRectangle(num7 != activeColumnIndex ? dragPen : dragTargetPen, rectangle6);

                Font font4 = font1;

                if (tableColumns[activeColumnIndex].HeaderFont != null)
                    font4 = columns[activeColumnIndex].HeaderFont;

                SolidBrush brush = headerForeDrawColor;
                gr.DrawString(tableColumns[activeColumnIndex].HeaderText, font4, brush, rectangle6, wrapCenterFormat);

                if (num7 != -1 && num7 != activeColumnIndex)
                {
                    // The drop marker goes at the target's right edge when the target directly
                    // follows the dragged column in display order, at its left edge when it
                    // directly precedes it, and otherwise at the left edge when the pointer is in
                    // the target's left half. Example: header 100–200 and pointer at 130 give 200
                    // − 130 = 70 > 50, so x = 100.
                    int num11 = columns[num7].HeaderBounds.Right;
                    if (tableColumns[num7].DisplayIndex - columns[activeColumnIndex].DisplayIndex == 1)
                        num11 = columns[num7].HeaderBounds.Right;
                    else if (tableColumns[num7].DisplayIndex - columns[activeColumnIndex].DisplayIndex == -1)
                        num11 = columns[num7].HeaderBounds.Left;
                    else if (num7 > -1 && columns[num7].HeaderBounds.Right - mouseLocation.X > columns[num7].HeaderBounds.Width / 2)
                        num11 = columns[num7].HeaderBounds.Left;

                    // A marker that would sit at x 0 is drawn at x 1 instead.
                    if (num11 == 0)
                        num11 = 1;

                    gr.DrawLine(dropMarkerPen, num11, rowHeight, num11, clientHeight);
                }
            }

            if (InteractionMode == InteractionMode.RowMoving)
            {
                // The marker line goes above the target row when it lies before the dragged row,
                // and below it otherwise.
                int num7 = hitInfo.RowIndex;
                if (num7 != -1)
                {
                    Rectangle rectangle6 = Rows[num7].Bounds;

                    if (num7 < dragRowIndex)
                        gr.DrawLine(dropMarkerPen, rectangle6.X, rectangle6.Y, rectangle6.Right, rectangle6.Y);
                    else
                        gr.DrawLine(dropMarkerPen, rectangle6.Left, rectangle6.Bottom, rectangle6.Right, rectangle6.Bottom);
                }
            }

            // The hovered cell gets an active-cell outline only for non-group rows in range. It
            // applies when the control is enabled and a disabled cell has a style of another kind
            // than those drawn specially above, or when the column is editable and the cell
            // disabled.
            if (hitInfo != null && hitInfo.Area == HitArea.Cell && hitInfo.RowIndex != -1 && hitInfo.ColumnIndex != -1 && hitInfo.RowIndex < rows.Count
                && !(rows[hitInfo.RowIndex] is GroupRow))
            {
                var cell = rows[hitInfo.RowIndex].Cells[hitInfo.ColumnIndex, true];
                var flag2 = !isDisabled && !cell.IsEnabled && cell.Style != null && cell.Style.Kind != 174 && cell.Style.Kind != 4 && cell.Style.Kind != 51 && cell.Style.Kind != 208;
                if (!flag2 && columns[hitInfo.ColumnIndex].IsEditable && !cell.IsEnabled)
                {
                    flag2 = true;
                }
                if (flag2)
                {
                    // The outline is inset by the hover pen width, or 1 px, so it stays inside the
                    // cell and clear of the hover-row outline.
                    int num13 = (int)((hoverRowPen != null) ? hoverRowPen.Width : 1f);
                    Rectangle rectangle11 = cell.Bounds;
                    rectangle11.Inflate(-num13, -num13);
                    Charting.DrawingHelper.DrawRectangle(gr, activeCellPen, rectangle11, 0, 0, 0, 0);
                }
            }

            // The disabled tint covers all content drawn so far. The scroll bars, border and
            // callbacks that follow are painted over it.
            if (isDisabled)
                gr.FillRectangle(ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundDisabledBrush,
                    ClientRectangle);

            if (verticalScrollVisible)
            {
                // The vertical track is 6 px wide at the right edge, moved 1 px in when a border
                // is drawn. It starts below the header and is shortened when the horizontal bar is
                // visible.
                verticalTrack.X = clientWidth - 6 - (drawBorder ? 1 : 0);
                verticalTrack.Y = showHeader ? rowHeight : 0;
                verticalTrack.Width = 6;
                verticalTrack.Height = (horizontalScrollVisible ? (clientHeight - horizontalTrack.Height - 1) : clientHeight) - (showHeader ? rowHeight : 0);

                // The usable track length excludes verticalThumbExtra from the previous paint, the
                // pixels the thumb gained by being held at its 17 px minimum. Dividing by the rows
                // (plus the footer) gives pixels per row.
                double num14 = verticalTrack.Height - verticalThumbExtra + (horizontalScrollVisible ? 1 : 0);

                double num7 = num14 / (totalRowCount + (isTopAligned || !hasHeaderRow ? 0 : 1));
                verticalThumb.X = verticalTrack.X - 1;
                verticalThumb.Y = (int) (num7 * scrollOffset) + rowHeight - (showHeader ? 1 : 21);
                verticalThumb.Width = verticalTrack.Width + 1;

                double num15 = num7 * visibleRowCount;
                int num11 = (int) num15;

                // The thumb spans the visible rows at the per-row rate, with a minimum of 17 px.
                // Example: 180 px over 90 rows is 2 px per row, so 5 visible rows give 10, the
                // thumb becomes 17 and 7 is carried as extra. No extra is recorded when the
                // per-row ratio is infinite.
                verticalThumbExtra = num11 <= 17 && double.IsInfinity(num15) == false ? 17 - num15 : 0.0;

                verticalThumb.Height = num11 < 17 ? 17 : num11;

                // The scroll-up and scroll-down hit areas are 6 px squares at the two ends of the
                // track.
                scrollUpBounds = new Rectangle(verticalTrack.X, verticalTrack.Y + 1, 6, 6);
                scrollDownBounds = new Rectangle(verticalTrack.X, verticalTrack.Bottom - 6, 6, 6);

                if (!hideScrollBars)
                {
                    // The bar is painted only when scroll bars are not hidden, IsHoverActive is
                    // false and the track is longer than the minimum thumb. It shows hover while
                    // the pointer is on the track or the thumb is being dragged.
                    if (!IsHoverActive && num14 > 17.0)
                    {
                        App.Runtime.ScrollbarPainter.DrawBackground(gr, verticalTrack, scrollBarAlpha);

                        if (verticalTrack.Contains(mouseLocation) || verticalThumbDragging)
                            App.Runtime.ScrollbarPainter.DrawThumbWithAlpha(gr, verticalThumb,
                                App.Runtime.ScrollbarPainter.ThumbState.Hover,
                                scrollBarAlpha);
                        else
                            App.Runtime.ScrollbarPainter.DrawThumbWithAlpha(gr, verticalThumb,
                                App.Runtime.ScrollbarPainter.ThumbState.Normal,
                                scrollBarAlpha);
                    }
                }
            }
            else
            {
                // Zero widths mean the track and thumb rectangles contain no point, so hit tests
                // on them fail while the bar is hidden.
                verticalTrack.Width = 0;
                verticalThumb.Width = 0;
            }

            // Horizontal scrolling exists only outside interactive mode, because interactive mode
            // already scales columns to fit. It appears when the natural total width exceeds the
            // drawing width.
            horizontalScrollVisible = IsInteractive == false && totalColumnWidth > num3;
            if (horizontalScrollVisible)
            {
                horizontalTrack.X = 0;
                horizontalTrack.Y = clientHeight - 6 - 1;
                horizontalTrack.Width = verticalScrollVisible ? clientWidth - verticalTrack.Width - 1 : clientWidth;
                horizontalTrack.Height = 6;

                // horizontalRatio is the visible fraction of the columns. The thumb uses a
                // slightly larger ratio built from num3 + 5. Example: 400 of 800 px gives ratio
                // 0.5 and a thumb (0.50625 × 400) − 3 = 199 px wide.
                horizontalRatio = num3 / totalColumnWidth;
                double num16 = (num3 + 5) / totalColumnWidth;

                horizontalThumb.X = (int) (horizontalOffset * num16);
                horizontalThumb.Y = horizontalTrack.Y - 1;
                horizontalThumb.Width = (int) (num16 * num3) - 3;
                horizontalThumb.Height = horizontalTrack.Height + 1;

                scrollLeftBounds = new Rectangle(horizontalTrack.X + 1, horizontalTrack.Y, 6, 6);
                scrollRightBounds = new Rectangle(horizontalTrack.Right - 6, horizontalTrack.Y, 6, 6);

                // The offset is clamped so the last column's right edge cannot scroll past the
                // drawing width.
                maxHorizontalOffset = (int) (totalColumnWidth - num3);

                if (horizontalOffset > maxHorizontalOffset)
                    horizontalOffset = maxHorizontalOffset;

                if (hideScrollBars == false)
                {
                    App.Runtime.ScrollbarPainter.DrawBackground(gr, horizontalTrack, 255);

                    if (horizontalTrack.Contains(mouseLocation) || horizontalThumbDragging)
                        App.Runtime.ScrollbarPainter.DrawThumb(gr, horizontalThumb,
                            App.Runtime.ScrollbarPainter.ThumbState.Hover, false);
                    else
                        App.Runtime.ScrollbarPainter.DrawThumb(gr, horizontalThumb,
                            App.Runtime.ScrollbarPainter.ThumbState.Normal, false);
                }
            }
            else
            {
                // Without a horizontal bar the content is never offset, and the zero widths
                // disable its hit areas.
                horizontalOffset = 0;
                horizontalTrack.Width = 0;
                horizontalThumb.Width = 0;
            }

            // Published for other members. These keep their previous values when no column is
            // visible.
            if (lastColumn != null)
                lastColumnIndex = lastColumn.Index;

            if (firstColumn != null)
                firstColumnIndex = firstColumn.Index;

            // Replaced on every paint with the rows laid out this time, in display order.
            cachedRows = list1;

            // Empty text appears only when there are no rows at all. An image and the text are
            // centred together with 42 px reserved for the image. Example: Width 300 and 100 px of
            // text give x 79 for the image and 121 for the text. Without room the text is simply
            // centred.
            if (rows.Count == 0 && string.IsNullOrEmpty(emptyText) == false)
            {
                int num17 = (Width - (int) gr.MeasureString(emptyText, font1).Width - 42) / 2;
                if (num17 > 0)
                {
                    gr.DrawImageUnscaled(emptyImage, num17, ClientRectangle.Height / 2 - 16);
                    gr.DrawString(emptyText, font1, textBrush, num17 + 42f, ClientRectangle.Height / 2 - font1.Height / 2);
                }
                else
                    gr.DrawString(emptyText, font1, textBrush, ClientRectangle, centerFormat);
            }

            // The border is drawn after the scroll bars so it frames them.
            if (drawBorder)
                gr.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1);

            // AfterDrawTable runs after the table itself but before the corner fill and
            // OnPaintTable.
            AfterDrawTable?.Invoke(gr, this);

            // The callback runs on two paints: the first sets firstPaintDone, and the second
            // clears the callback after calling it.
            if (firstPaintCallback != null)
            {
                firstPaintCallback(this);
                if (firstPaintDone)
                    firstPaintCallback = null;
                else
                    firstPaintDone = true;
            }

            // When the bars take their own space, the 6 px square where they would meet at the
            // bottom-right corner is filled.
            if (scrollBarsOverlay == false && horizontalScrollVisible)
                gr.FillRectangle(cornerBrush, new Rectangle(clientWidth - 6 - 1, clientHeight - 6 - 1, 6, 6));

            // OnPaintTable runs last, with the full control rectangle as its clip rectangle.
            OnPaintTable?.Invoke(this, new PaintEventArgs(gr, new Rectangle(0, 0, Width, Height)));
        }
    }
}
