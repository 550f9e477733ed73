using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Performance
{
    /// <summary>A position of a strategy run has been closed (the closed position's record).</summary>
    public delegate void ClosedPositionEventHandler(IPerformItems sender, ClosedPosition closedPosition);
}
