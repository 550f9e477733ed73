/*
 * Wraps one AccountData as a quick-table row with twelve fixed columns, from the login id through
 * the count of active orders. getValue returns the raw value for a column index, and
 * getColumnLabel pairs that value with the text that getPropertyLiteral gives for the matching
 * property. Both methods switch on the same indices, so their cases, columnParams and dataTypes
 * must stay in the same order. Listeners are held without duplicates and are told of changes only
 * when fireUpdate is called. The row owns its AccountData and disposes of it in Dispose, which
 * leaves the field null.
 */
using HotKeys;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Calendar;
using Contracts;
using Localization;
using System;
using System.Collections.Generic;

namespace App.Assets
{
    /// <summary>
    /// Each instance reports the same columns and sort types, because columnParams and dataTypes
    /// are static arrays shared by all rows.
    /// </summary>
    public class AccountDataTable : ItemBase, IQuickTableItem, IDisposable
    {
        /// <summary>
        /// Returns the wrapped account, which is null after Dispose or when the row was built with
        /// the parameterless constructor.
        /// </summary>
        public AccountData AccountData
        {
            get
            {
                return omnibusAccountData;
            }
        }

        /// <summary>
        /// columnKeys starts as an empty array, and nothing in this class adds keys to it.
        /// </summary>
        public AccountDataTable(AccountData omnibusAccountData, SessionSettings sessionSettings)
            : base(sessionSettings)
        { 
            OTableItems = new List<IItemListener>();
            columnKeys = new string[0];
            this.omnibusAccountData = omnibusAccountData;
        }
        
        /// <summary>
        /// Leaves omnibusAccountData null and passes null settings to the base. ItemId dereferences
        /// the account directly, so it needs an account to be present.
        /// </summary>
        public AccountDataTable()
            : base(null)
        {
            OTableItems = new List<IItemListener>();
            columnKeys = new string[0];
        }

        /// <summary>
        /// Nulling the field after disposing makes a second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (omnibusAccountData != null)
            {
                omnibusAccountData.Dispose();
                omnibusAccountData = null;
            }
        }
        
        public string ItemId
        {
            get
            {
                return omnibusAccountData.Account_ID;
            }
        }

        /// <summary>
        /// Counts only the twelve static columns; extra columns served through extraLabels are not
        /// included.
        /// </summary>
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// A listener that is already registered is ignored, so each listener gets at most one
        /// updateItem call per fireUpdate.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!OTableItems.Contains(listener))
                OTableItems.Add(listener);
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (OTableItems.Contains(listener))
                OTableItems.Remove(listener);
        }

        /// <summary>
        /// Calls updateItem(this) on each listener in registration order, indexing into the live
        /// list.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < OTableItems.Count; i++)
            {
                OTableItems[i].updateItem(this);
            }
        }

        /// <summary>
        /// Indices 0 to 11 map to account properties. Any other index gives an empty string, for
        /// example getValue(12) returns "". An exception while a property is read also gives an
        /// empty string.
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return omnibusAccountData.Account_ID;
                    case 1:
                        return omnibusAccountData.Balance;
                    case 2:
                        return omnibusAccountData.UnsettledCash;
                    case 3:
                        return omnibusAccountData.UnsettledLoss;
                    case 4:
                        return omnibusAccountData.UnsettledProfit;
                    case 5:
                        return omnibusAccountData.AvailableMargin;
                    case 6:
                        return omnibusAccountData.LockedBalance;
                    case 7:
                        return omnibusAccountData.CashBalance;
                    case 8:
                        return omnibusAccountData.OpenGrossPL;
                    case 9:
                        return omnibusAccountData.TodaysRealizedPL;
                    case 10:
                        return omnibusAccountData.Number_Of_Open_Positions;
                    case 11:
                        return omnibusAccountData.Number_Of_Active_Orders;
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to Utils.ProcessException and not rethrown, so the table
                // gets "" for that cell instead of failing.
                Utils.ProcessException(ex);
            }

            return "";
        }
        
        /// <summary>
        /// Columns from 12 upward that have an entry in extraLabels are answered from the base
        /// dictionaries. Any other column sets o from getValue and returns the property literal;
        /// for example, column 10 yields Number_Of_Open_Positions with the Positions literal.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            // A column at or past the fixed count with no extraLabels entry falls through and
            // returns "", with o also "".
            if (column >= columnParams.Length && extraLabels.ContainsKey(column)) {
                o = extraValues[column];
                return extraLabels[column];
            }

            // o is assigned before the switch, so the out parameter is set on every path.
            o = this.getValue(column);
            switch (column)
            {
                case 0:
                    // Column 0 uses the Login property literal even though its value is
                    // Account_ID.
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.Login);
                case 1:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.Balance);
                case 2:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.UnsettledCash);
                case 3:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.UnsettledLoss);
                case 4:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.UnsettledProfit);
                case 5:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.AvailableMargin);
                case 6:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.LockedBalance);
                case 7:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.CashBalance);
                case 8:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.OpenGrossPL);
                case 9:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.TodaysRealizedPL);
                case 10:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.Positions);
                case 11:
                    return omnibusAccountData.getPropertyLiteral(OmnibusAccountProperty.Orders);
            }
            return "";
        }

        /// <summary>
        /// Indexes columnKeys, which both constructors set to an empty array.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return columnKeys[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.GetValue(GetHeaderValue(column));
        }
        private AccountData omnibusAccountData = null;
        private List<IItemListener> OTableItems;
        private string[] columnKeys;

        /// <summary>
        /// Plain storage in _isAllSelected, with no side effects on get or set.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isAllSelected; }
            set { _isAllSelected = value; }
        }
        private bool _isAllSelected = false;

        /// <summary>
        /// Indices past the array, such as extra columns, fall back to NumberOrString; column 0
        /// sorts as a string, and columns 10 and 11 sort as numbers.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < dataTypes.Length)
                return dataTypes[columnIndex];
            else return QuickTableComparingType.NumberOrString;
        }

        /// <summary>
        /// There is no bounds check here, so i must be below ColumnCount.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
        {QuickTableComparingType.String, QuickTableComparingType.NumberOrString, QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString,QuickTableComparingType.NumberOrString
        ,QuickTableComparingType.Number,QuickTableComparingType.Number};

        /// <summary>
        /// Each entry holds a localization key, a width of 40 and an alignment: the login column is
        /// left-aligned and the others right-aligned. The length of this array is what ColumnCount
        /// returns.
        /// </summary>
        private static ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("panel.accounts.Login",40,ColumnAlignment.Left),
            new ColumnParams("panel.accounts.Balance",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.UnsettledCash",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.UnsettledLoss",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.UnsettledProfit",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.AvailableMargin",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.LockedBalance",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.CashBalance",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.OpenGrossPL",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.TodaysRealizedPL",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.Positions",40,ColumnAlignment.Right),
            new ColumnParams("panel.accounts.Orders",40,ColumnAlignment.Right)
        };

    }

}                                                       
