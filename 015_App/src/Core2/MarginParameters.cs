using System;
using com.TalnoNor.Trading.cache;

namespace Core2
{
    /// <summary>
    /// The order a margin figure is asked for: the account, the instrument, the side, the quantity
    /// (in lots), the order type, validity and expiry, the prices (the order price, the stop price,
    /// the expected execution price the tick cost is taken at, a group member's nominal deal price
    /// and price type), and the extras the order carries (commission, trailing percent, order
    /// group, the group's trade state). The order entry fills it (BuildMarginParameters), the MAM
    /// manager fills one per group member, and the order entry's info block reads it back.
    /// Some parts go by two names in the callers (SetSymbol/SetInstrument, SetOperation/SetSide).
    /// </summary>
    public class MarginParameters
    {
        private Account account;
        private IInstrument instrument;
        private int side = 10000;
        private double quantity;
        private double executionPrice;
        private double price;
        private double? stopPrice;
        private int orderType;
        private int timeInForce;
        private double? commission;
        private double? trailingPercent;
        private object orderGroup;
        private DateTime? expirationDate;
        private double lastPrice;
        private int priceType;
        private double? dealPrice;
        private object tradeState;
        private ProductType productType;

        public void SetAccount(Account value) { account = value; }

        public void SetInstrument(IInstrument value) { instrument = value; }

        public void SetSide(int value) { side = value; }

        public void SetQuantity(double value) { quantity = value; }

        /// <summary>The price the order is expected to fill at (the market side, the stop or the order price).</summary>
        public void SetExecutionPrice(double value) { executionPrice = value; }

        public void SetPrice(double value) { price = value; }

        /// <summary>The stop price; 0 stands for none.</summary>
        public void SetStopPrice(double value) { stopPrice = value == 0 ? (double?)null : value; }

        public void SetOrderType(int value) { orderType = value; }

        public void SetCommission(double? value) { commission = value; }

        public void SetTrailingPercent(double? value) { trailingPercent = value; }

        public void SetOrderGroup(object value) { orderGroup = value; }

        public void SetExpirationDate(DateTime? value) { expirationDate = value; }

        /// <summary>A group member's nominal cost of the order (the MAM manager's last price).</summary>
        public void SetLastPrice(double value) { lastPrice = value; }

        /// <summary>The kind of price the group order uses (10031: the market).</summary>
        public void SetPriceType(int value) { priceType = value; }

        public void SetDealPrice(double? value) { dealPrice = value; }

        public void SetTradeState(object value) { tradeState = value; }

        public Account Account => account;

        public IInstrument Instrument => instrument;

        public int DefaultSide => side;

        public double Amount => quantity;

        public double Price => price;

        /// <summary>The stop price, or null when the order has none.</summary>
        public double? LimitValue => stopPrice;

        /// <summary>The expected execution price, at which the info block takes the tick cost.</summary>
        public double SmallestTick => executionPrice;

        public ProductType ProductType => productType;

        public int OrderType => orderType;

        /// <summary>The validity, as the order entry's margin calculator sets it from the TIF combo.</summary>
        public int TimeInForce
        {
            get { return timeInForce; }
            set { timeInForce = value; }
        }

        /// <summary>The side as the order entry's margin calculator sets it from its buy switch.</summary>
        public bool IsBuy
        {
            get { return side == 10000; }
            set { side = value ? 10000 : 10001; }
        }

        /// <summary>The quantity in lots, as the order entry's margin calculator sets it.</summary>
        public decimal Lots
        {
            get { return (decimal)quantity; }
            set { quantity = (double)value; }
        }

        public int PriceType => priceType;

        public double? DealPrice => dealPrice;

    }
}
