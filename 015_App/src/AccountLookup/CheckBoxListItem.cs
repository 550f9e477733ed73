/*
 * Adapts one BoolValue to a row of a two-column quick table. Column 0 is its checked flag, shown
 * as a checkbox with no label, and column 1 is its Value text, translated for display. Changes
 * made through CheckedState write to the BoolValue and then notify each registered listener. The
 * column layout and the data types of the columns live in static arrays that all rows share.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
using ITableItem2;
using Resources;

namespace AccountLookup
{
    internal class CheckBoxListItem : TableItemBase, ITableItem
    {
        private static readonly QuickTableComparingType[] columnDataTypes;
        /// <summary>
        /// Counts the items built with a BoolValue; each such item takes the next count as its
        /// ItemId, so the first one gets "1". The parameterless constructor leaves the id at "0".
        /// </summary>
        private static int instanceCounter;
        private static readonly ColumnParams[] columnParams;

        internal BoolValue boolItem;
        private readonly List<IItemListener> itemListeners;
        private string itemIdValue;

        public override CheckState CheckedState
        {
            get
            {
                // A missing BoolValue reads as unchecked.
                if (boolItem == null || boolItem.Checked == false)
                    return CheckState.Unchecked;
                return CheckState.Checked;
            }
            set
            {
                boolItem.Checked = value == CheckState.Checked;
                fireUpdate();
            }
        }
        public virtual void fireUpdate()
        {
            // Listeners are called in the order they were registered.
            for (int i = 0; i < itemListeners.Count; i++)
            {
                itemListeners[i].updateItem(this);
            }
        }

        public CheckBoxListItem(BoolValue BoolTextValue, TradeHistory.SessionSettings settings) : base(settings)
        {
            itemListeners = new List<IItemListener>();
            itemIdValue = "0";

            instanceCounter++;
            itemIdValue = instanceCounter.ToString();
            boolItem = BoolTextValue;
        }

        public CheckBoxListItem() : base(null)
        {
            itemListeners = new List<IItemListener>();
            itemIdValue = "0";
        }

        static CheckBoxListItem()
        {
            columnDataTypes = new QuickTableComparingType[2];
            instanceCounter = 0;
            columnParams = new ColumnParams[]
            {
                new ColumnParams("", 15, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Text, true),
                new ColumnParams(string.Format("PopupMultiCkeckBox.{0}", "All"), 100, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Text, true)
            };
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columnDataTypes[columnIndex];
        }

        #region ITableItem Members
        public string ItemId
        {
            get { return itemIdValue; }
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            // A listener that is already registered is not added a second time.
            if (!itemListeners.Contains(listener))
                itemListeners.Add(listener);
        }

        public void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
                itemListeners.Remove(listener);
        }

        public object getValue(int column)
        {
            // Without a BoolValue, and for any column other than 0 or 1, the value is an empty
            // string.
            if (boolItem == null)
                return "";
            switch (column)
            {
                case 0:
                    return boolItem.Checked;
                case 1:
                    return boolItem.Value;
                default:
                    return "";
            }
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);

            // Column 0 is shown by its checkbox, so its label stays empty.
            if (column == 0)
            {
                return string.Empty;
            }

            if (o != null)
                return Charting.Localization2.Translate(o.ToString());
            return "";
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }
        #endregion
    }
}
