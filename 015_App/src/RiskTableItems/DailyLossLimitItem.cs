using System;
using System.Collections.Generic;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using ITableItem2;
using Resources;
using RiskManagement;

namespace RiskTableItems
{
    /// <summary>
    /// Single-row item: column 0 is the localized row label and column 1 is the daily limit. The
    /// parameterless form only describes columns. It has no key or info, so value reads need the
    /// three-argument form.
    /// </summary>
    internal class DailyLossLimitItem : TableItemBase, ITableItem
    {
        #region Fields
        /// <summary>
        /// The row id is the localization key, so two rows built with the same key share one id.
        /// </summary>
        public string ItemId => LocalizationKey;
        private string _localizationKey;
        public string LocalizationKey { get => _localizationKey; private set => _localizationKey = value; }
        private DailyLossLimitInfo _dailyLossLimitInfo;
        private List<IItemListener> listeners;

        /// <summary>
        /// Indexed by column. Indexes past the end fall back to NONE in GetDataType.
        /// </summary>
        private static readonly QuickTableComparingType[] _columnDataTypes =
        {
            QuickTableComparingType.STRING,
            QuickTableComparingType.NONE
        };

        private static readonly ColumnParams[] _columnInfos =
        {
            new ColumnParams("panel.RiskCalculator.DailyLossLimitItem.RiskRules", 200, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
            new ColumnParams("panel.RiskCalculator.DailyLossLimitItem.RiskRulesValue", 250, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Right, true)
        };
        #endregion

        #region Constructor
        public DailyLossLimitItem(string rowLocalizationKey, DailyLossLimitInfo dailyLossLimitInfo,
            SessionSettings sessionSettings) :
            base(sessionSettings)
        {
            listeners = new List<IItemListener>();
            LocalizationKey = rowLocalizationKey;
            _dailyLossLimitInfo = dailyLossLimitInfo;
        }
        
        public DailyLossLimitItem() : base(null)
        {
            listeners = new List<IItemListener>();
        }
        #endregion
        
        #region Column management
        
        public int ColumnCount()
        {
            return _columnInfos.Length;
        }
        #endregion
        
        #region Listeners and updates management
        /// <summary>
        /// Associates the specified IItemListener with this item.
        /// Whenever a column value changes and calls fireUpdate(), 
        /// IItemListener.updateItem will be called passing 
        /// this item as an argument.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            // Duplicate adds are ignored, so each listener receives an update only once per
            // fireUpdate.
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Disassociates the specified IItemListener from this item
        /// </summary>
        public virtual void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Calls updateItem for each item listener associated
        /// with this item. 
        /// </summary>
        public override void fireUpdate()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].updateItem(this);
            }
        }
        #endregion
        
        #region Value getters
        /// <summary>
        /// getColumnLabel calls this outside its try block, so an exception thrown by the info here
        /// reaches the table.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return Localizer.GetString(LocalizationKey);
                case 1:
                    return _dailyLossLimitInfo.GetLimitValue();
            }

            // Unknown columns give an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// Returns the value of the column at specified index as a string. As a side-effect sets the value object with 
        /// the column value
        /// This function is used to refresh cell labels with column values. 
        /// </summary>
        /// <param name="column">The index of the column to return</param>
        /// <param name="value">returns the value of the column at the specified index as an object</param>
        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);

            try
            {
                switch (column)
                {
                    case 0:
                        return Localizer.GetString(LocalizationKey);
                    case 1:
                        // The label is the info's own text form, while the out value keeps the raw
                        // limit value.
                        return _dailyLossLimitInfo.GetLimitValueText();
                }
            }
            catch (Exception ex)
            {
                // Formatting failures are logged and shown as an empty cell.
                Utils.LogError(ex);
                return "";
            }

            return "";
        }
        #endregion

        #region Column info getters
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < _columnDataTypes.Length)
            {
                return _columnDataTypes[columnIndex];
            }
            
            return QuickTableComparingType.NONE;
        }

        /// <summary>
        /// No bounds check: i must be below ColumnCount().
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return _columnInfos[i];
        }
        #endregion
    }
}
