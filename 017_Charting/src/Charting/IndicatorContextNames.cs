using Indicators;

namespace Charting
{
    /// <summary>
    /// Where an indicator is calculated (Indicators.ScriptContextKind) under the chart's names:
    /// the default context (0, every new indicator's) attaches it to the chart's bars on a worker;
    /// MainChart attaches it at once on the chart's thread; Detached (an indicator fed by someone
    /// else, e.g. the back-tester) is never attached to the chart's bars. The two named contexts
    /// take the other two values in the order the chart tests them.
    /// </summary>
    public static class IndicatorContextNames
    {
        extension(ScriptContextKind)
        {
            public static ScriptContextKind MainChart => ScriptContextKind.Context1;
            public static ScriptContextKind Detached => ScriptContextKind.Context2;
        }
    }
}
