using System;
using AccountSelection;
using Accounts;
using ITableItem2;

namespace App.ConnectionSetup
{
    using TimeFrameInfo = Charting3.TimeFrameInfo;

    partial class TimeFrameEditForm
    {
        /// <summary>
        /// A row of the favourites table: one column showing one saved time frame.
        /// </summary>
        private class TimeFrameRow : TableItemBase, ITableItem
        {
            /// <summary>
            /// Shared by all rows, so every row gets a new increasing ItemId, starting at 1.
            /// </summary>
            private static int id = 0;
            private static readonly ColumnParams[] columns = new ColumnParams[]
            {
                new ColumnParams("", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
            };

            private readonly string itemId;

            public string ItemId => itemId;

            /// <summary>The saved time frame the row shows.</summary>
            public TimeFrameInfo atvk { get; set; }

            /// <summary>The time frame can be shown for the form's instrument (the properties panel's check); held for the row.</summary>
            public bool akve { get; set; }

            public TimeFrameRow(TimeFrameInfo info, SessionSettings sessionSettings) : base(sessionSettings)
            {
                ++id;
                itemId = id.ToString();
                atvk = info;
            }

            public int ColumnCount()
            {
                return columns.Length;
            }

            public void addItemListener(IItemListener listener)
            {
            }

            public void removeItemListener(IItemListener listener)
            {
            }

            /// <summary>Only column 0 carries data: the time frame.</summary>
            public object getValue(int column)
            {
                return column == 0 ? (object)atvk : "";
            }

            public virtual string getColumnLabel(int column, out object o)
            {
                o = getValue(column);
                return o?.ToString() ?? "";
            }

            public ColumnParams GetColumnParams(int i)
            {
                return columns[i];
            }
        }
    }
}
