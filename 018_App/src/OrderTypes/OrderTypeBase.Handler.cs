namespace OrderTypes
{
  public abstract partial class OrderTypeBase
  {
    /// <summary>
    /// The handler that places orders of this type from the order entry: the order type itself (every type
    /// the connection's registry holds builds and checks its own orders).
    /// </summary>
    public OrderTypeBase GetHandler() => this;

    /// <summary>The type's price is a stop price only (stop, stop loss, trailing stop, trailing stop loss).</summary>
    public bool? IsStopOnly() => OrderTypeId == 10073 || OrderTypeId == 10072 || OrderTypeId == 10034 || OrderTypeId == 10075;
  }
}
