namespace com.TalnoNor.Trading.cash
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ChartDataType
    {
        /// <summary>
        /// Numbered by order; reordering changes stored values.
        /// </summary>
        Default, Renco, HeikinAshi, Kagi, ThreeLinesBreak, TicTac, VolumeRange
    }
}
