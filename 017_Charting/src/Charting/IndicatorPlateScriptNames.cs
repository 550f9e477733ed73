using System.Collections;
using Indicators;

namespace Charting
{
    /// <summary>
    /// What the indicator plate reads of the script indicator beyond its own members. Their meanings
    /// are given by the plate's other rendering (IndicatorPlot2); the script indicator of this program
    /// holds them as follows:
    /// - IsCompleted: the script is completed (its last phase): the plate draws and scales nothing;
    /// - ShowPlates: a line's last-value plate on the price scale shows with the line
    ///   (the script API has no flag of its own for it, so it follows ShowLines);
    /// - MergeLineParts (LineOptions, DrawCurve's mergeLineParts): no line is joined across empty
    ///   values (the script API sets no such flag);
    /// - NeedsRecalculation: after its settings were edited the indicator is
    ///   computed anew (the plate's NeedRecalc; the script keeps no finer flag);
    /// - GetDefaultProperties: the settings of a fresh indicator of the same script;
    /// - RefreshProperties (IndicatorSettings.Refresh, before the settings screen reads them): the script
    ///   indicator builds its Properties on every read, so nothing held needs refreshing.
    /// </summary>
    public static class IndicatorPlateScriptNames
    {
        extension(ScriptIndicator s)
        {
            public bool IsCompleted() { return s.Phase == ScriptPhase.Completed; }

            public bool[] MergeLineParts => new bool[System.Math.Max(s.LinesCount, s.ShowLines.Length)];

            public bool NeedsRecalculation() { return true; }

            public ArrayList GetDefaultProperties()
            {
                ScriptIndicator fresh = s.Script != null ? ScriptIndicator.FromScript(s.Script) : null;
                return fresh != null ? fresh.Properties : s.Properties;
            }

            public void RefreshProperties() { }
        }
    }
}
