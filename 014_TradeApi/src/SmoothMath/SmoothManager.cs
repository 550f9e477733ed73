using TradeApi.History;

namespace SmoothMath
{
    /// <summary>
    /// Creates the smoothers that indicators feed with one price a bar.
    /// </summary>
    public static class SmoothManager
    {
        /// <summary>
        /// A smoother of the given method over length bars. The series tells it when a new bar
        /// begins. phase tunes the methods that have a second parameter: JJMA (-100..100, the
        /// overshoot), T3 (volume factor in hundredths) and VIDYA (period of its CMO); the others
        /// ignore it.
        /// </summary>
        public static ISmooth CreateIndicator(HistoricalData data, SmoothMode mode, int length, int phase)
        {
            return new Smoother(data, mode, length, phase);
        }
    }
}
