namespace TradeApi.Trading
{
    /// <summary>
    /// The program's side of PositionsViewer: the handlers it hangs on its data cache's order book.
    /// </summary>
    public sealed partial class PositionsViewer
    {
        private TradeHistory.PositionEventHandler OnAddFunc;
        private TradeHistory.OrderUpdateHandler OnRemoveFunc;
    }
}
