namespace GradationScale
{
    /// <summary>
    /// Which server calculation a heatmap's figures come from: the heatmap algorithm and the instrument list it runs
    /// on (the key the heatmap's data cache keeps the figures under).
    /// </summary>
    internal class HeatmapCacheInfo
    {
        internal HeatmapCacheInfo(long algorithmId, long instrumentListId)
        {
            AlgorithmId = algorithmId;
            InstrumentListId = instrumentListId;
        }

        public long AlgorithmId { get; private set; }

        public long InstrumentListId { get; private set; }

        /// <summary>The data cache's key of these figures.</summary>
        internal HeatmapCaching.HeatmapCacheKey ToCacheKey()
        {
            return new HeatmapCaching.HeatmapCacheKey(AlgorithmId, InstrumentListId);
        }
    }
}
