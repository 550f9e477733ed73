using System;

namespace AccountLookup
{
    /// <summary>
    /// A group of the symbol lookup's tree under an instrument type (e.g. the underlying of options or
    /// futures), by its header text. Groups holding more instruments whose name is exactly the typed
    /// filter come first; otherwise they are listed in the order of their header texts.
    /// </summary>
    public class InstrumentGroupKey : IComparable<InstrumentGroupKey>
    {
        public string HeaderText { get; private set; }

        /// <summary>How many of the group's instruments are named exactly as the filter typed.</summary>
        public int ExactlyFoundItemsCount { get; set; }

        public InstrumentGroupKey(string headerText)
        {
            HeaderText = headerText ?? string.Empty;
        }

        public int CompareTo(InstrumentGroupKey other)
        {
            if (other == null) return 1;
            if (ExactlyFoundItemsCount != other.ExactlyFoundItemsCount)
                return other.ExactlyFoundItemsCount.CompareTo(ExactlyFoundItemsCount);
            return string.Compare(HeaderText, other.HeaderText, StringComparison.CurrentCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is InstrumentGroupKey key && string.Equals(HeaderText, key.HeaderText, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return HeaderText.GetHashCode();
        }

        public override string ToString()
        {
            return HeaderText;
        }
    }
}
