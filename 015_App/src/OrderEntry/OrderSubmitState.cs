using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    /// <summary>
    /// The order entry's submit state as its handlers keep it up to date: the symbol, account, side,
    /// quantity, product type and order type of the order about to be placed, and whether the buy
    /// and the sell side may be chosen (a side the account may not trade on the symbol is switched
    /// off). RefreshState shows the two switches on the entry's buy and sell side buttons.
    /// </summary>
    public class OrderSubmitState
    {
        private readonly Func<AdvancedRadioButton> buySide;
        private readonly Func<AdvancedRadioButton> sellSide;

        public OrderSubmitState(Func<AdvancedRadioButton> buySide, Func<AdvancedRadioButton> sellSide)
        {
            this.buySide = buySide;
            this.sellSide = sellSide;
        }

        public Trading.Orders.IInstrument Symbol { get; set; }

        public Account Account { get; set; }

        /// <summary>The side: 10000 buy, 10001 sell.</summary>
        public int Operation { get; set; } = 10000;

        public double Amount { get; set; }

        public ProductType ProductType { get; set; }

        public int OrderTypeId { get; set; }

        public bool BuyEnabled { get; set; } = true;

        public bool SellEnabled { get; set; } = true;

        public void RefreshState()
        {
            AdvancedRadioButton buy = buySide?.Invoke();
            if (buy != null)
            {
                buy.Enabled = BuyEnabled;
            }
            AdvancedRadioButton sell = sellSide?.Invoke();
            if (sell != null)
            {
                sell.Enabled = SellEnabled;
            }
        }
    }
}
