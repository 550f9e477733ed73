namespace HeatmapCaching
{
    /// <summary>
    /// Key of one instrument's heatmap data: its tradable id and whether the data is delayed
    /// (extended session) or real time. Two keys with the same parts are equal.
    /// </summary>
    public class TradableKey
    {
        public readonly string TradableId;

        public readonly bool IsDelayed;

        public TradableKey(string tradableId, bool isDelayed)
        {
            TradableId = tradableId;
            IsDelayed = isDelayed;
        }

        public override bool Equals(object obj)
        {
            TradableKey key = obj as TradableKey;
            return key != null && key.TradableId == TradableId && key.IsDelayed == IsDelayed;
        }

        public override int GetHashCode()
        {
            return ((TradableId ?? string.Empty).GetHashCode() * 397) ^ IsDelayed.GetHashCode();
        }
    }
}
