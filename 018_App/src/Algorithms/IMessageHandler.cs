using App.Alerts;

namespace Algorithms
{
    /// <summary>
    /// A subscriber of a market algorithm (scanner, heatmap group ...): the algorithm cache hands
    /// it each result message of the algorithms it subscribed to, and the last one at once.
    /// </summary>
    public interface IMessageHandler
    {
        void ProcessMessage(AlgorithmBaseMessage message);
    }
}
