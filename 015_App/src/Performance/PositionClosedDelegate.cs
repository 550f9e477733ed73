using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace Performance
{
    /// <summary>A position of a strategy run has been closed (the server's position message).</summary>
    public delegate void PositionClosedDelegate(IPerformItems sender, PositionMessage message);
}
