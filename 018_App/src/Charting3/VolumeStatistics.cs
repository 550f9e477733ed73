/*
 * Accumulates trade statistics: counts, buy, sell and total volume, the largest size and
 * trade-size histograms. It keeps them for a whole span and, through Levels, for each trade price,
 * each level being a VolumeStatistics of its own. Trades come in through newQuote, AddTrade,
 * AddQuote or ApplyTick, or through Merge, which folds another instance in together with its
 * levels. Static helpers check whether a chart host may be aggregated, merge the bar statistics
 * that overlap a time window, and group levels into a price profile at a given step. Ratio
 * properties return 0 instead of dividing by zero.
 */
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using App.Alerts;
using History;
using System;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Routes;

namespace Charting3
{
    public class VolumeStatistics : IQuoteListener
    {
        public long StartTicks;
		/// <summary>
		/// Keyed by the exact trade price; null until the first trade or merge that brings levels.
		/// </summary>
		public Dictionary<double, VolumeStatistics> Levels;

		public double OpenInterestSum;

		public int BuyCount;
		public int SellCount;
		public int TradeCount;

		public double BuyVolume;
		public double SellVolume;
		public double TotalVolume;

		/// <summary>
		/// These three maps are keyed by trade size and count the trades of each size; PercentAbove
		/// and its buy and sell variants read them.
		/// </summary>
		public Dictionary<double, int> BuyVolumesByPrice;
		public Dictionary<double, int> SellVolumesByPrice;
		public Dictionary<double, int> VolumesByPrice;

		public double MaxSize;
		public long LastQuoteTime;
		/// <summary>
		/// LastQuoteTime and LastQuoteId mark the newest trade taken in, for the duplicate check in
		/// newQuote; Clear and Merge leave them unchanged.
		/// </summary>
		public int? LastQuoteId;

        public double Delta => BuyVolume - SellVolume;

		public double BuyPercent => TotalVolume == 0 ? 0 : BuyVolume * 100 / TotalVolume;

		public double SellPercent => TotalVolume == 0 ? 0 : SellVolume * 100 / TotalVolume;

		public double DeltaPercent => TotalVolume == 0 ? 0 : (BuyVolume - SellVolume) * 100 / TotalVolume;
        public double AverageSize => TradeCount == 0 ? 0 : TotalVolume / TradeCount;

		public double AverageBuySize => BuyCount == 0 ? 0 : BuyVolume / BuyCount;

		public double AverageSellSize => SellCount == 0 ? 0 : SellVolume / SellCount;
        public VolumeStatistics()
        {
            BuyVolumesByPrice = new Dictionary<double, int>();
            SellVolumesByPrice = new Dictionary<double, int>();
            VolumesByPrice = new Dictionary<double, int>();
        }

        public VolumeStatistics(VolumeStatistics info) : this()
        {
            Merge(info);
        }

        static void Add(Dictionary<double, int> volumes, Dictionary<double, int> otherVolumes)
        {
            // Sums counts per key, so {1:2} plus {1:3, 5:1} gives {1:5, 5:1}.
            lock (otherVolumes)
            {
                lock (volumes)
                {
                    foreach (var item in otherVolumes)
                    {
                        if (!volumes.ContainsKey(item.Key))
                            volumes.Add(item.Key, item.Value);
                        else
                            volumes[item.Key] += item.Value;
                    }
                }
            }
        }

        void MergeLevels(VolumeStatistics other)
        {
            if (other == null || other.Levels == null)
                return;

            if (Levels == null)
                Levels = new Dictionary<double, VolumeStatistics>();
            lock (Levels)
            {
                lock (other.Levels)
                {
                    foreach (var item in other.Levels)
                    {
                        VolumeStatistics level;
                        // A price present on both sides is merged into the existing level, and a
                        // new one gets a copy, so this instance never holds the other's level
                        // objects.
                        if (Levels.TryGetValue(item.Key, out level))
                        {
                            level.Merge(item.Value);
                        }
                        else
                        {
                            Levels.Add(item.Key, new VolumeStatistics(item.Value));
                        }
                    }
                }
            }
        }

        static void Add(Dictionary<double, int> volumes, double size)
        {
            lock (volumes)
            {
                if (volumes.ContainsKey(size))
                    volumes[size]++;
                else
                    volumes[size] = 1;
            }
        }

        void Process(double openInterest, double size, int aggressor)
        {
            OpenInterestSum += openInterest;
            // Aggressor 0 counts as a buy and 1 as a sell; any other value feeds only the totals,
            // so BuyCount plus SellCount can be below TradeCount.
            if (aggressor == 0)
            {
                BuyCount++;
                BuyVolume += size;
                Add(BuyVolumesByPrice, size);
            }
            else if (aggressor == 1)
            {
                SellCount++;
                SellVolume += size;
                Add(SellVolumesByPrice, size);
            }

            MaxSize = Math.Max(size, MaxSize);
            TradeCount++;
            TotalVolume += size;
            Add(VolumesByPrice, size);
        }

