using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Screens
{
    /// <summary>
    /// The names the time-frame panel reads a time frame by (its data type and the study it builds)
    /// and its labels' auto-size switches. Kept to the panel's namespace: the chart's own GetKind /
    /// GetDataType names on time frames mean other things.
    /// </summary>
    internal static class TimeFramePropertiesPanelFrameNames
    {
        /// <summary>The study the time frame builds: clusters, a market profile, or none (GetCompareType).</summary>
        internal static Parties.SeriesKind GetKind(this Parties.TimeFrame timeFrame)
        {
            return timeFrame.GetCompareType();
        }

        extension(AdvancedLabel label)
        {
            /// <summary>The label's auto-size steps (see LabelAutoSizeSteps).</summary>
            internal LabelAutoSizeSteps CorrectAutoSizeInfo => new LabelAutoSizeSteps();
        }

        /// <summary>
        /// The switches of two wrap-up steps of a label's auto size (a parametrized size override and
        /// the colon control). The program's label measures its text in one step (UseCorrectAutoSize)
        /// and has neither step, so suppressing them leaves its size as it is.
        /// </summary>
        internal sealed class LabelAutoSizeSteps
        {
            public bool SuppressParametrizedOverrideWrapupStep { get; set; }

            public bool SuppressColonControlForAutosizingWrapupStep { get; set; }
        }
    }
}
