/*
 * Keeps the table's rows in step with its items: it creates or reuses one row per item id, removes
 * rows, applies filter conditions and runs text search that selects and steps through matching
 * rows, and it also paints the control and reorders columns. Rows live in rowsByItemId for lookup
 * by id and in the ordered rows list for display. When grouping is on, each row sits under a
 * GroupRow header that visibleRows maps by group key. GetOrCreateRow and RemoveRow change these
 * collections only while holding the lock on rowsByItemId. Most changes ask for a redraw by
 * setting isDirty and tableView.NeedsRedraw, but only when isBatchUpdating is off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OrderEntry2;
using TableAlerts;
using Core2;
using Resources;
using ITableItem2;
using AccountSelection;
using Controls2;
using TableCore;
using Interop;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using Instruments2;
using TradeGraphics;
using App.Shared;
using Condition2 = OrderTypes.Condition;

namespace QuickTableControls
{
	[ScreenName("QuickTable")]
	public partial class QuickTable : System.Windows.Forms.Control, IScreenElement, IPropertyProvider, ISettingsProvider, IQuickTableHost, IColumnSource, IColumnStateProvider, CellBase, ICommandHandler<QuickTableCommand>, IChartQuantityHost
	{
		/// <summary>
		/// Creates a new row based on a data row.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public TableRow GetOrCreateRow(ITableItem item)
		{
			// A null item returns null before any state, including the creation counter, is
			// touched.
			if (item == null)
			{
				return null;
			}
			// Only the first created row sets this server-time stamp; later calls leave it alone.
			if (firstRowTicks == 0L)
			{
				firstRowTicks = Utils.ServerTime.Ticks;
			}
			rowCreateCount++;
			TableRow row = null;
			lock (rowsByItemId)
			{
				// An existing row is returned as it is, with no refresh of its cells; only a
				// redraw is flagged.
				if (rowsByItemId.TryGetValue(item.ItemId, out row))
				{
					if (!isBatchUpdating)
					{
						isDirty = true;
						tableView.NeedsRedraw = true;
					}
					return row;
				}
				row = new TableRow(item, this);
				try
				{
					// For each formula column (they carry the value accessor)
					for (int i = 0; i < ColumnList.Count; i++)
					{
						// Get the value
						object obj = ColumnList[i].ValueAccessor.GetValue(row.Item);
						// Cells are addressed by the column's Index, not by its position in
						// ColumnList.
						row.Cells[ColumnList[i].Index, true].Value = obj;
						row.Cells[ColumnList[i].Index, true].Text = ColumnList[i].ValueAccessor.FormatValue(obj, row.Item);
					}
				}
				catch
				{
				}
				try
				{
					// Errors in either cell-filling step are swallowed, so the row is still
					// registered and placed.
					InitializeRowCells(row, ColumnList);
				}
				catch
				{
				}
				row.RefreshColumns(item);
				// The row cap applies only to the limited modes and only when scrollDirection is
				// -1, which is the ungrouped path.
				if (mode == QuickTableMode.LimitedFiltered || mode == QuickTableMode.Limited || mode == QuickTableMode.LimitedKeepHidden)
				{
					if (scrollDirection == -1)
					{
						if (mode != QuickTableMode.LimitedKeepHidden)
						{
							// In LimitedFiltered mode a row that fails the filter is dropped: null
							// is returned and nothing is stored.
							if (!row.Visible && mode == QuickTableMode.LimitedFiltered)
							{
								return null;
							}
							TableRow edgeRow = null;
							if (rows.Count > 0)
							{
								// Get first or last added row if too many new ones are coming in
								if (addToBottom)
								{
									edgeRow = rows[rows.Count - 1];
								}
								else
								{
									edgeRow = rows[0];
								}
							}
							// The row at the insertion edge (last if addToBottom, else first) is
							// evicted when it is hidden, which makes room for visible rows.
							if (edgeRow != null && !edgeRow.Visible)
							{
								rowsByItemId.Remove(edgeRow.Item.ItemId);
								rows.Remove(edgeRow);
							}
						}
						// At the cap, the row given by FirstSelectedRow when adding to the bottom,
						// or by LastSelectedRow otherwise, is removed from both collections before
						// the new row is added.
						if (CountRowsOfKind(ColumnSearchMode.Items) >= maxRowCount)
						{
							TableRow oldestRow = (addToBottom ? FirstSelectedRow : LastSelectedRow);
							rowsByItemId.Remove(oldestRow.Item.ItemId);
							rows.Remove(oldestRow);
						}
					}
				}
				rowsByItemId[item.ItemId] = row;
				// Ungrouped rows are appended or prepended without sorting; when autoSort is on,
				// sortPending below defers the ordering.
				if (scrollDirection == -1)
				{
					if (addToBottom)
					{
						rows.Add(row);
					}
					else
					{
						rows.Insert(0, row);
					}
				}
				// Here scrollDirection serves as the column index of the grouping cell; for
				// example, a null GroupLabel and a null GroupValue with Text "ABC" give the key
				// "ABC", and all nulls give "".
				if (scrollDirection != -1)
				{
					// The key falls back from label, to value, to text.
					string groupKey = row.Cells[scrollDirection, true].GroupLabel ?? row.Cells[scrollDirection, true].GroupValue ?? row.Cells[scrollDirection, true].Text;
					if (groupKey == null)
					{
						groupKey = "";
					}
					if (visibleRows.TryGetValue(groupKey, out var group))
					{
						// The sorted search starts just after the group's header, so the row is
						// placed below it.
						InsertRowSorted(row, rows.IndexOf(group) + 1);
						group.ChildRows.Add(row);
						row.ParentExpanded = group.IsExpanded;
					}
					else
					{
						group = new GroupRow(this);
						// The header name skips GroupValue, so it can differ from the key when
						// only GroupValue is set.
						group.GroupName = row.Cells[scrollDirection, true].GroupLabel ?? row.Cells[scrollDirection, true].Text;
						group.GroupKey = groupKey;
						visibleRows[groupKey] = group;
						if (autoExpandGroups)
						{
							group.Expand();
						}
						// The new header is placed by sort order from the top, and its first child
						// goes straight after it.
						int groupIndex = InsertRowSorted(group, 0);
						rows.Insert(groupIndex + 1, row);
						group.ChildRows.Add(row);
						row.ParentExpanded = group.IsExpanded;
					}
				}
			}
			if (keepRowInView && lastRow != null)
			{
				// lastRow is searched for only from lastRowIndex onward; if it is not found,
				// tracking is reset, otherwise the view scrolls to it when the clamp allows.
				int lastIndex = rows.IndexOf(lastRow, lastRowIndex);
				if (lastIndex == -1)
				{
					lastRow = null;
					lastRowIndex = 0;
				}
				else if (ClampScrollPosition(ref lastIndex))
				{
					lastRowIndex = lastIndex;
					scrollOffset = lastIndex;
				}
			}
			if (!isBatchUpdating)
			{
				isDirty = true;
				tableView.NeedsRedraw = true;
			}
			if (autoSort && SortColumnIndex != -1)
			{
				sortPending = true;
			}
			return row;
		}

		/// <summary>
		/// Inserts a row at its sorted position.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="startIndex"></param>
		/// <returns></returns>
		private int InsertRowSorted(TableRow row, int startIndex)
		{
			// If no rows are on the control
			if (rows.Count == 0)
			{
				// An empty list needs no comparison.
				rows.Insert(0, row);
				return 0;
			}
			// Create a column comparer in the same sorting order as the other rows
			RowComparer comparer = new RowComparer(this);
			// Start adding at the beginning
			int start = 0;
			// Start at the passed position
			if (startIndex > 0)
			{
				start = startIndex;
			}
			// For each row in the control
			for (int i = start; i < rows.Count; i++)
			{
				// If the row should be ahead of the others
				if (comparer.Compare(row, rows[i]) < 0)
				{
					// Go here
					rows.Insert(i, row);
					// Only a strictly smaller compare inserts, so a row lands after rows that
					// compare equal; for example, inserting 3 into [1,3,3,5] puts it at index 3,
					// before 5.
					return i;
				}
			}
			// No later row compares greater, so the row goes last.
			rows.Add(row);
			return rows.Count - 1;
		}

		/// <summary>
		/// Raised from inside RemoveRow's lock, after the row has been detached.
		/// </summary>
		public event Action<ITableItem> ItemRemoved;

		/// <summary>
		/// Removes a row from the control.
		/// </summary>
		/// <param name="id"></param>
		public void RemoveRow(string id)
		{
			TableRow row = null;
			lock (rowsByItemId)
			{
				if (rowsByItemId.TryGetValue(id, out row))
				{
					rowsByItemId.Remove(id);
					rows.Remove(row);
					row.Detach();
					ItemRemoved?.Invoke(row.Item);
					if (scrollDirection != -1)
					{
						// The group that holds the row, whatever its cell shows by now.
						string groupKey = visibleRows.FirstOrDefault(g => g.Value.ChildRows.Contains(row)).Key;
						// The group is found by membership, not by recomputing the key, because
						// the cell may have changed since the row was grouped; if no group holds
						// the row, the null Key falls back to "".
						if (groupKey == null)
						{
							groupKey = "";
						}
						if (visibleRows.TryGetValue(groupKey, out var group))
						{
							group.ChildRows.Remove(row);
							// A header left with no children is removed from both the rows list
							// and the group map.
							if (group.ChildRows.Count == 0)
							{
								rows.Remove(group);
								visibleRows.Remove(groupKey);
							}
						}
					}
					// Outside batch updates the removed id is dropped from the selection, and
					// ScrollToCurrent is set to run after the next refresh.
					if (!isBatchUpdating)
					{
						if (selectedItemIds.Contains(id))
						{
							selectedItemIds.Remove(id);
							RaiseSelectionChanged();
						}
						tableView.AfterRefresh = ScrollToCurrent;
						tableView.NeedsRedraw = true;
						isDirty = true;
					}
					try
					{
						// Each TableAlert forgets its per-item state for this id; failures are
						// ignored.
						for (int i = 0; i < filterModel.GetAlertCount(); i++)
						{
							if ((filterModel.GetAlert(i) is TableAlert))
							{
								((TableAlert)(object)filterModel.GetAlert(i)).ClearItemState(id);
							}
						}
					}
					catch
					{
					}
				}
			}
		}

		public void DisposeAll(object obj)
		{
			// obj must be an IDisposable array, or the cast throws before anything is disposed.
			IDisposable[] array = (IDisposable[])obj;
			for (int i = 0; i < array.Length; i++)
			{
				array[i].Dispose();
			}
		}
		private void PruneStaleKeys()
		{
			// With nothing selected, the method returns without raising any event.
			if (selectedItemIds.Count == 0)
			{
				return;
			}
			if (rowsByItemId.Count == 0)
			{
				selectedItemIds.Clear();
			}
			else
			{
				// Stale ids are gathered first and removed afterwards, so the indexed loop does
				// not run over a list that is shrinking.
				List<string> list = new List<string>();
				for (int i = 0; i < selectedItemIds.Count; i++)
				{
					if (!rowsByItemId.ContainsKey(selectedItemIds[i]))
					{
						list.Add(selectedItemIds[i]);
					}
				}
				for (int j = 0; j < list.Count; j++)
				{
					selectedItemIds.Remove(list[j]);
				}
			}
			// The event fires whenever the selection was non-empty, even if no id was removed.
			if (!suppressSelectionEvents)
			{
				RaiseSelectionChanged();
			}
		}

		/// <summary>
		/// Applies the filter conditions to the control.
		/// </summary>
		/// <param name="conditions"></param>
		/// <param name="and"></param>
		/// <param name="system"></param>
		public void ApplyFilter(List<Condition2> conditions, bool and, bool system)
		{
			if (filterGroups == null)
			{
				return;
			}
			// A null list clears only the system groups or only the user groups, as the flag
			// chooses.
			if (conditions == null)
			{
				if (system)
				{
					filterGroups.SystemConditionGroups.Clear();
				}
				else
				{
					filterGroups.ConditionGroups.Clear();
				}
			}
			else
			{
				filterGroups.SetConditions(conditions, and, system);
			}
			// The filter stays enabled while either kind of group remains; alerts are refreshed in
			// both branches.
			if (filterGroups.ConditionGroups.Count > 0 || filterGroups.SystemConditionGroups.Count > 0)
			{
				filterGroups.Enabled2 = true;
				RefreshAlerts();
			}
			else
			{
				filterGroups.Enabled2 = false;
				RefreshAlerts();
			}
		}

		/// <summary>
		/// Highlight all rows that contain the "key" text and select the first of them.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public SearchMatchResult FindAndSelect(string key)
		{
			searchText = key;
			// Any earlier search is replaced by one TextCondition for the key.
			textFilter.ConditionGroups.Clear();
			textFilter.SetConditions(new List<Condition2>
			{
				new TextCondition(key)
			}, false, false);
			textFilter.Enabled2 = true;
			RefreshAlerts();
			// Groups are expanded after RefreshAlerts, and their children's IsMatch is read at
			// that point.
			ExpandMatchingGroups(key);
			tableView.NeedsRedraw = true;
			// With the selection cleared, NavigateMatch starts from index -1 and picks the first
			// match from the top; the scroll offset is then reset to 0.
			ClearSelectedItems();
			SearchMatchResult result = NavigateMatch(isNext: true);
			scrollOffset = 0;
			return result;
		}

		private void ExpandMatchingGroups(string key)
		{
			// A blank key expands no groups.
			if (!string.IsNullOrWhiteSpace(key))
			{
				foreach (KeyValuePair<string, GroupRow> item in visibleRows.Where((KeyValuePair<string, GroupRow> group) => group.Value.ChildRows.Any((TableRow r) => r.IsMatch)))
				{
					item.Value.Expand();
				}
			}
		}

		/// <summary>
		/// Resets the control to its normal filtered state.
		/// </summary>
		public void ClearSearch()
		{
			searchText = string.Empty;
			textFilter.ConditionGroups.Clear();
			// Every row is marked as a match again, whether or not it matched before.
			foreach (TableRow item in rows.ToList())
			{
				item.IsMatch = true;
			}
			textFilter.Enabled2 = false;
			RefreshAlerts();
			// The view scrolls to the first selected row when the clamp accepts its index.
			if (SelectedTableRows != null && SelectedTableRows.Count >= 1)
			{
				int selectedIndex = rows.IndexOf(SelectedTableRows[0]);
				if (ClampScrollPosition(ref selectedIndex))
				{
					scrollOffset = selectedIndex;
					tableView.NeedsRedraw = true;
				}
			}
		}

		/// <summary>
		/// Shift to the next/previous instance of the last searched key.
		/// </summary>
		/// <param name="isNext"></param>
		/// <returns></returns>
		public SearchMatchResult NavigateMatch(bool isNext)
		{
			// A current index exists only when exactly one row is selected; with -1, a backward
			// search finds no target because no index is below -1.
			int currentIndex = ((SelectedTableRows != null && SelectedTableRows.Count == 1) ? Rows.IndexOf(SelectedTableRows[0]) : (-1));
			// The position counts matches passed: forward it starts at 0, backward at total+1. For
			// example, with 5 matches a backward step that passes two matches gives 6→5→4, so
			// position 4.
			int matchPosition = ((!isNext) ? (CountRowsOfKind(ColumnSearchMode.Matches) + 1) : 0);
			TableRow target = null;
			if (isNext)
			{
				for (int i = 0; i < Rows.Count; i++)
				{
					if (Rows[i].Item != null && Rows[i].Visible && Rows[i].IsMatch)
					{
						matchPosition++;
						if (i > currentIndex)
						{
							target = Rows[i];
							break;
						}
					}
				}
			}
			else
			{
				for (int i = Rows.Count - 1; i >= 0; i--)
				{
					if (Rows[i].Item != null && Rows[i].Visible && Rows[i].IsMatch)
					{
						matchPosition--;
						if (i < currentIndex)
						{
							target = Rows[i];
							break;
						}
					}
				}
			}
			if (target != null)
			{
				ClearSelectedItems();
				SelectItem(target);
				// A target outside the cached rows scrolls the view one step in the search
				// direction.
				if (!cachedRows.Contains(target))
				{
					int newOffset = scrollOffset + (isNext ? 1 : (-1));
					if (ClampScrollPosition(ref newOffset))
					{
						scrollOffset = newOffset;
					}
				}
				tableView.NeedsRedraw = true;
			}
			UpdateCountLabel();
			return new SearchMatchResult(CountRowsOfKind(ColumnSearchMode.Matches), matchPosition);
		}
		public void RefreshOnUiThread()
		{
			// Calls from other threads are queued onto the UI thread with BeginInvoke.
			if (base.InvokeRequired)
			{
				BeginInvoke((Delegate)new RefreshHandler(RefreshOnUiThread));
			}
			else
			{
				Refresh();
			}
		}

		/// <summary>
		/// Left empty so the default erase does not run; OnPaint clears the background itself,
		/// once, when clearBackground is set.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (clearBackground)
			{
				e.Graphics.Clear(backgroundColor);
				clearBackground = false;
			}
			// In graphics mode the table is drawn directly and paint errors are swallowed;
			// otherwise tableView's bitmap is copied onto the window.
			if (tableView.UseGraphics)
			{
				try
				{
					PaintTable(e.Graphics);
				}
				catch
				{
				}
				return;
			}
			Graphics graphics = e.Graphics;
			// The HDC is taken from the Graphics and released at the end, and the memory DC that
			// holds the bitmap is deleted before that.
			IntPtr hdc = graphics.GetHdc();
			IntPtr memoryDc = GdiNative.CreateCompatibleDC(hdc);
			GdiNative.SelectObject(memoryDc, tableView.BitmapHandle);
			GdiNative.BitBlt(hdc, 0, 0, Width, Height, memoryDc, 0, 0, 0x00CC0020);
			GdiNative.DeleteDC(memoryDc);
			graphics.ReleaseHdc(hdc);
		}

		/// <summary>
		/// Moves a column that was dragged by the user and raises the display index event.
		/// </summary>
		/// <param name="column1"></param>
		/// <param name="column2"></param>
		/// <param name="prev"></param>
		public void MoveColumn(QuickTableColumn column1, QuickTableColumn column2, bool prev)
		{
			if (column1 == null || column2 == null || column1 == column2)
			{
				return;
			}
			List<QuickTableColumn> list = new List<QuickTableColumn>();
			list.AddRange(displayOrderColumns.ToArray());
			list.Remove(column1);
			// prev places column1 before column2, otherwise after it; for example, moving A after
			// C in [A,B,C,D] gives [B,C,A,D].
			list.Insert(list.IndexOf(column2) + ((!prev) ? 1 : 0), column1);
			for (int i = 0; i < list.Count; i++)
			{
				// Display indexes are renumbered 0..n-1 from the new order before SortColumns
				// runs.
				list[i].DisplayIndex = i;
			}
			SortColumns();
			tableView.NeedsRedraw = true;
			if (ColumnDisplayIndexChanged != null)
			{
				// The event carries the moved column's Index.
				ColumnDisplayIndexChanged(this, column1.Index);
			}
		}

		/// <summary>
		/// Gets the index of the shown row at the current scroll position.
		/// </summary>
		/// <returns></returns>
		public int GetCurrentRowIndex()
		{
			// scrollOffset counts only shown rows (parent expanded, visible and matching), and the
			// result is the matching index in rows; for example, with row 0 hidden and rows 1 to 3
			// shown, an offset of 1 gives 2. The result is 0 if the offset is past the shown rows
			// or an error occurs.
			int shownCount = 0;
			int result = 0;
			try
			{
				for (int i = 0; i < rows.Count; i++)
				{
					TableRow row = rows[i];
					if (row.ParentExpanded && row.Visible && row.IsMatch)
					{
						if (shownCount == scrollOffset)
						{
							result = i;
							break;
						}
						shownCount++;
					}
				}
			}
			catch
			{
			}
			return result;
		}
	}
}
