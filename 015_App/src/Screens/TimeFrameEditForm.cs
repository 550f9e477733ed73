/*
 * Defines the row type for a one-column table in the time-frame editing form. Each TimeFrameRow
 * wraps one TimeFrame and shows it in that single column. Rows get sequential text ids from a
 * counter shared by all rows, and the listener methods accept listeners without keeping them.
 */
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using Core2;
using ITableItem2;
using Parties;
using System;
using System.Windows.Forms;
using TradeLogic;

namespace Screens
{
    [ScreenName("TimeFrameEditForm")]
    public class TimeFrameEditForm : AdvancedForm
    {
        private class TimeFrameRow : TableItemBase, ITableItem
        {
            /// <summary>
            /// Shared by all rows and incremented before use, so the first row gets id 1, the
            /// second 2, and so on, with no reset.
            /// </summary>
            private static int id = 0;
            /// <summary>
            /// Holds the single column definition shared by all rows, so ColumnCount is always 1.
            /// </summary>
            private static readonly ColumnParams[] columns = new ColumnParams[]
            {
                new ColumnParams("", 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
            };

            private string itemId;
            private TimeFrame info;

            public string ItemId => itemId;

            public TimeFrame Info
            {
                get
                {
                    return info;
                }
                set
                {
                    info = value;
                }
            }

            public TimeFrameRow(TimeFrame info, SessionSettings sessionSettings) : base(sessionSettings)
            {
                ++id;
                itemId = id.ToString();
                this.Info = info;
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

            /// <summary>
            /// Column 0 returns the TimeFrame object itself; any other index returns an empty
            /// string, as does any exception.
            /// </summary>
            public object getValue(int column)
            {
                try
                {
                    if (column == 0)
                    {
                        return info;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
            }

            /// <summary>
            /// The label is the ToString of whatever getValue returned, so column 0 shows the
            /// TimeFrame's text form.
            /// </summary>
            public virtual string getColumnLabel(int column, out object o)
            {
                o = getValue(column);
                return o.ToString();
            }

            /// <summary>
            /// Only index 0 exists; any other index throws IndexOutOfRangeException.
            /// </summary>
            public ColumnParams GetColumnParams(int i)
            {
                return columns[i];
            }
        }
    }
}
