using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Screens
{
    /// <summary>
    /// The time-frame panel's name for its labels' auto-size switches.
    /// </summary>
    internal static class TimeFramePropertiesPanelFrameNames
    {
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
