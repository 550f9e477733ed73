using System;

namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    /// <summary>
    /// The entry as the form of one saved order (AccountPerformance.SavedOrderController): the order's parameters are
    /// put into it (ApplyParams) and the order it builds when its place button is pressed is handed to the listeners
    /// (ParamsApplied = PlaceOrderRequested) and kept (OrderParams); the instrument preselected for a new order
    /// (SelectInstrument), read-only for a shown order (ReadOnly = IsOrderEntryReadOnly), and two switches of its
    /// dialog (DialogMode: the entry is shown in a dialog; asmu: the dialog may be resized; both held).
    /// </summary>
    public partial class AdvancedOrderEntry : IBasketOrderForm
    {
        public bool DialogMode { get; set; }

        public bool asmu { get; set; }
    }
}
