namespace TradeApi.Trading
{
    /// <summary>
    /// The program's side of Order: the program's own order it describes.
    /// </summary>
    public sealed partial class Order
    {
        private readonly OrderTypes.ProtectiveOrder order;
    }
}
