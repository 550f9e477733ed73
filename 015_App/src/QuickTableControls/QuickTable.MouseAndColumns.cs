/*
 * Handles mouse and keyboard input for a table control that draws its own rows, headers and
 * scrollbars, and manages the columns it shows. OnMouseDown hit-tests the press point and acts on
 * the area it gets: menus on right click, the scrollbars, column resizing, header auto-size, group
 * and tree toggles, row selection with Ctrl and Shift, and cell editing. Every vertical scroll
 * path passes its new position through ClampScrollPosition, assigns scrollOffset only when that
 * reports a change, and sets tableView.NeedsRedraw. ApplyColumns copies settings onto matching
 * columns and rebuilds formula columns through InsertColumns, then RefreshAll recomputes values,
 * colours, sorting and the column menu. The columns and tableColumns lists and the comparingTypes
 * array are indexed alike, and selectedItemIds holds row item ids that rowsByItemId maps back to
 * rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AccountLookup;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using Resources;
using Runtime.Script;
using TableAlerts;
using TradeContracts;
using App.Shared;
using ItemInfo = QuickTableControls.ColumnSetting;
using Condition2 = OrderTypes.Condition;
using ColumnKind = AccountSelection.ColumnAlignment2;
using ColumnDefinition = QuickTableControls.QuickTableColumn;

namespace QuickTableControls {

    /// <summary>
    /// QuickTable  class
    /// </summary>
    [ScreenName("QuickTable")]

    public partial class QuickTable : System.Windows.Forms.Control, ICSVFileWriter, IPropertyProvider, ISaveColumns,
    IQuickTableHost, IColumnSource, IColumnStateProvider,
    CellBase, ICommandHandler<QuickTableCommand>, IChartQuantityHost
    {

        /// <summary>
        /// Subscribing here subscribes to TableDoubleClick itself, so these handlers run whenever
        /// that event is raised.
        /// </summary>
        public event EventHandler RowDoubleClicked2
        {
            add { TableDoubleClick += value; }
            remove { TableDoubleClick -= value; }
        }

		/// <summary>
		/// Only single presses are handled, so the second press of a double click returns at once.
		/// The body sits in a try with an empty catch, so an exception skips the rest of the
		/// handling but still reaches base.OnMouseDown and the focus call.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Clicks != 1)
				return;
			if(this.InteractionMode == InteractionMode.Panning && e.Button == MouseButtons.Middle)
				return;
			wasDragged = false;
			bool NeedResetFocus = false;
			try
			{
				// OnMouseUp hit-tests this stored point to check that press and release fell on
				// the same header column. The group link test below also uses it.
				mouseDownLocation = e.Location;
				lastMouseLocation = mouseDownLocation;

				var HU = HitTest(e.Location);
                HitTestInfo2 PrevHU = null;
				bool handledByColumn = false;
				// A checkable interactive column gets the press first; handledByColumn records
				// whether it consumed it.
				if (HU.ColumnIndex >= 0)
				{
					InteractiveColumn interactiveColumn = tableColumns[HU.ColumnIndex]?.Handler as InteractiveColumn;
					if (interactiveColumn != null && interactiveColumn.IsCheckable)
						handledByColumn = interactiveColumn.HandleMouseDown(e);
				}
				// The previous hit is kept only when the column did not consume the press or rows
				// are selected; the selection code uses it to re-add that earlier row.
				if (!handledByColumn || selectedItemIds.Count > 0)
                    PrevHU = editingRow;
                editingRow = HU;
				dragColumnIndex = HU.ColumnIndex;
				hitRowIndex = HU.RowIndex;
				suppressFocus = false;
				// An open editor is committed before the press does anything else, so no editor
				// stays open over a changed selection or scroll position.
				if (IsEditing)
				{
					EndEdit(true);
				}

				// When the table is not locked, a right click on the header shows the column menu
				// at the cursor. Anywhere else it shows the context menu, which
				// beforeContextMenuShow handlers can cancel.
				if (!isLocked && e.Button == MouseButtons.Right)
				{ 
					if (HU.Area == HitArea.Header || HU.Area == HitArea.HeaderButton)
					{
						if (ShowColumnMenu)
						{
							ColumnsMenu.Show(Cursor.Position);
						}
					}
					else if (contextMenu != null && allowContextMenu)
					{
						CancelEventArgs args = new CancelEventArgs();
						if (beforeContextMenuShow != null)
							beforeContextMenuShow(this, args);
						if (!args.Cancel)
						{
							this.Cursor = Cursors.Default;
							contextMenu.Show(this, PointToClient(Cursor.Position));
						}
					}
				}
				else if (HU.Area == HitArea.VerticalScrollThumb)
				{
					IsHoverActive = false;
					isVerticalThumbDragging = true;
					InteractionMode = InteractionMode.ScrollingVertical;
					scrollDragOffset = scrollOffset - totalRowCount * e.Y / (scrollTrackHeight - 29);
				}
				else if (HU.Area == HitArea.ScrollUpButton || HU.Area == HitArea.ScrollDownButton)
				{
					int newScrollPos = HU.Area == HitArea.ScrollUpButton ? scrollOffset - 1 : scrollOffset + 1;
					if (ClampScrollPosition(ref newScrollPos))
					{
						if (AlwaysSelectSelectedRowOnScroll)
							UpdateScrollTarget(newScrollPos);

						scrollOffset = newScrollPos;
						tableView.NeedsRedraw = true;
					}
				}
				else if (HU.Area == HitArea.VerticalScrollTrack)
				{
					IsHoverActive = false;
					int newScrollPos = (e.Y * totalRowCount) / scrollTrackHeight;
					if (newScrollPos < 0)
						newScrollPos = 0;
					else
						if ((newScrollPos + visibleRowCount) >= totalRowCount)
							newScrollPos = totalRowCount - visibleRowCount;
					if (ClampScrollPosition(ref newScrollPos))
					{
						if (AlwaysSelectSelectedRowOnScroll)
							UpdateScrollTarget(newScrollPos);

						scrollOffset = newScrollPos;
						tableView.NeedsRedraw = true;
					}
					InteractionMode = InteractionMode.ScrollingVertical;
					scrollDragOffset = scrollOffset - totalRowCount * e.Y / (scrollTrackHeight - 29);
				}
				else if (HU.Area == HitArea.HorizontalScrollThumb)
				{
					isHorizontalThumbDragging = true;
					InteractionMode = InteractionMode.ScrollingHorizontal;
				}
				else if (HU.Area == HitArea.HorizontalScrollTrack)
				{
					ScrollHorizontal(e.Location.X - horizontalThumb.Right - (int)(horizontalOffset * horizontalScale));
				}
				else if (!isLocked && allowColumnResize
					&& (HU.Area == HitArea.HeaderSplitter || columnSelectMode == ColumnSelectMode.ByBorder && HU.Area == HitArea.ColumnEdge)
					&& !(ColumnResizeAvailableMode == QuickTableMode.ONLY_INNERS_WIDTH && HU.ColumnIndex == columns.Count - 1))
				{
					// lockedColumnIndex blocks resizing of that column only while the table is
					// interactive. scrollDragOffset is reused here to hold the column's starting
					// width, and Cursor.Clip keeps the mouse inside the control during the drag.
					if (lockedColumnIndex != HU.ColumnIndex || !IsInteractive)
					{
						InteractionMode = InteractionMode.ResizingColumn;
						dragColumnIndex = HU.ColumnIndex;
						if (dragColumnIndex != -1)
						{
							scrollDragOffset = columns[dragColumnIndex].Width;
						}
						if (Parent != null)
						{
						Cursor.Clip = Parent.RectangleToScreen(this.Bounds);
						}
					}
				}
				else if (!isLocked && HU.Area == HitArea.HeaderButton && !dragColumnsMode && autoSizeOnHeaderClick)
				{
					columns[HU.ColumnIndex].AutoResize();
					NeedResetFocus = true;
				}
				else
				{
					// Every other press counts as selection. A locked table returns here from
					// inside the try, so base.OnMouseDown and the focus call are skipped.
					InteractionMode = InteractionMode.Selecting;

					if (isLocked)
						return;

					if (HU.RowIndex != -1)
					{
						// On a group row, a click inside groupLinkRect whose group name has a
						// ColumnSetting raises the link click with its ProductId. Other clicks
						// toggle the group; Ctrl+click collapses or expands all groups, depending
						// on the state of the clicked group.
						GroupRow HC = rows[HU.RowIndex] as GroupRow;
						if (HC != null && groupingEnabled)
						{
							ItemInfo pp;
							if (groupLinkRect.Contains(mouseDownLocation) && ColumnSettingsByName.TryGetValue(HC.GroupName, out pp))
							{
								OnGroupLinkClicked(pp.ProductId);
							}
							else if (groupingEnabled)
							{
								if (!selectionMode.HasFlag(TableSelectionMode.KeepSelection))
								{
									selectedItemIds.Clear();
								}
								if (Control.ModifierKeys == Keys.Control)
								{
									if (HC.IsExpanded)
										CollapseAllGroups();
									else
										ExpandAllGroups();
								}
								else
								{
									HC.ToggleExpand();
								}

								// Expanding or collapsing changes the row count, so
								// ScrollToCurrent is stored in firstPaintCallback, the slot
								// ScheduleAfterPaint fills, to pull the offset back inside the new
								// range.
								firstPaintCallback = ScrollToCurrent;
							}
						}
						else if (rows[HU.RowIndex].Selectable)
						{
							// In tree mode, a click on a row's expander only toggles that row and
							// leaves the selection as it is.
							if (treeMode && rows[HU.RowIndex].HasChildren && rows[HU.RowIndex].ExpanderBounds.Contains(e.Location))
							{
								rows[HU.RowIndex].ToggleExpand();
							}
							else
							{
								// A click on a cell that is not selectable goes to the cell only: the row selection is put back as it was below.
								List<string> keptSelection = HU.ColumnIndex >= 0 && HU.ColumnIndex < columns.Count && !rows[HU.RowIndex].Cells[HU.ColumnIndex, true].IsSelectable ? new List<string>(selectedItemIds) : null;
								// With preserveSelectionOnClick set, a plain click clears the
								// selection unless the clicked row is the only selected row. With
								// {A,B} selected, a click on A clears both and then adds A. With
								// only {A} selected, a click on A keeps the selection, and the
								// Contains branch below then removes A. The controlKeyInSelection
								// flag means the clicked row's item is already selected.
								if (preserveSelectionOnClick)
								{
									bool controlKeyInSelection = HU.RowIndex >= 0 && 
										rows[HU.RowIndex].Item != null && 
										selectedItemIds.Contains(rows[HU.RowIndex].Item.ItemId);

									bool singleSelect = selectionMode.HasFlag(TableSelectionMode.SingleSelect);
									if (((Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift) || singleSelect)
										&& (selectedItemIds.Count > 1 || !controlKeyInSelection))
										selectedItemIds.Clear();
								}
								else if (Control.ModifierKeys != Keys.Control
									&& Control.ModifierKeys != Keys.Shift
									|| selectionMode.HasFlag(TableSelectionMode.SingleSelect))
								{
									selectedItemIds.Clear();
								}
								// A Shift click rebuilds the selection from the first selected id,
								// the anchor, to the clicked row, both ends included. With the
								// anchor at 2 and a click on 5, rows 2, 3, 4 and 5 are visited,
								// and the loop stops when ind1 reaches 6. Rows without an item, or
								// hidden, unselectable, filtered out or under a collapsed parent
								// are skipped.
								if ((Control.ModifierKeys == Keys.Shift) && (selectedItemIds.Count > 0))
								{
									int ind1 = rows.IndexOf(rowsByItemId[selectedItemIds[0]]);
									if (ind1 != -1)
									{
										selectedItemIds.Clear();
										int ind2 = HU.RowIndex;
										int dir = (ind2 > ind1) ? 1 : -1;
										while (ind2 + dir != ind1)
										{
											if (rows[ind1].Item != null
											&& rows[ind1].Visible
											&& rows[ind1].Selectable
											&& rows[ind1].MatchesFilter
											&& rows[ind1].ParentExpanded)
											{
												selectedItemIds.Add(rows[ind1].Item.ItemId);
											}
											ind1 += dir;
										}
									}
								}
								else if (selectedItemIds.Contains(rows[HU.RowIndex].Item.ItemId))
									selectedItemIds.Remove(rows[HU.RowIndex].Item.ItemId);
								else if (PrevHU != null && handledByColumn)
								{
									selectedItemIds.Add(rows[PrevHU.RowIndex].Item.ItemId);
									editingRow = PrevHU != null ? PrevHU : null;
								}
								else if (PrevHU != null || !handledByColumn)
								{
									selectedItemIds.Add(rows[HU.RowIndex].Item.ItemId);
								}
								if (keptSelection != null)
								{
									selectedItemIds.Clear();
									selectedItemIds.AddRange(keptSelection);
								}
								// CellClicked is raised after the selection has been updated; its
								// column index may be -1.
								if (CellClicked != null)
								{
									CellClicked(this, HU.ColumnIndex, HU.RowIndex);
								}
								if (HU.ColumnIndex != -1)
								{
									// A click on the column's cell button (its AdditionalAction) is the button's, not the cell's.
									bool actionHandled = HandleAdditionalAction(HU.ColumnIndex, rows[HU.RowIndex], e.Location);
									// A column handler whose ProcessMouseDown returns true
									// consumes the press. Otherwise an editor opens only for a
									// cell that has a Style, has IsEnabled false and a visible
									// column, and is not hit in its margin. InitializeRowCells
									// gives checkbox formula cells exactly that state.
									// BeforeEditItem can veto the edit, and having no handler
									// allows it.
									ColumnHandler colum_header = tableColumns[HU.ColumnIndex].Handler;
									if (!actionHandled && (colum_header == null || !colum_header.ProcessMouseDown(rows[HU.RowIndex], e)))
									{
										QuickTableCell cell = rows[HU.RowIndex].Cells[HU.ColumnIndex, true];
										if (!isLocked && !cell.IsEnabled && cell.Style != null && tableColumns[HU.ColumnIndex].Visible && HU.Area != HitArea.CellMargin)
										{
											if (BeforeEditItem?.Invoke(rows[HU.RowIndex]) ?? true)
											{
												System.Drawing.Point mouseP = new System.Drawing.Point(e.X, e.Y);
												// The style's own hit test picks the part of the
												// cell that was clicked, and it is stored as
												// ClickedIndex before the editor starts.
												int t = cell.Style.HitTest(mouseP);
												cell.Style.ClickedIndex = t;
												BeginCellEdit(cell.Style, cell, rows[HU.RowIndex]);
											}
										}
									}
								}
							}
						}
					}
					else if (!selectionMode.HasFlag(TableSelectionMode.KeepSelection) && HU.Area == HitArea.Body)
					{
						selectedItemIds.Clear();
					}
					// The redraw and SelectionChanged happen for every selection press that gets
					// this far, even when the selection did not change.
					tableView.NeedsRedraw = true;
					RaiseSelectionChanged();
				}
			}
			catch { }
			base.OnMouseDown(e);
			// Focus is taken unless an editor is open, suppressFocus was set while the press was
			// handled, the control is not selectable, or a header auto-size just ran.
			if (!this.IsEditing && !suppressFocus && IsSelectable && !NeedResetFocus)
				this.Focus();
		}

		/// <summary>
		/// A left click released on the header of the column it was pressed on opens the column's filter
		/// menu below its filter button when it is on that button (drawn at the header's right end), else
		/// sorts the table by that column (the column's Sort command: the same column again turns the
		/// order round), where the table and the column allow sorting.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Left || isLocked)
				return;
			HitTestInfo2 released = HitTest(e.Location);
			HitTestInfo2 pressed = HitTest(mouseDownLocation);
			if (released.Area == HitArea.Header && pressed.Area == HitArea.Header && released.ColumnIndex >= 0
				&& released.ColumnIndex == pressed.ColumnIndex)
			{
				QuickTableColumn column = tableColumns[released.ColumnIndex];
				if (!filterButtonsHidden && filterEnabled && column.Enabled && column.FilterButtonBounds.Contains(e.Location))
					QuickTableColumn.ShowFilterMenu(PointToScreen(new Point(column.FilterButtonBounds.Left, column.HeaderBounds.Bottom)), column);
				else if (allowSorting && column.AllowSorting)
					column.ProcessCommand(com.TalnoNor.Trading.controls.QuickTableColumnCommand.Sort, column);
			}
		}

		/// <summary>
		/// Maps to ControlStyles.Selectable. When it is false, OnMouseDown never calls Focus.
		/// </summary>
		public Boolean IsSelectable
		{
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}

		/// <summary>
		/// SelectionChanged is raised with null event args, so handlers must not read e.
		/// </summary>
		private void RaiseSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, null);
		}

        public event PaintEventHandler TablePainted
        {
            add { OnPaintTable += value; }
            remove { OnPaintTable -= value; }
        }

		/// <summary>
		/// Replaces any callback stored earlier. When deletePaintCall is false, firstPaintDone is
		/// reset to false; when it is true, firstPaintDone is left as it was.
		/// </summary>
		public void ScheduleAfterPaint(Action<QuickTable> AfterPaintingCall, Boolean deletePaintCall = true)
		{
			if(!deletePaintCall)
				firstPaintDone	= deletePaintCall;
			firstPaintCallback		= AfterPaintingCall;
		}
		private void ScrollToCurrent()
		{
			ScrollToCurrent(this);
		}
		/// <summary>
		/// Re-applies ClampScrollPosition to the current offset, so an offset past a shrunken end
		/// is pulled back. It redraws only when the offset moved.
		/// </summary>
		public void ScrollToCurrent(QuickTable qt)
		{
			int newScrollPos = scrollOffset;
			if (ClampScrollPosition(ref newScrollPos))
			{
				scrollOffset = newScrollPos;
				tableView.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// i is the row of the first selected id, the anchor, and j is the row of the last one
		/// added. With Shift, moving back toward the anchor drops j. With rows 3 to 5 selected,
		/// Shift+Up removes row 5. Otherwise the loop walks from j to the next eligible row, which
		/// replaces the selection, or is added to it when Shift is held. When no eligible row is
		/// found, the selection stays as it was, but SelectionChanged is still raised and no scroll
		/// happens.
		/// </summary>
		public void MoveSelection(bool up)
		{
			try
			{
				if (selectedItemIds.Count > 0)
				{
					IsHoverActive = false;
					int i = rows.IndexOf(rowsByItemId[selectedItemIds[0]]);
					int j = rows.IndexOf(rowsByItemId[selectedItemIds[selectedItemIds.Count - 1]]);
					bool shrunk = false;
					if (Control.ModifierKeys == Keys.Shift)
					{
						if (up && i < j || !up && i > j)
							if (selectedItemIds.Contains(rows[j].Item.ItemId))
							{
								selectedItemIds.Remove(rows[j].Item.ItemId);
								shrunk = true;
							}
					}
					if (!shrunk)
					{
						j += up ? -1 : 1;
						while (up && j >= 0 || !up && j < rows.Count)
						{
							if (rows[j].Item != null && rows[j].Visible && rows[j].Selectable && rows[j].MatchesFilter && rows[j].ParentExpanded)
							{
								if (Control.ModifierKeys != Keys.Shift)
									selectedItemIds.Clear();
								selectedItemIds.Add(rows[j].Item.ItemId);
								break;
							}
							j += up ? -1 : 1;
						}
					}
					RaiseSelectionChanged();
					if (j >= 0 && j < rows.Count)
						ScrollToRow(rows[j]);
					tableView.NeedsRedraw = true;
				}
			}
			catch { }
		}

		/// <summary>
		/// Selects every non-group row that is visible, matches the filter and sits under an
		/// expanded parent, in row order, replacing the current selection.
		/// </summary>
		public void SelectAllRows()
		{
			try
			{

				selectedItemIds.Clear();

				for (int i = 0; i < rows.Count; i++)
					if (!(rows[i] is GroupRow) && rows[i].Visible && rows[i].MatchesFilter && rows[i].ParentExpanded)
						selectedItemIds.Add(rows[i].Item.ItemId);
				RaiseSelectionChanged();
				tableView.NeedsRedraw = true;
			}
			catch { }
		}

		/// <summary>
		/// While an editor is active, all keys go to base so the editor gets them. In SingleSelect
		/// mode, Shift+Up, Shift+Down and Ctrl+A are not handled here. Copy runs for Ctrl+C or
		/// Ctrl+Insert, but the key still falls through to base.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (activeEditor != null)
				return base.ProcessCmdKey(ref msg, keyData);
			if ((keyData == Keys.Up) || (keyData == (Keys.Up | Keys.Shift) && !selectionMode.HasFlag(TableSelectionMode.SingleSelect)))
			{
				MoveSelection(true);
				return true;
			}
			else if ((keyData == Keys.Down) || (keyData == (Keys.Down | Keys.Shift) && !selectionMode.HasFlag(TableSelectionMode.SingleSelect)))
			{
				MoveSelection(false);
				return true;
			}
			else if (keyData == (Keys.A | Keys.Control) && !selectionMode.HasFlag(TableSelectionMode.SingleSelect))
			{
				SelectAllRows();
				return true;
			}
			else if ((keyData == (Keys.C | Keys.Control) || (keyData == (Keys.Insert | Keys.Control))) && allowCopy)
			{
				CopyAction();
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Selected rows are copied in the order of Rows, not the order they were selected. Each
		/// row becomes one line of the labels of its visible non-button columns. Every label is
		/// followed by a tab, the last one included, and the clipboard is set only when some text
		/// was built.
		/// </summary>
		public virtual void CopyAction()
		{
			List<string> i = new List<string>();
			foreach (TableRow row in Rows)
			{
				if (row.Item != null && selectedItemIds.Contains(row.Item.ItemId))
				{
					i.Add(row.Item.ItemId);
				}
			}

			StringBuilder str_rows = new StringBuilder();
			foreach (string i2 in i)
			{
				foreach (QuickTableColumn I in columns)
				{
					if (I.Visible && I.IsButtonColumn == false)
					{
						object b;
						var item2 = rowsByItemId[i2].Item;
						str_rows.Append(item2.getColumnLabel(I.Index, out b) + "\t");
					}
				}
				str_rows.Append(Environment.NewLine);
			}
			if (str_rows != null && str_rows.Length > 0)
			{
				Clipboard.SetText(str_rows.ToString(), TextDataFormat.UnicodeText);
			}

		}

		/// <summary>
		/// Acts on the group rows held in visibleRows, and only while grouping is enabled.
		/// </summary>
		public void CollapseAllGroups()
		{
			if (groupingEnabled)
			{
				foreach (KeyValuePair<string, GroupRow> i in visibleRows)
				{
					i.Value.Collapse();
				}
			}
		}
		/// <summary>
		/// Expands every group in visibleRows without checking groupingEnabled.
		/// </summary>
		public void ExpandAllGroups()
		{
			foreach (KeyValuePair<string, GroupRow> i in visibleRows)
			{
				i.Value.Expand();
			}
		}

		[DebuggerStepThrough]
		public void RebuildColumnMenu()
		{
			try
			{
				ColumnsMenu.Items.Clear();
				List<ToolStripItem> items = new List<ToolStripItem>();

				for (int i = 0; i < columns.Count; i++)
					if (!columns[i].Hidden)
					{
						ToolStripMenuItem columnItem = new ToolStripMenuItem();
						columnItem.Text = columns[i].HeaderText.Length <= 50 ?
							columns[i].HeaderText :
							columns[i].HeaderText.Substring(0, 50 - "...".Length) + "...";
						columnItem.Tag = columns[i];
						columnItem.Checked = ((QuickTableColumn)columnItem.Tag).Visible;
						items.Add(columnItem);
					}

				// The items are sorted only when Data asks for it through IMenuSortable.
				if (Data is App.Grid.IMenuSortable && ((App.Grid.IMenuSortable)Data).NeedSortMenu)
				{
					items.Sort(new ColumnMenuComparer());
				}

				for (int i = 0; i < items.Count; i++)
				{
					if (items[i] is ToolStripMenuItem)
					{
						if (items[i].Tag is QuickTableColumn)
						{
							// Insert(i++) puts a separator in front of each frozen column and
							// moves i onto that column, so the loop does not revisit the same
							// item.
							if (((QuickTableColumn)items[i].Tag).Frozen)
								items.Insert(i++, new ToolStripSeparator());
						}
					}
				}
				ColumnsMenu.Items.AddRange(items.ToArray());

				// The tagged reset and columns-manager entries always come last, after the column
				// items.
				ColumnsMenu.Items.Add(new ToolStripSeparator { Tag = "ResetToDefault.Separator" });
				ToolStripMenuItem toDefaultItem = new ToolStripMenuItem();
				toDefaultItem.Text = Charting.Localization2.Translate("panel.menu.resetToDefault");
				toDefaultItem.Tag = "ResetToDefault.MI";
				toDefaultItem.Click += OnResetMenuItemClick;
				ColumnsMenu.Items.Add(toDefaultItem);

				columnsManagerMenuItem = new ToolStripMenuItem();
				columnsManagerMenuItem.Text = Charting.Localization2.Translate("panel.menu.ColumnsManager");
				columnsManagerMenuItem.Click += OnColumnsManagerClick;
				ColumnsMenu.Items.Add(columnsManagerMenuItem);
			}
			catch { }
		}

		private void OnColumnsManagerClick(object sender, EventArgs e)
		{
			OpenColumnManager();
		}

		/// <summary>
		/// Lets other controls pass their wheel events to this table's scrolling.
		/// </summary>
		public void ForwardMouseWheel(MouseEventArgs e)
		{
			this.OnMouseWheel(e);
		}

		/// <summary>
		/// True only while the editor is a lookup editor or a date-time picker; OnMouseWheel leaves
		/// the wheel to those editors.
		/// </summary>
		private bool IsEditorActive
		{
			get
			{
				return this.IsEditing && (this.editorHost.Controls.Count > 0
					&& (IsLookupEditor(this.editorHost.Controls[0]) || this.editorHost.Controls[0] is AdvancedDateTimePicker));
			}
		}

		/// <summary>
		/// Any other editor is committed first. Each 60 units of wheel delta scroll one row, so a
		/// standard 120 notch moves 2 rows and a delta under 60 moves none. When allowWheelScroll
		/// is false, the edit still ends and base still runs.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (IsEditorActive)
				return;
			if (IsEditing)
			{
				EndEdit(true);
			}
			base.OnMouseWheel(e);
			if (!allowWheelScroll)
				return;
			int newScrollPos = scrollOffset;
			if (e.Delta < 0)
				newScrollPos += Math.Abs(e.Delta / 60);
			else if (e.Delta > 0)
				newScrollPos -= Math.Abs(e.Delta / 60);
			IsHoverActive = false;
			if (ClampScrollPosition(ref newScrollPos))
			{
				if (AlwaysSelectSelectedRowOnScroll)
					UpdateScrollTarget(newScrollPos);

				scrollOffset = newScrollPos;
				tableView.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// The upper limit allows scrolling past the last row by one extra row when there is a
		/// header row and the table is not top aligned, and by one more when a horizontal scrollbar
		/// shows. For example, 100 rows, 20 visible and both extras give a maximum of 82. The lower
		/// clamp to 0 runs last, so a table shorter than a page stays at 0. The return value tells
		/// whether the result differs from scrollOffset, and the caller assigns it.
		/// </summary>
		bool ClampScrollPosition(ref int newScrollPos)
		{
			int delta = (isTopAligned || !hasHeaderRow) ? 0 : 1;
			if (hasHorizontalScroll)
				delta = ++delta;

			if (newScrollPos + visibleRowCount >= totalRowCount + delta)
				newScrollPos = (totalRowCount + delta) - visibleRowCount;
			if (newScrollPos < 0)
				newScrollPos = 0;
			if (scrollOffset != newScrollPos)
				return true;
			return false;
		}

		/// <summary>
		/// The pixel delta is divided by horizontalScale to get offset units and truncated. For
		/// example, a scale of 0.5 turns 40 px into 80. The result is clamped to between 0 and
		/// maxHorizontalOffset.
		/// </summary>
		void ScrollHorizontal(int delta)
		{
			delta = (int)(delta / horizontalScale);
			int newHeaderPointX = horizontalOffset; 
			if (horizontalOffset + delta < 0)
				newHeaderPointX = 0;
			else if (horizontalOffset + delta > maxHorizontalOffset)
				newHeaderPointX = maxHorizontalOffset;
			else
				newHeaderPointX += delta;

			if (newHeaderPointX != horizontalOffset)
			{
				horizontalOffset = newHeaderPointX;
				tableView.NeedsRedraw = true;
			}
		}

		/// <summary>
		/// Any exception is swallowed, returning whatever was filled in by then.
		/// </summary>
		public HitTestInfo2 HitTest(Point pt)
		{
			HitTestInfo2 hideHS = new HitTestInfo2();
			try
			{
				// The header loop does not break, so the last matching column wins. A point within
				// 3 px of a column's right edge is a splitter. Within 3 px of its left edge,
				// except for the first column, the splitter belongs to the previous visible
				// column, so a resize always targets the column on the left.
				if (headerBounds.Contains(pt))
				{
					hideHS.Area = HitArea.Header; 

					for (int i = 0; i < columns.Count; i++)
					{
						if (tableColumns[i].Visible && !tableColumns[i].Hidden &&
							columns[i].HeaderBounds.Contains(pt))
						{
							hideHS.ColumnIndex = i;
							if (tableColumns[i].ButtonBounds.Contains(pt))
							{
								hideHS.Area = HitArea.HeaderButton;
							}
							else
							{
								if (Math.Abs(tableColumns[i].HeaderBounds.Right - pt.X) <= 3)
								{
									hideHS.Area = HitArea.HeaderSplitter;
								}
								else
								{
									if (Math.Abs(tableColumns[i].HeaderBounds.Left - pt.X) <= 3)
									{
										if(i != firstColumnIndex)
										{
											hideHS.Area = HitArea.HeaderSplitter;
											
											QuickTableColumn colum_left = FindPreviousVisibleColumn(tableColumns[i], ColumnSearchMode.Visible);
											if (colum_left != null)
											{
												hideHS.ColumnIndex = colum_left.Index;
											}
										}
									}
								}
							}
						}
					}
				}
				else if (hasVerticalScroll && !hideScrollBars && !IsHoverActive)
				{
					if (verticalThumb.Contains(pt))
						hideHS.Area = HitArea.VerticalScrollThumb;
					else if (verticalTrack.Contains(pt))
						hideHS.Area = HitArea.VerticalScrollTrack;
				}
				// The horizontal scrollbar is checked even after a header hit, so it overrides
				// one.
				if (hasHorizontalScroll && !hideScrollBars)
				{
					if (horizontalThumb.Contains(pt))
						hideHS.Area = HitArea.HorizontalScrollThumb;
					else if (horizontalTrack.Contains(pt))
						hideHS.Area = HitArea.HorizontalScrollTrack;
				}

				if (hideHS.Area == HitArea.Body)
				{
					// In ByBorder mode, a point less than 4 px from a column's right edge is a
					// ColumnEdge. The row search starts at GetCurrentRowIndex() and takes the
					// first shown row whose bounds hold the point.
					for (int i = 0; i < columns.Count; i++)
					{
						if (tableColumns[i].Visible && !tableColumns[i].Hidden &&
							pt.X >= columns[i].HeaderBounds.Left && pt.X <= columns[i].HeaderBounds.Right)
						{
							hideHS.ColumnIndex = i;
							if (columnSelectMode != ColumnSelectMode.ByBorder || Math.Abs(pt.X - columns[i].HeaderBounds.Right) >=4 )
							{
								break;
							}
							hideHS.Area = HitArea.ColumnEdge;
							break;
						}
					}
					for (int i = GetCurrentRowIndex(); i < rows.Count; i++)
					{
						if (rows[i].Visible && rows[i].MatchesFilter && rows[i].ParentExpanded &&
							rows[i].Bounds.Contains(pt))
						{
							hideHS.RowIndex = i;
							hideHS.IsGroupRow = rows[i] is GroupRow;
							break;
						}
					}
					if (hideHS.ColumnIndex != -1 && hideHS.RowIndex != -1)
					{
						QuickTableCell cell = rows[hideHS.RowIndex].Cells[hideHS.ColumnIndex,true];

						// In button columns, only the image rectangle, centred in the cell, counts
						// as the cell. A point outside it is CellMargin, which OnMouseDown will
						// not start an edit on.
						if (cell != null && columns[hideHS.ColumnIndex].IsButtonColumn && cell.Style != null)
						{
							System.Drawing.Image image = cell.Style.Image ?? cell.Style.AlternateImage;
							System.Drawing.Rectangle r = cell.Bounds;
							if (image != null)
							{
								r.X += (r.Width - image.Width) / 2;
								r.Y += (r.Height - image.Height - 2) / 2;
								r.Size = image.Size;
							}
							if (!r.Contains(pt))
							{
								hideHS.Area = HitArea.CellMargin;
							}
						}
					}
				}
			}
			catch { }

			return hideHS;
		}

		/// <summary>
		/// Matches on Key and returns the entry from columns, or null when no column has that key.
		/// </summary>
		public QuickTableColumn FindMatchingColumn(QuickTableColumn column)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				if (tableColumns[i].Key == column.Key)
				{
					return columns[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Only entries of type QuickTableColumn are applied. A match owned by another table is
		/// looked up again by that column's key.
		/// </summary>
		public void ApplyColumns(List<ColumnDefinition> columns)
		{
			var customColumns = columns.OfType<QuickTableColumn>().ToList();
			List<QuickTableColumn> addedFormulaColumns = new List<QuickTableColumn>();
			for (int i = 0; i < customColumns.Count; i++)
			{
				QuickTableColumn tblColumn = customColumns[i];
				QuickTableColumn target = FindMatchingColumn(tblColumn);
				if (target != null && (object)target.ParentTable != this)
				{
					target = FindMatchingColumn(target);
				}

				// A formula column always gets a new column that copies the script, key and
				// formatting. These new columns are inserted after the loop, replacing every
				// existing formula column.
				if (tblColumn.IsFormulaColumn)
				{
					target = CreateColumn(tblColumn.Kind);
					target.DataField = tblColumn.DataField;
					target.ColumnScript = tblColumn.ColumnScript;
					target.Key = tblColumn.Key;
					target.Description = tblColumn.Description;
					target.FormulaPrecision = tblColumn.FormulaPrecision;
					target.Prefix = tblColumn.Prefix;
					addedFormulaColumns.Add(target);
				}

				if (target != null)
				{
					// HeaderChanged is set only when the text actually differs.
					if (target.HeaderText != tblColumn.HeaderText)
					{
						target.HeaderText = tblColumn.HeaderText;
						target.HeaderChanged = true;
					}
					target.ForeColor = tblColumn.ForeColor;
					target.BackColor = tblColumn.BackColor;
					target.ValueUpForeColor = tblColumn.ValueUpForeColor;
					target.ValueUpBackColor = tblColumn.ValueUpBackColor;
					target.ValueDownForeColor = tblColumn.ValueDownForeColor;
					target.ValueDownBackColor = tblColumn.ValueDownBackColor;
					target.DisplayIndex = tblColumn.DisplayIndex;
					target.Visible = tblColumn.Visible;
					target.Hidden = tblColumn.Hidden;
					target.HeaderAlignment = tblColumn.HeaderAlignment;
					target.CellAlignment = tblColumn.CellAlignment;
					target.MinWidth = tblColumn.MinWidth;
					target.MaxWidth = tblColumn.MaxWidth;
					target.AllowSorting = tblColumn.AllowSorting;
					target.ColouringMode = tblColumn.ColouringMode;
					target.SortOrder = tblColumn.SortOrder;
					target.SortIndex = tblColumn.SortIndex;
					target.TotalText = tblColumn.TotalLabel;
					target.TotalType = tblColumn.TotalType;
					target.ShowAggregated = tblColumn.ShowAggregated;
					target.AggregatedPrice = tblColumn.AggregatedPrice;
				}
			}
			InsertColumns(addedFormulaColumns, true);
			RefreshAll();
		}

		/// <summary>
		/// Values are updated before colouring and sorting, so both work on current values. The
		/// menu is rebuilt last, so it shows the final columns.
		/// </summary>
		void RefreshAll()
		{
			UpdateRowValues(rows);
			ColorColumns();
			SortColumns();
			CollectUpdateColumns();
			RebuildColumnMenu();
			tableView.NeedsRedraw = true;
			isStatic = !IsInteractive;
		}

		/// <summary>
		/// With fullRefresh, the existing formula columns are collected first and then removed.
		/// RemoveColumnBindings takes them out of columns, so removing them while looping over
		/// columns would skip entries.
		/// </summary>
		void InsertColumns(List<QuickTableColumn> customColumns, bool fullRefresh = true)
		{
			try
			{
				if (fullRefresh)
				{
					List<QuickTableColumn> Hk = new List<QuickTableColumn>();
					for (int i = 0; i < columns.Count; i++)
					{
						if (tableColumns[i].IsFormulaColumn)
						{
							Hk.Add(tableColumns[i]);
						}
					}
					try
					{
						for (int i = 0; i < Hk.Count; i++)
						{
							RemoveColumnBindings(Hk[i]);
						}
					}
					catch { }
				}

				// New columns are appended at the end. Their row cells and comparers are then
				// sized to the new column count.
				columns.AddRange(customColumns.ToArray());
				ResizeRowCells();
				for (int i = 0; i < rows.Count; i++)
				{
					InitializeRowCells(rows[i], customColumns);
				}
				EnsureComparers();

				// A full refresh makes the passed list the formulaColumns field itself; otherwise
				// the new columns are appended to it.
				if (fullRefresh)
					formulaColumns = customColumns;
				else
					formulaColumns.AddRange(customColumns);
			}
			catch { }
		}

		/// <summary>
		/// Every filter condition that points at this column's index is removed, visiting the
		/// conditions from the end so a removal does not skip the next one. Every condition is cast
		/// to ColumnCondition.
		/// </summary>
		void RemoveColumnBindings(QuickTableColumn customColumn)
		{
			int columnIndex = customColumn.Index;
			for (int i = 0; i < filterModel.GetAlertCount(); i++)
			{
				for (int j = 0; j < filterModel.GetAlert(i).ConditionGroups.Count; j++)
				{
					for (int k = filterModel.GetAlert(i).ConditionGroups[j].Conditions.Count - 1; k >= 0; k--)
					{
						List<Condition2> xm = new List<Condition2>();
						ColumnCondition condition = (ColumnCondition)filterModel.GetAlert(i).ConditionGroups[j].Conditions[k];
						if (condition.ColumnIndex == columnIndex)
						{
							xm.Add(condition);
						}

						if (xm.Count > 0)
						{
							for (int x = 0; x < xm.Count; x++)
							{
								filterModel.GetAlert(i).ConditionGroups[j].Conditions.Remove(xm[x]);
							}
						}
					}
				}
			}
			// The column's comparer goes with it, so the comparers stay at their columns' indexes.
			int position = columns.IndexOf(customColumn);
			if (position >= 0 && position < comparingTypes.Length)
			{
				List<QuickTableComparingType> sortTypeList = new List<QuickTableComparingType>(comparingTypes);
				sortTypeList.RemoveAt(position);
				comparingTypes = sortTypeList.ToArray();
			}
			columns.Remove(customColumn);
			formulaColumns.Remove(customColumn);
		}
		/// <summary>
		/// Copies Hidden and ShowAggregated from Data's parameters for each column index, then
		/// recollects the coloured columns. It does nothing when there is no Data.
		/// </summary>
		internal void ApplyColumnParams()
		{
			if (Data == null)
			{
				return;
			}
			for (int i = 0; i < tableColumns.Count; i++)
			{
				ColumnParams NColumns = Data.GetColumnParams(i);
				tableColumns[i].Hidden = NColumns.Hidden;
				tableColumns[i].ShowAggregated = NColumns.ShowAggregated;
			}
			CollectColoredColumns();
		}

		/// <summary>
		/// Runs EnsureCount on every row's cells with the current column count, so that row
		/// indexing by column index reaches the new columns.
		/// </summary>
		private void ResizeRowCells()
		{
			int columnCount = columns.Count;
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].Cells.EnsureCount(columnCount);
			}
		}
		private void EnsureComparers()
		{
			int columnCount = columns.Count;
			// The comparer array only grows here (RemoveColumnBindings drops a removed column's
			// comparer). Existing comparers keep their positions and new columns get one each, in
			// index order.
			if (comparingTypes.Length < columnCount)
			{
				List<QuickTableComparingType> sortTypeList = new List<QuickTableComparingType>(comparingTypes);
				for (int i = comparingTypes.Length; i < columnCount; i++)
				{
					sortTypeList.Add(CreateComparer(tableColumns[i]));
				}
				comparingTypes = sortTypeList.ToArray();
			}
		}

		/// <summary>
		/// Columns default to text comparison; a formula column with a script lets the script
		/// choose.
		/// </summary>
		QuickTableComparingType CreateComparer(QuickTableColumn column)
		{
			QuickTableComparingType res = QuickTableComparingType.Text;
			if (column.IsFormulaColumn && column.ColumnScript != null)
			{
				res = column.ColumnScript.GetComparingType();
			}
			return res;
		}

		/// <summary>
		/// Exposes the formulaColumns list itself, not every column.
		/// </summary>
		public List<QuickTableColumn> ColumnList
		{
			get { return formulaColumns; }
		}

		/// <summary>
		/// An exception from any script is logged and ends the loop, so the remaining scripts are
		/// not reinitialized.
		/// </summary>
		public void ReinitializeColumns()
		{
			try
			{
				for (int i = 0; i < formulaColumns.Count; i++)
				{
					QuickTableColumn column = formulaColumns[i];
					if (column != null)
					{
						var script = column.ColumnScript;
						if (script != null)
						{
							script.Reinitialize();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}
		/// <summary>
		/// Group rows have no cells to set up. Checkbox-script columns get a checkbox style with
		/// IsEnabled false, which OnMouseDown needs to open an editor. Other formula cells get no
		/// style and stay enabled, so clicking them opens no editor.
		/// </summary>
		void InitializeRowCells(TableRow row, List<QuickTableColumn> customColumns)
		{
			if (row is GroupRow)
				return;
			for (int i = 0; i < customColumns.Count; i++)
			{
				int j = customColumns[i].Index;
				if (tableColumns[j].ColumnScript != null && columns[j].ColumnScript.GetColumnType() == ColumnScriptKind.CheckBox)
				{

					row.Cells[j, true].Style = new CellStyle();
					row.Cells[j, true].Style.Kind = 174;
					row.Cells[j, true].Style.IsCheckBox = true;
					row.Cells[j, true].IsEnabled = false;
				}
				else
				{
					row.Cells[j, true].Style = null;
					row.Cells[j, true].IsEnabled = true;
				}
			}
		}
		/// <summary>
		/// The new column belongs to this table, is right-aligned and has sorting off; ApplyColumns
		/// then overwrites AllowSorting with the incoming value.
		/// </summary>
		public QuickTableColumn CreateColumn(ColumnKind mode)
		{
			return new QuickTableColumn(this) { Kind = mode, Alignment = ColumnAlignment.Right, AllowSorting = false };
		}
		/// <summary>
		/// Appends the column without removing the existing formula columns, then runs the full
		/// refresh.
		/// </summary>
		public void AddColumn(QuickTableColumn column)
		{
			InsertColumns(new List<QuickTableColumn>() { column }, false);
			RefreshAll();
		}
	}
}
