/*
 * Sizes columns to their content, runs in-place cell editing, handles rows dragged into or within
 * the table, and recomputes column and group totals. BeginCellEdit either raises an event directly
 * for certain cell kinds or builds an editor inside a reusable panel placed over the cell. EndEdit
 * reads the editor's value, tears the editor down and reports the value through AfterEditItem. The
 * editing state (activeEditor, editingStyle, editingItem, editingColumnIndex, IsEditing) is shared
 * between these two methods. OnDragOver records the row under the cursor, and OnDragDrop later
 * uses it to swap or move rows. UpdateAggregates refreshes row values, then sums the aggregated
 * columns per table and per group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using App.Shared;

namespace QuickTableControls
{
    [Controls2.ScreenNameAttribute("QuickTable")]
    public partial class QuickTable : System.Windows.Forms.Control, Resources.IRefreshable, Resources.IPropertyProvider, Resources.ISettingsHolder, IQuickTableHost, IColumnSource, IColumnStateProvider, CellBase, ICommandHandler<com.TalnoNor.Trading.controls.QuickTableCommand>, IChartQuantityHost
    {
		/// <summary>
		/// Asks for a redraw and registers ApplyDeferredLayout as the view's refresh callback, so
		/// the scroll adjustment happens on the view's next refresh.
		/// </summary>
		public void SetUpDeferredLayout()
		{
			this.tableView.NeedsRedraw = true;
			this.tableView.RefreshCallback = new RefreshHandler(ApplyDeferredLayout);
		}
		/// <summary>
		/// Passes a deliberately oversized position by reference to ClampScrollPosition; the
		/// adjusted value is stored as scrollOffset, and a redraw is requested, only when that call
		/// returns true.
		/// </summary>
		private void ApplyDeferredLayout() { int position = 10000000; if (this.ClampScrollPosition(ref position)) { this.scrollOffset = position; this.tableView.NeedsRedraw = true; } }
		private void RecalculateColumnWidths() { MeasureColumnsWidth(); }
		/// <summary>
		/// Each included column gets the larger of its header width and its widest cell width, each
		/// measured plus 20 pixels of padding; the sum of those widths is returned. For example, a
		/// header measuring 43.7 gives 63 and a widest cell measuring 80.2 gives 100, so the column
		/// becomes 100 wide.
		/// </summary>
		public int MeasureColumnsWidth()
		{
			int totalWidth = 0;
			try {
				// Reading Handle creates the window handle if needed, so measuring works before
				// the control is shown.
				using (Graphics graphics = System.Drawing.Graphics.FromHwnd(this.Handle)) {
					for (int i = 0; i < this.columns.Count; i++) {
						QuickTableColumn column = this.columns[i];
						// Hidden and disabled columns keep their width and add nothing to the
						// total.
						if (column.Hidden || !column.Enabled)
							continue;
						// o1 holds the header-based width and o2 the widest cell width in this
						// column.
						int o1 = 0, o2 = 0;
						if ((int)graphics.MeasureString(column.HeaderText, column.CellFont ?? this.Font).Width + 20 > o1)
							o1 = (int)graphics.MeasureString(column.HeaderText, column.CellFont ?? this.Font).Width + 20;
						if (this.rows.Count > 0) {
							for (int k = 0; k < this.rows.Count; k++) {
								TableRow row = this.rows[k];
								// Group rows and invisible rows are left out so that only
								// displayed data rows affect the width.
								if (row is GroupRow)
									continue;
								else if (!row.Visible)
									continue;
								else if ((int)graphics.MeasureString(row.Cells[i, true].Text, column.CellFont ?? this.Font).Width + 20 > o2)
									o2 = (int)graphics.MeasureString(row.Cells[i, true].Text, column.CellFont ?? this.Font).Width + 20;
							}
							if (o2 > o1)
								o1 = o2;
						}
						// The measured width is a double; measurements are already truncated, so
						// nothing is lost when it is stored as an int.
						column.Width = (int)(double)o1;
						totalWidth += (int)column.Width;
					}
					this.tableView.NeedsRedraw = true;
				}
				// Both the normal and the exception path clear the pending flag; after an
				// exception the total so far is returned.
				this.isMeasurePending = false;
				return totalWidth;
			} catch {
			}
			this.isMeasurePending = false;
			return totalWidth;
		}
		public bool IsEditing
		{
			get
			{
				return this.isEditing;
			}
			set
			{
				this.isEditing = value;
			}
		}
		/// <summary>
		/// Null whenever no editor is open, since EndEdit disposes the editor and clears this
		/// field.
		/// </summary>
		public System.Windows.Forms.Control ActiveEditor
		{
			get
			{
				return this.activeEditor;
			}
		}
		/// <summary>
		/// Returns the hosted editor, or null when the cell was handled without one. Kind 4 reports
		/// the negated boolean cell value, and kinds 51 and 208 report the current value, both with
		/// selection index -1. Kind 174 runs the column's compiled script and raises
		/// AfterButtonItem. None of these paths opens an editor or sets IsEditing.
		/// </summary>
		public System.Windows.Forms.Control BeginCellEdit(CellStyle info, QuickTableCell cell, TableRow row)
		{
			// Focus is taken before any early return, so even an event-only click moves focus to
			// the table.
			this.Focus();
			if (info == null)
				return null;
			if (info.Kind == 4) {
				if (this.AfterEditItem != null)
					this.AfterEditItem(this, row.Item, row.Cells.IndexOf(cell), !(bool)cell.Value, -1);
				return null;
			} else if ((info.Kind == 51) || (info.Kind == 208)) {
				if (this.AfterEditItem != null)
					this.AfterEditItem(this, row.Item, row.Cells.IndexOf(cell), cell.Value, -1);
				this.editHandled = true;
				return null;
			} else if (info.Kind == 174) {
				if ((object)this.tableColumns[row.Cells.IndexOf(cell)].ColumnScript != null)
					this.columns[row.Cells.IndexOf(cell)].CompiledScript.Action(row.Item);
				if (this.AfterButtonItem != null) {
					this.AfterButtonItem(row.Item, row.Cells.IndexOf(cell));
					// editHandled is set only when a button handler is attached.
					this.editHandled = true;
				}
				return null;
			}
			// The host panel is created once, hidden, and reused by every later edit; EndEdit only
			// hides and empties it.
			if (this.editorPanel == null) {
				this.editorPanel = new System.Windows.Forms.Panel();
				Size size = new System.Drawing.Size(0, this.rowHeight);
				this.editorPanel.MinimumSize = size;
				this.editorPanel.Visible = false;
				this.Controls.Add(this.editorPanel);
			}
			// EndEdit reads this cell back from editingStyle to know which cell to reopen.
			info.EditingCell = cell;
			this.activeEditor = CellStyle.CreateEditor(info, row.Item);
			// When the style yields no editor, nothing of the editing state has been set yet, so
			// IsEditing stays false.
			if (this.activeEditor == null)
				return null;
			this.editingItem = row.Item;
			this.editingColumnIndex = row.Cells.IndexOf(cell);
			this.IsEditing = true;
			info.Owner = this;
			this.editingStyle = info;
			this.activeEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.editorPanel.Controls.Add(this.activeEditor);
			// The panel is shifted right by one pixel and narrowed by one, cells shorter than 21
			// pixels are raised by one, and the height is forced to rowHeight. A cell at (10, 40,
			// 100, 18) with rowHeight 20 becomes (11, 39, 99, 20).
			System.Drawing.Rectangle bounds = cell.Bounds;
			if (bounds.Height < 21)
				bounds.Y -= 1;
			bounds.X += 1;
			bounds.Width -= 1;
			bounds.Height = this.rowHeight;
			this.editorPanel.Bounds = bounds;
			if (this.activeEditor is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox)
				this.activeEditor.MinimumSize = new System.Drawing.Size(0, this.rowHeight);
			this.editorPanel.BackColor = this.BackColor;
			this.editorPanel.Visible = true;
			// Non-lookup editors get a second Focus call when the first did not put focus inside
			// them.
			if (IsLookupEditor(this.activeEditor)) {
				this.activeEditor.Focus();
			}
			else {
				this.activeEditor.Focus();
				if (!this.activeEditor.ContainsFocus)
					this.activeEditor.Focus();
			}
			// Combo boxes other than the symbol lookup load their autocomplete items and open
			// their drop-down, but only once they have a nonzero width.
			if ((this.activeEditor is com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox) && !((object)this.activeEditor is AccountLookup.AdvancedSymbolLookup)) {
				((com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox) (System.Object)this.activeEditor).ProcessAutoCompleteItems();
				if (this.activeEditor.Width != 0)
					((com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox) (System.Object)this.activeEditor).DroppedDown = true;
			}
			if ((object)this.activeEditor is AccountLookup.AdvancedSymbolLookup) {
				((AccountLookup.AdvancedSymbolLookup) (System.Object)this.activeEditor).FocusTextBox(setFocus: false, selectAll: true);
			}
			// A color button opens its picker at once, and its ColorChanged event ends the edit
			// through OnEditorEnded.
			OrderEntry2.ColorButton colorButton = (object)this.activeEditor as OrderEntry2.ColorButton;
			if (colorButton != null) {
				colorButton.ShowColorPicker();
				colorButton.ColorChanged += new System.EventHandler(this.OnEditorEnded);
			}
			return this.activeEditor;
		}
		/// <summary>
		/// Takes an object so it can be reposted as a WaitCallback. When the editor belongs to
		/// another thread, the call is marshalled with BeginInvoke and the current call returns
		/// without changes. Exceptions are swallowed.
		/// </summary>
		public void EndEdit(object applyObj)
		{
			try {
				bool apply = (bool) applyObj;
				if ((this.activeEditor != null) && this.activeEditor.InvokeRequired) {
					this.activeEditor.BeginInvoke(new System.Threading.WaitCallback(this.EndEdit), new object[] {
						applyObj
					});
					return;
				}
				int selIndex = -1;
				object editValue = null;
				if (this.activeEditor != null) {
					// The value must be read here, before the editor is disposed below.
					editValue = CellStyle.GetEditorValue(this.activeEditor, out selIndex);
				}
				this.IsEditing = false;
				QuickTableCell cell = null;
				Accounts.TableItemBase row = null;
				if (this.activeEditor != null) {
					this.activeEditor.Dispose();
					this.activeEditor = null;
				}
				if (this.editorPanel != null) {
					this.editorPanel.Visible = false;
					this.editorPanel.Controls.Clear();
					this.RefreshOnUiThread();
				}
				// Clearing EditingCell detaches the style from the finished edit, while the local
				// copy of the cell is kept for a possible reopen.
				if (this.editingStyle != null) {
					cell = this.editingStyle.EditingCell;
					this.editingStyle.EditingCell = null;
					this.editingStyle = null;
				}
				// With apply false the edit is discarded silently, but the editor is still torn
				// down.
				if (apply && (this.AfterEditItem != null)) {
					this.AfterEditItem(this, this.editingItem, this.editingColumnIndex, editValue, selIndex);
				}
				row = (object)this.editingItem as Accounts.TableItemBase;
				// The inner try keeps a failed reopen from skipping the focus restore below.
				try {
					if (this.reopenEditor && (cell != null)) {
						this.reopenEditor = false;
						this.BeginCellEdit(cell.Style, cell, row.Row);
					}
				}
				catch {
				}
				if (this.hadFocus)
					this.Focus();
			}
			catch {
			}
		}
		/// <summary>
		/// Only acts while an edit is open, ending it with apply. It then unsubscribes from the
		/// color button so handlers do not pile up across edits.
		/// </summary>
		private void OnEditorEnded(object sender, System.EventArgs e)
		{
			if (this.IsEditing) {
				this.EndEdit(true);
				OrderEntry2.ColorButton colorButton = sender as OrderEntry2.ColorButton;
				if (colorButton != null) {
					colorButton.ColorChanged -= new System.EventHandler(this.OnEditorEnded);
				}
				this.RequestRepaint();
			}
		}
		/// <summary>
		/// Receives the table, the edited item, the column index, the new value and a selection
		/// index, which is -1 when none applies.
		/// </summary>
		public event AfterEditHandler AfterEditItem;
		public event System.Func<TableRow, bool> BeforeEditItem;
		public event AfterButtonHandler AfterButtonItem;
		/// <summary>
		/// The radio-button look distinguishes only Checked from everything else, so Indeterminate
		/// is drawn as unchecked.
		/// </summary>
		public static void DrawCheckState(System.Drawing.Graphics g, System.Drawing.Rectangle checkBoxPosition, bool enabled, System.Windows.Forms.CheckState checkState, bool SellHovered, bool DrawCheckBoxAsRadioButton)
		{
			if (DrawCheckBoxAsRadioButton)
				com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton.DrawBox(g, checkBoxPosition, enabled, checkState == System.Windows.Forms.CheckState.Checked, SellHovered);
			else
				AdvancedControls.AdvancedCheckBox.DrawCheckBox(g, checkBoxPosition, checkState, enabled, SellHovered, false, default(global::App.Runtime.ScaleMode));
		}
		/// <summary>
		/// Shrinks the rectangle by one pixel on each side, then one more on width and height, so
		/// the right and bottom edges fall inside it. For example, (0, 0, 16, 16) becomes (1, 1,
		/// 13, 13).
		/// </summary>
		private System.Drawing.Drawing2D.GraphicsPath CreateBoxPath(System.Drawing.Rectangle outterRect)
		{
			System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
			System.Drawing.Rectangle rect = outterRect;
			rect.Inflate(-1, -1);
			rect.Width -= 1;
			rect.Height -= 1;
			graphicsPath.AddRectangle(rect);
			graphicsPath.CloseAllFigures();
			return graphicsPath;
		}
		public event System.EventHandler DragDropStarted;
		public event System.EventHandler DragDropEnded;
		/// <summary>
		/// The payload is resolved in this order: an object array, then a single string wrapped in
		/// an array, then any custom format, which is accepted as Copy at once. The first TableRow
		/// found decides the effect; a payload without one gets None.
		/// </summary>
		protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			if (this.dragDropDisabled)
				return;
			try {
				object[] data = null;
				if (drgevent.Data.GetDataPresent(typeof(System.Object[])))
					data = (object[]) drgevent.Data.GetData(typeof(System.Object[]));
				else if (drgevent.Data.GetDataPresent(typeof(string)))
					data = new object[] {
						drgevent.Data.GetData(typeof(System.String))
					};
				else if ((this.customDropFormats != null) && (this.customDropFormats.Count != 0)) {
					foreach (string iFormat in this.customDropFormats) {
						if (drgevent.Data.GetDataPresent(iFormat)) {
							drgevent.Effect = System.Windows.Forms.DragDropEffects.Copy;
							return;
						}
					}
				}
				if (data == null) {
					drgevent.Effect = System.Windows.Forms.DragDropEffects.None;
					return;
				}
				for (int i = 0; i < data.Length; i++) {
					TableRow row = data[i] as TableRow;
					if (row != null) {
						// For a row from another table, only an item whose exact runtime type is
						// listed in DraggableTypes is accepted; subclasses do not match.
						if (((object)row.Table != (object)this) && (row.Item != null)) {
							bool isDraggable = false;
							foreach (System.Type t in this.DraggableTypes) {
								if (((object)row.Item).GetType() == t) {
									isDraggable = true;
								}
							}
							drgevent.Effect = isDraggable ? DragDropEffects.Copy : DragDropEffects.None;
							return;
						}
						// A row from this table can be dropped only when row dragging is enabled
						// and no sort is active.
						drgevent.Effect = this.rowDragEnabled && !this.isSortActive ? DragDropEffects.Copy : DragDropEffects.None;
						return;
					}
				}
				drgevent.Effect = System.Windows.Forms.DragDropEffects.None;
			}
			catch {
			}
		}
		/// <summary>
		/// The event coordinates are screen-based, so they are converted to client coordinates; the
		/// hit-test result is kept in dropTarget for OnDragDrop.
		/// </summary>
		protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
		{
			try {
				System.Drawing.Point p = new System.Drawing.Point(drgevent.X, drgevent.Y);
				p = this.PointToClient(p);
				this.dragPoint = p;
				this.dropTarget = this.HitTest(p);
			}
			catch {
			}
			base.OnDragOver(drgevent);
		}
		protected override void OnQueryContinueDrag(System.Windows.Forms.QueryContinueDragEventArgs qcdevent)
		{
			base.OnQueryContinueDrag(qcdevent);
			// Both a completed drop and a cancelled drag end the operation and raise
			// DragDropEnded.
			if (qcdevent.Action != System.Windows.Forms.DragAction.Continue) {
				if (this.DragDropEnded != null) {
					this.DragDropEnded(this, System.EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Resolves the payload the same way as OnDragEnter; custom formats are handed whole to
		/// CustomItemDropped. Each array element is then processed in turn, and handling stops at a
		/// foreign row or when row dragging is disabled. Exceptions are swallowed.
		/// </summary>
		protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
		{
			try {
				base.OnDragDrop(drgevent);
				if (this.dragDropDisabled)
					return;
				object[] data = null;
				if (drgevent.Data.GetDataPresent(typeof(System.Object[])))
					data = (object[]) drgevent.Data.GetData(typeof(System.Object[]));
				else if (drgevent.Data.GetDataPresent(typeof(string)))
					data = new object[] {
						drgevent.Data.GetData(typeof(System.String))
					};
				else if (this.customDropFormats.Count != 0) {
					foreach (string iFormat in this.customDropFormats) {
						if (drgevent.Data.GetDataPresent(iFormat)) {
							if (this.CustomItemDropped != null) {
								this.CustomItemDropped(this, drgevent);
							}
							return;
						}
					}
				}
				if (data == null) {
					drgevent.Effect = System.Windows.Forms.DragDropEffects.None;
					return;
				}
				for (int i = 0; i < data.Length; i++) {
					TableRow row = data[i] as TableRow;
					if (row != null) {
						if (((object)row.Table != (object)this) && (row.Item != null)) {
							bool flag = false;
							foreach (System.Type t in this.DraggableTypes) {
								if (((object)row.Item).GetType() == t) {
									flag = true;
								}
							}
							// The dropped item itself is passed as the event sender.
							if (this.ItemDropped != null & flag) {
								this.ItemDropped(row.Item, System.EventArgs.Empty);
							}
							return;
						}
						else if (this.rowDragEnabled) {
							int orgInd = this.rows.IndexOf(row);
							// -1 means the last drag-over hit no row.
							int targInd = this.dropTarget != null ? this.dropTarget.RowIndex : -1;
							// Swap requires both indexes, distinct positions, and no active sort.
							// Dragging row 2 onto row 5 in [a0..a5] removes a5 and inserts it at
							// 2, then moves a2 to index 5, giving [a0, a1, a5, a3, a4, a2].
							if (this.reorderMode == RowReorderMode.Swap) {
								if (orgInd != -1 && targInd != -1 && orgInd != targInd && !this.isSortActive) {
									int nc1 = Math.Max(orgInd, targInd);
									int nc2 = Math.Min(orgInd, targInd);
									TableRow s1 = this.rows[nc1];
									TableRow s2 = this.rows[nc2];
									// When scrollDirection names a column, rows swap only if their
									// key text in that column matches; the key is the tooltip,
									// otherwise DisplayValue, otherwise Text. A mismatch moves on
									// to the next payload element.
									if (this.scrollDirection != -1) {
										string s3 = s2.Cells[this.scrollDirection, true].TooltipText;
										if (s3 == null)
											s3 = s2.Cells[this.scrollDirection, true].DisplayValue ?? s2.Cells[this.scrollDirection, true].Text;
										string s4 = s1.Cells[this.scrollDirection, true].TooltipText ?? s1.Cells[this.scrollDirection, true].DisplayValue ?? s1.Cells[this.scrollDirection, true].Text;
										if (s3 != s4)
											continue;
									}
									this.rows.Remove(s1);
									this.rows.Insert(nc2, s1);
									this.rows.Remove(s2);
									this.rows.Insert(nc1, s2);
									this.tableView.NeedsRedraw = true;
									if (this.RowsReordered != null)
										this.RowsReordered(this, System.EventArgs.Empty);
								}
							}
							else if (this.reorderMode == RowReorderMode.Move) {
								// With no target row, a drop below the last row, the row goes to
								// the end.
								if (orgInd != -1 && orgInd != targInd) {
									// Removal happens before insertion, so targInd indexes the
									// shortened list. Moving row 1 to 4 in [a0..a5] gives [a0, a2,
									// a3, a4, a1, a5].
									TableRow s = this.rows[orgInd];
									this.rows.Remove(s);
									if (targInd == -1)
										this.rows.Add(s);
									else
										this.rows.Insert(targInd, s);
									this.tableView.NeedsRedraw = true;
									if (this.RowsReordered != null)
										this.RowsReordered(this, System.EventArgs.Empty);
								}
							}
						}
						else
							return;
					}
				}
			}
			catch {
			}
		}
		public event System.EventHandler ItemDropped;
		public event System.EventHandler RowsReordered;
		/// <summary>
		/// Returns the live list; callers register accepted item types by adding to it.
		/// </summary>
		public System.Collections.Generic.List<System.Type> DraggableTypes
		{
			get
			{
				return this.draggableTypes;
			}
		}
		public event System.EventHandler CustomItemDropped;
		/// <summary>
		/// Reads and writes hasHeaderRow; each set also reruns CollectColoredColumns.
		/// </summary>
		public bool AllowReorder
		{
			get
			{
				return this.hasHeaderRow;
			}
			set
			{
				this.hasHeaderRow = value;
				this.CollectColoredColumns();
			}
		}
		/// <summary>
		/// Builds a row's group key from the column at scrollDirection: a non-empty tooltip wins,
		/// otherwise the text, or, for integer interpretation, the boxed int as eight zero-padded
		/// digits, so 42 becomes "00000042".
		/// </summary>
		private string GetSortKey(TableRow row, bool isIntColumn)
		{
			if (!string.IsNullOrEmpty(row.Cells[this.scrollDirection, true].TooltipText))
				return row.Cells[this.scrollDirection, true].TooltipText;
			if (!isIntColumn)
				return row.Cells[this.scrollDirection, true].Text;
			else
				return ((int)row.Cells[this.scrollDirection, true].Value).ToString("D8");
		}
		/// <summary>
		/// Row values are recomputed over all rows when any listed column is dirty or the Excel
		/// exporter is set, otherwise over a copy of cachedRows. Group alerts and the Excel sync
		/// then run. The table and group totals are skipped when isTopAligned is set or no column
		/// is aggregated.
		/// </summary>
		public void UpdateAggregates()
		{
			bool render = false;
			try {
				if (this.ColumnList.Count > 0) {
					bool o1 = false;
					for (int i = 0; i < this.ColumnList.Count; i++) {
						if (this.dirtyColumnIndexes.Contains(this.ColumnList[i].Index)) {
							o1 = true;
							break;
						}
					}
					if (o1 || this.SynhrExcelExporter != null)
						this.UpdateRowValues(this.rows);
					else
						this.UpdateRowValues(new List<TableRow> (this.cachedRows.ToArray()));
					render = true;
				}
			} catch {
			}

			this.RefreshGroupAlerts();
			if (this.SynhrExcelExporter != null)
				this.SyncWithExcel();
			if (this.isTopAligned || this.aggregatedColumnIndexes.Count == 0) {
				if (render)
					this.tableView.NeedsRedraw = true;
				return;
			}
			try {
				// Per-group sums are kept only when visibleRows has entries, and their buckets are
				// created from its keys.
				bool isIntColumn = (this.visibleRows.Count > 0);
				for (int j = 0; j < this.aggregatedColumnIndexes.Count; j++) {
					int columnIndex = this.aggregatedColumnIndexes[j];
					QuickTableColumn item = this.columns[columnIndex];
					item.ValueSum = 0;
					item.AbsValueSum = 0;
					item.RowCount = 0;
					if (isIntColumn) {
						item.GroupRowCounts.Clear();
						item.GroupValueSums.Clear();
						item.GroupAbsValueSums.Clear();
						foreach (System.Collections.Generic.KeyValuePair<string, GroupRow> e in this.visibleRows) {
							item.GroupRowCounts[e.Key] = 0;
							item.GroupValueSums[e.Key] = 0;
							item.GroupAbsValueSums[e.Key] = 0;
						}
					}
				}
				// Group keys use the integer form only when grouping buckets exist,
				// scrollDirection is set and that column compares as Int.
				bool isIntInterpret = isIntColumn && this.scrollDirection != -1 && this.comparingTypes[this.scrollDirection] == QuickTableComparingType.Int;
				for (int i = 0; i < this.rows.Count; i++) {
					if (!this.IsRowIncluded(this.rows[i]))
						continue;
					for (int j = 0; j < this.aggregatedColumnIndexes.Count; j++) {
						int columnIndex = this.aggregatedColumnIndexes[j];
						QuickTableColumn col = this.columns[columnIndex];
						if (!col.Enabled || col.ShowAggregated)
							continue;
						// A row is counted even when its value is excluded below.
						col.RowCount++;
						double value = 0;
						if (col.TotalType != AccountSelection.TotalAggregation.Count)
						{
							// The unboxing cast must match the stored type exactly, or it throws
							// and the remaining totals stop.
							switch (this.comparingTypes[columnIndex])
							{
								case QuickTableComparingType.Decimal:
									value = (double)this.rows[i].Cells[columnIndex, true].Value;
									break;
								case QuickTableComparingType.Float:
									value = (double)this.rows[i].Cells[columnIndex, true].Value;
									break;
								case QuickTableComparingType.Int:
									value = (int)this.rows[i].Cells[columnIndex, true].Value;
									break;
								case QuickTableComparingType.Long:
									value = (long)this.rows[i].Cells[columnIndex, true].Value;
									break;
							}
							// Values equal to the column's Weight, and NaN, are counted but not
							// summed.
							if ((value != col.Weight) && (!Double.IsNaN(value)))
							{
								// The running sums are added through decimal to limit binary
								// rounding: 0.1 plus 0.2 gives 0.3 rather than
								// 0.30000000000000004.
								col.ValueSum = (double)((decimal)col.ValueSum + (decimal)value);
								col.AbsValueSum = (double)((decimal)col.AbsValueSum + (decimal)Math.Abs(value));
							}
						}

						if (isIntColumn) {
							string key = this.GetSortKey(this.rows[i], isIntInterpret);
							// Rows whose key matches no bucket from visibleRows add nothing to any
							// group.
							if (col.GroupRowCounts.ContainsKey(key)) {
								col.GroupRowCounts[key]++;
								if ((value != col.Weight) && (!Double.IsNaN(value))) {
									col.GroupValueSums[key] = (double)((decimal)col.GroupValueSums[key] + (decimal)value);
									col.GroupAbsValueSums[key] = (double)((decimal)col.GroupAbsValueSums[key] + (decimal)Math.Abs(value));
								}
							}
						}
					}
				}
				for (int j = 0; j < this.aggregatedColumnIndexes.Count; j++) {
					int columnIndex = this.aggregatedColumnIndexes[j];
					QuickTableColumn col = this.columns[columnIndex];
					this.ComputeColumnTotal(col, out col.TotalValue, out string totalText, col.RowCount, col.ValueSum, col.AbsValueSum); col.TotalText = totalText;
				}
				if (isIntColumn) {
					foreach (System.Collections.Generic.KeyValuePair<string, GroupRow> e in this.visibleRows) {
						for (int j = 0; j < this.aggregatedColumnIndexes.Count; j++) {
							int columnIndex = this.aggregatedColumnIndexes[j];
							QuickTableColumn col = this.columns[columnIndex];
							double displayValue = 0;

							// Each group row's cell receives the formatted text directly, and its
							// Value is set to the computed display value.
							this.ComputeGroupTotal(e.Value, col, out displayValue, out e.Value.Cells[columnIndex, true].Text, col.GroupRowCounts[e.Key], col.GroupValueSums[e.Key], col.GroupAbsValueSums[e.Key]);
							e.Value.Cells[columnIndex, true].Value = displayValue;
						}
					}
				}
				render = true;
			}
			catch {
			}
			if (render)
				this.tableView.NeedsRedraw = true;
		}
		/// <summary>
		/// Excludes group rows and hidden rows, rows that are not checked when checkedOnly is set,
		/// and grouped child rows when grouping is on but includeGroupedRows is off.
		/// </summary>
		public bool IsRowIncluded(TableRow row)
		{
			if (row is GroupRow)
				return false;
			else if (!row.Visible)
				return false;
			else if (this.checkedOnly && (row.Item != null) && ((Accounts.TableItemBase) (object)row.Item).CheckedState != System.Windows.Forms.CheckState.Checked)
				return false;
			else if (this.groupingEnabled && (row.ParentRow != null) && !this.includeGroupedRows)
				return false;
			else
				return true;
		}
		/// <summary>
		/// Passes the same file name to every column in ColumnList, in list order.
		/// </summary>
		public void SaveToFile(string fileName)
		{
			for (int i = 0; i < this.ColumnList.Count; i++) {
				this.ColumnList[i].LoadColumnScript(fileName);
			}
		}
	}
}
