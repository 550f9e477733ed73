/*
 * Ends in-cell edits, handles row drag-and-drop, recomputes column and group totals, and exports
 * the grid as a two-dimensional array for the excelSync target. EndEdit reads the editor's value,
 * tears down the editor and its host, raises AfterEditItem when the edit is applied, and then
 * reapplies a pending cell style. Drag enter and drop accept an object[] payload, a string, or a
 * format listed in customDropFormats. A TreeRow from another owner is checked against DropTypes,
 * and a row from this table is swapped or moved within rows. RefreshTotals evaluates custom script
 * columns, calls UpdateRows and SyncToExcel, then sums the rows that IsRowCounted accepts and
 * formats each result through ComputeTotal. The public events use compare-and-swap accessors over
 * their backing delegate fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms;
using com.TalnoNor.Entities;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using QuickTables;
using Runtime.Script;
using Runtime.TradeServer.DataStructs.Skin;
using Localization;
using AppSettings;
using Theming;
using Contracts;
using AccountsPanel;
using OrderEntry;
using HotKeys;

namespace QuickTables
{
	[ControlName("QuickTable")]
	public partial class QuickTable2 : Control, ILocalizable, IThemeable, ILanguageSensitive, ColumnSet, ICellRenderer, IGridExportable, IContentControl
	{
		/// <summary>
		/// applyObj is a boxed bool so the method matches WaitCallback, and true means the new
		/// value is passed to AfterEditItem. The outer catch swallows any exception, including a
		/// non-bool argument.
		/// </summary>
		public void EndEdit(object applyObj)
		{
			try
			{
				bool  Applied = (bool)applyObj;
				// When the editor belongs to another thread, the call is queued on that thread
				// with BeginInvoke and this invocation returns, so the teardown below runs later
				// and asynchronously.
				if (this.activeEditor != null && this.activeEditor.InvokeRequired)
				{
					this.activeEditor.BeginInvoke(new WaitCallback(this.EndEdit), new object[]
					{
						applyObj
					});
				}
				else
				{
					int  ActionType = -1;
					object newValue  = null;
					if (this.activeEditor != null)
					{
						// The value is read before ReleaseEditor and before activeEditor is
						// nulled. Without an editor, newValue stays null and ActionType stays -1.
						newValue = CellFormat.GetEditorValue((Control)this.activeEditor, out ActionType);
					}
					// Clearing the flag first means a later OnEditorClosed call finds IsEditing
					// false and does not end the edit a second time.
					IsEditing = false;
					GridStyle style = null;
					SelectableRow  row = null;
					if (this.activeEditor != null)
					{
						ToolTipHelper.ToolTipService().RemoveToolTip(this.activeEditor);
						CellFormat.ReleaseEditor((Control)this.activeEditor);
						this.activeEditor = null;
					}
					if (this.editorHost != null)
					{
						this.editorHost.Visible = false;
						this.editorHost.Controls.Clear();
						this.ResetEditorHost();
					}
					if (this.editedCell != null)
					{
						// The style is captured before editedCell is cleared so it can be
						// reapplied after the AfterEditItem handlers run.
						style = this.editedCell.Style;
						this.editedCell.Style = null;
						this.editedCell = null;
					}
					if (Applied && this.AfterEditItem != null)
					{
						// editedItem and editedColumn are not reset here, so handlers receive the
						// item and column that were being edited.
						this.AfterEditItem(this, this.editedItem, this.editedColumn, newValue, ActionType);
					}
					// row is null when the edited item is not a SelectableRow. The inner try keeps
					// a failed style apply from skipping the focus step.
					row = (this.editedItem as SelectableRow);
					try
					{
						if (this.pendingStyleApply && style != null)
						{
							// The pending flag is cleared before the apply, so an apply that
							// throws is not retried on the next edit.
							this.pendingStyleApply = false;
							this.ApplyCellStyle(style.Column, style, row.Id);
						}
					}
					catch
					{
					}
					if (this.focusAfterEdit)
					{
						this.Focus();
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs when the editor reports it has closed, and commits the edit as applied. For a
		/// DropdownControl the handler is detached so repeated edits do not stack subscriptions.
		/// CompleteEdit runs only after EndEdit has finished.
		/// </summary>
		private void OnEditorClosed(object sender, EventArgs e)
		{
			if (this.IsEditing)
			{
				this.EndEdit((object)true);
				DropdownControl dropdown = sender as DropdownControl;
				if (dropdown != null)
				{
					dropdown.Closed -= new EventHandler(this.OnEditorClosed);
				}
				this.CompleteEdit();
			}
		}

		/// <summary>
		/// Each accessor takes a snapshot of the delegate field, builds a combined or reduced
		/// delegate, and stores it only if the field still holds that snapshot. Otherwise it
		/// retries with the current value, so concurrent add and remove calls do not overwrite each
		/// other. The other events below use the same loop.
		/// </summary>
		public event CellEditedHandler AfterEdit
		{
			add
			{
				CellEditedHandler eventHandler = this.AfterEditItem;
				CellEditedHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					CellEditedHandler eventHandler3 = (CellEditedHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<CellEditedHandler>(ref this.AfterEditItem, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				CellEditedHandler eventHandler = this.AfterEditItem;
				CellEditedHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					CellEditedHandler eventHandler3 = (CellEditedHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<CellEditedHandler>(ref this.AfterEditItem, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Same compare-and-swap accessors, over the BeforeEditItem field.
		/// </summary>
		public event BeforeEditHandler BeforeEdit
		{
			add
			{
				BeforeEditHandler eventHandler = this.BeforeEditItem;
				BeforeEditHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					BeforeEditHandler eventHandler3 = (BeforeEditHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<BeforeEditHandler>(ref this.BeforeEditItem, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				BeforeEditHandler eventHandler = this.BeforeEditItem;
				BeforeEditHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					BeforeEditHandler eventHandler3 = (BeforeEditHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<BeforeEditHandler>(ref this.BeforeEditItem, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Same compare-and-swap accessors, over the AfterButtonItem field.
		/// </summary>
		public event CellButtonHandler AfterButton
		{
			add
			{
				CellButtonHandler eventHandler = this.AfterButtonItem;
				CellButtonHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					CellButtonHandler eventHandler3 = (CellButtonHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<CellButtonHandler>(ref this.AfterButtonItem, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				CellButtonHandler eventHandler = this.AfterButtonItem;
				CellButtonHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					CellButtonHandler eventHandler3 = (CellButtonHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<CellButtonHandler>(ref this.AfterButtonItem, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// A radio button receives only a bool, so CheckState.Indeterminate draws as unchecked. The
		/// checkbox branch always draws at IconSize.Small.
		/// </summary>
		public static void DrawCheckBox(Graphics g, Rectangle checkBoxPosition, bool enabled, CheckState checkState, bool SellHovered, bool DrawCheckBoxAsRadioButton)
		{
			if (DrawCheckBoxAsRadioButton)
			{
				AdvancedRadioButton.DrawBox(g, checkBoxPosition, enabled, checkState == CheckState.Checked, SellHovered);
			}
			else
			{
				AdvancedCheckBox.DrawBox(g, checkBoxPosition, checkState, enabled, SellHovered, false, IconSize.Small);
			}
		}

		/// <summary>
		/// Shrinks the rectangle by one pixel on the left and top and by two on the right and
		/// bottom. For example, (0,0,100,20) becomes (1,1,98,18) after Inflate, then (1,1,97,17)
		/// after the decrements.
		/// </summary>
		private GraphicsPath CreateBorderPath(Rectangle outterRect)
		{
			GraphicsPath graphicsPath = new GraphicsPath();
			Rectangle    rect         = outterRect;
			rect.Inflate(-1, -1);
			rect.Width--;
			rect.Height--;
			graphicsPath.AddRectangle(rect);
			graphicsPath.CloseAllFigures();
			return graphicsPath;
		}

		/// <summary>
		/// Same compare-and-swap accessors, over the BeginDragDrop field.
		/// </summary>
		public event EventHandler DragStarted
		{
			add
			{
				EventHandler eventHandler = this.BeginDragDrop;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.BeginDragDrop, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.BeginDragDrop;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.BeginDragDrop, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Same accessors, over EndDragDrop, which OnQueryContinueDrag raises.
		/// </summary>
		public event EventHandler DragEnded
		{
			add
			{
				EventHandler eventHandler = this.EndDragDrop;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.EndDragDrop, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.EndDragDrop;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.EndDragDrop, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Sets the drag effect that shows whether a drop is allowed. The payload is read as
		/// object[] first, then as a single string wrapped in an array, then by custom format. When
		/// dragDropDisabled is set, the effect is left as it was.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			if (!this.dragDropDisabled)
			{
				try
				{
					object[] array = null;
					if (drgevent.Data.GetDataPresent(typeof(object[])))
					{
						array = (object[])drgevent.Data.GetData(typeof(object[]));
					}
					else if (drgevent.Data.GetDataPresent(typeof(string)))
					{
						array = new object[]
						{
							drgevent.Data.GetData(typeof(string))
						};
					}
					else if (this.customDropFormats != null && this.customDropFormats.Count != 0)
					{
						// The first custom format present accepts the drag as Copy and returns
						// without any row checks.
						foreach (string format in this.customDropFormats)
						{
							if (drgevent.Data.GetDataPresent(format))
							{
								drgevent.Effect = DragDropEffects.Copy;
								return;
							}
						}
					}
					if (array == null)
					{
						drgevent.Effect = DragDropEffects.None;
					}
					else
					{
						// Only the first TreeRow in the array decides the effect, and other
						// elements are skipped. An array without a TreeRow, such as a dragged
						// string, gets None.
						for (int i = 0; i < array.Length; i++)
						{
							TreeRow draggedRow = array[i] as TreeRow;
							if (draggedRow != null)
							{
								// A row owned elsewhere is accepted only when its item's exact
								// runtime type is in DropTypes. A subclass of a listed type does
								// not match.
								if ((object)draggedRow.Owner != this && draggedRow.Item != null)
								{
									bool flag = false;
									foreach (Type type in this.DropTypes)
									{
										if (((object)draggedRow.Item).GetType() == type)
										{
											flag = true;
										}
									}
									drgevent.Effect = flag ? DragDropEffects.Copy : DragDropEffects.None;
									return;
								}
								// A row from this table, or one without an item, is allowed only
								// as a reorder, which needs allowRowReorder and a hidden header.
								drgevent.Effect = (!this.allowRowReorder || this.ShowHeader) ? DragDropEffects.None : DragDropEffects.Copy;
								return;
							}
						}
						drgevent.Effect = DragDropEffects.None;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Records the cursor position in client coordinates and the row under it. OnDragDrop uses
		/// dropTargetRow as the reorder target, and a null row there means no target.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			try
			{
				Point point = new Point(drgevent.X, drgevent.Y);
				point              = this.PointToClient(point);
				this.dragPoint     = point;
				this.dropTargetRow = this.HitTestRow(point);
			}
			catch
			{
			}
			base.OnDragOver(drgevent);
		}

		/// <summary>
		/// Any action other than Continue, whether a drop or a cancel, raises EndDragDrop once.
		/// </summary>
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
		{
			base.OnQueryContinueDrag(qcdevent);
			if (qcdevent.Action != DragAction.Continue)
			{
				this.EndDragDrop?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Performs the drop with the same payload order as OnDragEnter. A foreign row raises
		/// ItemDroped, and a row from this table is reordered.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			try
			{
				base.OnDragDrop(drgevent);
				if (!this.dragDropDisabled)
				{
					object[] array = null;
					if (drgevent.Data.GetDataPresent(typeof(object[])))
					{
						array = (object[])drgevent.Data.GetData(typeof(object[]));
					}
					else if (drgevent.Data.GetDataPresent(typeof(string)))
					{
						array = new object[]
						{
							drgevent.Data.GetData(typeof(string))
						};
					}
					else if (this.customDropFormats.Count != 0)
					{
						foreach (string format in this.customDropFormats)
						{
							if (drgevent.Data.GetDataPresent(format))
							{
								// The first matching custom format passes the whole DragEventArgs
								// to CustomItemDroped as its event args, and then the method
								// stops.
								if (this.CustomItemDroped != null)
								{
									this.CustomItemDroped(this, drgevent);
								}
								return;
							}
						}
					}
					if (array == null)
					{
						drgevent.Effect = DragDropEffects.None;
					}
					else
					{
						for (int i = 0; i < array.Length; i++)
						{
							TreeRow draggedRow = array[i] as TreeRow;
							if (draggedRow != null)
							{
								if ((object)draggedRow.Owner != this && draggedRow.Item != null)
								{
									bool flag = false;
									foreach (Type type in this.DropTypes)
									{
										if (((object)draggedRow.Item).GetType() == type)
										{
											flag = true;
										}
									}
									// ItemDroped receives the dropped item as sender. A type not
									// in DropTypes ends the drop silently.
									if (this.ItemDroped != null & flag)
									{
										this.ItemDroped(draggedRow.Item, EventArgs.Empty);
									}
									return;
								}
								// Without allowRowReorder, the first own row ends the method. With
								// it, each TreeRow in the payload is processed in turn.
								if (this.allowRowReorder)
								{
									// i2 is the dragged row's position in rows. num is the hovered
									// row's RowIndex, or -1 when OnDragOver found no row.
									int i2 = this.rows.IndexOf(draggedRow);
									int num = ((this.dropTargetRow != null) ? this.dropTargetRow.RowIndex : -1);
									// ByColumn swaps two rows. For i2=5 and num=2, removing row 5
									// and inserting it at 2 shifts the old row 2 to index 3.
									// Removing that row and inserting it at 5 then leaves the two
									// rows exchanged and every other row in place.
									if (this.reorderMode == SortMode.ByColumn)
									{
										if (i2 != -1 && num != -1 && i2 != num && !this.ShowHeader)
										{
											int num2 = Math.Max(i2, num);
											int num3 = Math.Min(i2, num);
											TreeRow lastRow  = this.rows[num2];
											TreeRow firstRow = this.rows[num3];
											// With a group column set, rows are swapped only when
											// their group-column texts are equal, so a swap never
											// crosses groups.
											if (this.groupColumnIndex == -1 || firstRow.Cells[this.groupColumnIndex].Text == lastRow.Cells[this.groupColumnIndex].Text)
											{
												this.rows.Remove(lastRow);
												this.rows.Insert(num3, lastRow);
												this.rows.Remove(firstRow);
												this.rows.Insert(num2, firstRow);
												this.viewState.NeedsRedraw = true;
												if (this.AfterRowsReordered != null)
												{
													this.AfterRowsReordered(this, EventArgs.Empty);
												}
											}
										}
									}
									else if (this.reorderMode == SortMode.ByRow && i2 != -1 && i2 != num)
									{
										// ByRow moves one row. For i2=1 and num=4 on [a0..a5], the
										// remove gives [a0,a2,a3,a4,a5] and the insert at 4 gives
										// [a0,a2,a3,a4,a1,a5]. A drop with no target row appends
										// at the end.
										TreeRow movedRow = this.rows[i2];
										this.rows.Remove(movedRow);
										if (num == -1)
										{
											this.rows.Add(movedRow);
										}
										else
										{
											this.rows.Insert(num, movedRow);
										}
										this.viewState.NeedsRedraw = true;
										if (this.AfterRowsReordered != null)
										{
											this.AfterRowsReordered(this, EventArgs.Empty);
										}
									}
								}
								else
								{
									return;
								}
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same compare-and-swap accessors, over ItemDroped, which OnDragDrop raises.
		/// </summary>
		public event EventHandler ItemDropped
		{
			add
			{
				EventHandler eventHandler = this.ItemDroped;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.ItemDroped, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.ItemDroped;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.ItemDroped, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Same accessors, over AfterRowsReordered, which is raised after a swap or a move.
		/// </summary>
		public event EventHandler RowsReordered
		{
			add
			{
				EventHandler eventHandler = this.AfterRowsReordered;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.AfterRowsReordered, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.AfterRowsReordered;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.AfterRowsReordered, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Returns the live list, so callers add accepted item types to it directly.
		/// </summary>
		public List<Type> DropTypes => this.dropTypes;

		/// <summary>
		/// Same accessors, over CustomItemDroped.
		/// </summary>
		public event EventHandler CustomItemDropped
		{
			add
			{
				EventHandler eventHandler = this.CustomItemDroped;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.CustomItemDroped, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.CustomItemDroped;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.CustomItemDroped, eventHandler3, eventHandler2);
				}
				while ((object)eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// The setter calls UpdateTotalsRow on every assignment, even when the value does not
		/// change.
		/// </summary>
		public bool ShowTotals
		{
			get
			{
				return this.showTotals;
			}
			set
			{
				this.showTotals = value;
				this.UpdateTotalsRow();
			}
		}

		/// <summary>
		/// Builds the group key used by RefreshTotals. Int32 group values are zero-padded to eight
		/// digits, so 42 becomes "00000042". A row's group totals are skipped unless this key
		/// equals a groupRows key.
		/// </summary>
		private string GetSortKey(TreeRow row, bool isIntColumn)
		{
			if (!isIntColumn)
			{
				return row.Cells[this.groupColumnIndex].Text;
			}
			return ((int)row.Cells[this.groupColumnIndex].Value).ToString("D8");
		}

		public void RefreshTotals()
		{
			bool flag = false;
			try
			{
				// Custom columns are evaluated over all rows when any custom column index is in
				// dependentColumns or excelSync is active. Otherwise only a snapshot copy of
				// displayedRows is evaluated.
				if (this.customColumns.Count > 0)
				{
					bool flag2 = false;
					for (int i = 0; i < this.customColumns.Count; i++)
					{
						if (this.dependentColumns.Contains(this.customColumns[i].columnIndex))
						{
							flag2 = true;
							break;
						}
					}
					if (flag2 || this.excelSync != null)
					{
						this.EvaluateCustomColumns(this.rows);
					}
					else
					{
						this.EvaluateCustomColumns(new List<TreeRow>(this.displayedRows.ToArray()));
					}
					// flag records that cell contents changed, so a redraw is requested even when
					// totals are skipped.
					flag = true;
				}
			}
			catch
			{
			}
			// UpdateRows and the sync run even when totals are suspended or hidden.
			this.UpdateRows();
			if (this.excelSync != null)
			{
				this.SyncToExcel();
			}
			if (this.suspendTotals || !this.showTotals || this.totalColumns.Count == 0)
			{
				if (flag)
				{
					this.viewState.NeedsRedraw = true;
				}
			}
			else
			{
				try
				{
					// In group mode, every group's counters are seeded with zero, so a group
					// without counted rows still receives a total.
					bool flag3 = this.groupRows.Count > 0;
					for (int j = 0; j < this.totalColumns.Count; j++)
					{
						int         num    = this.totalColumns[j];
						TableColumn column = this.columns[num];
						column.TotalSum    = 0.0;
						column.AbsTotalSum = 0.0;
						column.TotalCount  = 0;
						if (flag3)
						{
							column.GroupCounts.Clear();
							column.GroupSums.Clear();
							column.GroupAbsSums.Clear();
							foreach (KeyValuePair<string, TopLevelRow> keyValuePair in this.groupRows)
							{
								column.GroupCounts[keyValuePair.Key] = 0;
								column.GroupSums[keyValuePair.Key] = 0.0;
								column.GroupAbsSums[keyValuePair.Key] = 0.0;
							}
						}
					}
					// flag4 selects numeric keys from GetSortKey when the group column compares as
					// Int32.
					bool flag4 = flag3 && this.groupColumnIndex != -1 && this.comparingTypes[this.groupColumnIndex] == QuickTableComparingType.Int32;
					for (int k = 0; k < this.rows.Count; k++)
					{
						if (this.IsRowCounted(this.rows[k]))
						{
							for (int l = 0; l < this.totalColumns.Count; l++)
							{
								int         num2   = this.totalColumns[l];
								TableColumn column = this.columns[num2];
								if (column.CountInTotal)
								{
									// TotalCount counts each accepted row even when its value is
									// EmptyValue or NaN. Values 10, empty, and 20 give a count of
									// 3, a sum of 30, and an average of 10.
									column.TotalCount++;
									double num3 = 0.0;
									// Count columns never read the cell value, so num3 stays 0.
									// The Value cast must match the comparing type, and String or
									// DateTime columns contribute 0.
									if (column.DisplayMode != ColumnDisplayMode.Count)
									{
										if (this.comparingTypes[num2] == QuickTableComparingType.Double)
										{
											num3 = (double)this.rows[k].Cells[num2].Value;
										}
										else if (this.comparingTypes[num2] == QuickTableComparingType.Int32)
										{
											num3 = (int)this.rows[k].Cells[num2].Value;
										}
										else if (this.comparingTypes[num2] == QuickTableComparingType.Int64)
										{
											num3 = (long)this.rows[k].Cells[num2].Value;
										}
										// The NaN check must come before the decimal conversion,
										// which throws on NaN. An overflowing value throws into
										// the outer catch, and the remaining totals are abandoned.
										if (num3 != column.EmptyValue && !double.IsNaN(num3))
										{
											// Adding as decimal avoids binary rounding drift. 0.1
											// plus 0.2 stores 0.3 rather than 0.30000000000000004.
											column.TotalSum    = (double)((decimal)column.TotalSum + (decimal)num3);
											column.AbsTotalSum = (double)((decimal)column.AbsTotalSum + (decimal)Math.Abs(num3));
										}
									}
									if (flag3)
									{
										string key = this.GetSortKey(this.rows[k], flag4);
										if (column.GroupCounts.ContainsKey(key))
										{
											column.GroupCounts[key]++;
											// Group sums skip EmptyValue and NaN, like the
											// column-wide sums above.
											if (num3 != column.EmptyValue && !double.IsNaN(num3))
											{
												column.GroupSums[key]    = (double)((decimal)column.GroupSums[key] + (decimal)num3);
												column.GroupAbsSums[key] = (double)((decimal)column.GroupAbsSums[key] + (decimal)Math.Abs(num3));
											}
										}
									}
								}
							}
						}
					}
					// ComputeTotal writes directly into the column's TotalValue and FormattedTotal
					// fields through its out parameters.
					for (int m = 0; m < this.totalColumns.Count; m++)
					{
						int num4 = this.totalColumns[m];
						TableColumn column = this.columns[num4];
						this.ComputeTotal(column, out column.TotalValue, out column.FormattedTotal, column.TotalCount, column.TotalSum, column.AbsTotalSum);
					}
					if (flag3)
					{
						foreach (KeyValuePair<string, TopLevelRow> keyValuePair2 in this.groupRows)
						{
							for (int n = 0; n < this.totalColumns.Count; n++)
							{
								int         num5   = this.totalColumns[n];
								TableColumn column = this.columns[num5];
								double num6 = 0.0;
								// The group header row's cell text receives the formatted total
								// through the out parameter, and its Value is assigned afterwards
								// from num6.
								this.ComputeTotal(column, out num6, out keyValuePair2.Value.Cells[num5].Text, column.GroupCounts[keyValuePair2.Key], column.GroupSums[keyValuePair2.Key], column.GroupAbsSums[keyValuePair2.Key]);
								keyValuePair2.Value.Cells[num5].Value = num6;
							}
						}
					}
					flag = true;
				}
				catch
				{
				}
				if (flag)
				{
					this.viewState.NeedsRedraw = true;
				}
			}
		}

		/// <summary>
		/// TopLevelRow group headers are excluded so that their own totals are not summed back in.
		/// Hidden rows are excluded as well.
		/// </summary>
		public bool IsRowCounted(TreeRow row)
		{
			if (row is TopLevelRow)
			{
				return false;
			}
			if (!row.IsVisible)
			{
				return false;
			}
			// When only checked rows are counted, an item that is not a SelectableRow is not
			// filtered by its checked state.
			if (this.countOnlyChecked && row.Item is SelectableRow && ((SelectableRow)row.Item).CheckedState != CheckState.Checked)
			{
				return false;
			}
			// When grouping is enabled, rows with a parent are counted only when
			// countGroupChildren is set.
			if (this.groupingEnabled && row.ParentRow != null && !this.countGroupChildren)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Passes fileName to each custom column's LoadColumnScript, in list order.
		/// </summary>
		public void SaveColumns(string fileName)
		{
			for (int i = 0; i < this.customColumns.Count; i++)
			{
				this.customColumns[i].LoadColumnScript(fileName);
			}
		}

		/// <summary>
		/// Only Local and Cross script columns are evaluated here. Each result is written both to
		/// the row's cell and to the SelectableRow's Values and Texts arrays.
		/// </summary>
		internal void EvaluateCustomColumns(List<TreeRow> rows)
		{
			object obj = null;
			string text = "";
			for (int i = 0; i < this.customColumns.Count; i++)
			{
				if (this.customColumns[i].columnScript != null)
				{
					if (this.customColumns[i].columnScript.GetColumnType() == CustomColumnType.Local || this.customColumns[i].columnScript.GetColumnType() == CustomColumnType.Cross)
					{
						int     num     = this.customColumns[i].columnIndex;
						bool  flag    = false;
						// ScriptChanged is consumed once. On that pass every row gets a null value
						// and "N/A" without the evaluator being called, and the next pass
						// evaluates normally.
						if (this.customColumns[i].ScriptChanged)
						{
							flag                                = true;
							this.customColumns[i].ScriptChanged = false;
						}
						if (this.customColumns[i].Evaluator != null || flag)
						{
							// The column's comparing type follows the script's current type, so
							// sorting and totals read the value with the right cast.
							QuickTableComparingType quickTableComparingType = this.GetComparingType(this.customColumns[i]);
							if (quickTableComparingType != this.comparingTypes[num])
							{
								this.comparingTypes[num] = quickTableComparingType;
							}
							for (int j = 0; j < rows.Count; j++)
							{
								if (flag)
								{
									obj  = null;
									text = "N/A";
								}
								else
								{
									// Rows whose item is not a SelectableRow keep their previous
									// cell contents.
									SelectableRow item = rows[j].Item as SelectableRow;
									if (item == null)
									{
										continue;
									}
									object value = null;
									try
									{
										value = this.customColumns[i].Evaluator.GetValue((IQuickTableItem)rows[j].Item);
									}
									catch (ScriptRuntimeException ex)
									{
										string message = ex.Message;
										rows[j].Cells[num].Value = 0.0;
										rows[j].Cells[num].Text  = ex.Message;
										this.customColumns[i].columnScript  = null;
										this.customColumns[i].ScriptChanged = false;
										for (int k = j; k < rows.Count; k++)
										{
											rows[k].Cells[num].Value = 0.0;
											rows[k].Cells[num].Text  = message;
										}
										return;
									}
									obj  = value;
									text = this.customColumns[i].Evaluator.FormatValue(value, (IQuickTableItem)rows[j].Item);
									// flag2 marks a result whose runtime type differs from the
									// comparing type. For example, a script typed Int32 that
									// returns 3.5 shows a localized error naming 3.5,
									// System.Double and the declared type, while the raw value is
									// still stored.
									bool flag2 = false;
									switch (quickTableComparingType)
									{
									case QuickTableComparingType.Double:
										if (!(value is double))
										{
											flag2 = true;
										}
										break;
									case QuickTableComparingType.DateTime:
										if (!(value is DateTime))
										{
											flag2 = true;
										}
										break;
									case QuickTableComparingType.Int32:
										if (!(value is int))
										{
											flag2 = true;
										}
										break;
									case QuickTableComparingType.Int64:
										if (!(value is long))
										{
											flag2 = true;
										}
										break;
									case QuickTableComparingType.String:
										if (!(value is string))
										{
											flag2 = true;
										}
										break;
									}
									if (flag2 && value != null)
									{
										text = Localizer.GetText("QuickTable.CustomColumn.Error.CustomColumnType", new string[]
										{
											value.ToString(),
											value.GetType().ToString(),
											this.customColumns[i].columnScript.GetResultType().ToString()
										}, null);
									}
									else if (flag2 && value == null)
									{
										text = Localizer.GetText("QuickTable.CustomColumn.Error.ValueIsNull", this.customColumns[i].columnScript.GetResultType().ToString());
									}
									item.Values[num] = value;
									item.Texts[num]  = text;
								}
								// The old value is kept so ColourCell can compare it with the new
								// one. With no old value, the comparison uses 0.
								object                       obj2              = rows[j].Cells[num].Value;
								rows[j].Cells[num].Value = obj;
								rows[j].Cells[num].Text  = text;
								try
								{
									// Only aggregated columns are coloured. A failed cast, such as
									// a null value on a ScriptChanged pass, is caught per row so
									// the loop continues.
									if (this.tableColumns[num].AggregateType != QuickTableAggregateType.None)
									{
										switch (this.comparingTypes[num])
										{
										case QuickTableComparingType.Double:
											rows[j].ColourCell(num, (double)obj, (obj2 == null) ? 0.0 : ((double)obj2), false);
											break;
										case QuickTableComparingType.Int32:
											rows[j].ColourCell(num, (int)obj, (obj2 == null) ? 0.0 : ((double)((int)obj2)), false);
											break;
										case QuickTableComparingType.Int64:
											rows[j].ColourCell(num, (long)obj, (obj2 == null) ? 0.0 : ((double)((long)obj2)), false);
											break;
										}
									}
								}
								catch
								{
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A totalCalculator that returns true supplies both outputs. Otherwise the result depends
		/// on DisplayMode.
		/// </summary>
		private void ComputeTotal(TableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
		{
			if (this.totalCalculator != null && this.totalCalculator(col, out totalValue, out formatedTotalValue, parTotalCount, parTotalValue, parAbsTotalValue))
			{
				return;
			}
			totalValue         = 0.0;
			formatedTotalValue = string.Empty;
			if (col.DisplayMode == ColumnDisplayMode.Sum)
			{
				// Sum, AbsoluteSum and Average produce a number only when Alignment is Custom. For
				// any other alignment they yield 0 and just the prefix.
				if (col.Alignment != ColumnAlignment.Custom)
				{
					totalValue         = 0.0;
					formatedTotalValue = col.TotalPrefix;
					return;
				}
				totalValue = (double)(decimal)parTotalValue;
				string text;
				// A SelectableRow templateItem formats the sum with the column's TotalFormat.
				// Otherwise formatting follows the column's comparing type.
				SelectableRow template = this.templateItem as SelectableRow;
				if (template != null)
				{
					text = template.FormatTotal(parTotalValue, col.TotalFormat);
				}
				else
				{
					text = SelectableRow.FormatValue(parTotalValue, this.comparingTypes[col.columnIndex]);
				}
				if (string.IsNullOrEmpty(col.TotalPrefix))
				{
					formatedTotalValue = text;
					return;
				}
				formatedTotalValue = string.Concat(col.TotalPrefix, " ", text);
				return;
			}
			else if (col.DisplayMode == ColumnDisplayMode.AbsoluteSum)
			{
				if (col.Alignment != ColumnAlignment.Custom)
				{
					totalValue         = 0.0;
					formatedTotalValue = col.TotalPrefix;
					return;
				}
				totalValue = parAbsTotalValue;
				string text;
				// An Int32 column prints whole numbers. Other columns print two decimals in the
				// current culture, so 1234.5 becomes "1,234.50" under an English culture.
				if (this.comparingTypes[col.columnIndex] != QuickTableComparingType.Int32)
				{
					text = totalValue.ToString("N2");
				}
				else
				{
					text = totalValue.ToString("N0");
				}
				if (string.IsNullOrEmpty(col.TotalPrefix))
				{
					formatedTotalValue = text;
					return;
				}
				formatedTotalValue = string.Concat(col.TotalPrefix, " ", text);
				return;
			}
			else if (col.DisplayMode == ColumnDisplayMode.Count)
			{
				// Count ignores Alignment and shows the number of counted rows, with the prefix
				// when one is set.
				totalValue         = (double)parTotalCount;
				formatedTotalValue = (string.IsNullOrEmpty(col.TotalPrefix) ? totalValue.ToString() : string.Concat(col.TotalPrefix, " ", totalValue.ToString()));
				return;
			}
			else
			{
				if (col.DisplayMode == ColumnDisplayMode.Average)
				{
					if (col.Alignment != ColumnAlignment.Custom)
					{
						totalValue         = 0.0;
						formatedTotalValue = col.TotalPrefix;
						return;
					}
					// A zero count gives 0. A sum of 25 over 2 gives "12.50", and a sum of 30 over
					// 3 gives "10" because the fractional part is zero.
					totalValue = ((parTotalCount > 0) ? (parTotalValue / (double)parTotalCount) : 0.0);
					string text = ((totalValue - (int)totalValue != 0.0) ? totalValue.ToString("N2") : totalValue.ToString("N0"));
					if (string.IsNullOrEmpty(col.TotalPrefix))
					{
						formatedTotalValue = text;
						return;
					}
					formatedTotalValue = string.Concat(col.TotalPrefix, " ", text);
				}
				// Any other display mode leaves 0 and an empty string.
				return;
			}
		}

		/// <summary>
		/// Row 0 holds the headers, followed by the visible rows that have an item, read through
		/// getValue. With a pairedTable and 3 columns, the array is 7 wide. The paired rows fill
		/// columns 0 to 2, column 3 stays empty, and this table's rows fill columns 4 to 6.
		/// </summary>
		public object[,] ExportData(List<int> exportedColumns, Dictionary<int, Type> typesOfColumns = null)
		{
			List<object[]> list = new List<object[]>();
			List<object[]> list2 = new List<object[]>();
			object[] array = new object[exportedColumns.Count];
			for (int i = 0; i < exportedColumns.Count; i++)
			{
				array[i] = this.columns[exportedColumns[i]].HeaderText;
			}
			// array2 keeps the header row because array is reassigned for each data row.
			object[] array2 = array;
			for (int j = 0; j < 2; j++)
			{
				List<TreeRow> list3 = null;
				if (j == 0)
				{
					list3 = this.rows;
				}
				else
				{
					list3 = ((this.pairedTable != null) ? this.pairedTable.rows : null);
					if (list3 == null)
					{
						break;
					}
					// With a paired table, a blank row is appended to this table's block before
					// the paired rows are read.
					list.Add(new object[exportedColumns.Count]);
				}
				for (int k = 0; k < list3.Count; k++)
				{
					if (list3[k].Item != null && list3[k].IsVisible)
					{
						array = new object[exportedColumns.Count];
						for (int l = 0; l < exportedColumns.Count; l++)
						{
							if (list3[k].Item != null)
							{
								array[l] = list3[k].Item.getValue(exportedColumns[l]);
								// DateTime.MinValue exports as an empty string. The cast expects a
								// DateTime whenever the column compares as DateTime.
								if (this.comparingTypes[exportedColumns[l]] == QuickTableComparingType.DateTime && (DateTime)array[l] == DateTime.MinValue)
								{
									array[l] = "";
								}
							}
						}
						if (j == 0)
						{
							list.Add(array);
						}
						else
						{
							list2.Add(array);
						}
					}
				}
			}
			// The header is inserted after the rows, so it lands at index 0 of each block.
			list.Insert(0, array2);
			if (this.pairedTable != null)
			{
				list2.Insert(0, array2);
			}
			if (typesOfColumns != null)
			{
				// Only String and DateTime columns are recorded, keyed by output column, and
				// numeric columns are left out.
				for (int m = 0; m < exportedColumns.Count; m++)
				{
					QuickTableComparingType quickTableComparingType = this.comparingTypes[exportedColumns[m]];
					if (quickTableComparingType != QuickTableComparingType.String)
					{
						if (quickTableComparingType == QuickTableComparingType.DateTime)
						{
							typesOfColumns.Add(m, typeof(DateTime));
						}
					}
					else
					{
						typesOfColumns.Add(m, typeof(string));
					}
				}
				if (this.pairedTable != null)
				{
					// For the right-hand block, DateTime columns are keyed at m plus count plus 1.
					// With 3 columns and a DateTime column at m=1, keys 1 and 5 are recorded.
					for (int n = exportedColumns.Count; n < exportedColumns.Count * 2; n++)
					{
						if (this.comparingTypes[exportedColumns[n - exportedColumns.Count]] == QuickTableComparingType.DateTime)
						{
							typesOfColumns.Add(n + 1, typeof(DateTime));
						}
					}
				}
			}
			// num is -1 without a paired table, so this table's rows start at column 0 and the
			// paired-table loop does not run.
			int num = ((this.pairedTable != null) ? list2[0].Length : -1);
			int num2 = Math.Max(list.Count, list2.Count);
			int num3 = ((this.pairedTable != null) ? exportedColumns.Count * 2 + 1 : exportedColumns.Count);
			// The height is the taller block, and the shorter block's missing cells stay null.
			object[,] array3 = new object[Math.Max(list.Count, list2.Count), num3];
			for (int num4 = 0; num4 < num2; num4++)
			{
				if (num4 < list2.Count)
				{
					for (int num5 = 0; num5 < num; num5++)
					{
						array3[num4, num5] = list2[num4][num5];
					}
				}
				if (num4 < list.Count)
				{
					for (int num5 = num + 1; num5 < num3; num5++)
					{
						array3[num4, num5] = list[num4][num5 - (num + 1)];
					}
				}
			}
			return array3;
		}

		/// <summary>
		/// Pushes a fresh export to excelSync. Any failure is logged, and the sync is stopped and
		/// discarded, so later RefreshTotals calls skip syncing.
		/// </summary>
		private void SyncToExcel()
		{
			try
			{
				Dictionary<int, Type> dictionary = new Dictionary<int, Type>();
				object[,] array = this.ExportData(this.exportedColumnIndices, dictionary);
				this.excelSync.UpdateData(array, dictionary);
			}
			catch (Exception ex)
			{
				Utils.LogError(ex, "An error occured during synhronizing with excel. Synhronization will be removed");
				if (this.excelSync != null)
				{
					this.excelSync.Stop();
					this.excelSync = null;
				}
			}
		}
	}
}
