/*
 * A Message with code 39 that carries an order's symbol, account and id, plus an optional error
 * code and partial flag.
 */
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class OrderRequestMessage : Message
    {
        public string Symbol;
        public string Account;
        public string OrderId;
        public ConnectionErrorCode? ErrorCode;
        public bool? IsPartial;

        public OrderRequestMessage()
        {
            Code = 39;
        }
    }
}
