/*
 * Adapts one account operation record to the eleven-column QuickTable layout that
 * AccountOperationControl uses. Column metadata lives in static arrays indexed by column number;
 * getValue returns the raw value for a column, and getColumnLabel turns it into display text,
 * formatting amounts with an account's default asset. The operation's own account and instrument
 * asset are resolved once in the constructor, while the counter account is looked up in the
 * session cache on every call. Each row built from a record gets a new ItemId from a counter
 * shared by all rows.
 */
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using Resources;
using System;
using System.Collections;
using AccountOperationInfo = OrderTypes.AccountOperationRecord;

namespace OrderEntry2
{
    public class AccountOperationRow : TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// Both arrays are indexed by data column number and must keep the same length and order,
        /// because ColumnCount, GetDataType and GetColumnParams read them by the same index and the
        /// control refers to columns 5 to 10 by number.
        /// </summary>
        static AccountOperationRow()
        {
            // Columns 5, 6 and 10 compare as numbers and column 7 as a date; the rest, including
            // button columns 8 and 9, compare as strings.
            dataTypes = new QuickTableComparingType[]{
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Double,
                QuickTableComparingType.Double, QuickTableComparingType.DateTime, QuickTableComparingType.String, 
                QuickTableComparingType.String, QuickTableComparingType.Double
            };

            // Entries differ only in key, in alignment (right for 5, 6 and 10, centre for 7), and
            // in the last flag, which is false only for the cross price column.
            columnParams = new ColumnParams[] {
                new ColumnParams("panel.accountoperation.RequestId", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.AccountId", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.CounterId", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.OperationType", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.Mode", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.Amount", 70, ColumnAlignment.Right, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.CrossPrice", 70, ColumnAlignment.Right, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, false),
                new ColumnParams("panel.accountoperation.Date", 70, ColumnAlignment.Center, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.Confirm", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.Refuse", 70, ColumnAlignment.Left, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true),
                new ColumnParams("panel.accountoperation.AmountCounter", 70, ColumnAlignment.Right, false, true, true, false, false, 0d, 30, ColumnAlignment2.Default, true)
            };
        }

        /// <summary>
        /// Only the record constructor sets this, so the template row from the parameterless
        /// constructor has a null ItemId.
        /// </summary>
        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Replacing the record does not re-resolve Account or Asset, which stay tied to the record
        /// given at construction.
        /// </summary>
        public AccountOperationInfo AccountOperation
        {
            get
            {
                return accountOperation;
            }
            set
            {
                accountOperation = value;
            }
        }

        /// <summary>
        /// Resolved from the record's AccountCode at construction; null if no record was given or
        /// the cache had no such account.
        /// </summary>
        public Account Account
        {
            get
            {
                return account;
            }
        }

        public Asset Asset
        {
            get
            {
                return asset;
            }
        }

        /// <summary>
        /// Template row with no record and no settings; getValue on it returns an empty string for
        /// every column.
        /// </summary>
        public AccountOperationRow() : base(null)
        {
            listeners = new ArrayList();
            headerValues = new string[0];
        }