        public void AddTradeAtPrice(double openInterest, double price, double size, int aggressor, long lastQuoteTime, int? lastQuoteId)
        {
            if (lastQuoteTime != 0)
                LastQuoteTime = lastQuoteTime;
            if (lastQuoteId != null)
                LastQuoteId = lastQuoteId;

            // Each trade updates both the overall figures and the level at its exact price, which
            // is created here on first use.
            Process(openInterest, size, aggressor);

            if (Levels == null)
                Levels = new Dictionary<double, VolumeStatistics>();
            lock (Levels)
            {
                VolumeStatistics volume;
                if (!Levels.TryGetValue(price, out volume))
                    Levels[price] = volume = new VolumeStatistics();

                volume.Process(openInterest, size, aggressor);
            }
        }

        public void Merge(VolumeStatistics other)
        {
            if (other == null)
                return;

            BuyCount += other.BuyCount;
            SellCount += other.SellCount;
            TradeCount += other.TradeCount;

            BuyVolume += other.BuyVolume;
            SellVolume += other.SellVolume;
            TotalVolume += other.TotalVolume;

            MaxSize = Math.Max(MaxSize, other.MaxSize);

            MergeLevels(other);

            OpenInterestSum += other.OpenInterestSum;

            Add(BuyVolumesByPrice, other.BuyVolumesByPrice);
            Add(SellVolumesByPrice, other.SellVolumesByPrice);
            Add(VolumesByPrice, other.VolumesByPrice);
        }

        public void newQuote(QuoteMessage quoteMessage)
        {
			// Messages whose Type is not 4 are ignored, and the rest are cast to Quote3Message.
			if (quoteMessage.Type != 4)
				return;

			Quote3Message msg = (Quote3Message)quoteMessage;

            var quoteTime = msg.cTime.Ticks;
            // Older trades are dropped, and so is a same-time trade whose id is not above the
            // stored id. With LastQuoteTime T and LastQuoteId 7, ids of 7 or lower at T are
            // skipped and 8 is added. A null id on either side lets a same-time trade through.
            if (quoteTime < LastQuoteTime)
                return;
            if (LastQuoteTime == quoteTime
                && msg.QuoteUniqueID != null
                && LastQuoteId != null
                && msg.QuoteUniqueID <= LastQuoteId)
                return;

            AddTrade(msg);
		}

		public void AddTrade(Quote3Message trade)
		{
			AddTradeAtPrice(0, trade.Price, trade.Size, (int)trade.LType, trade.cTime.Ticks, trade.QuoteUniqueID);
		}

		public void AddQuote(QuoteMessage quoteMessage)
		{
			if (quoteMessage.Type != 4)
				return;

			Quote3Message msg = (Quote3Message)quoteMessage;

			// Size 0 still adds one to the trade counts and creates the price level, but adds no
			// volume.
			AddTradeAtPrice(0, msg.Price, 0, (int)msg.LType, msg.cTime.Ticks, msg.QuoteUniqueID);
		}

        public void Clear()
        {
            if (Levels != null)
                lock (Levels)
                    Levels.Clear();

            OpenInterestSum = 0;

            BuyCount = 0;
            SellCount = 0;
            TradeCount = 0;

            BuyVolume = 0;
            SellVolume = 0;
            TotalVolume = 0;

            MaxSize = 0;

            lock (BuyVolumesByPrice)
                BuyVolumesByPrice.Clear();
            lock (SellVolumesByPrice)
                SellVolumesByPrice.Clear();
            lock (VolumesByPrice)
                VolumesByPrice.Clear();
        }

        public void ApplyTick(BaseInterval tick)
        {
            // Resets first, so the result holds just the tick's one trade, or nothing when the
            // tick is null.
            Clear();
            if (tick == null)
                return;

            AddTradeAtPrice(0, tick.Values[0], tick.Volume, (int)tick.AgressorFlag, tick.LeftTicks, tick.LastQuoteId);
        }

		/// <summary>
		/// Counts trades strictly larger than amount. Sizes {1:3, 5:2} and amount 2 give 2, so
		/// PercentAbove returns 2 * 100 / 5 = 40.
		/// </summary>
		static double getVolume(Dictionary<double, int> volumes, double amount)
		{
			int count = 0;
			lock (volumes)
			{
				foreach (var item in volumes)
				{
					if (item.Key > amount)
						count += item.Value;
				}
			}
			return count;
		}

		public double PercentAbove(double amount)
		{
			if (TradeCount == 0)
				return 0;

			// Divides by the trade count, not the volume, so the result is a share of trades, with
			// zero-size entries from AddQuote counted too.
			return getVolume(VolumesByPrice, amount) * 100 / TradeCount;
		}

		public double BuyPercentAbove(double amount)
		{
			if (BuyCount == 0)
				return 0;

			return getVolume(BuyVolumesByPrice, amount) * 100 / BuyCount;
		}

		public double SellPercentAbove(double amount)
		{
			if (SellCount == 0)
				return 0;

			return getVolume(SellVolumesByPrice, amount) * 100 / SellCount;
		}

