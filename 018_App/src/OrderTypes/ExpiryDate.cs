using System;

namespace OrderTypes
{
    /// <summary>
    /// One expiry of an option or futures series: the contract date and the group the series
    /// belongs to. Expiries sort by date and are equal when date and group match.
    /// </summary>
    [Serializable]
    public class ExpiryDate : IComparable<ExpiryDate>, IComparable
    {
        public ExpiryDate(DateTime date, string seriesGroupName = "")
        {
            Date = date;
            SeriesGroupName = seriesGroupName ?? string.Empty;
        }

        public DateTime Date { get; }

        public string SeriesGroupName { get; }

        public int CompareTo(ExpiryDate other)
        {
            if (other == null)
                return 1;
            int result = Date.CompareTo(other.Date);
            return result != 0 ? result : string.CompareOrdinal(SeriesGroupName, other.SeriesGroupName);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as ExpiryDate);
        }

        public override bool Equals(object obj)
        {
            ExpiryDate other = obj as ExpiryDate;
            return other != null && other.Date == Date && other.SeriesGroupName == SeriesGroupName;
        }

        public override int GetHashCode()
        {
            return Date.GetHashCode() ^ SeriesGroupName.GetHashCode();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(SeriesGroupName) ? Date.ToShortDateString() : Date.ToShortDateString() + " " + SeriesGroupName;
        }
    }
}
