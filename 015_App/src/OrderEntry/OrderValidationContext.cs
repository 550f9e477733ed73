using System.Collections;
using com.TalnoNor.Trading.cache;
using OrderTypes;

namespace OrderEntry
{
    /// <summary>
    /// What an order entry tells an order type when it asks whether the type may run, builds its
    /// parameters or prices it: the order type's own context (018's OrderDetails, which the order
    /// types read) under the entries' names, plus the entry's panel state. The order types read
    /// the instrument as Request, the account as TradingAccount, the side (10000 buy, 10001 sell)
    /// as Quantity, the parameter list as Legs, the session-time check as IsVisible and a group
    /// modification as IsEnabled; the entries set them as Instrument/Symbol, Account, Side/Operation,
    /// AdvancedParams/Properties, CheckSession/CheckSessionTiming and IsByGroup.
    /// </summary>
    public class OrderValidationContext : OrderDetails
    {
        private decimal quantity;
        private double? lot;
        private bool canShowLimits;
        private bool canShowSltp;
        private bool canShowMob;
        private bool canShowSo;
        private bool canShowEoto;
        private bool isStandardSymbol;
        private bool protectedOrdersMode;
        private bool quantityLocked;
        private bool advancedQuantityVisible;
        private bool advancedPriceVisible;
        private bool priceLocked;
        private bool careModeEnabled;
        private OrderEntryPanelKind panelKind;
        public new IInstrument Symbol { get { return Request; } set { Request = value; } }

        public int Operation { get { return base.Quantity; } set { base.Quantity = value; } }

        /// <summary>The order type the parameters belong to.</summary>
        public int OrderTypeId { get; set; }

        /// <summary>
        /// The order may carry the "received by" (expert advisor / dealer) parameter: the user is a dealer administrator
        /// (the same switch the order entry's ReceivedBy row follows).
        /// </summary>
        public bool AllowExpertAdvisorFunctionality() => global::Trading.Orders.ReceivedByOptions.IsDealerAdmin();

        /// <summary>The route the order goes to (none: the order type's default).</summary>
        public string Destination { get; set; }

        /// <summary>The quantity (or, for the entry's price fields, the value) entered.</summary>
        public new decimal Quantity { get { return quantity; } set { quantity = value; } }

        public double? Lot => lot;
        public OrderEntryPanelKind PanelKind => panelKind;

        // The entry's panel state, as the entries hand it over.
        public void SetLot(double? value) { lot = value; }
        public void SetCanShowLimits(bool value) { canShowLimits = value; }
        public void SetCanShowSLTP(bool value) { canShowSltp = value; }
        public void SetCanShowMOB(bool value) { canShowMob = value; }
        public void SetCanShowSO(bool value) { canShowSo = value; }
        public void SetCanShowEOTO(bool value) { canShowEoto = value; }
        public void SetIsStandardSymbol(bool value) { isStandardSymbol = value; }
        public void SetProtectedOrdersMode(bool value) { protectedOrdersMode = value; }
        public void SetQuantityLocked(bool value) { quantityLocked = value; }
        public void SetAdvancedQuantityVisible(bool value) { advancedQuantityVisible = value; }
        public void SetAdvancedPriceVisible(bool value) { advancedPriceVisible = value; }
        public void SetPriceLocked(bool value) { priceLocked = value; }
        public void SetCareModeEnabled(bool value) { careModeEnabled = value; }
        public void SetPanelType(OrderEntryPanelKind value) { panelKind = value; }

        /// <summary>
        /// The order type's parameters hold the received-by choice (panel.newOrderEntry.ReceivedBy),
        /// which the entries then read and send with the order or its modification.
        /// </summary>
        public bool IsReceivedByAvailable() => PropertyItem.Find(Legs, "panel.newOrderEntry.ReceivedBy") != null;
    }
}
