using System;

namespace ChartElements
{
    /// <summary>
    /// The time range an analysis element selected (UTC). Valid once both ends are set and the start lies before the end.
    /// </summary>
    public class AnalysisRange
    {
        public DateTime Start { get; set; } = DateTime.MinValue;

        public DateTime End { get; set; } = DateTime.MinValue;

        public bool IsValid => Start != DateTime.MinValue && End != DateTime.MinValue && Start < End;

        public void Clear()
        {
            Start = DateTime.MinValue;
            End = DateTime.MinValue;
        }
    }
}
