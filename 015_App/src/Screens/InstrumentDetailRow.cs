/*
 * Holds one read-only row of three text values for the instrument details table, with column
 * settings shared by all rows through static fields. The static constructor defines three
 * identical left-aligned columns with empty header keys. The popup form supplies the header text,
 * and each value cell is shown through translation.
 */
using com.TalnoNor.Trading.util;

namespace Screens
{
    internal partial class InstrumentDetailRow : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        public InstrumentDetailRow(string name, string value1, string value2, TradeHistory.SessionSettings settings) : base(settings)
        {
            rowId = "0";
            // Every row built with values takes the next number from the static counter, giving
            // ids 1, 2, 3 and so on across the whole process.
            instanceCounter++;
            rowId = instanceCounter.ToString();
            this.column0Value = name;
            this.column1Value = value1;
            this.column2Value = value2;
        }

        /// <summary>
        /// Template row with id "0" and no settings, used to bind the table's columns.
        /// </summary>
        public InstrumentDetailRow() : base(null)
        {
            rowId = "0";
        }

        static InstrumentDetailRow()
        {
            columnDataTypes = new QuickTableComparingType[3];
            instanceCounter = 0;
            columnParams = new AccountSelection.ColumnParams[]
            {
                new AccountSelection.ColumnParams("", 50, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("", 50, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("", 50, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true)
            };
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Indexes outside 0 to 2 throw, as the array holds exactly three entries.
            return columnDataTypes[columnIndex];
        }
     
        public string ItemId
        {
            get { return rowId; }
        }
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// Rows never change after construction, so listeners are not kept.
        /// </summary>
        public void addItemListener(AccountSelection.IItemListener listener)
        {
        }
        public void removeItemListener(AccountSelection.IItemListener listener)
        {
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return column0Value;
                case 1:
                    return column1Value;
                case 2:
                    return column2Value;
            }
            // Any other column reads as empty text.
            return "";
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            // Each value is passed to Translate as a key; a null value gives empty text.
            o = getValue(column);
            if (o != null)
            {
                return Charting.Localization2.Translate(o.ToString());
            }
            return "";
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }
    }
}
