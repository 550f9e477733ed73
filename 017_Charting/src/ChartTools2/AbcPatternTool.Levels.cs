namespace ChartTools2
{
    /// <summary>
    /// The price range drawing reads the pattern's two levels (percent of the first leg) and what
    /// its labels show under these names.
    /// </summary>
    public partial class AbcPatternTool
    {
        /// <summary>Wave B, in percent of the first leg (61.8 by default).</summary>
        public double FirstLevel => waveB;

        /// <summary>Wave C, in percent of the first leg (161.8 by default).</summary>
        public double SecondLevel => waveC;

        /// <summary>What the price labels show (None: no labels).</summary>
        public DataFormat PriceMode => dataFormat;
    }
}
