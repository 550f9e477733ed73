using System.Collections.Generic;

namespace ChartTools
{
    /// <summary>
    /// The periods (time frame codes) a drawing is shown on; an empty list shows it on all of them.
    /// </summary>
    public class TimeframeList : List<int>
    {
        public bool InRange(Charting3.TimeFrameInfo timeFrame)
        {
            return Count == 0 || timeFrame == null || Contains(timeFrame.Period);
        }
    }
}
