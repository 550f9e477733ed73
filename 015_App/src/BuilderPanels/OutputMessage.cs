/*
 * Row item for the builder's output and find tables: a message instance holds its text and a Time
 * set to the current UTC time, and every instance gets an id from a static counter shared by all
 * of them, including the empty templates passed to BindTable. A static two-column layout, Time
 * then Message, describes the columns, and getValue and getColumnLabel turn an item into cell
 * values and text for those columns.
 */
using System;

using AccountSelection;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    public partial class OutputMessage : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
        public string ItemId
        {
            get
            {
                return itemId;
            }
        }
        public OutputMessage()
            : base(null)
        {
            instanceCounter++;
            // Ids count up from 1 across all instances, so the third instance created gets "3".
            itemId = instanceCounter.ToString();
        }

        public OutputMessage(string message, TradeHistory.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            instanceCounter++;
            itemId = instanceCounter.ToString();
            Time = DateTime.UtcNow;
            Message = message;
        }

        static OutputMessage()
        {
            instanceCounter = (0);
            // Time is 20 wide and right-aligned, Message is 110 wide and left-aligned; the column
            // indexes used by getValue follow this order.
            columns = new AccountSelection.ColumnParams[]{
                new AccountSelection.ColumnParams("Time", 20, AccountSelection.ColumnAlignment.Right,
                    false, true, false, false, false, 0, 30, AccountSelection.ColumnAlignment2.Left, true),

                new AccountSelection.ColumnParams("Message", 110, AccountSelection.ColumnAlignment.Left,
					false, true, false, false, false, 0, 30, AccountSelection.ColumnAlignment2.Left, true),
            };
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


        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        // Converts the stored UTC time to the user's local time through the
                        // session settings; a failure is logged and "" returned, and a column
                        // other than 0 or 1 gives null.
                        return SessionSettings.ToLocalTime(Time, global::Charting.UserSession.Current.DCache);

                    case 1:
                        return Message;
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
                return "";
            }
            return null;
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);

            if (column == 0)
            {
                // Column 0 is formatted as a time only when getValue returns a converted time;
                // its "" fallback gives an empty label.
                return o is DateTime ? ((DateTime)o).ToLongTimeString() : "";
            }

            return o == null ? "" : o.ToString();
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }
    }
}
