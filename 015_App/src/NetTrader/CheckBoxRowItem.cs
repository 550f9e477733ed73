/*
 * Represents one checkable row of a six-column QuickTable, holding a hidden code, a checkbox
 * state, a caption and a hidden sort value. CreateItem builds the row, adds it to the table and
 * gives the checkbox cell its own format. The table reads cells through getValue, getColumnLabel,
 * GetColumnParams and GetDataType, which all share the static column tables built in the static
 * constructor. Setting CheckedState copies the state onto a RowPropertyClass tag's visible flag
 * and then notifies every registered listener.
 */
using TradeLogic;
using System.Windows.Forms;
using TradeControlsBase;
using System;
using System.Collections.Generic;

using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.cache;


namespace NetTrader
{
	internal partial class CheckBoxRowItem : AccountsPanel.ItemBase, Contracts.IQuickTableItem, IDisposable
	{
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}

		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public string ItemId => itemId;

		public void Dispose()
		{
		}

		public int ColumnCount()
		{
			return columnParams.Length;
		}

		/// <summary>
		/// A listener already registered is ignored, so each one is called at most once per update.
		/// </summary>
		public void addItemListener(HotKeys.IItemListener listener)
		{
			if (!itemListeners.Contains(listener))
			{
				itemListeners.Add(listener);
			}
		}

		/// <summary>
		/// Removing a listener that was never added does nothing.
		/// </summary>
		public void removeItemListener(HotKeys.IItemListener listener)
		{
			if (itemListeners.Contains(listener))
			{
				itemListeners.Remove(listener);
			}
		}

		/// <summary>
		/// Maps a column index to the row's data: 0 is code, 1 the boxed bool check state, 2
		/// caption, 5 sortValue; columns 3, 4 and any other index give an empty string. An
		/// exception is logged and also yields an empty string.
		/// </summary>
		public object getValue(int column)
		{
			try
			{
				switch (column)
				{
				case 0:
					return code;
				case 1:
					return isChecked;
				case 2:
					return caption;
				case 3:
					return "";
				case 4:
					return "";
				case 5:
					return sortValue;
				default:
					return "";
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return "";
			}
		}

		/// <summary>
		/// A null cell value, such as an unset caption in column 2, gives "" while o still receives
		/// the null.
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			o = getValue(column);
			if (o == null)
			{
				return "";
			}
			return o.ToString();
		}

		/// <summary>
		/// Columns 0 and 5 are reported as hidden, so code and sortValue are held but never shown.
		/// An index outside 0 to 5 throws on the array access.
		/// </summary>
		public HotKeys.ColumnParams GetColumnParams(int i)
		{
			HotKeys.ColumnParams result = columnParams[i];
			if (i == 0 || i == 5)
			{
				result.Hidden = true;
			}
			return result;
		}

		/// <summary>
		/// Indexes at or past the six entries give None; a negative index passes the check and
		/// throws on the array access.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < columnDataTypes.Length)
			{
				return columnDataTypes[columnIndex];
			}
			return QuickTableComparingType.None;
		}

		/// <summary>
		/// The cell format of the checkbox column is set only after AddItem, replacing the default
		/// format with style 4.
		/// </summary>
		public static CheckBoxRowItem CreateItem(QuickTables.QuickTable2 quickTable, string Text, object Tag, bool Checked)
		{
			CheckBoxRowItem item = new CheckBoxRowItem(Text);
			item.Tag = Tag;
			item.isChecked = Checked;
			quickTable.AddItem(item);
			item.RowData.Cells[1].UseDefaultFormat = false;
			item.RowData.Cells[1].Format = new QuickTables.CellFormat();
			item.RowData.Cells[1].Format.Style = 4;
			return item;
		}

		/// <summary>
		/// Listeners are called in the order they were added.
		/// </summary>
		public virtual void fireUpdate()
		{
			for (int i = 0; i < itemListeners.Count; i++)
			{
				itemListeners[i].updateItem(this);
			}
		}

		static CheckBoxRowItem()
		{
			itemCounter = 0;
			columnParams = new HotKeys.ColumnParams[6]
			{
				new HotKeys.ColumnParams("group", 2, HotKeys.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, HotKeys.ColumnFormat.Text, true),
				new HotKeys.ColumnParams("", 20, HotKeys.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, HotKeys.ColumnFormat.Text, true),
				new HotKeys.ColumnParams("Properties.CheckBoxTreeTableItem.All", 140, HotKeys.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, HotKeys.ColumnFormat.Text, true),
				new HotKeys.ColumnParams("", 20, HotKeys.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, HotKeys.ColumnFormat.Text, true),
				new HotKeys.ColumnParams("", 20, HotKeys.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, HotKeys.ColumnFormat.Text, true),
				new HotKeys.ColumnParams("", 20, HotKeys.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, HotKeys.ColumnFormat.Text, true)
			};
			// Only column 5 compares as a number, so rows sort by sortValue numerically rather
			// than as text.
			columnDataTypes = new QuickTableComparingType[6]
			{
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.String,
				QuickTableComparingType.Number
			};
		}

		public override CheckState CheckedState
		{
			get
			{
				if (!isChecked)
				{
					return CheckState.Unchecked;
				}
				return CheckState.Checked;
			}
			set
			{
				// Any state other than Checked, including Indeterminate, is stored as unchecked.
				isChecked = value == CheckState.Checked;
				if (Tag is RowPropertyClass)
				{
					((RowPropertyClass)Tag).visible = isChecked;
				}
				fireUpdate();
			}
		}
	}
}
