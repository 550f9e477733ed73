using Runtime.Script;

namespace TradeApi.Trading
{
    /// <summary>
    /// The program's side of OrdersViewer: the script whose data cache it reads, and whether it listens to that
    /// cache's order book.
    /// </summary>
    public sealed partial class OrdersViewer
    {
        private CSharpScript _script;
        private bool _suscribed;
    }
}
