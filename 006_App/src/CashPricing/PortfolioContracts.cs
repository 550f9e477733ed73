using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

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
