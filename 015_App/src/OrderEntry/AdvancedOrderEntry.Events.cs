using System;
using System.Drawing;
using System.Threading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    /// <summary>
    /// The entry's events as the submit and layout pieces raise them: the submit piece tells the
    /// order type before submitting (BeforeSubmitOrder), hands a built order to a listener that
    /// places it itself (PlaceOrderRequested) and reports a placed order (SubmitOrderSucceeded); the
    /// layout piece reports the entry's new size (ControlSizeChanged).
    /// </summary>
    public partial class AdvancedOrderEntry
    {
        private Action<int> OnBeforeSubmitOrder => BeforeSubmitOrder;
        private Action<OrderParameters> OnPlaceOrder => PlaceOrderRequested;
        private ThreadStart OnSubmitOrderSuccess => SubmitOrderSucceeded;
        private Action<Size> HeightChanged => ControlSizeChanged;
        // The account piece tells listeners of the newly chosen account (the first of the list).
        private Action<Account> AccountChanged => AccountSelected;
        // The order-type piece tells listeners the chosen order type changed.
        private Action OnOrderTypeChanged => OrderTypeChanged;
        // Listeners of the order parameters are told of a change (RaiseUpdateOrderParams).
        private Action OnUpdateOrderParams => UpdateOrderParams;
        private Charting.UserSession commandCache
        {
            get { return app; }
            set { app = value; }
        }
    }
}
