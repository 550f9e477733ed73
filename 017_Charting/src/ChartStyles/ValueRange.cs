using System;

namespace ChartStyles
{
    /// <summary>
    /// A closed range of values; Empty() is the range with Min above Max, which holds nothing.
    /// </summary>
    public struct ValueRange<T> where T : IComparable<T>
    {
        public T Min;
        public T Max;

        public ValueRange(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public static ValueRange<T> Empty()
        {
            ValueRange<T> range = new ValueRange<T>();
            range.IsSet = false;
            return range;
        }

        private bool? isSet;

        private bool IsSet
        {
            get { return isSet ?? true; }
            set { isSet = value; }
        }

        public bool IsEmpty
        {
            get { return !IsSet || Min.CompareTo(Max) > 0; }
        }

        public bool Contains(T value)
        {
            return !IsEmpty && Min.CompareTo(value) <= 0 && value.CompareTo(Max) <= 0;
        }

        public static bool AreDifferent(ValueRange<T> a, ValueRange<T> b)
        {
            if (a.IsEmpty || b.IsEmpty)
                return a.IsEmpty != b.IsEmpty;
            return a.Min.CompareTo(b.Min) != 0 || a.Max.CompareTo(b.Max) != 0;
        }
    }
}
