using Connections;
using HistoryData;
using Trading.History;

namespace App.Messaging
{
    /// <summary>
    /// The history loader's names of the reload id request (Connections.TradeMessage2): its history
    /// params, its id and its answer.
    /// </summary>
    internal static class ReloadHistoryRequests
    {
        public static HistoryParams GetHistoryParams(this TradeMessage2 message)
        {
            return new HistoryParams(message.Side);
        }

        public static void SetGetHistoryIDMsg(this TradeMessage2 message, ReloadHistoryId answer)
        {
            message.Fill = answer;
        }
    }
}
