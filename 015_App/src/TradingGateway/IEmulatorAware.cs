using App.IxmevoHistory;

namespace TradingGateway
{
    /// <summary>
    /// A vendor that can hand the back-tester its simulated trade server.
    /// </summary>
    public interface IEmulatorAware
    {
        EmulatorHandle GetTradeServerEmulator();
    }
}
