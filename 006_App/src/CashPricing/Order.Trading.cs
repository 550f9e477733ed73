using System;
using LorbeVik.Cache.Orders;
using TradingInstrument = Trading.Orders.IInstrument;

namespace CashPricing
{
    /// <summary>
    /// The order as the simulated trade server reads it: its trading names for the fields above,
    /// and what only the server keeps (the instrument, the close, the stop-loss and take-profit
    /// levels on the position and the unrealized profit).
    /// </summary>
    internal partial class Order
    {
        internal string Id { get => Currency; set => Currency = value; }

        internal string Symbol { get => InstrumentName; set => InstrumentName = value; }

        internal double Amount { get => Quantity; set => Quantity = value; }

        internal int BuySell { get => Kind; set => Kind = value; }

        internal int OrderType { get => SourceId; set => SourceId = value; }

        internal int TimeInForce { get => Revision; set => Revision = value; }

        /// <summary>
        /// The limit price, which the limit check reads.
        /// </summary>
        internal double LimitLevel { get => FilledQuantity; set => FilledQuantity = value; }

        /// <summary>
        /// The trigger price of a stop, which the stop checks read.
        /// </summary>
        internal double StopLevel { get => Price; set => Price = value; }

        /// <summary>
        /// The fill price, set by the executor.
        /// </summary>
        internal double OpenPrice { get => Commission; set => Commission = value; }

        internal double OpenCrossPrice { get => Multiplier; set => Multiplier = value; }

        internal DateTime OpenTime { get => ExpiresAt; set => ExpiresAt = value; }

        /// <summary>
        /// 1 for a sell position, 0 for a buy position.
        /// </summary>
        internal int PositionSide { get => Priority; set => Priority = value; }

        internal string PositionId { get => Exchange; set => Exchange = value; }

        internal double LastPositionAmount { get => Rate; set => Rate = value; }

        /// <summary>
        /// The commission of the last trade of the position.
        /// </summary>
        internal double TradeCommission { get => LimitPrice; set => LimitPrice = value; }

        internal double CommissionSum { get => AveragePrice; set => AveragePrice = value; }

        internal double Swaps { get => Margin; set => Margin = value; }

        internal double ClosePnL { get => StopPrice; set => StopPrice = value; }

        /// <summary>
        /// The expiry the request asked for; DateTime.MinValue when none.
        /// </summary>
        internal DateTime ExpirationTime { get => CreatedAt; set => CreatedAt = value; }

        internal string BoundToId
        {
            get => Fee > 0 ? ((long)Fee).ToString() : null;
            set => Fee = long.TryParse(value, out long id) ? id : 0;
        }

        internal TradingInstrument Instrument;

        internal double LotSize;

        /// <summary>
        /// NaN while the order or position is open; a set close price marks a closing trade.
        /// </summary>
        internal double ClosePrice = double.NaN;

        internal DateTime CloseTime;

        /// <summary>
        /// When the server cancels the order (the day's cutoff, the date asked for, or never).
        /// </summary>
        internal DateTime ExpiryTime;

        internal double StopLossLimit;

        internal double TakeProfitLimit;

        internal OrderStatus StopLossStatus;

        internal OrderStatus TakeProfitStatus;

        internal double UnrealizedPnL;

        internal string RejectReason;
    }
}
