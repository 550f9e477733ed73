using System;
using System.Collections;
using System.Collections.Generic;
using Charting;
using Execution;
using HistoryRequests2;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using GroupOperation = OrderTypes.GroupOperation;
using AccountGroup = OrderTypes.AccountGroup;
using CancelRequest = OrderEntry.CancelRequest;
using ManualSpread = Instruments2.ManualSpread;
using OrderExtension = Instruments2.OrderExtension;

namespace Trading.Orders
{
    /// <summary>
    /// The order an order entry fills in and sends (the entries hold it as OrderEntryState; the
    /// scalper, the position import and the market depth reuse one between orders). It is the
    /// session's order ticket (OrderTypes.OrderTicket: its accounts and group checks, Prepare and
    /// Submit) under the setter/getter names the entries call, plus what the entry keeps beside
    /// the ticket: the SL/TP as entered, the cancel request, the two-leg extension, leverage,
    /// strategy, tag and position. Several values go by more than one name in the callers
    /// (SetSide/SetOperation, SetTif/SetDuration, SetPlacedFrom/SetOrigin/SetOrderSource ...);
    /// each group sets one value.
    /// </summary>
    public class OrderBuilder : global::OrderTypes.OrderTicket
    {
        private OrderTriggerState slTp;
        private CancelRequest cancelRequest;
        private OrderExtension extension;
        private ManualSpread manualSpread;
        private double initialQuantity;
        private bool quickLot;
        private short? leverage;
        private long? strategyId;
        private string tag;
        private string accountKey;
        private int source;
        private short? slTpOffset;
        private bool? notifyWhenTradable;
        private bool mamMode;
        private int quantityIndex;
        private double? commission;

        public OrderBuilder(UserSession session)
            : base(session?.Manager)
        {
        }
        public bool IsGroupOrder() => !string.IsNullOrEmpty(GroupName);

        /// <summary>The quantity the order was first given (the scalper sets it with the quantity).</summary>
        public void SetInitialQuantity(double quantity) { initialQuantity = quantity; }

        /// <summary>The cash amount of the order; 0 leaves the size to the quantity.</summary>
        public void SetAmount(double amount) { CashQuantity = amount == 0 ? (double?)null : amount; }

        /// <summary>The quantity came from a quick-lot button.</summary>
        public void SetQuickLot(bool value) { quickLot = value; }

        /// <summary>
        /// The entry's selected quantity preset (the index of its quantity buttons), kept with the order; the
        /// market depth saves it before a click-trade and restores it after, so the click leaves it as it was.
        /// </summary>
        public int GetQuantityIndex() => quantityIndex;
        public void RestoreQuantityIndex(int index) { quantityIndex = index; }

        // ---- what the order message carries beside the terms ----

        /// <summary>The user's comment on the order.</summary>
        public void SetComment(string comment) { Description = comment ?? string.Empty; }

        /// <summary>The power of attorney the order is placed under (the message's powerOfAttorney).</summary>
        public void SetPowerOfAttorney(string value) { Note = value; }

        /// <summary>The counterparty; null takes the route's default.</summary>
        public void SetCounterparty(string value) { Reference = value; }

        /// <summary>The broker that received the order; null takes the default broker.</summary>
        public void SetReceivedBy(int? brokerId) { DisplayQuantity = brokerId; }

        /// <summary>The spread of an order on a manual-execution route (the message's spreadForManual).</summary>
        public void SetSpread(ManualSpread spread)
        {
            manualSpread = spread;
            ParentOrder = ToSpreadSettings(spread);
        }

        /// <summary>The open time (ticks) of an imported position (the message's activation time).</summary>
        public void SetOpenTime(long ticks) { ClientNumber = ticks; }

        // ---- origin ----

        /// <summary>Where the order is placed from (both enums hold the same fixed numbers).</summary>
        public void SetPlacedFrom(PlacedFrom placedFrom) { Origin = (ActiveTradeManager.PlacedFrom)(int)placedFrom; }
        public PlacedFrom GetPlacedFrom() => (PlacedFrom)(int)Origin;

        // ---- kept beside the ticket ----

        public void SetLeverage(short? value) { leverage = value; }
        public short? GetLeverage() => leverage;

