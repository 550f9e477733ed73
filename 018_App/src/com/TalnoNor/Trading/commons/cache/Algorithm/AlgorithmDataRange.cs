namespace com.TalnoNor.Trading.commons.cache.Algorithm
{
    /// <summary>
    /// The period an algorithm's results cover: a count of days, weeks or months (3 days, 1 week).
    /// Two ranges are equal when both parts are.
    /// </summary>
    public struct AlgorithmDataRange
    {
        public AlgorithmDataRange(AlgorithmRangeType type, int value)
        {
            Type = type;
            Value = value;
        }

        public AlgorithmRangeType Type { get; }

        public int Value { get; }

        public override bool Equals(object obj)
        {
            return obj is AlgorithmDataRange other && other.Type == Type && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return ((int)Type * 397) ^ Value;
        }

        public static bool operator ==(AlgorithmDataRange a, AlgorithmDataRange b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(AlgorithmDataRange a, AlgorithmDataRange b)
        {
            return !a.Equals(b);
        }
    }
}
