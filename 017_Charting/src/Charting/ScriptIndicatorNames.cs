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
            /// <summary>The script's file, which the chart saves with its indicators.</summary>
            public string GetPath() { return s.FilePath; }

            /// <summary>The digits of the indicator's values (-1: the instrument's).</summary>
            public int Precision => s.IndicatorsDigits;
        }
    }
}
