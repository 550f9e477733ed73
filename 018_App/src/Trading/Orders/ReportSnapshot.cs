/*
 * Copies an order id and symbol from an OrderReport, overwriting both on every CopyFrom call.
 */
using hr;

namespace Trading.Orders
{
    public class ReportSnapshot
    {
        public long OrderId;

        public string Symbol;

        public void CopyFrom(OrderReport message)
        {
            OrderId = message.aevt;
            Symbol = message.aevv;
        }
    }
}
