namespace ChartStyles
{
    /// <summary>
    /// How far back a chart loads its history: Count units of Unit minutes (1: minutes, 1440:
    /// days, 43200: months, 525960: years). Two with the same unit and count are the same depth.
    /// </summary>
    public class ChartScale
    {
        public ChartScale(int count, int unit)
        {
            Count = count;
            Unit = unit;
        }

        public int Count { get; }
        public int Unit { get; }

        public override bool Equals(object obj)
        {
            return obj is ChartScale other && other.Count == Count && other.Unit == Unit;
        }

        public override int GetHashCode()
        {
            return Count * 31 + Unit;
        }

        public static bool operator ==(ChartScale a, ChartScale b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        }

        public static bool operator !=(ChartScale a, ChartScale b)
        {
            return !(a == b);
        }
    }
}
