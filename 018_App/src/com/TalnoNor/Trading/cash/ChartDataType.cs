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
        // The time-frame editor's plain time bars (its fall-back when the last favourite is removed): the default chart
        // mode under another name (ToString still gives "Default", so the stored text stays).
        Intraday = Default
    }
}
