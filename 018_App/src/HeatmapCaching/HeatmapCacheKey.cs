namespace HeatmapCaching
{
    /// <summary>
    /// Represents class that contains information about requested heatmap cache data
    /// </summary>
    internal class HeatmapCacheKey
    {
        /// <summary>
        /// Set only by the constructor, so the pair stays fixed once built.
        /// </summary>
        private long algorithmId;
        private long instrumentListId;
        public long AlgorithmId { get => algorithmId; private set => algorithmId = value; }
        public long InstrumentListId { get => instrumentListId; private set => instrumentListId = value; }

        /// <summary>
        /// Equals is not overridden, so two keys with the same ids are still different objects when
        /// compared.
        /// </summary>
        public HeatmapCacheKey(long algorithmId, long instrumentListId)
        {
            AlgorithmId = algorithmId;
            InstrumentListId = instrumentListId;
        }
    }
}
