using HistoryRequests2;

namespace AccountPerformance
{
    /// <summary>A saved order's advanced parameters: its order type's parameters and its SL/TP settings (Brackets).</summary>
    public class SavedOrderParameters : OrderEntry.OrderValidationContext
    {
        public SavedOrderParameters(OrderTriggerState brackets)
        {
            Brackets = brackets;
        }

        public OrderTriggerState Brackets { get; }
    }
}
