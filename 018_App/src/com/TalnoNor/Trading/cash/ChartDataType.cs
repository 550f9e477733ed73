namespace com.TalnoNor.Trading.cash
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ChartDataType
    {
        /// <summary>
        /// Numbered by order; reordering changes stored values.
        /// </summary>
        Default, Renco, HeikinAshi, Kagi, ThreeLinesBreak, TicTac, VolumeRange,
        // The time frame selector's dynamic bars (appended: the stored numbers stay); drawn as the default chart mode.
        Dynamic,
        // The plain bar chart the history loader asks bars for (appended like Dynamic).
        BarChart
    }
}
