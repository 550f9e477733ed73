using System.Collections;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace App.MutualClosing
{
    /// <summary>
    /// The mutual close request is the session's close request (App.Messages.OrderDetailsMessage, which the data
    /// cache's SendClosePosition sends); these are its fields under the names the mutual closing form fills them,
    /// in the places a position's own close request (Position2.CreateOrderRequest) and the connection's close
    /// (OrderExecutor.ClosePositionOnVendor, CancelOrdersForStrategy) keep them: the message type in Quantity, the
    /// amount in Price, the close price in StopPrice, the positions closed together in Errors (a mutual close is
    /// the request with that list), the operation in Side, the power of attorney in Remarks, the receiving broker
    /// in Sequence, the result callback in Venue.
    /// </summary>
    internal static class ClosePositionNames
    {
        extension(global::App.Messages.OrderDetailsMessage request)
        {
            public void SetMessageType(int messageType)
            {
                request.Quantity = messageType;
            }

            public void SetInstrument(global::Trading.Orders.IInstrument instrument)
            {
                request.Contract = instrument;
            }

            public void SetInstrumentCode(InstrumentDescription description)
            {
                request.Instrument = description;
            }

            public void SetQuantity(double amount)
            {
                request.Price = amount;
            }

            public void SetPrice(double price)
            {
                request.StopPrice = price;
            }

            public void SetPlacedFrom(PlacedFrom placedFrom)
            {
                request.Origin = (global::Charting.ActiveTradeManager.PlacedFrom)(int)placedFrom;
            }

            public global::Charting.ActiveTradeManager.OrderRequestKind? Operation
            {
                get { return request.Side; }
                set { request.Side = value; }
            }

            public void SetPowerOfAttorney(string powerOfAttorney)
            {
                request.Remarks = powerOfAttorney;
            }

            public void SetReceivedBy(int? receivedBy)
            {
                request.Sequence = receivedBy;
            }

            public void SetComment(string comment)
            {
                request.Comment = comment;
            }

            public ArrayList PositionIds
            {
                get { return request.Errors; }
                set { request.Errors = value; }
            }

            public global::Connections.ResultCallback Callback
            {
                get { return request.Venue; }
                set { request.Venue = value; }
            }
        }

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
