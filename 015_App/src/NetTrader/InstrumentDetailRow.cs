/*
 * Holds one row of a three-column quick table, each cell a plain string. The parameterless
 * constructor makes a template row with id "0". InstrumentDetailsForm passes that template to the
 * table to set its columns, then adds filled rows built with the other constructor. Each filled
 * row takes the next number from a static counter as its ItemId. All rows share the same static
 * column layout.
 */
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Contracts;
using HotKeys;
using Localization;

namespace NetTrader
{
    class InstrumentDetailRow : ItemBase, IQuickTableItem
    {
        public string ItemId
        { get { return gid; } }

        /// <summary>
        /// GetDataType reads this array by column index, so valid indices are 0 to 2.
        /// </summary>
        static QuickTableComparingType[] dataTypes = new QuickTableComparingType[3];
        /// <summary>
        /// Shared by every row in the process; the first filled row gets id "1", the next "2", and
        /// so on.
        /// </summary>
        static int gCount = 0;
        string gid = "0";

        string Col0Name;
        string Col1Value;
        string Col2Value;

        public InstrumentDetailRow(string name, string value1, string value2, SessionSettings settings) : base(settings)
        {
            // Incremented before use, so ids start at 1 and the template's "0" is never reused.
            gCount++;
            gid = gCount.ToString();

            Col0Name = name;
            Col1Value = value1;
            Col2Value = value2;
        }

        public InstrumentDetailRow() : base(null)
        {
            gid = "0";
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        public int ColumnCount() { return columnsParams.Length; }

        public void addItemListener(IItemListener listener) { }
        public void removeItemListener(IItemListener listener) { }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return Col0Name;
                case 1:
                    return Col1Value;
                case 2:
                    return Col2Value;
                default:
                    // Any column outside 0–2 yields an empty string, not null.
                    return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            // The cell text is used as a localization key, so a value with no matching key depends
            // on Localizer's fallback. A null cell gives an empty string.
            return o != null ? Localizer.GetString(o.ToString()) : "";
        }

        static readonly ColumnParams[] columnsParams;

        static InstrumentDetailRow()
        {
            // Three identical left-aligned columns with empty header keys; the details form sets
            // the header texts at runtime.
            columnsParams = new ColumnParams[]
                            {
                                new ColumnParams("", 50, ColumnAlignment.Left, false, true, false, false, false,0,30,ColumnFormat.AGGR_FUN_NONE,true),
                                new ColumnParams("", 50, ColumnAlignment.Left, false, true, false, false, false,0,30,ColumnFormat.AGGR_FUN_NONE,true),
                                new ColumnParams("", 50, ColumnAlignment.Left, false, true, false, false, false,0,30,ColumnFormat.AGGR_FUN_NONE,true)
                            };
        }

        public ColumnParams GetColumnParams(int i)
        { return columnsParams[i]; }
    }
}