		public double PercentOfVolume(VolumeStatistics level)
		{
			if (TotalVolume == 0)
				return 0;

			// Share of this instance's volume held by level: 25 out of 200 gives 12.5.
			return level.TotalVolume * 100 / TotalVolume;
		}

		public double DeltaPercentOfSameSign(VolumeStatistics level)
		{
            // Math.Sign groups the levels into positive, negative and zero delta. With level
            // deltas 10, 30 and -5, a level of delta 10 sums to 40 and gives 25, and one of delta
            // -5 gives -100. Levels must not be null.
            var enumerable = Levels.Values.Where((x) => Math.Sign(x.Delta) == Math.Sign(level.Delta));

            var sum = enumerable.Sum((x) => x.Delta);

            if (sum == 0)
                return 0;

            return (level.Delta * 100) / Math.Abs(sum);
        }

        public static bool IsValidForAggregation(ChartHost cashItem, bool allowOnOneTick)
        {
            // With allowOnOneTick false, a host with Period 0 and the Default chart data type is
            // rejected before the general checks.
            if (!allowOnOneTick && cashItem.Period == 0 && cashItem.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.Default)
                return false;
            return IsValidItem(cashItem);
        }

        public static bool IsValidItem(ChartHost cashItem)
        {
            if (cashItem == null) return false;
            if(cashItem.Quotes!=null)
            {
                // Items on the tester route are rejected while Utils.IsLocked is set, and exported
                // history series are rejected in every case.
                if (cashItem.Quotes.VendorName == RouteNames.TESTER.ToString()&& Utils.IsLocked)
                    return false;
            }
            if (cashItem is ExportedHistorySeries)
                return false;
            return true;
        }
        public static VolumeStatistics Aggregate(IBarCollection data, DateTime fromTime, DateTime toTime)
        {
            if (data == null)
                return null;
            var total = new VolumeStatistics();
            for (int i = 0; i < data.Count; i++)
            {
                var bar = data[i];
                if (bar == null || bar.Info == null)
                    continue;
                // A bar counts when it overlaps the window. For a window from 10:00 to 11:00, a
                // bar ending at 10:00 or starting at 11:00 is skipped, while one from 10:59 to
                // 11:01 is merged in full.
                if (bar.RightTime <= fromTime || bar.LeftTime >= toTime) continue;
                var info = bar.Info;
                total.Merge(info);
            }
            // Returns an empty instance when no bar overlaps, and null only for null data.
            return total;
        }

        public static double RoundPrice(double price, double step, RoundingMode toStep = RoundingMode.Down, double? max = null)
        {
            // Passing any max forces rounding down, whatever toStep says.
            if (toStep == RoundingMode.Down || max != null)
                return Utils.RoundDownToStep(price, step);
            return Utils.RoundToNearestStep(price, step);
        }

        public static Dictionary<double, VolumeStatistics> BuildProfile(VolumeStatistics total, double step, RoundingMode toStep = RoundingMode.Down, double? max = null)
        {
            if (total == null || total.Levels == null)
                return new Dictionary<double, VolumeStatistics>();
            var result = new Dictionary<double, VolumeStatistics>();
            foreach (var c in total.Levels)
            {
                var p = c.Key;
                var cluster = c.Value;
                // Only the level whose price equals max gets max passed on, so that one level is
                // rounded down while the rest follow toStep. Levels that round to the same step
                // price are merged into one entry.
                var newdPrice = RoundPrice(p, step, toStep, max == p ? max : null);
                if (!result.ContainsKey(newdPrice))
                    result[newdPrice] = new VolumeStatistics();
                result[newdPrice].Merge(cluster);
            }
            return result;
        }

        public static Dictionary<double, VolumeStatistics> BuildProfile(IBarCollection data, DateTime fromTime, DateTime toTime, double step)
        {
            return BuildProfile(Aggregate(data, fromTime, toTime), step);
        }

        public static Dictionary<double, VolumeStatistics> BuildProfileWithRange(IBarCollection data, DateTime fromTime, DateTime toTime, double step, out double min, out double max)
        {
            var total = Aggregate(data, fromTime, toTime);
            // Both stay NaN when there is no data or no level.
            max = min = double.NaN;
            if (total == null || total.Levels == null || total.Levels.Count == 0)
                return new Dictionary<double, VolumeStatistics>();

            max = double.MinValue;
            min = double.MaxValue;

            foreach (var c in total.Levels)
            {
                if (c.Key < min)
                    min = c.Key;

                if (c.Key > max)
                    max = c.Key;
            }

            // max is passed on only when it is an exact multiple of half the step. With step 0.5,
            // a top price of 101.25 gives 101.25 % 0.25 == 0 and is rounded down, while 101.3
            // follows Nearest like the other levels. min and max are the raw level prices, not
            // rounded ones.
            return BuildProfile(total, step, RoundingMode.Nearest, max % (step / 2) == 0 ? max : null);
        }

		public enum RoundingMode
		{
			Down,
			Nearest
		}
	}
}
