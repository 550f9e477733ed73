using com.TalnoNor.Trading.util;

namespace Screens
{
    /// <summary>
    /// The withdrawal window's names: the client information of the session's (or a data cache's) connection, the
    /// account selected in the terminal (the session's selected account's id; null when none),
    /// the request's account (the request message's AccountId) and its sending through the data cache's connection.
    /// </summary>
    internal static class WithdrawalNames
    {
        extension(Charting.UserSession session)
        {
            public ClientInformation ClientInformation
            {
                get { return new ClientInformation(session.DCache); }
            }
        }

        extension(Charting.AppContext context)
        {
            public ClientInformation ClientInformation
            {
                get { return new ClientInformation(global::Charting.UserSession.Current?.DCache); }
            }
        }

        extension(TradeHistory.DataCache2 cache)
        {
            public ClientInformation ClientInformation
            {
                get { return new ClientInformation(cache); }
            }

            /// <summary>Sends the withdrawal through the connection; the stream answers before this returns.</summary>
            public void SendReserveWithdrattRequest(Connection.IBrokerResponseCase request)
            {
                Connections.TerminalMessage message = request as Connections.TerminalMessage;
                if (message == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(message.RequestId))
                {
                    message.RequestId = System.Guid.NewGuid().ToString();
                }
                cache.SendToVendor(message);
            }
        }

        extension(Utils)
        {
            public static string selectedAccountId
            {
                get { return TradeHistory.TradeApplication.Instance?.TradeManager?.DCache?.AccountCache?.GetCurrentAccount()?.AccountId; }
            }
        }

        extension(Connection.IBrokerResponseCase request)
        {
            public string AccountID
            {
                get { return (request as Connections.TerminalMessage)?.AccountId; }
                set
                {
                    Connections.TerminalMessage message = request as Connections.TerminalMessage;
                    if (message != null)
                    {
                        message.AccountId = value;
                    }
                }
            }
        }
    }
}
