namespace OrderEntry
{
    // The order request; the bare name is also 018's namespace OrderParameters.
    using OrderParameters = Instruments2.OrderParameters;

    /// <summary>
    /// An order entry shown as a form for one saved order: the order's parameters are put into it (ApplyParams)
    /// and read back from it as entered (OrderParams; null while the entry does not make a valid order).
    /// </summary>
    public interface IBasketOrderForm
    {
        void ApplyParams(OrderParameters param);

        OrderParameters OrderParams { get; }
    }
}
