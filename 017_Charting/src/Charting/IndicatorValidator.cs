using System.Runtime.CompilerServices;
using Indicators;
using LorbeVik.Cache.Instruments;

namespace Charting
{
    /// <summary>
    /// Whether the chart takes an indicator: a script indicator that has run to its end (the
    /// completed phase) does not run again, so it is not added; any other is.
    /// </summary>
    public static class IndicatorValidator
    {
        public static bool CanAdd(ScriptIndicator indicator)
        {
            return indicator != null && indicator.Phase != ScriptPhase.Completed;
        }
    }
}
