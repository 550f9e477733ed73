using System.Collections;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.MutualClosing
{
    /// <summary>
    /// What the mutual closing form asks of the session around its close request (App.Messages.OrderDetailsMessage,
    /// which the data cache's SendClosePosition sends): the final status it shows, the order comment and the
    /// connection's trading side.
    /// </summary>
    internal static class ClosePositionNames
    {
        extension(PlacedFrom)
        {
        }

        extension(Utils)
        {
            /// <summary>
            /// Shows the close's final status: the failure text, as an error; a request that went through shows
            /// nothing (its positions leave the panel).
            /// </summary>
            public static void ShowMessageStatus(string failureText)
            {
                if (!string.IsNullOrEmpty(failureText))
                {
                    Utils.ShowError(failureText);
                }
            }

            /// <summary>
            /// The comment the terminal gives an order of the account on the instrument: none is configured in this
            /// program, so the request goes without one.
            /// </summary>
            public static string GetOrderComment(Account account, global::Trading.Orders.IInstrument instrument)
            {
                return string.Empty;
            }
        }

        extension(global::Connections.OrderResult result)
        {
            /// <summary>The request's final status as the form shows it: null when it went through, else the reason.</summary>
            public string finalMessageStatus
            {
                get { return result.Success ? null : (result.Message ?? string.Empty); }
            }
        }

        extension(global::TradeHistory.DataCache2 connection)
        {
            /// <summary>The connection's trading side, which sends the close requests: the data cache itself (SendClosePosition).</summary>
            public global::TradeHistory.DataCache2 GetTradingProcessor()
            {
                return connection;
            }
        }
    }
}
