/*
 * Adapts one trading account to a five-column table row showing account login, user login, owner,
 * group and today's return. Column descriptors are built once in the static constructor and shared
 * by all rows. getValue supplies raw values and getColumnLabel turns them into display text,
 * reusing getValue's result for the return column. Group and return are looked up through the
 * account's data cache when the account is a DataCacheBusinessObject; otherwise they fall back to
 * the translated N/A text or NaN. The parameterless constructor leaves the account null and serves
 * only for column metadata.
 */
using System.Collections.Generic;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.cache;
using ITableItem2;
using PositionPanels;
using Resources;
using System;

namespace App.PortfolioManagement.AccountItems
{
    internal class AccountTableItem : TableItemBase, ITableItem
    {
        private static ColumnParams[] columnDescriptors;
        private List<IItemListener> itemListeners;
        private Account account;

        /// <summary>
        /// Template row with no account; reading ItemId or any value from it would dereference the
        /// null account.
        /// </summary>
        public AccountTableItem() : base(null) { itemListeners = new List<IItemListener>(); }
        public AccountTableItem(Account account, TradeHistory.SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemListeners = new List<IItemListener>();
            this.account = account;
        }
        public string ItemId
        {
            get
            {
                return account.AccountId;
            }
        }
        public void addItemListener(IItemListener listener)
        {
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }
        public int ColumnCount()
        {
            return columnDescriptors.Length;
        }
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);

            switch (column)
            {
                case 0:
                    return account.AccountLogin;

                case 1:
                    return account.UserLogin;

                case 2:
                    return account.Owner;

                case 3:
                    // The label resolves the group through the global context's calling group; if
                    // the account isn't a DataCacheBusinessObject, has no cache, or no group
                    // matches, the translated N/A text is shown.
                    return (account as DataCacheBusinessObject)?.DataCache?.AccountCache.GetGlobalContext().getCallingCtxGroup().FindGroup(account)?.Name
                           ?? global::Charting.Localization2.Translate("general.N_A");

                case 4:
                    // value already holds getValue(4); a double, including NaN when no data cache
                    // was found, is formatted as a percent, and anything else yields empty text.
                    object rets = value; ;
                    return rets is double ret ? PositionItem.FormatPercent(ret) : string.Empty;

                default:
                    return string.Empty;
            }
        }
        public ColumnParams GetColumnParams(int i)
        {
            return columnDescriptors[i];
        }
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return account.AccountLogin;

                case 1:
                    return account.UserLogin;

                case 2:
                    return account.Owner;

                case 3:
                    // The raw value instead looks the group up in the order cache by the user's
                    // group id; a non-cache account or an unknown group gives the translated N/A
                    // text.
                    return (account as DataCacheBusinessObject)?.DataCache
                        .OrderCache.FindGroup(account.User.GroupId)?.GroupName
                           ?? global::Charting.Localization2.Translate("general.N_A");

                case 4:
                    // Boxed double for today's return, or NaN when the account has no data cache,
                    // so column 4 always carries a double.
                    return (account as DataCacheBusinessObject)?.DataCache != null ?
                        (account as DataCacheBusinessObject).DataCache.AccountCache.statuses().getReturnToday(account) : double.NaN;

                default:
                    return string.Empty;
            }
        }
        public void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }
        static AccountTableItem()
        {
            // Five columns in the same order as the switch cases; only the return column is
            // numeric and right-aligned.
            columnDescriptors = new ColumnParams[]
			{
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Account", 65, ColumnAlignment.BASIC,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Accounts.TableItem.UserLogin", 65, ColumnAlignment.BASIC,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Owner", 65, ColumnAlignment.BASIC,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
                new ColumnParams("screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Group", 65, ColumnAlignment.BASIC,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.LEFT, true),
				new ColumnParams("screen.PortfolioManagement.ModelDetails.Accounts.TableItem.Return", 65, ColumnAlignment.NUMBER_2,  false, true, false, false, false, 0.0, 30, ColumnAlignment2.RIGHT, true)
			};
        }
    }
}
