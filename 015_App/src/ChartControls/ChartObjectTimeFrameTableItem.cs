/*
 * A row for a two-column quick table that shows a TimeFrame. The first column's label and value
 * come from the time frame, and the second is a delete column with an empty label and the value
 * "Delete". Column layout and comparing types are static arrays shared by every instance. The
 * listener methods do nothing.
 */
using System;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;

namespace ChartControls
{
    class ChartObjectTimeFrameTableItem : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        private Parties.TimeFrame _timeFrameInfo;

        public ChartObjectTimeFrameTableItem(Parties.TimeFrame timeFrameInfo) :
            this()
        {
            _timeFrameInfo = timeFrameInfo;
        }


        /// <summary>
        /// This two-element array is never filled here, so both columns report the enum's default
        /// value.
        /// </summary>
        readonly static QuickTableComparingType[] colTypes = new QuickTableComparingType[2];

        readonly static AccountSelection.ColumnParams[] _columns = new AccountSelection.ColumnParams[]
	    {
            new AccountSelection.ColumnParams("ChartObjectTFTableItem.TFName", 80, AccountSelection.ColumnAlignment.Left, false,true,false,false,false,0.0d,30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams("ChartObjectTFTableItem.Delete", 20, AccountSelection.ColumnAlignment.Left, false,true,false,false,false,0.0d,30, AccountSelection.ColumnAlignment2.Left, true)
        };

        /// <summary>
        /// Both constructors end here, passing the application settings to the base class.
        /// </summary>
        private ChartObjectTimeFrameTableItem()
            : base(Charting.AppContext.Instance.GetSettings())
        {
        }

        /// <summary>
        /// Any index outside 0 to 1 throws IndexOutOfRangeException from the array access.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return colTypes[columnIndex];
        }

        /// <summary>
        /// The id is the hash code as text, so it is only as distinct as GetHashCode is for these
        /// objects.
        /// </summary>
        public string ItemId
        {
            get { return GetHashCode().ToString(); }
        }

        public int ColumnCount()
        {
            return _columns.Length;
        }

        public void addItemListener(AccountSelection.IItemListener listener)
        {
        }

        public void removeItemListener(AccountSelection.IItemListener listener)
        {
        }


        /// <summary>
        /// Column 0 labels the row with the time frame's ToString, and column 1 with an empty
        /// string. Any other column sets value to null and throws NotSupportedException.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            if (column == 0)
            {
                value = _timeFrameInfo.ToString();
                return (string)value;
            }
            else if (column == 1)
            {
                value = String.Empty;
                return (string)value;
            }
            value = null;
            throw new NotSupportedException(String.Format("ChartObjectTFTableItem::getColumnLabel invalid index : {0}", column));
        }

        /// <summary>
        /// The time frame object itself is returned for column 0, unlike the label, which is its
        /// text.
        /// </summary>
        public object getValue(int column)
        {
            if (column == 0)
            {
                return _timeFrameInfo;
            }
            else if (column == 1)
            {
                return "Delete";
            }
            throw new NotSupportedException(String.Format("ChartObjectTFTableItem::getValue invalid index : {0}", column));
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return _columns[i];
        }
    }
}
