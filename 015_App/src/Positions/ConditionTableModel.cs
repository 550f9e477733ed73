/*
 * Presents one condition as a table row: each column index maps to one property of the wrapped
 * condition, and the row also reports its column layout and data types. The column definitions and
 * data types are built on first access and cached per instance. The data-type array is sized from
 * the column list, so reading DataTypes also builds Columns. Each instance gets a sequential
 * string id from a static counter.
 */
using System;

namespace Positions
{
	public class ConditionTableModel<T> : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type, so ids are only
        /// sequential among rows with the same T.
        /// </summary>
        private static int uniqueId;
        private string UniqueId;
        private com.TalnoNor.Trading.gui.panel.Condition<T> condt;
        private AccountSelection.ColumnParams[] _columnParameter;
        private com.TalnoNor.Trading.util.QuickTableComparingType[] _columnProperty;

        public string ItemId { get { return UniqueId; } }
		

        public ConditionTableModel(SessionSettings sessionSettings, com.TalnoNor.Trading.gui.panel.Condition<T>  condition) : base(sessionSettings)
		{
			condt = condition;
			// The post-increment gives the first row "0", the next "1", and so on.
			UniqueId = (uniqueId++).ToString();
		}

		public Object getValue(int column)
		{
			switch (column)
			{
				case 0:
					{
						return condt.ComparingSymbol;
					}

				case 1:
					{
						return condt.Value;
					}

				case 2:
					{
						return condt.TextColor;
					}

				case 3:
					{
						return condt.BackColor;
					}
			}
			// Any other index, including 4 for the Remove column, returns a boxed integer 0.
			return 0;
		}

		public string getColumnLabel(int column, out Object value)
		{
			var val = getValue(column);
			value = val;
			if (column == 0)
			{
				// The column-0 value is unboxed as ComparingSymbols and translated; every other
				// column uses ToString, so column 4 yields "0".
				return com.TalnoNor.Trading.util.Utils.TranslateComparingSymbol((com.TalnoNor.Trading.util.ComparingSymbols)val);
			}
			else
			{
				return val.ToString();
			}
		}

		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
		{
			// There are five columns, so an index above 4 throws IndexOutOfRangeException.
			return DataTypes[columnIndex];
		}

		protected AccountSelection.ColumnParams[] Columns
		{
			get
			{
				if (_columnParameter == null)
				{
					_columnParameter = BuildColumns();
				}
				return _columnParameter;
			}
		}

		protected AccountSelection.ColumnParams[] BuildColumns()
		{
			// Columns 0–3 match the cases in getValue; column 4, "Remove", has no value case
			// there.
			return new AccountSelection.ColumnParams[] { new AccountSelection.ColumnParams("Sign", 50, AccountSelection.ColumnAlignment.普通, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.左, true), new AccountSelection.ColumnParams("Value", 200, AccountSelection.ColumnAlignment.普通, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.左, true), new AccountSelection.ColumnParams("TextColor", 42, AccountSelection.ColumnAlignment.普通, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.左, true), new AccountSelection.ColumnParams("BackColor", 42, AccountSelection.ColumnAlignment.普通, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.左, true), new AccountSelection.ColumnParams("Remove", 25, AccountSelection.ColumnAlignment.普通, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.左, true) };
		}



		protected com.TalnoNor.Trading.util.QuickTableComparingType[] DataTypes
		{
			get
			{
				if (_columnProperty == null)
				{
					_columnProperty = BuildDataTypes();
				}
				return _columnProperty;
			}
		}

		protected com.TalnoNor.Trading.util.QuickTableComparingType[] BuildDataTypes()
		{
			// Each entry keeps the enum's default zero value, so every column reports the same
			// data type.
			return new com.TalnoNor.Trading.util.QuickTableComparingType[Columns.Length];
		}

		public int ColumnCount()
		{
			return Columns.Length;
		}

		public AccountSelection.ColumnParams GetColumnParams(int i)
		{
			return Columns[i];
		}



		public void addItemListener(AccountSelection.IItemListener listener)
		{

		}

		public void removeItemListener(AccountSelection.IItemListener listener)
		{

		}
	}
}
