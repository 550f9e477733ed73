/*
 * Supplies one row of an account-group table. getValue reads raw name, balance, equity, available
 * margin and allocation type from the wrapped AccountGroup, and getColumnLabel turns each raw
 * value into display text: rounded numbers with a currency, a percent sign, or a localized
 * allocation label. Column sort types and layout come from static arrays that every row shares,
 * indexed by the same column numbers as getValue's switch. Each instance takes a sequential string
 * id from a static counter when it is built. A null group, including after Dispose, gives empty
 * text or zero instead of failing.
 */
using System;
using System.Collections.Generic;
using AccountsPanel;
using Calendar;
using com.TalnoNor.Trading.util;
using Contracts;
using HotKeys;
using Localization;

namespace OrderEntry
{
    public class GroupTableItem : ItemBase, IQuickTableItem, IDisposable
    {
        private string remark;

        private string itemId;

        private AccountGroup group;

        private List<IItemListener> listeners;

        private string[] headerValues;

        private bool isActive;

        /// <summary>
        /// Columns past the seven-entry type table sort as numbers.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex) => columnIndex < columnDataTypes.Length ? columnDataTypes[columnIndex] : QuickTableComparingType.Number;

        /// <summary>
        /// Indexed by column: 0 is text, 1 to 4 are numeric, and 5 and 6 are text, matching the
        /// value types getValue returns.
        /// </summary>
        private static QuickTableComparingType[] columnDataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.Text,
            QuickTableComparingType.Number,
            QuickTableComparingType.Number,
            QuickTableComparingType.Number,
            QuickTableComparingType.Number,
            QuickTableComparingType.Text,
            QuickTableComparingType.Text
        };

        /// <summary>
        /// Order must match getValue's switch, from the group name at 0 to the remove column at 6.
        /// Each entry holds a localization key, a width (80, or 40 for the last) and an alignment.
        /// </summary>
        private static ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("panel.MamManagerPanel.Group.GroupName", 80, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.MamManagerPanel.Group.Balance", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.MamManagerPanel.Group.Equity", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.MamManagerPanel.Group.AvailableMargin", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.MamManagerPanel.Group.MarginLevelPr", 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnFormat.None, false),
            new ColumnParams("panel.MamManagerPanel.Group.AlocationType", 80, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.None, true),
            new ColumnParams("panel.MamManagerPanel.Group.Remove", 40, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnFormat.None, true)
        };

        public string Remark { get => remark; set => remark = value; }

        public string ItemId { get => itemId; }

        public AccountGroup Group { get => group; set => group = value; }

        public GroupTableItem()
        : base(null)
        {
            listeners = new();
            headerValues = new string[0];

            // idCounter is static, so ids run across all rows whichever constructor is used. The
            // first row built gets "1" and the next gets "2".
            idCounter += 1;
            itemId = idCounter.ToString();
        }

        public GroupTableItem(AccountGroup group, SessionSettings sessionSettings)
        : base(sessionSettings)
        {
            listeners = new();
            headerValues = new string[0];

            idCounter += 1;
            itemId = idCounter.ToString();
            this.group = group;
        }

        public void Dispose()
        {
            group = null;
        }

        public int ColumnCount() => columnParams.Length;

        public void addItemListener(IItemListener listener)
        {
            // Repeated registrations are ignored, so a listener is held at most once.
            if (listeners.Contains(listener) == false)
            {
                listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Returns strings for columns 0, 5, 6 and any other index, and doubles for 1 to 4.
        /// getColumnLabel picks its formatting from these runtime types.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return (group != null) ? group.GetName() : "";
                case 1:
                    return (group != null) ? group.Balance : 0D;

                case 2:
                    return (group != null) ? group.Equity : 0D;

                case 3:
                    return (group != null) ? group.AvailableMargin : 0D;

                case 4:
                    // Column 4 has no source here and is 0, so getColumnLabel renders it as "0 %".
                    return 0D;

                case 5:
                    return (group != null) ? group.AllocationType.ToString() : "";

                case 6:
                    return "";
                default:
                    return "";
            }
        }

        private static int idCounter = 0;

        public virtual string getColumnLabel(int column, out object o)
        {
            o = this.getValue(column);
            // Only double values, that is columns 1 to 4, are rounded and given a currency or
            // percent suffix.
            if (o is double)
            {
                double rounded = Math.Round((double)o, 2);
                DataCache2 setting = AppContext2.AppContext.CurrentUser().DataCache;
                string currency = "";
                // In multi-currency mode the first member's account supplies the currency.
                // Otherwise the cached single currency is used. An empty group or a missing
                // account leaves it blank.
                if (setting.IsMultiCurrency)
                {
                    if (group != null && group.GetMembers().Count > 0 && group.GetMembers()[0].GetAccount() != null)
                    {
                        currency = group.GetMembers()[0].GetAccount().BaseCurrency;
                    }
                }
                else if (setting.DCache != null)
                {
                    currency = setting.DCache.Currency;
                }
                if (column == 4)
                {
                    return rounded.ToString() + " %";
                }
                else if (column == 1 || column == 2 || column == 3)
                {
                    // For example, a balance of 1234.567 rounds to 1234.57, is formatted with two
                    // decimals, and the currency is appended after a space.
                    return (NumberFormat.Format(rounded, 2) + " " + currency);
                }
                return rounded.ToString();
            }
            else if (o is string && column == 5)
            {
                // The allocation type's enum name becomes the suffix of a localization key, so
                // each value needs a matching resource.
                return Localizer.GetString("panel.MamAccountMrg.AllocationType." + (string)o);
            }
            else if (o == null)
            {
                return "";
            }
            return o.ToString();
        }

        public ColumnParams GetColumnParams(int i)
        {
            // This writes into the shared static entry, so once any row is asked for column 4,
            // every row sees that column flagged as percent.
            if (i == 4)
                columnParams[i].IsPercent = true;
            return columnParams[i];
        }
        /// <summary>
        /// The constructors set headerValues to an empty array, so derived classes supply header
        /// text by overriding these methods.
        /// </summary>
        protected virtual string GetHeaderValue(int column) => headerValues[column];
        protected virtual string GetHeaderColumnLabel(int column) => Localizer.GetString(GetHeaderValue(column));

        public bool IsActive { get => isActive; set => isActive = value; }
    }

}
