using Indicators;

namespace Charting
{
    /// <summary>
    /// The chart reads a script indicator's file and its value digits under other names.
    /// </summary>
    public static class ScriptIndicatorNames
    {
        extension(ScriptIndicator s)
        {
            /// <summary>The digits of the indicator's values (-1: the instrument's).</summary>
            public int Precision => s.IndicatorsDigits;
        }
    }
}
