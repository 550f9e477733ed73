/*
 * Holds the rows of a tree-shaped grid and the comparers that order its columns and rows. Each
 * TreeRow wraps a GridItem and listens to it. It keeps one GridStyle per table column, and on
 * refresh it copies the item's label text and values into those cells, colouring each cell by the
 * value's sign or by its change from the previous value. A row whose parent id is not found yet
 * keeps that id until the parent calls AdoptChildren. TopLevelRow acts as a group header, and
 * RowComparer sorts rows by group column, then sort column, then item id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using HotKeys;

namespace QuickTables
{
	/// <summary>
	/// Orders columns by display position and falls back to header text when two columns share a
	/// DisplayIndex; for indexes 2 and 5 the result is -3, so only the sign of the result matters.
	/// </summary>
	public class ColumnOrderComparer
	{
		public int Compare(TableColumnInfo x, TableColumnInfo y)
		{
			int val = x.DisplayIndex - y.DisplayIndex;
			if (val == 0)
			{
				val = string.Compare(x.HeaderText, y.HeaderText);
			}
			return val;
		}
	}

	public partial class TreeRow : IItemListener, Theming.IContentControl
	{
		public string Guid => guid;

		string Theming.IContentControl.Text => string.Empty;

		/// <summary>
		/// Setting Color.Empty drops the brush, so a null brush means no custom colour; a new brush
		/// is made only when the colour actually changes.
		/// </summary>
		public Color BackColour
		{
			get
			{
				return backColour;
			}
			set
			{
				if(backColour != value)
				{
					backColour = value;
					if(value == Color.Empty)
						backBrush = null;
					else
						backBrush = new SolidBrush(value);
				}
			}
		}
		public Color ForeColour
		{
			get
			{
				return foreColour;
			}
			set
			{
				if(foreColour != value)
				{
					foreColour = value;
					if(value == Color.Empty)
						foreBrush = null;
					else
						foreBrush = new SolidBrush(value);
				}
			}
		}
		/// <summary>
		/// Only a real change marks the row for repaint.
		/// </summary>
		public bool IsVisible 
		{ 
			get 
			{ 
				return isVisible; 
			} 
			set 
			{
				if(isVisible != value)
				{
					isVisible = value;
					needsRepaint = true;
				}
			} 
		}

		/// <summary>
		/// If the parent gets its first child or is already expanded, it expands; otherwise it
		/// collapses so the new child stays hidden like its siblings. When no row has parentId yet,
		/// the id is kept in pendingParentId for AdoptChildren.
		/// </summary>
		public void AttachToParent(string parentId)
		{
			TreeRow parent = ownerTable.FindRow(parentId);

			if(parent != null)
			{
				bool hadChildren = parent.HasChildren;

				parent.children.Add(this);
				parentRow = parent;

				if(!hadChildren || parentRow.IsExpanded)
					parentRow.Expand();
				else
					parentRow.Collapse();

				ownerTable.RefreshTree();
			}
			else
				pendingParentId = parentId;
		}

		/// <summary>
		/// Takes every row whose pendingParentId equals this row's item id. Expand runs after
		/// RefreshTree and shows the adopted rows only if this row is itself shown.
		/// </summary>
		public void AdoptChildren()
		{
			List<TreeRow> childs = ownerTable.Rows.Where(delegate(TreeRow row) { return row.pendingParentId == sourceItem.ItemId; }).ToList();
			childs.ForEach(delegate(TreeRow row) { row.parentRow = this; });
			children.AddRange(childs);
			ownerTable.RefreshTree();
			Expand();
		}

		public bool HasChildren 
		{ 
			get 
			{ 
				return children.Count > 0; 
			} 
		}

		public bool IsExpanded 
		{ 
			get 
			{ 
				return isExpanded; 
			} 
			protected set 
			{ 
				isExpanded = value; 
			} 
		}

		/// <summary>
		/// Children copy this row's own shown state, so expanding a hidden row does not reveal
		/// them; grandchildren are left alone.
		/// </summary>
		public virtual void Expand()      
		{
			for(int i = 0; i < children.Count; i++)
				children[i].isShown = isShown;
			IsExpanded = true;
		}

		/// <summary>
		/// Hides direct children only; deeper rows keep their own flags.
		/// </summary>
		public void Collapse()
		{
			for(int i = 0; i < children.Count; i++)
				children[i].isShown = false;
			IsExpanded = false;
		}

		public void ToggleExpanded()
		{
			if(IsExpanded)
				Collapse();
			else
				Expand();
		}

		/// <summary>
		/// An 11 by 11 box 8 pixels in from the left and centred vertically: for a row with Top 100
		/// and Height 21, its top is 100 + (21 - 11) / 2 = 105.
		/// </summary>
		public Rectangle ExpanderBounds
		{
			get
			{
				return new Rectangle(bounds.Left + 8, bounds.Top + (bounds.Height - 11) / 2, 11, 11);
			}
		}

		/// <summary>
		/// A SelectableRow item is pointed back at this row and has its custom colours reset. One
		/// GridStyle is made per table column, so cell indexes match column indexes. Release undoes
		/// the listener registration.
		/// </summary>
		public TreeRow(GridItem item, QuickTable2 table)
		{
			backColour = Color.Empty;
			foreColour = Color.Empty;
			isEnabled = true;
			alertState = true;
			isShown = true;
			isPainted = true;
			children = new List<TreeRow>();
			guid = Theming.GuidGenerator.NewGuid();
			ownerTable = table;
			sourceItem = item;

			AccountsPanel.SelectableRow symbol = item as AccountsPanel.SelectableRow;
			if(symbol != null)
			{
				symbol.OwnerRow = this;
				if(symbol.HasCustomColours)
					symbol.ResetColors(null);
			}

			int columnsCount = table.tableColumns.Count;
			Cells = new List<GridStyle>();
			for(int i = 0; i < columnsCount; i++)
				Cells.Add(new GridStyle());

			item.addItemListener(this);
		}

		/// <summary>
		/// Leaves ownerTable, sourceItem and Cells unset; TopLevelRow sets ownerTable and Cells
		/// itself.
		/// </summary>
		public TreeRow()
		{
			backColour = Color.Empty;
			foreColour = Color.Empty;
			isEnabled = true;
			alertState = true;
			isShown = true;
			isPainted = true;
			children = new List<TreeRow>();
		}

		/// <summary>
		/// The item is flagged as released only when the table is missing or being disposed, and
		/// RefreshCells then skips it. While the table is initializing, a disposable item is queued
		/// in PendingDisposals; otherwise it is disposed at once.
		/// </summary>
		public void Release()
		{
			if(sourceItem == null)
				return;

			AccountsPanel.SelectableRow symbol = sourceItem as AccountsPanel.SelectableRow;
            if (symbol != null)
            {
                symbol.OwnerRow = null;
                if (ownerTable == null || ownerTable.IsDisposing)
                    symbol.IsReleased = true;
            }

			sourceItem.removeItemListener(this);

			IDisposable disposable = sourceItem as IDisposable;
			if(disposable != null)
				if (ownerTable.IsInitializing)
					ownerTable.PendingDisposals.Add(disposable);
				else
					disposable.Dispose();
		}

		/// <summary>
		/// This listener callback only sets flags; the text and colours change later in
		/// RefreshCells. A resort is requested only when sorting is on and a column is chosen.
		/// </summary>
		public void updateItem(GridItem item)
		{
			needsRepaint = true;
			valuesChanged = true;

			if (ownerTable.SortEnabled && ownerTable.SortedColumnIndex != -1)
				ownerTable.NeedsResort = true;
		}

		public void RefreshAllCells(GridItem item)
		{
			List<int> list = new List<int>();
			// && binds tighter than ||, so a column in AlwaysUpdatedColumns is refreshed even if
			// it is hidden, not updatable or has custom properties.
			for(int i = 0; i < Cells.Count; i++)
				if(ownerTable.tableColumns[i].IsUpdatable && !ownerTable.tableColumns[i].Hidden && !ownerTable.tableColumns[i].hasCustomProperties || ownerTable.AlwaysUpdatedColumns.Contains(i))
					list.Add(i);
			RefreshCells(item, list.ToArray(), true);
		}

		/// <summary>
		/// With recolor, the cell's stored Direction picks the colours and the values are not
		/// compared; without it, Direction is reset and worked out again. In Previous mode, 5 after
		/// 3 gives the up colours, ChangeMarker 1 and Direction 1, while equal values leave
		/// Direction 0 and the colours unchanged.
		/// </summary>
		public void ColourCell(int columnIndex, double value, double prevValue, bool recolor = false)
		{
			Color bkColor = Color.Empty;
			Color fkColor = Color.Empty;

			if(recolor)
			{
				if(ownerTable.tableColumns[columnIndex].ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Signed)
				{
					if(Cells[columnIndex].Direction > 0)
					{
						bkColor = ownerTable.tableColumns[columnIndex].UpBackColor;
						fkColor = ownerTable.tableColumns[columnIndex].UpForeColor;
					}
					else if(Cells[columnIndex].Direction < 0)
					{
						bkColor = ownerTable.tableColumns[columnIndex].DownBackColor;
						fkColor = ownerTable.tableColumns[columnIndex].DownForeColor;
					}
					else
						GetSignColours(Cells[columnIndex], ownerTable.tableColumns[columnIndex], value, out bkColor, out fkColor);
				}
				else if(ownerTable.tableColumns[columnIndex].ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Previous)
				{
					if(Cells[columnIndex].Direction > 0)
					{
						bkColor = ownerTable.tableColumns[columnIndex].UpBackColor;
						fkColor = ownerTable.tableColumns[columnIndex].UpForeColor;
					}
					else if(Cells[columnIndex].Direction < 0)
					{
						bkColor = ownerTable.tableColumns[columnIndex].DownBackColor;
						fkColor = ownerTable.tableColumns[columnIndex].DownForeColor;
					}
				}
			}
			else
			{
				Cells[columnIndex].Direction = 0;

				if(ownerTable.tableColumns[columnIndex].ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Signed)
					GetSignColours(Cells[columnIndex], ownerTable.tableColumns[columnIndex], value, out bkColor, out fkColor);
				else if(ownerTable.tableColumns[columnIndex].ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Previous)
				{
					if(value > prevValue)
					{
						bkColor = ownerTable.tableColumns[columnIndex].UpBackColor;
						fkColor = ownerTable.tableColumns[columnIndex].UpForeColor;
						Cells[columnIndex].ChangeMarker = 1;
						Cells[columnIndex].Direction = 1;
					}
					else if(value < prevValue)
					{
						bkColor = ownerTable.tableColumns[columnIndex].DownBackColor;
						fkColor = ownerTable.tableColumns[columnIndex].DownForeColor;
						Cells[columnIndex].ChangeMarker = 1;
						Cells[columnIndex].Direction = -1;
					}
				}
			}

			if(recolor)
			{
				Cells[columnIndex].HeaderForeColor = bkColor;
				Cells[columnIndex].HeaderBackColor = fkColor;
			}
			else
			{
				// Empty results leave the current colours, so a cell keeps its last up or down
				// colour until the value moves again.
				if(!bkColor.IsEmpty)
					Cells[columnIndex].BackgroundColor = bkColor;
				if(!fkColor.IsEmpty)
					Cells[columnIndex].ForegroundColor = fkColor;
			}
		}

		/// <summary>
		/// Positive values get the up colours and negative values the down colours, unless the
		/// value equals the column's NeutralValue. Zero or the neutral value clears the cell's
		/// colours and leaves Direction unchanged.
		/// </summary>
		private static void GetSignColours(GridStyle cell, TableColumn column, double value, out Color newBackColor, out Color newForeColor)
		{
			if(column.NeutralValue != value && value > 0.0)
			{
				newBackColor = column.UpBackColor;
				newForeColor = column.UpForeColor;
				cell.Direction = 1;
			}
			else if(column.NeutralValue != value && value < 0.0)
			{
				newBackColor = column.DownBackColor;
				newForeColor = column.DownForeColor;
				cell.Direction = -1;
			}
			else
			{
				newBackColor = Color.Empty;
				newForeColor = Color.Empty;
				cell.BackgroundColor = Color.Empty;
				cell.ForegroundColor = Color.Empty;
			}
		}

		/// <summary>
		/// A null item or a released SelectableRow is skipped entirely. Indexes past the column
		/// list and columns with custom properties are skipped. An exception in one column is
		/// swallowed, so the other columns still update.
		/// </summary>
		public void RefreshCells(GridItem item, int[] columnsToUpdate, bool checkAlerts)
		{
			if(item == null || ((item as AccountsPanel.SelectableRow)?.IsReleased ?? false))
				return;

			for(int i = 0; i < columnsToUpdate.Length; i++)
			{
				int ind = columnsToUpdate[i];

				if(ind >= ownerTable.tableColumns.Count || ownerTable.tableColumns[ind].hasCustomProperties)
					continue;

				try
				{
					object newValue;
					object oldValue = Cells[ind].Value;
					string txt = item.getColumnLabel(ind, out newValue);
					// Caps the text at 32000 characters.
					if (txt.Length > 32000) txt = txt.Substring(0, 32000);
					bool changeValue = (txt != Cells[ind].Text);
					Cells[ind].Text = txt;
					Cells[ind].Value = newValue;


					// In Previous mode the first value has nothing before it to compare with, so
					// it is stored without colouring.
					if (Cells[ind].IsFirstUpdate)
					{
						Cells[ind].IsFirstUpdate = false;
						if (ownerTable.tableColumns[ind].ColouringMode == com.TalnoNor.Trading.gui.element.ColouringModes.Previous)
							changeValue = false;
					}
					if (ownerTable.tableColumns[ind].ColouringMode != com.TalnoNor.Trading.gui.element.ColouringModes.None && 
						changeValue)
						switch(ownerTable.ComparingTypes[ind])
						{
							case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
								ColourCell(ind, newValue == null ? 0.0 : (double)newValue, oldValue == null ? 0.0 : (double)oldValue);
								break;
							case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
								ColourCell(ind, newValue == null ? 0.0 : (int)newValue, oldValue == null ? 0.0 : (int)oldValue);
								break;
							case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
								ColourCell(ind, newValue == null ? 0.0 : (long)newValue, oldValue == null ? 0.0 : (long)oldValue);
								break;
						}
				}
				catch
				{ }
			}

			// A change in whether the item has an active alert repaints the whole table, except
			// during initialization; alertState is updated either way.
			if(checkAlerts)
			{
				ownerTable.AlertChecker.CheckItem(item);
				AccountsPanel.SelectableRow alertRow = item as AccountsPanel.SelectableRow;
				bool newBl = alertRow != null && alertRow.HasAlert && alertRow.IsAlertActive;
				if(alertState != newBl && !ownerTable.IsInitializing)
				{
					ownerTable.NeedsRepaint = true;
				}
				alertState = newBl;
			}
		}

		public void RequestRefresh()
		{
			ownerTable.RefreshRow(this);
		}

		public bool IsColoured
		{
			get
			{
				return isColoured;
			}
			private set
			{
				isColoured = value;
			}
		}

		/// <summary>
		/// Marks the row so that ClearColours knows these colours were set.
		/// </summary>
		public void ApplyColours(Color backColor, Color foreColor)
		{
			IsColoured = true;

			for (int i = 0; i < Cells.Count; i++)
			{
				Cells[i].BackgroundColor = backColor;
				Cells[i].ForegroundColor = foreColor;
			}
		}

		/// <summary>
		/// Does nothing unless ApplyColours ran, so colours from ColourCell survive.
		/// </summary>
		public void ClearColours()
		{
			if (IsColoured)
			{
				for (int i = 0; i < Cells.Count; i++)
				{
					Cells[i].BackgroundColor = Color.Empty;
					Cells[i].ForegroundColor = Color.Empty;
				}
				IsColoured = false;
			}
		}
	}

	public partial class TopLevelRow : TreeRow
	{
		/// <summary>
		/// This group header has no source item. The parameterless base constructor runs first, so
		/// only ownerTable and one cell per column are added here.
		/// </summary>
		public TopLevelRow(QuickTable2 table)
		{
			ownerTable = table;
			int columnsCount = table.tableColumns.Count;
			Cells = new List<GridStyle>();
			for(int i = 0; i < columnsCount; i++)
				Cells.Add(new GridStyle());
		}

      /// <summary>
      /// Shows only children without a parentRow, whatever this row's own state, and re-expands
      /// those that were open so their children appear again.
      /// </summary>
      public override void Expand()
		{
			for(int i = 0; i < children.Count; i++)
				if(children[i].parentRow == null)
				{
					children[i].isShown = true;
	         if(children[i].IsExpanded)
						children[i].Expand();
				}
			IsExpanded = true;
		}
	}

	public partial class RowComparer
	{
		/// <summary>
		/// Settings are copied once, so a changed table needs a new comparer. sortType is read only
		/// when a sort column exists.
		/// </summary>
		public RowComparer(QuickTable2 table)
		{
			sortColumn = -1;
			sortAscending = true;
			groupAscending = true;
			groupColumn = -1;

			sortColumn = table.SortColumn;
			sortAscending = table.SortAscending;
			groupColumn = table.GroupColumn;
			groupAscending = table.GroupAscending;
			groupByInt = groupColumn != -1 && table.ComparingTypes[groupColumn] == com.TalnoNor.Trading.util.QuickTableComparingType.Int;
			if (sortColumn != -1) sortType = table.ComparingTypes[sortColumn];
		}

		/// <summary>
		/// A pair that involves a header is compared only by group key, and such a pair is equal
		/// when there is no group column.
		/// </summary>
		public int Compare(TreeRow x, TreeRow y)
		{
			double val = 0;

			if(x is TopLevelRow || y is TopLevelRow)
			{
				if(groupColumn == -1)
					return 0;

				String v1;
				// Int group values are zero-padded to 8 digits, so 9 becomes 00000009 and sorts
				// before 00000010 as text.
				if (x is TopLevelRow) v1 = (x as TopLevelRow).GroupKey;
				else if (groupByInt) v1 = ((int)x.Cells[groupColumn].Value).ToString("D8");
				else v1 = x.Cells[groupColumn].Text;

				String v2;
				if (y is TopLevelRow) v2 = (y as TopLevelRow).GroupKey;
				else if (groupByInt) v2 = ((int)y.Cells[groupColumn].Value).ToString("D8");
				else v2 = y.Cells[groupColumn].Text;

				val = String.Compare(v1, v2);
				// On equal keys the header comes first regardless of groupAscending, which keeps
				// each header above its group's rows.
				if(val == 0)
				{
					if(x is TopLevelRow && !(y is TopLevelRow))
						val = -1;
					else if(!(x is TopLevelRow) && y is TopLevelRow)
						val = 1;
				}
				else if(!groupAscending)
					val *= -1;

				return (int)val;
			}

			// Ordinary rows are compared by group first and reach the sort column only within the
			// same group.
			if (groupColumn != -1)
			{
				if (groupByInt) val = string.Compare(((int)x.Cells[groupColumn].Value).ToString("D8"), ((int)y.Cells[groupColumn].Value).ToString("D8"));
				else val = string.Compare(x.Cells[groupColumn].Text, y.Cells[groupColumn].Text);

				if (val != 0)
				{
					if (!groupAscending)
						val *= -1;

					return (int)val;
				}
			}
			

			if(sortColumn != -1)
				switch (sortType)
				{
					case com.TalnoNor.Trading.util.QuickTableComparingType.String:
						val = string.Compare(x.Cells[sortColumn].Text, y.Cells[sortColumn].Text); 
						break;
					case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
						val = ((double)x.Cells[sortColumn].Value).CompareTo((double)y.Cells[sortColumn].Value); 
						break;
					case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
						// CompareTo gives only the order, so values of opposite sign and a large
						// gap, for example int.MaxValue and -1, keep their order.
						val = ((int)x.Cells[sortColumn].Value).CompareTo((int)y.Cells[sortColumn].Value);
						break;
					case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
						val = (long)x.Cells[sortColumn].Value - (long)y.Cells[sortColumn].Value;
						break;
					case com.TalnoNor.Trading.util.QuickTableComparingType.Date:
						val = DateTime.Compare((DateTime)x.Cells[sortColumn].Value, (DateTime)y.Cells[sortColumn].Value);
						break;
				}

			// Only the sign is kept, so the Long difference and string results become -1, 0 or 1
			// before the direction is applied.
			if(val > 0)
				val = 1;
			else if(val < 0)
				val = -1;

			if(!sortAscending)
				val *= -1;

			// Ties, including the case with no sort column, fall back to ordinal item id, which
			// ignores sortAscending and keeps equal rows in a fixed order.
			if(val == 0)
				val = String.CompareOrdinal(x.sourceItem.ItemId, y.sourceItem.ItemId);
			
			return (int)val;
		}
	}
}
