using System.Collections;
using System.Collections.Generic;
using OrderTypes;

namespace App.Messages
{
    /// <summary>
    /// Order state as reported back; nullable flags mean the state is not known.
    /// </summary>
    public partial class OrderDetailsMessage : OrderMessageBase
    {
        public bool? IsActive = null;

        public long? BatchId;

        public SpreadSettings Spread;

        public ArrayList Warnings;

        public string Summary;

        public ArrayList Errors;

        /// <summary>
        /// Child orders of the same detail type; null unless filled by the caller.
        /// </summary>
        public List<OrderDetailsMessage> SubOrders;
        public bool? IsAcknowledged;
        public double? ExecutedQuantity;
        public bool IsStaged;
        public double? AveragePrice;
        public double? FilledQuantity;
        public bool? IsRejected;
        /// <summary>
        /// Whether a close request closes by netting (false for the close of one position).
        /// </summary>
        public bool? IsNetting;
    }
}
