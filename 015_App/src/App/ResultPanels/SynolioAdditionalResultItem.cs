/*
 * Turns one result record into a two-column table row. getValue reads the Selic cash value for
 * column 0 and the rolling points for column 1. getColumnLabel turns that value into text,
 * printing doubles with as many decimals as the number itself has and printing not-available for
 * anything else. Column metadata comes from a static array shared by every instance.
 */
using com.TalnoNor.Trading.util;
using HotKeys;

namespace App.ResultPanels
{
    /// <summary>
    /// Single data row behind the Synolio result panel: column 0 is the Selic cash value, column 1
    /// the rolling points.
    /// </summary>
    public class SynolioAdditionalResultItem : AccountsPanel.ItemBase, Contracts.IQuickTableItem
    {
        #region members
        /// <summary>
        /// Shared counter that only the constructor taking data advances, so the first such item
        /// gets id 0; items built without data also keep id 0.
        /// </summary>
        private static int _nextItemId;
        private int _itemId;
        private SynolioResultData data;
        #endregion

        public string ItemId
        {
            get { return _itemId.ToString(); }
        }

        /// <summary>
        /// Leaves data unset and the id at 0; BuildColumnItems uses such an instance only for the
        /// column count and column metadata.
        /// </summary>
        public SynolioAdditionalResultItem() : base(null)
        {
        }

        public SynolioAdditionalResultItem(SynolioResultData data) : base(null)
        {
            _itemId = _nextItemId++;
            this.data = data;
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
                        return data.CashSelicYear;
                    case 1:
                        return data.Future;
                    // Indexes other than 0 and 1 yield an empty string, which getColumnLabel then
                    // shows as not available.
                    default:
                        return "";
                }
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // Any non-double column value, including the "" returned on error, is shown as not
            // available.
            if (!(value is double) || double.IsNaN((double)value))
            {
                return Localization.Localizer.GetString("general.N_A");
            }

            double number = (double)value;
            // The value is converted to decimal to count its places, so the shown precision
            // follows the number rather than a fixed format.
            int decimals = Utils.GetDecimalPlaces((decimal)number);
            return Calendar.NumberFormat.Format(number, decimals);
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        /// <summary>
        /// The array index is the column number getValue switches on; both columns share the same
        /// layout arguments and differ only in their localization key.
        /// </summary>
        private static ColumnParams[] columns =
            {
                new ColumnParams("panel.synolio.additionalResultTable.PelaSelic", 110, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Text, true),
                new ColumnParams("panel.synolio.additionalResultTable.ByTheRollingPoints", 110, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Text, true)
            };
    }
}
