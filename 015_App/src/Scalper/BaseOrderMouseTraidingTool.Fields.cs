using System.Collections.Generic;

namespace Scalper
{
    /// <summary>
    /// The tools a trading tool carries with it: its twin in the linked (paired) column, which takes the same
    /// state (the pieces also call the list childTools), and the order cells drawn with it (its SL/TP cells),
    /// which move when it is dragged.
    /// </summary>
    internal abstract partial class BaseTradingTool
    {
        internal List<BaseTradingTool> linkedTools;
        internal List<BaseTradingTool> renderedOrders;
    }
}
