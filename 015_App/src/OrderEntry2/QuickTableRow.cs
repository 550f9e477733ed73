/*
 * Holds one row of a four-column table: column 0 is the translated localization key, 1 the value
 * text, 2 the group text and 3 the sort index. Setting ValueText or GroupText calls fireUpdate,
 * which passes the row to every registered listener. The column headers, widths and comparison
 * types are static and built once in the static constructor, so all rows share them.
 * getColumnLabel turns the result of getValue into display text, and GetColumnParams marks the
 * group and sort columns as hidden.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
    class QuickTableRow : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        private string valueText;
        private string groupText;
        private int sortIndex;
        private List<AccountSelection.IItemListener> itemListeners;

        private static QuickTableComparingType[] columnDataTypes;
        private static AccountSelection.ColumnParams[] columnParams;

        /// <summary>
        /// The id is the localization key, so two rows created with the same key report the same
        /// id.
        /// </summary>
        public string ItemId => LocalizationKey;

        public string LocalizationKey { get; private set; }

        public string ValueText
        {
            get { return valueText; }
            set
            {
                // The field is stored before listeners are notified, so each updateItem call
                // already sees the new value.
                valueText = value;
                fireUpdate();
            }
        }

        public string GroupText
        {
            get { return groupText; }
            set
            {
                groupText = value;
                fireUpdate();
            }
        }

        public QuickTableRow(string rowLocalizationKey, string groupLocalizedStr, int sortIndex, SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemListeners = new List<AccountSelection.IItemListener>();

            this.LocalizationKey = rowLocalizationKey;
            groupText = groupLocalizedStr;
            this.sortIndex = sortIndex;
        }

        /// <summary>
        /// This constructor leaves LocalizationKey and groupText null and sortIndex at 0.
        /// </summary>
        public QuickTableRow() : base(null)
        {
            itemListeners = new List<AccountSelection.IItemListener>();
        }

        public int ColumnCount()
        {
            // Always 4, the length of the static column array.
            return columnParams.Length;
        }

        public virtual void addItemListener(AccountSelection.IItemListener listener)
        {
            // The Contains check means a listener added twice is still notified only once per
            // update.
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        public virtual void removeItemListener(AccountSelection.IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        public override void fireUpdate()
        {
            for (int l = 0; l < itemListeners.Count; l++)
            {
                itemListeners[l].updateItem(this);
            }
        }

        public object getValue(int column)
        {
            try
            {
                // Any column outside 0 to 3 yields an empty string instead of an error.
                switch (column)
                {
                    case 0: return Charting.Localization2.Translate(LocalizationKey);
                    case 1: return ValueText;
                    case 2: return GroupText;
                    case 3: return sortIndex;

                    default: return "";
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, and the cell shows an empty string.
                Utils.LogException(ex);
                return "";
            }
        }

        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // A null value becomes an empty string; for column 3 a sort index of 3 becomes "3".
            return value?.ToString() ?? string.Empty;
        }

        static QuickTableRow()
        {
            // The sort index column compares as Double, while the other three compare
            // alphabetically as strings.
            columnDataTypes = new[]
           {
                QuickTableComparingType.StringAlphabetical,
                QuickTableComparingType.StringAlphabetical,
                QuickTableComparingType.StringAlphabetical,
                QuickTableComparingType.Double,              
            };

            // Only the name and value headers are translated, with widths 270 and 230; the group
            // and sort index columns use fixed English headers and width 80.
            columnParams = new AccountSelection.ColumnParams[] 
            {
                new AccountSelection.ColumnParams(Charting.Localization2.Translate("OrderEntry.quickTable.Name"), 270, AccountSelection.ColumnAlignment.NOT_SORTED, false, true, false, false, false, 0, 30, AccountSelection.ColumnAlignment2.LEFT, true),
                new AccountSelection.ColumnParams(Charting.Localization2.Translate("OrderEntry.quickTable.Value"), 230, AccountSelection.ColumnAlignment.NOT_SORTED, false, true, false, false, false, 0, 30, AccountSelection.ColumnAlignment2.LEFT, true),
                new AccountSelection.ColumnParams("Group", 80, AccountSelection.ColumnAlignment.NOT_SORTED, false, false, true, false, false, 0, 30, AccountSelection.ColumnAlignment2.LEFT, true),
                new AccountSelection.ColumnParams("SortIndex", 80, AccountSelection.ColumnAlignment.NOT_SORTED, false, false, true, false, false, 0, 30, AccountSelection.ColumnAlignment2.LEFT, true)
            };
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Indexes past the array, for example 5, fall back to Int comparison.
            if (columnIndex < columnDataTypes.Length)
                return columnDataTypes[columnIndex];

            return QuickTableComparingType.Int;
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            var p = columnParams[i];
            // The group and sort index columns are always reported hidden, so their data stays on
            // the row but is not displayed.
            if (i == 2 || i == 3)
                p.Hidden = true;
            return p;
        }
    }
}
