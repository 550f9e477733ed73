/*
 * Two table pieces live here. ConditionRow shows one alert condition and its group as a
 * seven-column table row: getValue maps a column index to a raw value, and getColumnLabel turns
 * that value into display text. QuickTableWithCheckBoxControl lists table columns as check-box
 * rows, filled by CopyColumns with one row per descriptor. After a cell edit, a row drag or a
 * selection change, GetColumns writes each row's check state back into its descriptor, and the
 * list goes out through ColumnsChanged.
 */
using System;
using System.Collections.Generic;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using TableAlerts;
using ConditionOperator = OrderTypes.ComparisonOperator;
using Condition2 = OrderTypes.Condition;
using ConditionGroup = OrderTypes.ConditionGroup;
// The columns the check-box list shows and hides are the table's own columns (its formula columns
// are tested as QuickTableColumn).
using ColumnDescriptor = QuickTableControls.QuickTableColumn;

namespace AlertActions
{
	/// <summary>
	/// Table row for an alert condition
	/// </summary>
	public partial class ConditionRow : TableItemBase, ITableItem
	{
		/// <summary>
		/// Indexed by column number in GetDataType; the static constructor sizes it to seven,
		/// matching columnParams.
		/// </summary>
		private static QuickTableComparingType[] dataTypes;

		/// <summary>
		/// Layout of the seven columns, whose order must match the indexes in getValue's switch (0
		/// is ID through 6 is groupId); ColumnCount returns its length.
		/// </summary>
		private static ColumnParams[] columnParams;

		/// <summary>
		/// Shared by every row of either constructor, so ids are unique across all rows made in the
		/// process.
		/// </summary>
		private static int nextId;

		private string itemId;

		private Condition2 condition;

		private ConditionGroup conditionGroup;

		/// <summary>
		/// Row id (from the ITableItem interface)
		/// </summary>
		public string ItemId => itemId;

		/// <summary>
		/// Runs once, before the first row is built or any static member is used.
		/// </summary>
		static ConditionRow()
		{
			dataTypes = new QuickTableComparingType[7];
			columnParams = new ColumnParams[]
			{
				new ColumnParams("ID", 25, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("orAnd", 40, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("Value1", 105, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("ConditionType", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("Value2", 140, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("Remove", 25, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true),
				new ColumnParams("groupId", 25, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.None, true)
			};
		}

		/// <summary>
		/// Ctor of the table row
		/// </summary>
		public ConditionRow()
			: base(null)
		{
			// Post-increment hands this row the current counter value: the first row gets "0", the
			// next "1".
			int id = nextId++;
			itemId = id.ToString();
		}

		/// <summary>
		/// Ctor of the table row for a condition
		/// </summary>
		/// <param name="conditionBase">Condition base object</param>
		/// <param name="sessionSettings">Session setting</param>
		/// <param name="group">Group object</param>
		public ConditionRow(Condition2 conditionBase, SessionSettings sessionSettings, ConditionGroup group)
			: base(sessionSettings)
		{
			// The counter and id work as in the parameterless constructor; the condition and group
			// are only stored, not copied.
			int id = nextId++;
			itemId = id.ToString();
			condition = conditionBase;
			conditionGroup = group;
		}

		/// <summary>
		/// From the ITableItem interface
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
		}

		/// <summary>
		/// From the ITableItem interface
		/// </summary>
		public void removeItemListener(IItemListener listener)
		{
		}

		/// <summary>
		/// From the ITableItem interface
		/// </summary>
		public int ColumnCount()
		{
			return columnParams.Length;
		}

		/// <summary>
		/// From the ITableItem interface
		/// </summary>
		public object getValue(int column)
		{
			// Rows from the parameterless constructor have a null condition and group, so columns
			// 1, 3, 4 and 6 throw here; the catch logs that and yields an empty string.
			try
			{
				// Column 1 is blank for the group's first condition and "AND" for every later one,
				// e.g. conditions A, B, C give "", "AND", "AND"; column 2 gives -1 for anything
				// that is not a ColumnCondition.
				return column switch
				{
					0 => itemId,
					1 => (conditionGroup.Conditions.Count > 0 && conditionGroup.Conditions[0] == condition) ? "" : "AND",
					2 => (!(condition is ColumnCondition)) ? (-1) : (condition as ColumnCondition).ColumnIndex,
					3 => condition.Operator,
					4 => condition.Value.ToString(),
					5 => "",
					6 => conditionGroup.Id,
					_ => "",
				};
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
				return "";
			}
		}

		/// <summary>
		/// From the ITableItem interface
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			// The raw value goes back through o, and the returned string is only its display text.
			o = getValue(column);
			if (column == 3)
			{
				return Condition2.GetOperatorText((ConditionOperator)o, false);
			}
			if (column == 2)
			{
				// Searches the combo items on the row's column 2 cell for one whose int value
				// equals the condition's ColumnIndex, e.g. ColumnIndex 3 picks the item whose
				// value is 3, and shows that item's text.
				if (condition is ColumnCondition && Row != null && Row.Cells[2, true].Style != null && Row.Cells[2, true].Style.ItemObjects != null)
				{
					for (int i = 0; i < Row.Cells[2, true].Style.ItemObjects.Count; i++)
					{
						if (Row.Cells[2, true].Style.ItemObjects[i] is com.TalnoNor.Trading.util.Utils.ComboItem comboItem && comboItem.value is int && (int)comboItem.value == (condition as ColumnCondition).ColumnIndex)
						{
							return comboItem.Text;
						}
					}
				}
				// Used when the condition is not a column condition, the row or combo items are
				// absent, or no item matches.
				return Charting.Localization2.Translate("propertyScreen.alerts.EmptyCondition");
			}
			if (o == null)
			{
				return "";
			}
			return o.ToString();
		}

		/// <summary>
		/// Column Params
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			// No range check: i must lie in 0 to 6, or the array access throws.
			return columnParams[i];
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return dataTypes[columnIndex];
		}
	}
}

namespace QuickTableControls
{
	/// <summary>
	/// Table with check boxes
	/// </summary>
	[ScreenName("QuickTableWithCheckBoxControl")]
	public partial class QuickTableWithCheckBoxControl : QuickTable
	{
		/// <summary>Raised with the columns in their list order and visibility after an edit, a reorder or a selection change.</summary>
		public event Action<object, List<ColumnDescriptor>> ColumnsChanged;

		public QuickTableWithCheckBoxControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Replaces all rows with one per descriptor, in list order; a null list leaves the table
		/// as it is.
		/// </summary>
		public void CopyColumns(List<ColumnDescriptor> copyColumnCollection)
		{
			if (copyColumnCollection == null)
			{
				return;
			}
			try
			{
				// While isUpdating is set, OnSelectionChanged raises nothing, so rebuilding rows
				// does not report the list as changed.
				isUpdating = true;
				IsLiveUpdating = true;
				ResetRows();
				ColumnDescriptor tableColumn;
				for (int i = 0; i < copyColumnCollection.Count; i++)
				{
					tableColumn = copyColumnCollection[i];
					// The header text is localized for display, the descriptor rides along in Tag
					// for GetColumns, and the check box starts as the descriptor's Visible flag.
					Screens.QuickTableItem item = new Screens.QuickTableItem(Charting.Localization2.Translate(tableColumn.HeaderText));
					item.Tag = tableColumn;
					item.IsChecked = tableColumn.Visible;
					GetOrCreateRow(item);
					SetupRow(item.Row);
				}
			}
			catch
			{
			}
			finally
			{
				// Reset in finally so that a failure while filling the table does not leave
				// selection events muted.
				isUpdating = false;
			}
			IsLiveUpdating = false;
			// Brings the header check box of column 1 in line with the rows just added.
			RefreshHeaderCheckState(tableColumns[1]);
		}

		private void SetupRow(TableRow row)
		{
			row.Cells[1, true].IsEnabled = false;
			row.Cells[1, true].Style = new CellStyle();
			row.Cells[1, true].Style.Kind = 4;
			// Only formula columns get a remove icon, with default and hover images, in column 4.
			if ((row.Item as Screens.QuickTableItem).Tag is QuickTableColumn && ((QuickTableColumn)(row.Item as Screens.QuickTableItem).Tag).IsFormulaColumn)
			{
				row.Cells[4, true].Style = new CellStyle();
				row.Cells[4, true].Style.Kind = 174;
				row.Cells[4, true].IsEnabled = false;
				row.Cells[4, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
				row.Cells[4, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			}
		}

		private void OnAfterEditItem(object sender, ITableItem item, int index, object value, int comboIndex)
		{
			// Column 1 is the check-box column, so only its edits carry a bool to store as the
			// row's check state.
			if (index == 1)
			{
				(item as Screens.QuickTableItem).IsChecked = (bool)value;
			}
			(item as Screens.QuickTableItem).Row.RefreshColumns(item);
			RefreshHeaderCheckState(tableColumns[1]);
			ColumnsChanged?.Invoke(this, GetColumns());
		}

		private void OnRowsReordered(object sender, EventArgs e)
		{
			ColumnsChanged?.Invoke(this, GetColumns());
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (!isUpdating)
			{
				ColumnsChanged?.Invoke(this, GetColumns());
			}
		}

		/// <summary>
		/// Follows the current row order, so after a drag the list is in the new order; it sets
		/// Visible on the same descriptor objects that CopyColumns received.
		/// </summary>
		private List<ColumnDescriptor> GetColumns()
		{
			List<ColumnDescriptor> list = new List<ColumnDescriptor>();
			for (int i = 0; i < Rows.Count; i++)
			{
				ColumnDescriptor tableColumn = (ColumnDescriptor)(Rows[i].Item as Screens.QuickTableItem).Tag;
				tableColumn.Visible = ((Screens.QuickTableItem)Rows[i].Item).IsChecked;
				list.Add(tableColumn);
			}
			return list;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// Set after the base call so the content background color is the one that stays on the
			// header.
			HeaderBackColor = AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Makes column 1 a 21-pixel check-box column, allows row drag while column reorder, resize
		/// and sorting stay off, and wires the edit, selection and reorder handlers that raise
		/// ColumnsChanged.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			new ColumnMonitor();
			SuspendLayout();
			BindTable(new Screens.QuickTableItem(null), null);
			base.Bounds = new System.Drawing.Rectangle(0, 0, 200, 510);
			AllowColumnReorder = false;
			AllowColumnResize = false;
			ShowToolTips = false;
			AllowSorting = false;
			FullRowSelect = true;
			ShowHorizontalGridLines = false;
			ShowVerticalGridLines = false;
			AllowMultiSelect = false;
			ShowContextMenu = false;
			selectionMode = TableSelectionMode.Single;
			HeaderVisible = false;
			StretchLastColumn = true;
			tableColumns[1].IsCheckBox = true;
			tableColumns[1].FixedWidth = 21;
			tableColumns[2].CellAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			AllowRowDrag = true;
			CellBorder = CellBorderStyle2.Horizontal;
			ShowFocusRectangle = false;
			AfterEditItem += OnAfterEditItem;
			SelectionChanged += OnSelectionChanged;
			RowsReordered += OnRowsReordered;
			base.Name = "QuickTableWithCheckBoxControl";
			ResumeLayout(performLayout: false);
		}
	}
}
