using System.Collections;

namespace App.Binding
{
    /// <summary>
    /// The settings form's names of field type 14, what a drawing's points stick to (0 open, 1 close, 2 high, 3 low,
    /// 4 free hand): the chart's anchor mode names (ChartToolLabels.AnchorModes, keyed "0".."4" in the user's
    /// language), which the form shows and turns back into the mode's number.
    /// </summary>
    internal static class LookupTable
    {
        public static Hashtable Entries
        {
            get { return global::Charting.ChartToolLabels.AnchorModes; }
        }
    }
}
