/*
 * Shows a list of copy columns as checkbox rows and reports changes to the list. LoadColumns
 * rebuilds the rows from the given items, tags each row with its item and copies the item's
 * checked state. Cell edits, row reorders and item changes raise ColumnsChanged with a list
 * rebuilt from the current rows. The suppressEvents flag set during loading stops OnItemsChanged
 * from firing while rows are added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
namespace QuickTables
{
	[ControlName("QuickTableWithCheckBoxControl")]
	public partial class CheckBoxQuickTable : QuickTable2
	{
		public CheckBoxQuickTable()
		{
			this.InitializeComponent();
		}
		public void LoadColumns(List<Localization.CopyColumnItem> copyColumnCollection)
		{
			// A null list leaves the existing rows as they are.
			if (copyColumnCollection == null)
			{
				return;
			}
			try
			{
				// The finally block clears both flags even if adding a row throws, so later
				// changes are reported again.
				this.suppressEvents = true;
				this.IsUpdating = true;
				this.ClearRows();
				int num = 0;
				for (int i = 0; i < copyColumnCollection.Count; i++)
				{
					Localization.CopyColumnItem column = copyColumnCollection[i];
					NetTrader.CheckBoxRowItem rowItem = new NetTrader.CheckBoxRowItem(Localization.Localizer.GetString(column.GetTitleKey()));
					rowItem.Tag = column;
					rowItem.Checked = column.IsChecked();
					if (rowItem.Checked)
					{
						num++;
					}
					this.AddRow(rowItem);
					// Must follow AddRow, because SetupRow needs the row that AddRow attaches to
					// rowItem.
					this.SetupRow(rowItem.Row);
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				this.suppressEvents = false;
				this.IsUpdating = false;
			}
			// The header check state is recomputed once, after every row exists.
			this.UpdateHeaderCheckState(base.tableColumns[1]);
		}
		private void SetupRow(TreeRow row)
		{
			row.Cells[1].ReadOnly = false;
			row.Cells[1].Format = new CellFormat();
			row.Cells[1].Format.RenderType = 4;
			// A remove-icon cell in column 4 is added only when the tag is a TableColumn that has
			// custom properties.
			if (((NetTrader.CheckBoxRowItem)row.Item).Tag is TableColumn && ((TableColumn)((NetTrader.CheckBoxRowItem)row.Item).Tag).hasCustomProperties)
			{
				row.Cells[4].Format = new CellFormat();
				row.Cells[4].Format.RenderType = 174;
				row.Cells[4].ReadOnly = false;
				row.Cells[4].Format.Image = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
				row.Cells[4].Format.HoverImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
			}
		}
		private void OnCellEdited(object sender, GridItem item, int index, object value, int comboIndex)
		{
			// Only edits in column 1 change Checked; any edit still refreshes the row and the
			// header and raises ColumnsChanged.
			if (index == 1)
			{
				((NetTrader.CheckBoxRowItem)item).Checked = (bool)value;
			}
			((NetTrader.CheckBoxRowItem)item).Row.RefreshAllCells(item);
			this.UpdateHeaderCheckState(base.tableColumns[1]);
			this.ColumnsChanged?.Invoke(this, this.GetColumns());
		}
		private void OnRowsReordered(object sender, EventArgs e)
		{
			this.ColumnsChanged?.Invoke(this, this.GetColumns());
		}
		private void OnItemsChanged(object sender, EventArgs e)
		{
			if (this.suppressEvents)
			{
				return;
			}
			this.ColumnsChanged?.Invoke(this, this.GetColumns());
		}
		/// <summary>
		/// Writes each row's Checked state back into its tagged CopyColumnItem, changing the
		/// caller's objects, and returns them in the current row order, so reordering changes the
		/// list order.
		/// </summary>
		private List<Localization.CopyColumnItem> GetColumns()
		{
			List<Localization.CopyColumnItem> list = new List<Localization.CopyColumnItem>();
			for (int i = 0; i < this.Rows.Count; i++)
			{
				Localization.CopyColumnItem column = (Localization.CopyColumnItem)((NetTrader.CheckBoxRowItem)this.Rows[i].Item).Tag;
				column.SetChecked(((NetTrader.CheckBoxRowItem)this.Rows[i].Item).Checked);
				list.Add(column);
			}
			return list;
		}
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			this.ContentBackColor = AppContext2.ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Sets a fixed, non-sortable, headerless layout with column 1 at 21 pixels and subscribes
		/// the three handlers that raise ColumnsChanged.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			new TableResources();
			base.SuspendLayout();
			this.InitializeColumns(new NetTrader.CheckBoxRowItem(null), null);
			base.Bounds = new System.Drawing.Rectangle(0, 0, 200, 510);
			this.ShowGridLines = false;
			this.AllowColumnReorder = false;
			this.AllowColumnResize = false;
			this.ShowRowHeaders = false;
			this.FullRowSelect = true;
			this.MultiSelect = false;
			this.AllowSort = false;
			this.ShowContextMenu = false;
			this.AllowDrag = false;
			this.SortingMode = SortMode.Disabled;
			this.HeaderVisible = false;
			this.FitColumnsToWidth = true;
			base.tableColumns[1].FixedWidth = true;
			base.tableColumns[1].ColumnWidth = 21.0;
			base.tableColumns[2].cellAlignment = DataGridViewContentAlignment.MiddleLeft;
			this.DrawRowSeparators = true;
			this.SizeMode = GridSizeMode.Fill;
			this.AutoScrollToSelection = false;
			this.AfterEdit += this.OnCellEdited;
			this.ItemsChanged += this.OnItemsChanged;
			this.RowsReordered += this.OnRowsReordered;
			base.Name = "QuickTableWithCheckBoxControl";
			base.ResumeLayout(false);
		}
	}
}
