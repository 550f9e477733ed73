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
    }

    /// <summary>
    /// Bit flags: Open and Closed can be combined, and All sets every bit of the byte.
    /// </summary>
    [Flags]
    internal enum PositionFlags : byte
    {
        None = 0,
        Open = 1,
        Closed = 2,
        All = 255
    }
}
