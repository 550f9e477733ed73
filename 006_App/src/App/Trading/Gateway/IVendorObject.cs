namespace App.Trading.Gateway
{
    /// <summary>
    /// A whole vendor back end: trading, quote subscription and history in one object, as the
    /// facade, the cluster processor and the per-server processor each are. The facade keeps its
    /// back end under this type and uses it as any of the three.
    /// </summary>
    public interface IVendorObject : global::Connections.TradeSession, global::Connections.IQuoteSession, global::Connections.VendorConnection2
    {
    }
}