        public void SetStrategyId(long? value) { strategyId = value; }
        public void SetOrderTag(string value) { tag = value; }
        public void SetAccountKey(string value) { accountKey = value; }
        public void SetSource(int value) { source = value; }
        public void SetSlTpOffset(short? value) { slTpOffset = value; }
        public void SetNotifyWhenTradable(bool? value) { notifyWhenTradable = value; }
        public void SetMamMode(bool value) { mamMode = value; }

        /// <summary>The commission the order is booked with, kept with the order (the positions import books each position with none: 0).</summary>
        public void SetCommission(double value) { commission = value; }

        public void SetCancelRequest(CancelRequest request) { cancelRequest = request; }
        public CancelRequest GetCancelRequest() => cancelRequest;

        /// <summary>The second leg's settings of a two-leg (stop-limit/OCO) order; null for one leg.</summary>
        public void SetExtension(OrderExtension value) { extension = value; }
        public OrderExtension GetExtension() => extension;

        /// <summary>
        /// The stop loss and take profit as entered; the ticket sends them as its bracket (the stop
        /// leg's price or distance and its limit, the profit leg's, their kinds and triggers).
        /// </summary>
        public void SetSlTp(OrderTriggerState value)
        {
            slTp = value;
            BracketSettings = value == null || value.HasNoPrices ? null : (OrderTriggerState)value.Clone();
        }

        public OrderTriggerState GetSlTp() => slTp;

        // ---- checks the ticket runs before sending ----

        /// <summary>Told true while the order is being sent and false when done (the entry blocks its controls).</summary>
        public void SetBlockHandler(Action<bool> handler) { BusyChanged += handler; }

        /// <summary>
        /// The ticket's status texts (StatusChanged) under the scalper's names: after a submit the text names
        /// the order that was opened ("... opened successfully"), which the scalper picks up.
        /// </summary>
        public void SetOrderOpenedCallback(Action<string> handler) { StatusChanged += handler; }

        /// <summary>The order as an order request, for a caller that places it itself.</summary>
        private OrderEntry2.SltpMode? sltpMode;

        /// <summary>How the SL/TP legs are given (as the order's parameters said; none: the entry's own mode).</summary>
        public void SetSltpMode(OrderEntry2.SltpMode? mode) { sltpMode = mode; }
        public OrderEntry2.SltpMode? GetSltpMode() => sltpMode;

        public Instruments2.OrderParameters CreateOrderParameters()
        {
            var parameters = new Instruments2.OrderParameters();
            parameters.SetAccount(GetAccount());
            parameters.SetInstrument(Instrument?.InstrumentDescription);
            parameters.SetSide(Side);
            parameters.SetQuantity(Quantity);
            parameters.SetPrice(Price);
            parameters.SetStopPrice(StopPrice);
            parameters.SetOrderType(OrderType);
            parameters.SetTimeInForce(TimeInForce);
            parameters.SetExpirationDate(ExpireDate);
            parameters.SetProductType(ProductType);
            parameters.SetSlTp((OrderTriggerState)slTp?.Clone());
            parameters.SetPlacedFrom(GetPlacedFrom());
            return parameters;
        }

        // ---- prices and validities of an instrument ----

        private static global::OrderTypes.SpreadSettings ToSpreadSettings(ManualSpread spread)
        {
            if (spread == null)
                return null;
            var kind = spread.Type == ManualSpread.SpreadType.Manual ? global::OrderTypes.SpreadSettings.SpreadType.SpreadMeasure
                : spread.Type == ManualSpread.SpreadType.Plan ? global::OrderTypes.SpreadSettings.SpreadType.UserSpread
                : global::OrderTypes.SpreadSettings.SpreadType.NoSpread;
            var measure = spread.Measure == ManualSpread.SpreadMeasure.Price ? global::OrderTypes.SpreadSettings.SpreadMeasure.Price
                : spread.Measure == ManualSpread.SpreadMeasure.BasisPoints ? global::OrderTypes.SpreadSettings.SpreadMeasure.BasisPoints
                : global::OrderTypes.SpreadSettings.SpreadMeasure.Ticks;
            return new global::OrderTypes.SpreadSettings(kind, measure, spread.Value ?? 0);
        }
    }
}
