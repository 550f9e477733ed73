using Charting;
using com.TalnoNor.Trading.commons.cache.Algorithm;
using System.Collections.Generic;

namespace Algorithms
{
    /// <summary>
    /// Describes one algorithm. Id is set only by the constructor, while the other fields are
    /// replaced when an update arrives.
    /// </summary>
    public class AlgorithmInfo
    {
        public readonly long Id = -1L;

        public AlgorithmType Type = AlgorithmType.Unknown;

        public string Name;

        public AlgorithmStatus Status;

        public List<AlgorithmDataRange> DataRanges = new List<AlgorithmDataRange>();

        public List<int> RouteIds = new List<int>();

        /// <summary>The instrument group ids the algorithm runs on (the algorithm message's instrument group ids).</summary>
        public List<int> ExcludedIds = new List<int>();

        /// <summary>The algorithm's id under the names the subscribers pass to AlgorithmCache.Subscribe/Unsubscribe.</summary>
        public long GetId() => Id;

        // The gainers/losers panel's names.

        public string GetAlgorithmName() => Name;

        public AlgorithmType GetAlgorithmType() => Type;

        public List<AlgorithmDataRange> GetDataRanges() => DataRanges;

        public List<int> Routes() => RouteIds;

        public AlgorithmInfo(long AlgorithmId, AlgorithmType AlgorithmType, string AlgorithmName, AlgorithmStatus AlgorithmStatus)
        {
            Id = AlgorithmId;
            Type = AlgorithmType;
            Name = AlgorithmName;
            Status = AlgorithmStatus;
        }

        /// <summary>
        /// Formats a range as its count plus a localized unit, singular only when the value is
        /// exactly 1. Day with 3 gives "3" followed by the translation of "period.Days". Unknown
        /// range types give an empty string.
        /// </summary>
        /// <summary>The range's text (= FormatRange), as the gainers / losers range box names it.</summary>
        public static string GetDescription(AlgorithmDataRange range) => FormatRange(range);

        public static string FormatRange(AlgorithmDataRange range)
        {
            string result;
            switch (range.Type)
            {
                case AlgorithmRangeType.Day:
                    result = range.Value + " " + ((range.Value == 1) ? Localization2.Translate("period.Day") : Localization2.Translate("period.Days"));
                    break;
                case AlgorithmRangeType.Week:
                    result = range.Value + " " + ((range.Value == 1) ? Localization2.Translate("period.Week") : Localization2.Translate("period.Weeks"));
                    break;
                case AlgorithmRangeType.Month:
                    result = range.Value + " " + ((range.Value == 1) ? Localization2.Translate("period.Month") : Localization2.Translate("period.Months"));
                    break;
                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }
    }
}
