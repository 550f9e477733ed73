using System;
using System.Collections.Generic;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using ITableItem2;
using PaperOrder = Trading.Orders.PaperOrder;

namespace OptionTrading
{
    /// <summary>
    /// One paper (a planned or opened option leg of the test on paper) as a row of the paper table: the
    /// option, its side and amount, the prices it was planned and is valued at, its Greeks, its
    /// protective prices and product type. With net amounts on (the panel's net view) a sold amount shows
    /// negative.
    /// </summary>
    public class PaperRowItem : TableItemBase, ITableItem
    {
        public const int StrikeColumn = 2;
        public const int AmountColumn = 6;
        public const int VolatilityColumn = 11;

        private const int BuyOperation = 10000;

        private static readonly ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.TestOnPaper.Symbol", 90, ColumnAlignment.Left),
            new ColumnParams("panel.TestOnPaper.PutCall", 45, ColumnAlignment.Center),
            new ColumnParams("panel.TestOnPaper.Strike", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Expiration", 75, ColumnAlignment.Center),
            new ColumnParams("panel.TestOnPaper.DaysToExpire", 45, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Side", 45, ColumnAlignment.Center),
            new ColumnParams("panel.TestOnPaper.Amount", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.OrderType", 60, ColumnAlignment.Center),
            new ColumnParams("panel.TestOnPaper.Price", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.MarketPrice", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.UnderlyingPrice", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.ImpliedVolatility", 55, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Delta", 50, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Gamma", 50, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Vega", 50, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Theta", 50, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.Rho", 50, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.EffectivePrice", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.QuotePrice", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.PositionPrice", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.StopLoss", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.TakeProfit", 60, ColumnAlignment.Right),
            new ColumnParams("panel.TestOnPaper.ProductType", 60, ColumnAlignment.Center),
            new ColumnParams("panel.TestOnPaper.Analyze", 45, ColumnAlignment.Center)
        };

        private static readonly QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Double,
            QuickTableComparingType.DateTime, QuickTableComparingType.Int, QuickTableComparingType.String,
            QuickTableComparingType.Double, QuickTableComparingType.Int, QuickTableComparingType.Double,
            QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
            QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
            QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
            QuickTableComparingType.Double, QuickTableComparingType.Double, QuickTableComparingType.Double,
            QuickTableComparingType.Double, QuickTableComparingType.String, QuickTableComparingType.String
        };

        private readonly PaperOrder paper;

        private readonly Func<bool> netAmounts;

        private readonly List<IItemListener> listeners = new List<IItemListener>();

        /// <summary>The row item the table binds its columns to.</summary>
        public PaperRowItem()
            : base(null)
        {
        }

        public PaperRowItem(PaperOrder paper, TradeHistory.SessionSettings sessionSettings, Func<bool> netAmounts)
            : base(sessionSettings)
        {
            this.paper = paper;
            this.netAmounts = netAmounts;
        }

        public PaperOrder Paper => paper;

        public string ItemId => paper?.tradeId ?? string.Empty;

        public int ColumnCount() => columns.Length;

        public ColumnParams GetColumnParams(int i) => columns[i];

        public override QuickTableComparingType GetDataType(int columnIndex) => dataTypes[columnIndex];

        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>The paper's values changed: the rows showing it redraw.</summary>
        public void NotifyChanged()
        {
            foreach (IItemListener listener in listeners.ToArray())
            {
                listener.updateItem(this);
            }
        }

        private bool IsBuy => paper.BuySell == BuyOperation;

        public object getValue(int column)
        {
            if (paper == null)
            {
                return string.Empty;
            }
            switch (column)
            {
                case 0: return paper.Instrument?.DisplayName ?? string.Empty;
                case 1: return paper.PutCall == 0 ? "Call" : "Put";
                case 2: return paper.StrikePrice;
                case 3: return paper.ExpireDate;
                case 4: return paper.DaysToExpire;
                case 5: return IsBuy ? "Buy" : "Sell";
                case 6: return netAmounts != null && netAmounts() && !IsBuy ? -paper.Amount : paper.Amount;
                case 7: return paper.OrderType;
                case 8: return paper.Price;
                case 9: return paper.MarketPrice;
                case 10: return paper.UnderlyingPrice;
                case 11: return paper.ImpliedVolatility;
                case 12: return paper.Delta;
                case 13: return paper.Gamma;
                case 14: return paper.Vega;
                case 15: return paper.Theta;
                case 16: return paper.Rho;
                case 17: return paper.EffectivePrice;
                case 18: return paper.QuotePrice;
                case 19: return paper.PositionPrice;
                case 20: return paper.StopLossPrice;
                case 21: return paper.TakeProfitPrice;
                case 22: return paper.ProductType.ToString();
                case 23: return paper.Analyze ? "+" : string.Empty;
                default: return string.Empty;
            }
        }

        /// <summary>A number that is not set (NaN) shows as "---", as in the option chain.</summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (value)
            {
                case double number:
                    if (double.IsNaN(number) || double.IsInfinity(number))
                    {
                        return "---";
                    }
                    return column == VolatilityColumn ? (number * 100.0).ToString("0.##") + "%" : number.ToString("0.#####");
                case DateTime date:
                    return date == DateTime.MinValue ? "---" : date.ToShortDateString();
                default:
                    return value?.ToString() ?? string.Empty;
            }
        }
    }
}