        public AccountOperationRow(AccountOperationInfo accOperInfo, SessionSettings sessionSettings) : base(sessionSettings)
        {
            listeners = new ArrayList();
            headerValues = new string[0];
            // Example: the first row built gets ItemId 1 and the next gets 2; only this line
            // changes the counter, so reloads keep counting up.
            counter += 1;
            itemId = counter.ToString();
            accountOperation = accOperInfo;
            if ((accOperInfo != null)) {
                account = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(accOperInfo.AccountCode);
                // The operation's instrument asset; getColumnLabel formats with it when the chosen
                // account is multi-asset.
                asset = global::Charting.UserSession.Current.DCache.FindAsset(accOperInfo.InstrumentId);
            }
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// Duplicates are ignored, so each listener is held once; removing a listener that is not
        /// held does nothing.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener)) {
                listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener)) {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Throws for a column outside 0 to 10, as GetColumnParams does.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        /// <summary>
        /// Returns the raw value for a column, or an empty string when there is no record, the
        /// column is unknown or a lookup throws. Columns 8 and 9 return null because their cells
        /// show only the button images, and column 7 converts the record time to local time through
        /// the session settings.
        /// </summary>
        public object getValue(int column)
        {
            try {
                if ((accountOperation == null)) {
                    return "";
                }

                switch (column) {
                    case 0:

                        return accountOperation.Id;
                    case 1:
                        if ((account != null)) {
                            return account.AccountLogin;
                        } else {
                            return "";
                        }
                    case 2:
                        // The counter account is looked up again on each call; an unresolved
                        // non-empty id shows the unknown-account text, and an empty id shows
                        // nothing.
                        Account acc = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(accountOperation.CounterAccountId);
                        if ((acc != null)) {
                            return acc.AccountLogin;
                        } else if (accountOperation.CounterAccountId != "")
                            return Charting.Localization2.Translate("panel.accountoperation.UnknownAccount");
                        else
                            return "";
                    case 3:
                        // Only types 3 and 17 have a label; any other type shows an empty cell.
                        int pType = accountOperation.OperationType;
                        if ((pType == 3)) {
                            return Charting.Localization2.Translate("panel.accountoperation.Withdrawal");
                        } else if ((pType == 17)) {
                            return Charting.Localization2.Translate("panel.accountoperation.Transfer");
                        } else {
                            return "";
                        }
                    case 4:
                        // Any status other than 0 or 1 is shown with the cancel text.
                        int mode = accountOperation.Status;
                        if ((mode == 0)) {
                            return Charting.Localization2.Translate("panel.accountoperation.Pending");
                        } else if ((mode == 1)) {
                            return Charting.Localization2.Translate("panel.accountoperation.Approve");
                        } else {
                            return Charting.Localization2.Translate("panel.accountoperation.Cancel");
                        }
                    case 5:
                        return accountOperation.Quantity;
                    case 6:
                        return accountOperation.LotMultiplier;
                    case 7:
                        return Charting.AppContext.Instance.GetSettings().ToLocalTime(accountOperation.Time, global::Charting.UserSession.Current.DCache);
                    case 8:
                        return null;
                    case 9:
                        return null;
                    case 10:
                        return accountOperation.Total;
                    default:
                        return "";
                }
            } catch (Exception e) {
                Utils.LogException(e);
                return "";
            }
        }

        /// <summary>
        /// Formats the value from getValue for display. Amounts in columns 5 and 10 go through the
        /// chosen asset's formatTruncatePrice and show empty when no account is found; column 6
        /// shows only positive values; the remaining columns use ToString, and null becomes an
        /// empty string.
        /// </summary>
        public virtual string getColumnLabel(int column, out Object o)
        {
            o = getValue(column);
            switch (column) {
                case 2:
                    if (o is double) {
                        // On the Android core CLR the default ToString is used instead of the N0
                        // whole-number format with group separators.
                        if (SessionSettings.IsAndroidCoreClr()) {
                            return ((double)o).ToString();
                        } else {
                            return ((double)o).ToString("N0");
                        }
                    } else {
                        return o.ToString();
                    }

                case 6:
                    if (o is double) {
                        // Example: a LotMultiplier of 0 shows an empty cell, while 1.25 shows its
                        // ToString text.
                        if ((double)(o) > 0) {
                            return o.ToString();
                        }
                        else {
                            return "";
                        }
                    } else {
                        return "";
                    }

                // The amount is formatted using the default asset of the operation's account. For
                // multi-asset accounts the registered asset of the operation is used instead.
                case 5:
                    if (o is double) {
                        Account account = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(accountOperation.AccountCode);
                        if ((account != null)) {
                            if (account.AccountType != AccountType.MultiAsset) {
                                return account.assetBalanceDefault.formatTruncatePrice((double)o);
                            } else {
                                return asset.formatTruncatePrice((double)o);
                            }
                        } else if ((this.account != null)) {
                            return this.account.assetBalanceDefault.formatTruncatePrice((double)o);
                        }
                    }
                    return "";
                case 10:
                    if (o is double) {
                        // For the counter amount, the counter account is tried first, then the
                        // operation's own account from the cache, then the account stored at
                        // construction.
                        Account account = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(accountOperation.CounterAccountId);
                        if ((account != null)) {
                            if (account.AccountType != AccountType.MultiAsset) {
                                return account.assetBalanceDefault.formatTruncatePrice((double)o);
                            } else {
                                return asset.formatTruncatePrice((double)o);
                            }
                        }
                        account = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(accountOperation.AccountCode);
                        if ((account != null)) {
                            if (account.AccountType != AccountType.MultiAsset) {
                                return account.assetBalanceDefault.formatTruncatePrice((double)o);
                            } else {
                                return asset.formatTruncatePrice((double)o);
                            }
                        } else if ((this.account != null)) {
                            return this.account.assetBalanceDefault.formatTruncatePrice((double)o);
                        }
                    }
                    return "";
                default:
                    if (o == null) {
                        return "";
                    } else {
                        return o.ToString();
                    }
            }
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        protected virtual string GetHeaderValue(int column)
        {
            return headerValues[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsHighlighted
        {
            get
            {
                return isHighlighted;
            }
            set
            {
                isHighlighted = value;
            }
        }

        /// <summary>
        /// Shared by all rows; only the record constructor increments it.
        /// </summary>
        private static int counter = 0;
        private static QuickTableComparingType[] dataTypes;

        private static ColumnParams[] columnParams;
        private string itemId;
        private AccountOperationInfo accountOperation;

        private Account account;
        private Asset asset;
        private ArrayList listeners;

        private string[] headerValues;
        private bool isHighlighted;
    }
}
