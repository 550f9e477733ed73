using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Quote = Charting.QuoteSnapshot;

namespace CashPricing
{
    internal interface ICounter
    {
        int GetCount();

        void Reset();
    }

    internal interface ITimeSource : ICounter
    {
        DateTime CurTime { get; }

        Quote GetNewQuote();

        void Dispose();
    }

    internal interface IOrderStore
    {
        ConcurrentDictionary<string, Order> Orders { get; }

        Order GetPosition(string id);

        string GetFreeOrderID();

        /// <summary>
        /// Cancels the order with the id and reports it; the text says why it could not, or is
        /// null.
        /// </summary>
        string CancelOrder(string orderId, Quote quoteHolder, OrderResult parameter = null);

        /// <summary>
        /// Sends the terminal the message of the code (27 order, 50 trade, 17 position, 14 account
        /// ...) for the order at the quote.
        /// </summary>
        bool SendSystemMessage(int code, Order argument, Quote quoteHolder);
    }

    internal interface IPortfolio : IOrderStore
    {
        bool IsUnderMarginCall { get; }

        bool MultiAsset { get; }

        List<Order> Positions { get; }

        bool PauseUpdateBalance { get; set; }

        App.IxmevoHistory.LoginAccount ActiveUser { get; }

        /// <summary>
        /// The profit of a position moved from the price to the last price (Balance) and its
        /// commission and swaps (Margin), rounded to cents.
        /// </summary>
        double RecalcBalance(bool isLong, double price, double lastPrice, Trading.Orders.IInstrument instrument, PositionFlags recalcMode, double volume, double crossPrice, double swaps);

        /// <summary>
        /// Closes the lots of the position (all of it for -1) at the quote and reports it; returns
        /// the closing order's id, or a text ending in "_" that says why it could not.
        /// </summary>
        string ClosePosition(Order closingOrder, double closingLots, Quote quoteHolder, OrderResult parameter = null);
    }

    /// <summary>
    /// What a balance recalculation counts, as bit flags: Balance the profit of the price change,
    /// Margin the commission and the swaps; All sets every bit of the byte.
    /// </summary>
    [Flags]
    internal enum PositionFlags : byte
    {
        None = 0,
        Balance = 1,
        Margin = 2,
        All = 255
    }
}
