using System.Collections;
using Indicators;

namespace Charting
{
    /// <summary>
    /// The indicator plate reads the script indicator through hashed names. Their meanings are
    /// given by the plate's other rendering (IndicatorPlot2); the script indicator of this program
    /// holds them as follows:
    /// - __n643d... : the script is completed (its last phase): the plate draws and scales nothing;
    /// - __ncded... (ShowPlates): a line's last-value plate on the price scale shows with the line
    ///   (the script API has no flag of its own for it, so it follows ShowLines);
    /// - __nddd6... (LineOptions, DrawCurve's mergeLineParts): no line is joined across empty
    ///   values (the script API sets no such flag);
    /// - __n7c7b... (NeedsRecalculation): after its settings were edited the indicator is
    ///   computed anew (the plate's NeedRecalc; the script keeps no finer flag);
    /// - __nf663... (GetDefaultProperties): the settings of a fresh indicator of the same script;
    /// - __nce22... (IndicatorSettings.Refresh, before the settings screen reads them): the script
    ///   indicator builds its Properties on every read, so nothing held needs refreshing.
    /// </summary>
    public static class IndicatorPlateScriptNames
    {
        extension(ScriptIndicator s)
        {
            public bool __n643d4d084c56970ff9ad132d() { return s.Phase == ScriptPhase.Completed; }

            public bool[] __nddd68959fe99edca475e453f => new bool[System.Math.Max(s.LinesCount, s.ShowLines.Length)];

            public bool __n7c7b3a345d87cb633208e6ee() { return true; }

            public ArrayList __nf663719903131b4e61704b9e()
            {
                ScriptIndicator fresh = s.Script != null ? ScriptIndicator.FromScript(s.Script) : null;
                return fresh != null ? fresh.Properties : s.Properties;
            }

            public void __nce22325f07dda3f2320c1b4c() { }
        }
    }
}
