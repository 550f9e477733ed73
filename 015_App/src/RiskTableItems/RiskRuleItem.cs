using System;
using System.Collections.Generic;
using AccountSelection;
using Accounts;
using com.TalnoNor.Trading.util;
using Core2;
using ITableItem2;
using RiskManagement;

namespace RiskTableItems
{
    /// <summary>
    /// One row per rule. The index selects the rule in RiskInfoManager, and values are read live on
    /// every call, so refreshing shows the manager's current numbers without rebuilding rows.
    /// </summary>
    internal class RiskRuleItem : TableItemBase, ITableItem
    {
        #region Fields
        public string ItemId => _itemId;
        
        /// <summary>
        /// The risk rule id of this row.
        /// </summary>
        private string _itemId;
        
        private RiskInfoManager _riskInfoManager;
        private int _index;
        private List<IItemListener> listeners;

        private static readonly QuickTableComparingType[] _columnDataTypes = new QuickTableComparingType[2];

        /// <summary>
        /// The second key must match the one RefreshMaxRiskPerTradeHeader looks up, or the currency
        /// suffix is not applied.
        /// </summary>
        private static readonly ColumnParams[] _columnInfos =
        {
            new ColumnParams("panel.RiskCalculator.RiskRuleItem.StopLossOffsetPercent", 200, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true),
            new ColumnParams("panel.RiskCalculator.RiskRuleItem.MaxRiskPerTrade", 250, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Left, true)
        };
        #endregion

        #region Constructor
        public RiskRuleItem(RiskInfoManager riskInfoManager, int index, SessionSettings sessionSettings) :
            base(sessionSettings)
        {
            listeners = new List<IItemListener>();
            _riskInfoManager = riskInfoManager;
            _index = index;
            // The id is the index as text, e.g. "0", "1". Ids stay unique only while each index is
            // used once, as ReloadRows does.
            _itemId = _index.ToString();
        }
        
        /// <summary>
        /// Column-layout prototype only. _riskInfoManager stays null, so any value read on it is
        /// caught, logged and shown as "".
        /// </summary>
        public RiskRuleItem() : base(null)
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
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        // The index must still be valid in the manager when read. If the rules
                        // shrink before the next reload, the exception is caught below.
                        return _riskInfoManager.GetStopLossOffsetPercent(_index);
                    case 1:
                        return _riskInfoManager.GetMaxRiskPerTrade(_index);
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
                // An empty string rather than null keeps the cell blank and lets getColumnLabel
                // return it unchanged.
                return "";
            }
            
            return "";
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
            // No number formatting: the label is the raw value's ToString, and null gives an empty
            // string.
            return value?.ToString() ?? string.Empty;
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

        public ColumnParams GetColumnParams(int i)
        {
            return _columnInfos[i];
        }
        #endregion
    }
}
