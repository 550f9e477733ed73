/*
 * Paints the whole table for one frame: background, header, rows and cells, grid lines, group
 * rows, footer, drag and hover overlays, scroll bars and the empty-table text. It also writes
 * layout results into shared state. These include column header, checkbox, sort and filter bounds,
 * row and cell bounds, link bounds, scroll track and thumb rectangles, the horizontal offset,
 * first and last column ids and lastPaintedRows. Some of that state is read back here on the next
 * paint, such as horizontalScrollVisible, thumbLengthCorrection and firstColumnId. Steps run in a
 * fixed order: header layout, rows, grid lines, group rows, footer, overlays, then scroll bars.
 */
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using HotKeys;
using Localization;
using OrderEntry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuickTables
{
    [ControlName("QuickTable")]
    public partial class QuickTable2 : Control, ILocalizable, IThemeable, Localization.ILayoutPersistable, ColumnSet, ICellRenderer, IGridExportable, Theming.IContentControl
    {
		/// <summary>
		/// Expects rowHeight to be nonzero, since the body's row capacity is found by integer
		/// division by it.
		/// </summary>
		private void PaintTable(Graphics gr)
		{
			gr.Clear(backgroundColor);
			Font font = Font;
			List<TreeRow> visibleRows = new List<TreeRow>();
			// The visible row count is kept in visibleRowCount because the vertical thumb size
			// later divides the track by it.
			int rowCount = CountRows(RowKind.Visible);
			visibleRowCount = rowCount;
			int bodyHeight = tableHeight;
			// A shown footer takes one row height off the body, so fewer rows fit before scrolling
			// starts.
			if (!footerSuppressed && showFooter)
			{
				bodyHeight -= rowHeight;
			}
			// The header uses one of the row slots. Example: tableHeight 200, rowHeight 20 and a
			// footer give bodyHeight 180, which is 9 slots. With a header, 8 remain, so the bar
			// appears at 9 or more rows.
			verticalScrollVisible = (visibleRowCount > bodyHeight / rowHeight - (headerVisible ? 1 : 0));
			// When both conditions hold, 8 pixels are kept for the vertical bar: the 6-pixel track
			// plus 2.
			int availableWidth = (Sortable && verticalScrollVisible) ? (tableWidth - 6 - 2) : tableWidth;
			if (!fullWidth)
			{
				availableWidth -= 8;
			}
			int top = 0;
			// Columns start left of zero by the scroll offset, so scrolling right moves every
			// column left.
			double left = -horizontalOffset;
			Rectangle textRect = new Rectangle();
			textRect.Height = rowHeight;
			Rectangle cellRect = new Rectangle();
			cellRect.Height = rowHeight;
			// Height of the header plus every visible row. It bounds the background fill and the
			// column back strips.
			int contentHeight = (rowCount + (headerVisible ? 1 : 0)) * rowHeight;
			double scale = 1.0;
			totalColumnWidth = 0.0;
			// In fill mode, percent-width columns keep their width as is and fixed columns share
			// the remaining width. Example: availableWidth 500, percent widths 100 and fixed
			// widths 200 give scale (500 - 100) / 200 = 2.0. This indexes tableColumns and
			// columnsByIndex with the same i, so tableColumns needs at least as many entries.
			if (fillWidth)
			{
				double percentWidth = 0.0;
				for (int i = 0; i < columnsByIndex.Count; i++)
				{
					if (tableColumns[i].Visible && !columnsByIndex[i].Hidden)
					{
						if (tableColumns[i].IsPercentWidth)
						{
							percentWidth += columnsByIndex[i].ColumnWidth;
						}
						else
						{
							totalColumnWidth += columnsByIndex[i].ColumnWidth;
						}
					}
				}
				if (totalColumnWidth == 0.0)
				{
					// If no fixed column is shown, a zero scale avoids dividing by zero, and fixed
					// widths then collapse to nothing.
					scale = 0.0;
				}
				else
				{
					scale = (availableWidth - percentWidth) / totalColumnWidth;
				}
			}
			else
			{
				// Without fill mode the scale stays 1.0, and the sum of all shown widths drives
				// the horizontal scroll bar later.
				for (int j = 0; j < columnsByIndex.Count; j++)
				{
					if (tableColumns[j].Visible && !columnsByIndex[j].Hidden)
					{
						totalColumnWidth += columnsByIndex[j].ColumnWidth;
					}
				}
			}
			// The scale used for this paint is stored so other members can map widths the same
			// way.
			widthScale = scale;
			// In fill mode the background covers the available width. Otherwise it covers only the
			// summed column width, leaving the rest in the cleared background colour.
			gr.FillRectangle(tableBackBrush, 0, 0, fillWidth ? availableWidth : (int)totalColumnWidth, contentHeight);
			if (headerVisible)
			{
				// The header bounds span the available width, but the header fill below spans the
				// full tableWidth.
				headerBounds.X = 0;
				headerBounds.Y = 0;
				headerBounds.Height = rowHeight;
				headerBounds.Width = availableWidth;
				gr.FillRectangle(headerBackBrush, 0, 0, tableWidth, rowHeight);
			}
			else
			{
				// A zero width marks the header as absent.
				headerBounds.Width = 0;
			}
			double columnWidth = 0.0;
			TableColumn lastColumn = null;
			TableColumn firstColumn = null;
			// First pass over allColumns in their list order. It lays out header bounds and header
			// text for each shown column and notes the first and last shown ones. Later passes
			// read these bounds.
			for (int c = 0; c < allColumns.Count; c++)
			{
				TableColumn column = allColumns[c];
				if (column.Visible && !column.Hidden)
				{
					lastColumn = column;
					if (firstColumn == null)
					{
						firstColumn = column;
					}
					if (column.IsPercentWidth)
					{
						columnWidth = column.ColumnWidth;
					}
					else
					{
						columnWidth = column.ColumnWidth * scale;
					}
					// Positions are rounded from the running double total, not built from rounded
					// widths, so rounding errors do not pile up across many columns.
					column.HeaderBounds.X = (int)Math.Round(left);
					column.HeaderBounds.Y = top;
					column.HeaderBounds.Width = (int)Math.Round(columnWidth);
					if (headerVisible)
					{
						column.HeaderBounds.Height = rowHeight;
						textRect.X = (int)Math.Round(left + cellPadding);
						textRect.Y = top;
						textRect.Width = (int)Math.Round(columnWidth - 2 * cellPadding);
						// Headers whose text area is 10 pixels or less get no text or checkbox at
						// all.
						if (textRect.Width > 10)
						{
							SolidBrush headerBrush = headerTextBrush;
							Font headerFont = font;
							if (column.HeaderFont != null)
							{
								headerFont = column.HeaderFont;
							}
							StringFormat headerStringFormat = headerFormat;
							if (column.HeaderFormat != null)
							{
								headerStringFormat = column.HeaderFormat;
							}
							SizeF headerSize = gr.MeasureString(column.HeaderText, headerFont);
							// When the header text comes within 20 pixels of the cell width, the
							// column's own header format is replaced by defaultFormat.
							if (headerSize.Width > (float)(textRect.Width - 20))
							{
								headerStringFormat = defaultFormat;
							}
							if (column.HasHeaderCheckBox)
							{
								// With no text, the 16-pixel checkbox is centred, using half the
								// width minus 8. With text, it sits at the left and the label
								// moves right by its width, but only when more than 5 pixels of
								// room remain.
								bool hasText = !string.IsNullOrEmpty(column.HeaderText);
								column.HeaderCheckBoxBounds.X = textRect.X + (hasText ? 0 : (textRect.Width / 2 - 8));
								column.HeaderCheckBoxBounds.Y = textRect.Y + textRect.Height / 2 - 8;
								column.HeaderCheckBoxBounds.Width = 16;
								column.HeaderCheckBoxBounds.Height = 17;
								DrawCheckBox(gr, column.HeaderCheckBoxBounds, true, column.HeaderCheckState, false, false);
								if (hasText && textRect.Width > column.HeaderCheckBoxBounds.Width + 5)
								{
									Rectangle labelRect = textRect;
									labelRect.X += column.HeaderCheckBoxBounds.Width;
									labelRect.Width -= column.HeaderCheckBoxBounds.Width;
									gr.DrawString(column.HeaderText, headerFont, headerBrush, labelRect, headerStringFormat);
								}
							}
							else
							{
								// Clears the checkbox bounds so a column that lost its checkbox
								// keeps no stale rectangle.
								column.HeaderCheckBoxBounds = Rectangle.Empty;
								// The 15-pixel shift leaves room for the sort icon, which the
								// later pass places at HeaderBounds.X + 2.
								if (sortIndicatorEnabled && sortColumnIndex == column.columnIndex)
								{
									textRect.X += 15;
									textRect.Width -= 15;
								}
								// When the filter button shows (header hovered or filter active)
								// and the text would not fit beside it, the text loses 14 more
								// pixels and falls back to defaultFormat.
								if (ShowGridLines && column.Filterable && (column.HeaderBounds.Contains(mousePosition) || column.FilterActive) && textRect.Width < headerSize.Width + (float)column.FilterButtonBounds.Width)
								{
									textRect.Width -= 14;
									headerStringFormat = defaultFormat;
								}
								if (textRect.Width > 5)
								{
									gr.DrawString(column.HeaderText, headerFont, headerBrush, textRect, headerStringFormat);
								}
							}
						}
					}
					else
					{
						// Without a header, the column still keeps its X and width for cell and
						// line layout, but no height.
						column.HeaderBounds.Height = 0;
						column.HeaderCheckBoxBounds = Rectangle.Empty;
					}
					// The column back brush fills the column below the header row, starting one
					// pixel in from its left edge.
					if (column.BackBrush != null)
					{
						gr.FillRectangle(column.BackBrush, column.HeaderBounds.X + 1, column.HeaderBounds.Y + rowHeight, column.HeaderBounds.Width, contentHeight - rowHeight);
					}
					left += columnWidth;
				}
			}
			// Rows start below the header, or at y = 1 without one.
			top = (headerVisible ? rowHeight : 1);
			int firstRowToPaint = FirstVisibleRowIndex();
			// Painted is reset on every row first, so rows skipped by scrolling or filtering are
			// not left marked from an earlier paint.
			for (int r = 0; r < rows.Count; r++)
			{
				rows[r].Painted = false;
			}
			// Group rows only reserve their slot in this loop. They are painted after the grid
			// lines so their fill covers those lines.
			List<TopLevelRow> groupRows = new List<TopLevelRow>();
			// With no shown column, no rows are painted at all.
			if (lastColumn != null)
			{
				// Striping toggles per painted row rather than per list index, so filtered-out
				// rows do not break the alternation.
				bool odd = false;
				bool rightToLeft = Localizer.IsRightToLeft();
				for (int r = firstRowToPaint; r < rows.Count; r++)
				{
					left = -horizontalOffset;
					TreeRow row = rows[r];
					TopLevelRow groupRow = row as TopLevelRow;
					// Rows that fail the filter, sit under a collapsed parent, are empty groups
					// while hideEmptyGroups is set, or are not shown get zero-width bounds and
					// take no vertical space.
					if (!row.MatchesFilter || !row.ParentExpanded || (row.Item == null && groupRow != null && hideEmptyGroups) || !row.Shown)
					{
						row.Bounds.Width = 0;
						continue;
					}
					odd = !odd;
					row.Bounds = new Rectangle(1, top, fillWidth ? (availableWidth - 1) : ((int)totalColumnWidth), rowHeight);
					row.Painted = true;
					// Only rows whose top fits inside the body go into visibleRows, which becomes
					// lastPaintedRows at the end.
					if (row.Bounds.Top + 1 <= bodyHeight)
					{
						visibleRows.Add(row);
					}
					if (groupRow != null)
					{
						groupRows.Add(groupRow);
						top += rowHeight;
						continue;
					}
					// Every non-group row reaching here must have an Item, because its id is
					// looked up in the selection.
					bool selected = selectedItemIds.Contains(row.Item.ItemId);
					Brush rowBrush = null;
					// Row fill order: selection in the listed modes, then tree parent rows, then
					// the row's own brush, then the alternate stripe.
					if (selected && (selectionMode == SelectionMode.from_start_to_line || (selectionMode & SelectionMode.copy_rows) != 0 || (selectionMode & SelectionMode.row_selection) != 0))
					{
						rowBrush = selectedRowBrush;
					}
					else if (treeMode && row.HasChildren)
					{
						rowBrush = parentRowBrush;
					}
					else if (row.BackBrush != null)
					{
						rowBrush = row.BackBrush;
					}
					else if (alternateRows && odd)
					{
						rowBrush = alternateRowBrush;
					}
					if (rowBrush != null)
					{
						gr.FillRectangle(rowBrush, row.Bounds);
					}
					// PaintRow runs after the row background and before any cell, so it can draw
					// under the cell text.
					PaintRow?.Invoke(gr, row);
					for (int c = 0; c < allColumns.Count; c++)
					{
						TableColumn column = allColumns[c];
						// Skips columns that are missing, hidden, or beyond this row's cell count.
						// A shown column still advances left so later cells stay aligned with
						// their headers.
						if (column == null || !column.Visible || column.Hidden || column.columnIndex >= row.Cells.Count)
						{
							if (column != null && column.Visible && !column.Hidden)
							{
								left += column.ColumnWidth * (column.IsPercentWidth ? 1.0 : scale);
							}
							continue;
						}
						GridStyle cell = row.Cells[column.columnIndex];
						// textRect is the cell area inset by cellPadding on both sides, while
						// cellRect is the full cell. Both are reused for every cell.
						textRect.X = (int)Math.Round(left + cellPadding);
						textRect.Y = top;
						if (column.IsPercentWidth)
						{
							textRect.Width = (int)column.ColumnWidth - 2 * cellPadding;
						}
						else
						{
							textRect.Width = (int)Math.Round(column.ColumnWidth * scale) - 2 * cellPadding;
						}
						cellRect.X = (int)Math.Round(left);
						cellRect.Y = top;
						if (column.IsPercentWidth)
						{
							cellRect.Width = (int)column.ColumnWidth;
						}
						else
						{
							cellRect.Width = (int)Math.Round(column.ColumnWidth * scale);
						}
						// Cell bounds are rewritten on each paint from the current layout.
						cell.Bounds = cellRect;
						// Text brush order: selection, then rows with IsVisible set, then the
						// cell, row and column brushes. The alternate or plain text brush is the
						// fallback.
						SolidBrush cellTextBrush = (odd && alternateRows) ? alternateTextBrush : textBrush;
						if (selected && (selectionMode == SelectionMode.from_start_to_line || (selectionMode & SelectionMode.copy_rows) != 0 || (selectionMode & SelectionMode.row_selection) != 0))
						{
							cellTextBrush = selectedTextBrush;
						}
						else if (row.IsVisible)
						{
							cellTextBrush = highlightTextBrush;
						}
						else if (cell.TextBrush != null)
						{
							cellTextBrush = cell.TextBrush;
						}
						else if (row.TextBrush != null)
						{
							cellTextBrush = row.TextBrush;
						}
						else if (column.TextBrush != null)
						{
							cellTextBrush = column.TextBrush;
						}
						SolidBrush cellBackBrush = null;
						// Cell backgrounds apply only to unselected cells or when selection draws
						// nothing. The alternate-row column fill is shifted one pixel right, then
						// restored.
						if (!selected || selectionMode == SelectionMode.nothing)
						{
							if (cell.BackBrush != null)
							{
								cellBackBrush = cell.BackBrush;
							}
							else if (alternateRows && odd && column.BackBrush != null)
							{
								cellRect.X++;
								gr.FillRectangle(column.BackBrush, cellRect);
								cellRect.X--;
							}
						}
						if (cellBackBrush != null)
						{
							// In the modes without vertical lines, the fill is one pixel wider so
							// neighbouring cell fills meet. The width is restored right after.
							if (gridMode == GridSizeMode.grid_ignore || gridMode == GridSizeMode.grid_horizontal)
							{
								cellRect.Width++;
							}
							gr.FillRectangle(cellBackBrush, cellRect);
							if (gridMode == GridSizeMode.grid_ignore || gridMode == GridSizeMode.grid_horizontal)
							{
								cellRect.Width--;
							}
						}
						// Cells with 5 pixels or less of text width draw nothing, including
						// controls and search highlight.
						if (textRect.Width > 5)
						{
							// Format order: cell, then column, then right alignment, then
							// defaultFormat.
							StringFormat format = defaultFormat;
							if (cell.TextFormat != null)
							{
								format = cell.TextFormat;
							}
							else if (column.TextFormat != null)
							{
								format = column.TextFormat;
							}
							else if (column.Alignment == ColumnAlignment.right)
							{
								format = rightFormat;
							}
							format.SetTabStops(0f, new float[1]
							{
								20f
							});
							// For right-to-left layouts, a copy of the format gets the direction
							// flag. This copy is the one disposed after the highlight is drawn.
							if (rightToLeft && column.Alignment != ColumnAlignment.left)
							{
								format = new StringFormat(format)
								{
									FormatFlags = (format.FormatFlags | StringFormatFlags.DirectionRightToLeft)
								};
							}
							// Font order: the cell font, then the column font, then the control
							// font.
							Font cellFont = font;
							if (cell.Font != null)
							{
								cellFont = cell.Font;
							}
							else if (column.CellFont != null)
							{
								cellFont = column.CellFont;
							}
							// Only the entry at position 0 of allColumns gets the tree or group
							// indent. Rows with an expander, or any row when groups collapse,
							// indent 17 pixels. Other rows indent 6.
							if (c == 0)
							{
								if ((groupColumnIndex != -1 && !column.IsPercentWidth) || treeMode)
								{
									if (collapsibleGroups || row.HasChildren)
									{
										textRect.X += 17;
										textRect.Width -= 17;
									}
									else
									{
										textRect.X += 6;
										textRect.Width -= 6;
									}
									// The expander box uses the row's ExpanderBounds shrunk by one
									// pixel. It is drawn as a minus sign, with a vertical stroke
									// added while the row is collapsed.
									if (row.HasChildren)
									{
										Rectangle expander = row.ExpanderBounds;
										bool expanderHot = expander.Contains(mousePosition);
										expander.Width--;
										expander.Height--;
										Pen pen = expanderHot ? expanderHotPen : expanderPen;
										gr.DrawRectangle(pen, expander);
										expander.Inflate(-3, -3);
										gr.DrawLine(pen, expander.Left, expander.Top + expander.Height / 2, expander.Right, expander.Top + expander.Height / 2);
										if (!row.IsExpanded)
										{
											gr.DrawLine(pen, expander.Left + expander.Width / 2, expander.Top, expander.Left + expander.Width / 2, expander.Bottom);
										}
									}
								}
							}
							// highlightRect is where search matches are drawn. Some control and
							// renderer branches below move it.
							Rectangle highlightRect = textRect;
							// Cells with a control format are drawn as controls when the cell is
							// not enabled or has a linked filter. Each kind that reads Value casts
							// it, so Value must hold the expected type.
							if ((!cell.IsEnabled || cell.HasLinkedFilter) && cell.Format != null && cell.Format.HasControl)
							{
								CellFormat cellFormat = cell.Format;
								// Kind 173 draws a 16x17 checkbox at the left, vertically centred,
								// then the text 18 pixels further right if more than 5 pixels
								// remain.
								if (cellFormat.ControlKind == 173 && cell.Value != null)
								{
									DrawCheckBox(gr, new Rectangle(textRect.X + 2, textRect.Y + (textRect.Height - 17) / 2, 16, 17), true, (bool)cell.Value ? CheckState.Checked : CheckState.Unchecked, cellRect.Contains(mousePosition), cellFormat.InvalidCheckbox);
									textRect.X += 18;
									textRect.Width -= 18;
									if (textRect.Width > 5)
									{
										gr.DrawString(cell.Text, cellFont, cellTextBrush, textRect, format);
									}
								}
								else if (cellFormat.ControlKind == 4 && cell.Value != null)
								{
									// Kind 4 draws a 15x15 checkbox centred in the text area, with
									// no text.
									DrawCheckBox(gr, new Rectangle(textRect.X + (textRect.Width - 16) / 2, textRect.Y + (textRect.Height - 17) / 2, 15, 15), cell.CheckBoxEnabled, (bool)cell.Value ? CheckState.Checked : CheckState.Unchecked, cellRect.Contains(mousePosition), cellFormat.InvalidCheckbox);
								}
								else if (cellFormat.ControlKind == 51 && cell.Value != null)
								{
									// Kind 51 rebuilds LinkBounds each paint. Key 0 holds the
									// measured text plus 2 pixels. The text is underlined while
									// the mouse is over that rectangle, and the temporary
									// underline font is disposed after drawing.
									cellFormat.LinkBounds = new Dictionary<int, Rectangle>();
									SizeF linkSize = gr.MeasureString(cell.Text, cellFont);
									Rectangle linkRect = new Rectangle(textRect.X, textRect.Y, (int)linkSize.Width + 2, textRect.Height);
									cellFormat.LinkBounds[0] = linkRect;
									Font linkFont = linkRect.Contains(mousePosition) ? new Font(cellFont, FontStyle.Underline) : null;
									ThemeManager.DrawShadowText(cell.Text, linkFont ?? cellFont, gr, ThemeManager.Current2().ThemePalette.LinkColorBrush, ThemeManager.Current2().ThemePalette.LinkShadowColorBrush, textRect, format, TextAlignment.Left);
									linkFont?.Dispose();
								}
								else if (cellFormat.ControlKind == 208 && cell.Value != null)
								{
									// Kind 208 stores the value text under key 1 and the localized
									// refresh link under key 0. The link starts 10 pixels after
									// the measured value.
									cellFormat.LinkBounds = new Dictionary<int, Rectangle>();
									SizeF valueSize = gr.MeasureString(cell.Text, cellFont);
									Rectangle valueRect = new Rectangle(textRect.X, textRect.Y, (int)valueSize.Width + 2, textRect.Height);
									cellFormat.LinkBounds[1] = valueRect;
									gr.DrawString(cell.Text, cellFont, cellTextBrush, textRect, format);
									string refreshText = Localizer.GetString("InstrumentDetailsPanel.YTM.RefreshLink");
									SizeF refreshSize = gr.MeasureString(refreshText, cellFont);
									int refreshOffset = valueRect.Width + 10;
									Rectangle refreshLinkRect = new Rectangle(textRect.X + refreshOffset, textRect.Y, (int)refreshSize.Width + 2, textRect.Height);
									cellFormat.LinkBounds[0] = refreshLinkRect;
									Rectangle refreshTextRect = new Rectangle(textRect.X + refreshOffset, textRect.Y, textRect.Width - refreshOffset, textRect.Height);
									ThemeManager.DrawShadowText(refreshText, refreshLinkRect.Contains(mousePosition) ? new Font(cellFont, FontStyle.Underline) : cellFont, gr, ThemeManager.Current2().ThemePalette.LinkColorBrush, ThemeManager.Current2().ThemePalette.LinkShadowColorBrush, refreshTextRect, format, TextAlignment.Left);
								}
								else if (cellFormat.ControlKind == 174)
								{
									// Kind 174 draws a button over the whole cell inset by 2
									// pixels, and search highlight then uses that area too.
									highlightRect = new Rectangle(cellRect.Left + 2, cellRect.Top + 2, cellRect.Width - 2, cellRect.Height - 3);
									if (cellFormat.Skinned)
									{
										if (!string.IsNullOrEmpty(cell.Text))
										{
											if (cell.IsEnabled && cellFormat.PressedImage != null)
											{
												ThemeManager.DrawAdvancedButton(gr, cellFormat.PressedImage, highlightRect, AdvancedButtonGroupLocation.single, true);
											}
											else if (cell.Bounds.Contains(mousePosition) && cellFormat.HotImage != null)
											{
												ThemeManager.DrawAdvancedButton(gr, cellFormat.HotImage, highlightRect, AdvancedButtonGroupLocation.single, true);
											}
											else
											{
												ThemeManager.DrawAdvancedButton(gr, cellFormat.NormalImage, highlightRect, AdvancedButtonGroupLocation.single, true);
											}
											gr.DrawString(cell.Text, Font, Brushes.WhiteSmoke, highlightRect, Utils.CenteredFormat);
										}
									}
									else
									{
										// The unskinned button counts as hot only when the hover
										// hit is not on a scroll bar. It uses pressed images for
										// enabled cells with a linked filter, and text when no
										// image is set.
										bool buttonHot = cell.Bounds.Contains(mousePosition) && hoverHit != null && hoverHit.Area != HitTestArea.ScrollBar;
										Image image;
										if (cell.IsEnabled && cell.HasLinkedFilter)
										{
											image = (buttonHot ? cellFormat.PressedHotImage : cellFormat.PressedImage);
										}
										else if (buttonHot && cellFormat.HotImage != null)
										{
											image = cellFormat.HotImage;
										}
										else
										{
											image = cellFormat.NormalImage;
										}
										if (image != null)
										{
											// The image is centred, with 2 pixels kept below.
											// Example: a 40x20 area and a 16x16 image place it 12
											// pixels in and 1 down.
											int x = highlightRect.X + (highlightRect.Width - image.Width) / 2;
											int y = highlightRect.Y + (highlightRect.Height - image.Height - 2) / 2;
											gr.DrawImageUnscaled(image, x, y, image.Width, image.Height);
										}
										else
										{
											gr.DrawString((cell.Text != null) ? cell.Text : string.Empty, Font, ThemeManager.Current2().ThemePalette.Button_text_defaultBrushAsync, highlightRect, Utils.CenteredFormat);
										}
									}
								}
								else if (cellFormat.ControlKind == 2 && cell.Value != null)
								{
									// Kind 2 paints a 47-pixel colour swatch. Value may be an ARGB
									// int or a Color.
									Color color = (cell.Value is int) ? Color.FromArgb((int)cell.Value) : ((Color)cell.Value);
									Rectangle colorRect = new Rectangle(cellRect.Left + 1, cellRect.Top, 47, cellRect.Height);
									ColorBoxPainter.DrawColorBox(gr, colorRect, color, cellFormat.ColorBoxStyle, AdvancedButtonState.force_normal, IconSize.Small);
								}
								else if (column.Renderer != null)
								{
									CellPaintEventArgs rendererArgs = new CellPaintEventArgs(this, row.Item, column.columnIndex, cell, cellFont, format, cellTextBrush, textRect);
									column.Renderer.DrawCell(gr, rendererArgs);
									if (!rendererArgs.Handled)
									{
										gr.DrawString(cell.Text, cellFont, cellTextBrush, textRect, format);
									}
								}
								else
								{
									gr.DrawString(cell.Text, cellFont, cellTextBrush, textRect, format);
								}
							}
							else
							{
								// Cells without a control take this path. measureTextFit records
								// whether the text fits on one line, using a 100000-pixel layout
								// width so it is measured without wrapping.
								if (measureTextFit)
								{
									cell.TextFits = (gr.MeasureString(cell.Text, cellFont, 100000, format).Width <= (float)textRect.Width);
								}
								// The DrawCell event takes priority over a column renderer. Both
								// fall back to plain text unless they set Handled or the column is
								// owner-drawn.
								if (DrawCell != null)
								{
									CellPaintEventArgs drawArgs = new CellPaintEventArgs(this, row.Item, column.columnIndex, cell, cellFont, format, cellTextBrush, textRect);
									DrawCell(gr, drawArgs);
									if (!drawArgs.Handled && !column.OwnerDrawn)
									{
										gr.DrawString(cell.Text, cellFont, cellTextBrush, textRect, format);
									}
								}
								else if (column.Renderer != null)
								{
									CellPaintEventArgs rendererArgs = new CellPaintEventArgs(this, row.Item, column.columnIndex, cell, cellFont, format, cellTextBrush, textRect);
									column.Renderer.DrawCell(gr, rendererArgs);
									if (!rendererArgs.Handled && !column.OwnerDrawn)
									{
										gr.DrawString(cell.Text, cellFont, cellTextBrush, textRect, format);
									}
									else
									{
										// When a renderer handled drawing, its TextBounds tell the
										// search highlight where the text ended up.
										highlightRect = rendererArgs.TextBounds;
									}
								}
								else if (!column.OwnerDrawn)
								{
									highlightRect = textRect;
									// Text as wide as the cell or wider is drawn 3 pixels lower.
									if (Math.Floor(gr.MeasureString(cell.Text, cellFont).Width) >= (float)textRect.Width)
									{
										highlightRect.Y += 3;
										highlightRect.Height -= 3;
									}
									gr.DrawString(cell.Text, cellFont, cellTextBrush, highlightRect, format);
								}
							}
							Brush matchBrush = highlightBrush;
							Brush matchBackBrush = highlightBackBrush;
							if (alternateHighlight)
							{
								matchBrush = altHighlightBrush;
								matchBackBrush = altHighlightBackBrush;
							}
							// Search matches are marked over the text of each drawn cell, using
							// the alternate highlight colours when alternateHighlight is set.
							ThemeManager.DrawSearchHighlight(gr, matchBrush, matchBackBrush, cell.Text, searchText, cellFont, highlightRect, format, true);
							if (rightToLeft && column.Alignment != ColumnAlignment.left)
							{
								format.Dispose();
							}
						}
						// The same width rule as the header pass keeps cells under their headers.
						left += column.ColumnWidth * (column.IsPercentWidth ? 1.0 : scale);
					}
					top += rowHeight;
					// Stops once the next row would start past the body, so rows below the
					// viewport are never laid out.
					if (top + 1 >= bodyHeight)
					{
						break;
					}
				}
			}
			// Second pass over shown columns, using header bounds from the first pass. It draws
			// the sort and filter icons and the vertical lines over the rows.
			for (int c = 0; c < allColumns.Count; c++)
			{
				TableColumn column = allColumns[c];
				if (column == null || !column.Visible || column.Hidden)
				{
					continue;
				}
				if (sortIndicatorEnabled)
				{
					// Sort indicator bounds are set for every shown column while sorting is
					// enabled. The icon is drawn only for the sorted column without a header
					// checkbox.
					column.SortIndicatorBounds.X = column.HeaderBounds.X + 2;
					column.SortIndicatorBounds.Y = column.HeaderBounds.Top + 1;
					column.SortIndicatorBounds.Width = 16;
					column.SortIndicatorBounds.Height = column.HeaderBounds.Height - 2;
					if (!column.HasHeaderCheckBox && sortColumnIndex == column.columnIndex)
					{
						Bitmap bitmap;
						if (sortIndicatorHover && column.SortIndicatorBounds.Contains(mousePosition))
						{
							bitmap = (sortDescending ? sortDescHotImage : sortAscHotImage);
						}
						else
						{
							bitmap = (sortDescending ? sortDescImage : sortAscImage);
						}
						gr.DrawImageUnscaledAndClipped(bitmap, new Rectangle(ThemeManager.CenterIn(column.SortIndicatorBounds, bitmap.Size), bitmap.Size));
					}
				}
				if (!filterButtonsHidden && ShowGridLines && column.Filterable)
				{
					// The filter button takes the 17 pixels at the header's right edge. Its icon
					// shows only while the header is hovered or the filter is active.
					column.FilterButtonBounds.X = column.HeaderBounds.Right - 17;
					column.FilterButtonBounds.Y = column.HeaderBounds.Top + 1;
					column.FilterButtonBounds.Width = 16;
					column.FilterButtonBounds.Height = column.HeaderBounds.Height - 2;
					Image filterIcon = column.FilterButtonBounds.Contains(mousePosition) ? filterHotImage : filterImage;
					if (column.HeaderBounds.Contains(mousePosition) || column.FilterActive)
					{
						gr.DrawImageUnscaledAndClipped(filterIcon, new Rectangle(ThemeManager.CenterIn(column.FilterButtonBounds, filterIcon.Size), filterIcon.Size));
					}
				}
				// Vertical lines stop at the shorter of content and body. grid_ignore limits them
				// to the header row, and fullHeightLines extends them to the control height.
				int lineHeight = Math.Min(contentHeight, bodyHeight);
				if (gridMode == GridSizeMode.grid_ignore)
				{
					lineHeight = rowHeight;
				}
				if (fullHeightLines)
				{
					lineHeight = Height;
				}
				if (gridMode == GridSizeMode.vertical_divider_only || gridMode == GridSizeMode.grid)
				{
					// In fill mode the last column gets no line, since its right edge is the table
					// edge.
					if (column != lastColumn || !fillWidth)
					{
						gr.DrawLine(gridPen, column.HeaderBounds.Right, 0, column.HeaderBounds.Right, lineHeight - 1);
					}
				}
				if (headerDividers)
				{
					gr.DrawLine(gridPen, column.HeaderBounds.Right, 0, column.HeaderBounds.Right, column.HeaderBounds.Height - 1);
				}
			}
			top = 0;
			// Horizontal lines: the top line and the line under the header are drawn in every grid
			// mode. Lines between rows appear only in grid_horizontal and grid. The loop draws
			// rowCount plus header plus one lines, each one pixel above its row top.
			if (gridMode != GridSizeMode.grid_ignore && lastColumn != null)
			{
				int lineCount = rowCount + (headerVisible ? 1 : 0);
				bool horizontalLines = gridMode == GridSizeMode.grid_horizontal || gridMode == GridSizeMode.grid;
				for (int line = 0; line <= lineCount; line++)
				{
					if (line == 0 || line == (headerVisible ? 1 : 0))
					{
						gr.DrawLine(gridPen, 0, top - 1, tableWidth, top - 1);
					}
					else if (horizontalLines)
					{
						gr.DrawLine(gridPen, 0, top - 1, tableWidth, top - 1);
					}
					top += rowHeight;
				}
				// vertical_divider_only closes the table with one line under the last row, unless
				// lines run full height.
				if (gridMode == GridSizeMode.vertical_divider_only && !fullHeightLines)
				{
					top -= rowHeight;
					gr.DrawLine(gridPen, 0, top, fillWidth ? availableWidth : ((int)totalColumnWidth), top);
				}
			}
			else if (headerVisible)
			{
				gr.DrawLine(gridPen, 0, 0, availableWidth, 0);
			}
			// Group label text comes from the item type when the key is an item type, so the key
			// must then parse as an int. Otherwise it uses FormatGroup, or the first child's
			// group-column text when that column compares by text.
			for (int g = 0; g < groupRows.Count; g++)
			{
				TopLevelRow groupRow = groupRows[g];
				string text = groupRow.GroupKey;
				if (groupKeyIsItemType)
				{
					if (!string.IsNullOrEmpty(text))
					{
						text = ItemFormatter.FormatItemType(int.Parse(text));
					}
				}
				else if (FormatGroup != null)
				{
					text = FormatGroup(text);
				}
				else if (groupColumnIndex != -1 && columnComparingTypes[groupColumnIndex] == QuickTableComparingType.ByText && groupRow.Children.Count > 0)
				{
					text = groupRow.Children[0].Cells[groupColumnIndex].Text;
				}
				// Only collapsible groups show a hover fill.
				if (groupRow.Bounds.Contains(mousePosition) && collapsibleGroups)
				{
					gr.FillRectangle(groupHotBrush, groupRow.Bounds);
				}
				else
				{
					gr.FillRectangle(groupBackBrush, groupRow.Bounds);
				}
				// The expand icon is centred in a 10-pixel strip starting 9 pixels into the row.
				Rectangle iconRect = groupRow.Bounds;
				iconRect.Width = 10;
				iconRect.X += 9;
				if (collapsibleGroups)
				{
					if (groupRow.IsExpanded)
					{
						gr.DrawImageUnscaled(expandedImage, ThemeManager.CenterIn(iconRect, expandedImage.Size));
					}
					else
					{
						gr.DrawImageUnscaled(collapsedImage, ThemeManager.CenterIn(iconRect, collapsedImage.Size));
					}
				}
				Rectangle labelRect = groupRow.Bounds;
				labelRect.Width = (int)gr.MeasureString(text, Font).Width + 5;
				// The label X is absolute, 26 with an icon or 9 without, so it does not move with
				// horizontal scrolling.
				labelRect.X = (collapsibleGroups ? 26 : 9);
				labelRect.Y += 2;
				labelRect.Height -= 4;
				ThemeManager.DrawShadowText(text, Font, gr, groupTextBrush, null, labelRect, defaultFormat, TextAlignment.Left);
				// Group summaries are drawn in their column's header range. The first shown column
				// is skipped, using the id stored on the previous paint, and so is any summary
				// that would overlap the label.
				for (int s = 0; s < summaryColumnIndices.Count; s++)
				{
					int summaryIndex = summaryColumnIndices[s];
					if (summaryIndex != firstColumnId)
					{
						TableColumn summaryColumn = columnsByIndex[summaryIndex];
						if (summaryColumn.Visible)
						{
							Rectangle summaryRect = new Rectangle(summaryColumn.HeaderBounds.Left, groupRow.Bounds.Y, summaryColumn.HeaderBounds.Width, rowHeight);
							if (!summaryRect.IntersectsWith(labelRect))
							{
								StringFormat summaryFormat = defaultFormat;
								if (summaryColumn.FooterFormat != null)
								{
									summaryFormat = summaryColumn.FooterFormat;
								}
								else if (summaryColumn.Alignment == ColumnAlignment.right)
								{
									summaryFormat = rightFormat;
								}
								Font summaryFont = font;
								gr.DrawString(groupRow.Cells[summaryIndex].Text, summaryFont, groupTextBrush, summaryRect, summaryFormat);
							}
						}
					}
				}
			}
			// grid_ignore skips the line loop above, so the header still gets its bottom line
			// here.
			if (gridMode == GridSizeMode.grid_ignore && headerVisible)
			{
				gr.DrawLine(gridPen, 0, rowHeight - 1, availableWidth, rowHeight - 1);
			}
			left = -horizontalOffset;
			if (!footerSuppressed && showFooter)
			{
				// The footer sits at the body's bottom, raised 6 pixels when the horizontal bar
				// from the previous paint is shown.
				int footerTop = bodyHeight - (horizontalScrollVisible ? 6 : 0);
				Rectangle footerRect = new Rectangle(0, footerTop, tableWidth, rowHeight);
				if (footerBackBrush != null)
				{
					gr.FillRectangle(footerBackBrush, footerRect);
				}
				for (int c = 0; c < allColumns.Count; c++)
				{
					TableColumn column = allColumns[c];
					if (column.Visible && !column.Hidden)
					{
						if (column.ShowFooterValue && column.HasFooterValue)
						{
							// Footer width uses the scale only for fixed-width columns, like the
							// advance below.
							Rectangle valueRect = new Rectangle((int)Math.Round(left), footerTop, (int)Math.Round(column.IsPercentWidth ? column.ColumnWidth : (column.ColumnWidth * scale)), rowHeight);
							valueRect.Inflate(-cellPadding, 0);
							StringFormat footerStringFormat = defaultFormat;
							if (column.FooterFormat != null)
							{
								footerStringFormat = column.FooterFormat;
							}
							else if (column.Alignment == ColumnAlignment.right)
							{
								footerStringFormat = rightFormat;
							}
							SolidBrush footerBrush = textBrush;
							if (footerTextBrush != null)
							{
								footerBrush = footerTextBrush;
							}
							Font footerFont = font;
							gr.DrawString(column.FooterText, footerFont, footerBrush, valueRect, footerStringFormat);
						}
						left += (column.IsPercentWidth ? column.ColumnWidth : (column.ColumnWidth * scale));
					}
				}
				gr.DrawLine(gridPen, 0, footerTop, tableWidth, footerTop);
			}
			// During a column resize a dashed line marks the dragged column's right edge. The
			// scroll offset resets when no horizontal bar is shown.
			if (dragState == DragState.ColumnResize && dragColumnIndex != -1)
			{
				Pen resizePen = new Pen(ThemeManager.Current2().ThemePalette.QuickTable_BlueColumnResizeColor);
				resizePen.Width = 2f;
				resizePen.DashStyle = DashStyle.Dash;
				gr.DrawLine(resizePen, columnsByIndex[dragColumnIndex].HeaderBounds.Right, 0, columnsByIndex[dragColumnIndex].HeaderBounds.Right, bodyHeight);
				resizePen.Dispose();
				if (!horizontalScrollVisible && horizontalOffset > 0)
				{
					horizontalOffset = 0;
				}
			}
			// In stay_cell_and_full_row mode with a border colour set, the hovered row gets an
			// outline.
			if (selectionMode == SelectionMode.stay_cell_and_full_row && hoverHit != null && hoverHit.RowIndex != -1 && selectionBorderColor != Color.Empty)
			{
				gr.DrawRectangle(selectionBorderPen, rows[hoverHit.RowIndex].Bounds.X, rows[hoverHit.RowIndex].Bounds.Y, rows[hoverHit.RowIndex].Bounds.Width - 2, rows[hoverHit.RowIndex].Bounds.Height);
			}
			// Moving a column draws a header ghost at the mouse plus dragOffset. The ghost is
			// outlined in the accent pen over another column and in gray over itself.
			if (dragState == DragState.ColumnMove && dragColumnIndex != -1)
			{
				int targetIndex = -1;
				if (hoverHit != null)
				{
					targetIndex = hoverHit.ColumnIndex;
				}
				Pen samePlacePen = new Pen(Color.DarkGray);
				samePlacePen.DashStyle = DashStyle.Dash;
				Pen targetPen = new Pen(ThemeManager.Current2().ThemePalette.QuickTable_BlueColumnResizeColor);
				targetPen.DashStyle = DashStyle.Dash;
				SolidBrush ghostBrush = headerBackBrush;
				Rectangle ghostRect = new Rectangle(mousePosition.X + (int)dragOffset, 0, columnsByIndex[dragColumnIndex].HeaderBounds.Width, columnsByIndex[dragColumnIndex].HeaderBounds.Height);
				gr.FillRectangle(ghostBrush, ghostRect);
				gr.DrawRectangle((targetIndex != dragColumnIndex) ? targetPen : samePlacePen, ghostRect);
				Font ghostFont = font;
				if (tableColumns[dragColumnIndex].HeaderFont != null)
				{
					ghostFont = columnsByIndex[dragColumnIndex].HeaderFont;
				}
				SolidBrush ghostTextBrush = headerTextBrush;
				gr.DrawString(tableColumns[dragColumnIndex].HeaderText, ghostFont, ghostTextBrush, ghostRect, headerFormat);
				targetPen.Width = 2f;
				// The drop marker goes at the right edge of a right neighbour and the left edge of
				// a left neighbour. Otherwise it depends on which half of the target the mouse is
				// in. X 0 becomes 1 so the line stays visible.
				if (targetIndex != -1 && targetIndex != dragColumnIndex)
				{
					int markerX = columnsByIndex[targetIndex].HeaderBounds.Right;
					if (tableColumns[targetIndex].DisplayIndex - columnsByIndex[dragColumnIndex].DisplayIndex == 1)
					{
						markerX = columnsByIndex[targetIndex].HeaderBounds.Right;
					}
					else if (tableColumns[targetIndex].DisplayIndex - columnsByIndex[dragColumnIndex].DisplayIndex == -1)
					{
						markerX = columnsByIndex[targetIndex].HeaderBounds.Left;
					}
					else if (targetIndex > -1 && columnsByIndex[targetIndex].HeaderBounds.Right - mousePosition.X > columnsByIndex[targetIndex].HeaderBounds.Width / 2)
					{
						markerX = columnsByIndex[targetIndex].HeaderBounds.Left;
					}
					if (markerX == 0)
					{
						markerX = 1;
					}
					gr.DrawLine(targetPen, markerX, rowHeight, markerX, tableHeight);
				}
				samePlacePen.Dispose();
				targetPen.Dispose();
			}
			// A row drag expects hoverHit to be set. The line goes above targets before the source
			// row and below the others.
			if (dragState == DragState.RowMove)
			{
				int targetRow = hoverHit.RowIndex;
				if (targetRow != -1)
				{
					Pen rowPen = new Pen(ThemeManager.Current2().ThemePalette.QuickTable_BlueColumnResizeColor);
					rowPen.DashStyle = DashStyle.Dash;
					rowPen.Width = 2f;
					Rectangle targetBounds = Rows[targetRow].Bounds;
					if (targetRow < dragSourceRowIndex)
					{
						gr.DrawLine(rowPen, targetBounds.X, targetBounds.Y, targetBounds.Right, targetBounds.Y);
					}
					else
					{
						gr.DrawLine(rowPen, targetBounds.Left, targetBounds.Bottom, targetBounds.Right, targetBounds.Bottom);
					}
					rowPen.Dispose();
				}
			}
			// A dashed focus frame marks the hovered cell when its format is a non-control kind
			// and the table is enabled, or when its column is editable. Either way the cell must
			// not be enabled.
			if (hoverHit != null && hoverHit.Area == HitTestArea.Cell && hoverHit.RowIndex != -1 && hoverHit.ColumnIndex != -1 && hoverHit.RowIndex < rows.Count && !(rows[hoverHit.RowIndex] is TopLevelRow))
			{
				GridStyle hoverCell = rows[hoverHit.RowIndex].Cells[hoverHit.ColumnIndex];
				bool showFocus = !tableDisabled && !hoverCell.IsEnabled && hoverCell.Format != null && hoverCell.Format.ControlKind != 174 && hoverCell.Format.ControlKind != 4 && hoverCell.Format.ControlKind != 51 && hoverCell.Format.ControlKind != 208;
				if (!showFocus && columnsByIndex[hoverHit.ColumnIndex].Editable && !hoverCell.IsEnabled)
				{
					showFocus = true;
				}
				if (showFocus)
				{
					Pen focusPen = new Pen(ThemeManager.Current2().ThemePalette.LinkColor);
					focusPen.DashStyle = DashStyle.Dash;
					gr.DrawRectangle(focusPen, hoverCell.Bounds.X + 1, hoverCell.Bounds.Y, hoverCell.Bounds.Width - 2, hoverCell.Bounds.Height - 2);
					focusPen.Dispose();
				}
			}
			// A disabled table gets a tint over everything drawn so far, but scroll bars and later
			// items are drawn over it.
			if (tableDisabled)
			{
				gr.FillRectangle(ThemeManager.Current2().ThemePalette.QuickTable_DisableTableColorBrush, ClientRectangle);
			}
			// rowStep spreads the track over all visible rows, plus one for a footer, and the
			// thumb covers pageRowCount of them. The thumb is at least 17 pixels. Example: track
			// 160, 200 rows and page 10 give a thumb of 8, drawn as 17, and a correction of 9 that
			// shortens the next paint's track.
			if (verticalScrollVisible)
			{
				vScrollTrack.X = tableWidth - 6 - (hasBorder ? 1 : 0);
				vScrollTrack.Y = (headerVisible ? rowHeight : 0);
				vScrollTrack.Width = 6;
				vScrollTrack.Height = ((horizontalScrollVisible ? (tableHeight - hScrollTrack.Height - 1) : tableHeight) - (headerVisible ? rowHeight : 0));
				double trackLength = vScrollTrack.Height - thumbLengthCorrection + (horizontalScrollVisible ? 1 : 0);
				double rowStep = trackLength / (visibleRowCount + ((footerSuppressed || !showFooter) ? 0 : 1));
				vScrollThumb.X = vScrollTrack.X - 1;
				vScrollThumb.Y = (int)(rowStep * firstRowIndex) + rowHeight - (headerVisible ? 1 : 21);
				vScrollThumb.Width = vScrollTrack.Width + 1;
				double thumbLength = rowStep * pageRowCount;
				int thumbHeight = (int)thumbLength;
				thumbLengthCorrection = ((thumbHeight > 17 || double.IsInfinity(thumbLength)) ? 0.0 : (17.0 - thumbLength));
				vScrollThumb.Height = ((thumbHeight < 17) ? 17 : thumbHeight);
				scrollUpButton = new Rectangle(vScrollTrack.X, vScrollTrack.Y + 1, 6, 6);
				scrollDownButton = new Rectangle(vScrollTrack.X, vScrollTrack.Bottom - 6, 6, 6);
				// The vertical bar is drawn only when the track is longer than the minimum thumb
				// and tooltips are off.
				if (!scrollBarsHidden && !IsTooltipEnabled && trackLength > 17.0)
				{
					NativePaint.DrawTrack(gr, vScrollTrack, scrollBarAlpha);
					if (vScrollTrack.Contains(mousePosition) || vScrollDragging)
					{
						NativePaint.DrawVerticalThumb(gr, vScrollThumb, NativePaint.ThumbState.Hot, scrollBarAlpha);
					}
					else
					{
						NativePaint.DrawVerticalThumb(gr, vScrollThumb, NativePaint.ThumbState.Normal, scrollBarAlpha);
					}
				}
			}
			else
			{
				vScrollTrack.Width = 0;
				vScrollThumb.Width = 0;
			}
			// The horizontal bar is decided after the vertical one and only outside fill mode.
			// Example: columns of 900 pixels in 600 give a 300-pixel scroll range.
			horizontalScrollVisible = (!fillWidth && totalColumnWidth > availableWidth);
			if (horizontalScrollVisible)
			{
				hScrollTrack.X = 0;
				hScrollTrack.Y = tableHeight - 6 - 1;
				hScrollTrack.Width = (verticalScrollVisible ? (tableWidth - vScrollTrack.Width - 1) : tableWidth);
				hScrollTrack.Height = 6;
				// The thumb uses a ratio 5 pixels wider than hScrollRatio, and its position scales
				// the offset by that ratio.
				hScrollRatio = availableWidth / totalColumnWidth;
				double thumbRatio = (availableWidth + 5) / totalColumnWidth;
				hScrollThumb.X = (int)(horizontalOffset * thumbRatio);
				hScrollThumb.Y = hScrollTrack.Y - 1;
				hScrollThumb.Width = (int)(thumbRatio * availableWidth) - 3;
				hScrollThumb.Height = hScrollTrack.Height + 1;
				scrollLeftButton = new Rectangle(hScrollTrack.X + 1, hScrollTrack.Y, 6, 6);
				scrollRightButton = new Rectangle(hScrollTrack.Right - 6, hScrollTrack.Y, 6, 6);
				// Clamps the offset so shrinking columns or widening the control cannot leave
				// blank space at the right.
				maxHorizontalOffset = (int)(totalColumnWidth - availableWidth);
				if (horizontalOffset > maxHorizontalOffset)
				{
					horizontalOffset = maxHorizontalOffset;
				}
				if (!scrollBarsHidden)
				{
					NativePaint.DrawTrack(gr, hScrollTrack, 255);
					if (hScrollTrack.Contains(mousePosition) || hScrollDragging)
					{
						NativePaint.DrawHorizontalThumb(gr, hScrollThumb, NativePaint.ThumbState.Hot, false);
					}
					else
					{
						NativePaint.DrawHorizontalThumb(gr, hScrollThumb, NativePaint.ThumbState.Normal, false);
					}
				}
			}
			else
			{
				// Without a horizontal bar the offset is reset so no columns stay hidden to the
				// left.
				horizontalOffset = 0;
				hScrollTrack.Width = 0;
				hScrollThumb.Width = 0;
			}
			if (lastColumn != null)
			{
				// These ids are stored for later use. The group summary pass reads firstColumnId
				// on the next paint.
				lastColumnId = lastColumn.Id;
			}
			if (firstColumn != null)
			{
				firstColumnId = firstColumn.Id;
			}
			lastPaintedRows = visibleRows;
			// With no rows, the empty text is centred together with a 42-pixel icon area. When
			// that does not fit, only the text is drawn, centred.
			if (rows.Count == 0 && !string.IsNullOrEmpty(EmptyText))
			{
				int textLeft = (Width - (int)gr.MeasureString(EmptyText, font).Width - 42) / 2;
				if (textLeft > 0)
				{
					gr.DrawImageUnscaled(emptyImage, textLeft, ClientRectangle.Height / 2 - 16);
					gr.DrawString(EmptyText, font, textBrush, (float)(textLeft + 42), (float)(ClientRectangle.Height / 2 - font.Height / 2));
				}
				else
				{
					gr.DrawString(EmptyText, font, textBrush, ClientRectangle, centerFormat);
				}
			}
			if (hasBorder)
			{
				gr.DrawRectangle(ThemeManager.Current2().ThemePalette.Window_DarkBorderColorPenAsync, 0, 0, Width - 1, Height - 1);
			}
			AfterDrawTable?.Invoke(gr, this);
			// The callback runs on this paint and again on the next, after the flag is set. It is
			// cleared after the second run.
			if (firstPaintCallback != null)
			{
				firstPaintCallback(this);
				if (firstPaintDone)
				{
					firstPaintCallback = null;
				}
				else
				{
					firstPaintDone = true;
				}
			}
			// Fills the corner where the two scroll tracks would meet.
			if (!fullWidth && horizontalScrollVisible)
			{
				gr.FillRectangle(cornerBrush, new Rectangle(tableWidth - 6 - 1, tableHeight - 6 - 1, 6, 6));
			}
		}
    }
}
