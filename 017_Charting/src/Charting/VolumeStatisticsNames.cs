using System.Collections.Generic;
using System.Linq;
using Charting3;
using com.TalnoNor.Trading.message;

namespace Charting
{
    /// <summary>
    /// The chart's cluster, profile and bar statistics files read the volume statistics of a bar
    /// or a price level (Charting3.VolumeStatistics, BarStatisticsData to them) under other names:
    /// volumes and counts (ask is buy, bid is sell), deltas, averages, the share of trades above a
    /// custom size, the volume at a price, and the rounding of prices to the profile's step.
    /// </summary>
    public static class VolumeStatisticsNames
    {
        extension(VolumeStatistics s)
        {
            #region volumes and counts

            public double GetMaxAskVolume() { return MaxKey(s.BuyVolumesByPrice); }
            public double GetMaxBidVolume() { return MaxKey(s.SellVolumesByPrice); }

            /// <summary>
            /// The traded value (price times volume) summed over the price levels.
            /// </summary>
            public double TradeValue
            {
                get
                {
                    if (s.Levels == null)
                        return 0;
                    lock (s.Levels)
                        return s.Levels.Sum(l => l.Key * l.Value.TotalVolume);
                }
            }

            #endregion

            #region shares of trades above a custom size, shares of the bar

            /// <summary>
            /// The trades larger than a custom size: how many there are in all, among the buys and
            /// among the sells (the counts the custom percents above divide by the trade counts).
            /// </summary>
            public double GetCustomVolume(double amount) { return CountAbove(s.VolumesByPrice, amount); }
            public double GetCustomBuyVolume(double amount) { return CountAbove(s.BuyVolumesByPrice, amount); }
            public double GetCustomSellVolume(double amount) { return CountAbove(s.SellVolumesByPrice, amount); }

            #endregion

            #region volume at a price

            public double GetVolumeAtPrice(double price) { return LevelAt(s, price)?.TotalVolume ?? 0; }
            public double GetAskVolumeAtPrice(double price) { return LevelAt(s, price)?.BuyVolume ?? 0; }
            public double GetBidVolumeAtPrice(double price) { return LevelAt(s, price)?.SellVolume ?? 0; }

            #endregion

            #region filling

            /// <summary>
            /// Adds the statistics of a bar (its trades by price) to these.
            /// </summary>
            public void UpdateLevels(BaseInterval interval)
            {
                if (interval != null)
                    s.Merge(interval.Info);
            }

            #endregion
        }

        private static double MaxKey(Dictionary<double, int> sizes)
        {
            lock (sizes)
                return sizes.Count == 0 ? 0 : sizes.Keys.Max();
        }

        /// <summary>
        /// Counts the trades whose size is above the amount (the size tallies are keyed by size), as
        /// VolumeStatistics' own percent-above figures count them.
        /// </summary>
        private static double CountAbove(Dictionary<double, int> sizes, double amount)
        {
            int count = 0;
            lock (sizes)
            {
                foreach (var item in sizes)
                {
                    if (item.Key > amount)
                        count += item.Value;
                }
            }
            return count;
        }

        private static VolumeStatistics LevelAt(VolumeStatistics s, double price)
        {
            if (s.Levels == null)
                return null;
            lock (s.Levels)
                return s.Levels.TryGetValue(price, out VolumeStatistics level) ? level : null;
        }
    }
}
