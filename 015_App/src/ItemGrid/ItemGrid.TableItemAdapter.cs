/*
 * Wraps a grid item so it can be used through a second table-item interface, forwarding values,
 * column params, listeners and the current account and instrument to the wrapped item. Its only
 * own state is a map of per-column label overrides, which getColumnLabel puts in place of the
 * wrapped item's label.
 */
using AccountSelection;
using Accounts;
using System.Collections.Generic;

namespace ItemGrid {
	using static ITableItem2.TableItemExtensions;
	public class TableItemAdapter<T> : TableItemBase, ITableItem2.ITableItem where T : ITableItem {
		private readonly T tableItem;
		/// <summary>
		/// Keyed by column index, so each column has at most one override.
		/// </summary>
		private readonly Dictionary<int, string> valueOverrides;

		public bool HasOverrides => valueOverrides.Count > 0;
		public string ItemId => tableItem.ItemId;
		/// <summary>The wrapped grid item.</summary>
		public T ItemData => tableItem;

		public TableItemAdapter(T tableItem) : base(null) {
			valueOverrides = new Dictionary<int, string>();
			this.tableItem = tableItem;
		}

		public void SetOverride(int index, string value) {
			// Replaces any existing override for that column.
			valueOverrides[index] = value;
		}

		public void RemoveOverride(int index) {
			if(valueOverrides.ContainsKey(index)) {
				// Removing a column that has no override does nothing.
				valueOverrides.Remove(index);
			}
		}

		public object getValue(int column) {
			return tableItem.getValue(column);
		}

		public string getColumnLabel(int column, out object value) {
			// The out value always comes from the wrapped item, even when the label is overridden,
			// so an override changes the shown text but not the underlying value.
			string columnLabel = tableItem.getColumnLabel(column, out value);
			if(valueOverrides.TryGetValue(column, out string potentialColumnLabel)) {
				columnLabel = potentialColumnLabel.ToString();
			}
			return columnLabel;
		}

		public void addItemListener(IItemListener listener) {
			tableItem.addItemListener(listener);
		}

		public void removeItemListener(IItemListener listener) {
			tableItem.removeItemListener(listener);
		}

		public int ColumnCount() {
			return tableItem.ColumnCount();
		}

		public ColumnParams GetColumnParams(int i) {
			return tableItem.GetColumnParams(i);
		}

		public override com.TalnoNor.Trading.cache.Account GetCurrentAccount() {
			return tableItem.GetCurrentAccount();
		}

		public override Trading.Orders.IInstrument GetCurrentInstrument() {
			return tableItem.GetCurrentInstrument();
		}
	}
}
