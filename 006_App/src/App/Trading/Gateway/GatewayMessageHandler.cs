using com.TalnoNor.Trading.message;

namespace App.Trading.Gateway
{
    /// <summary>
    /// A message a per-server processor passed on to its listeners, with the processor it came from.
    /// </summary>
    internal delegate void GatewayMessageHandler(IVendorObject sender, Message message);
}
