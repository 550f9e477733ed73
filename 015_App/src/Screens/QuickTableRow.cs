/*
 * Wraps one IRowSource as a two-column table row: column 0 shows its enabled state and column 1
 * its default lots, read live from Item on each request. Column layout is shared by every row, and
 * each row gets a text id from a static counter. Listener registration does nothing, and no
 * account or instrument is reported.
 */
namespace Screens {
	using System;
	using ITableItem2;
	using IRowSource = global::InstrumentDefaults.DefaultLot;

	public class QuickTableRow : Accounts.TableItemBase, ITableItem, IDisposable {
		private static int nextId;
		/// <summary>
		/// Built once in the static constructor; index 0 is the enable column and index 1 the
		/// default-lots column, matching the switch cases in getValue.
		/// </summary>
		private static AccountSelection.ColumnParams[] columns;
		private IRowSource item;
		private string itemId;
		public IRowSource Item {
            get {
                return item;
            }
            private set {
                item = value;
            }
        }
		public string ItemId {
            get {
                return itemId;
            }
        }

		static QuickTableRow() {
			nextId = 0;
			columns = new AccountSelection.ColumnParams[] {
				new AccountSelection.ColumnParams("TypesManagerScreen.QuickTable.Column.Enable", 80, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
				new AccountSelection.ColumnParams("TypesManagerScreen.QuickTable.Column.Default lots", 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true)
			};
		}

		public QuickTableRow(IRowSource item) : base(null) {
			// Post-increment gives the first row "0", the next "1", and so on.
			this.itemId = (QuickTableRow.nextId++).ToString();
			this.Item = item;
		}

		public int ColumnCount() {
			return columns.Length;
		}

		public void addItemListener(AccountSelection.IItemListener listener) {
		}

		public void removeItemListener(AccountSelection.IItemListener listener) {
		}

		/// <summary>
		/// Labels come from getValue, so an unknown column yields an empty label and a null value.
		/// </summary>
		public string getColumnLabel(int column, out object value) {
			value = this.getValue(column);
			switch (column) {
			case 0: return value.ToString();
			case 1: return value.ToString();
			default: return string.Empty;
			}
		}

		public object getValue(int column) {
			switch (column) {
			case 0: return this.Item.GetEnabled();
			case 1: return this.Item.GetDefaultLots();
			default: return null;
			}
		}

		public AccountSelection.ColumnParams GetColumnParams(int i) {
			// There is no bounds check, so i outside 0 to 1 throws IndexOutOfRangeException.
			return columns[i];
		}

		public com.TalnoNor.Trading.cache.Account GetCurrentAccount() {
			return null;
		}

		public IInstrument GetCurrentInstrument() {
			return null;
		}

		public void Dispose() {
			// After this, getValue for columns 0 or 1 dereferences a null Item.
			this.Item = null;
		}
	}
}
