/*
 * Accumulates per-broker traded amount and quantity for one instrument, booking each trade once
 * for the buying broker and once for the selling broker, and turns those totals into statistic
 * rows. Trades arrive from chart intervals or quote messages; broker ids come from the high and
 * low 16-bit halves of a packed Brokers value. Recalculate must run after trades are added,
 * because it fills each broker's average price and volume and the side totals that every row
 * builder reads. A per-broker timeline of net session quantity is kept alongside, and Reset starts
 * everything afresh.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace OrderTypes
{
    public class InstrumentStatistics
    {
        /// <summary>
        /// Updated by each difference row built since the last GetBrokerDifferences or Reset set
        /// both extremes to zero.
        /// </summary>
        public  double MinQuantity
        {
            get
            {
                return this.minQuantity;
            }
        }

        public  double MaxQuantity
        {
            get
            {
                return this.maxQuantity;
            }
        }

        /// <summary>
        /// Reset creates all collections, so none is null after construction.
        /// </summary>
        public  InstrumentStatistics()
        {
            this.Reset();
        }

        /// <summary>
        /// The interval's first value serves as price and its left time as trade time. History is
        /// written only for intervals starting at or after the session start.
        /// </summary>
        public  void AddInterval(Charting3.BaseInterval interval, DateTime sessionStartUtc)
        {
            this.AddTrade(interval.LeftTime, interval.Volume, interval.Values[0], interval.Brokers.Value.High16, interval.Brokers.Value.Low16, sessionStartUtc, interval.LeftTime >= sessionStartUtc);
        }

        /// <summary>
        /// Without a Brokers value both ids are 0, so the trade is booked on broker 0 as buyer and
        /// as seller. Unlike AddInterval, quotes always write session history, even before the
        /// session start.
        /// </summary>
        public  void AddQuote(Quote3Message q3msg, DateTime sessionStartUtc, out int BuyerId, out int SellerId)
        {
            if (q3msg.Brokers.HasValue)
            {
                SellerId = q3msg.Brokers.Value.Low16;
                BuyerId = q3msg.Brokers.Value.High16;
            }
            else
            {
                BuyerId = (SellerId = 0);
            }
            double num = q3msg.Size;
            double num2 = q3msg.Price;
            DateTime cTime = q3msg.cTime;
            this.AddTrade(cTime, num, num2, BuyerId, SellerId, sessionStartUtc, true);
        }

        /// <summary>
        /// One row per broker that has bought, with its share of the total buy volume; Volume and
        /// Price are as of the last Recalculate.
        /// </summary>
        public  List<InstrumentStatisticData> GetBuyerStatistics()
        {
            List<InstrumentStatisticData> list = new List<InstrumentStatisticData>();
            foreach (KeyValuePair<int, BrokerVolume> keyValuePair in this.buyers)
            {
                list.Add(this.CreateStatistic(keyValuePair.Value, AggressorBalanceType.Buyer, keyValuePair.Key, this.totalBuyVolume));
            }
            return list;
        }

        public  List<InstrumentStatisticData> GetSellerStatistics()
        {
            List<InstrumentStatisticData> list = new List<InstrumentStatisticData>();
            foreach (KeyValuePair<int, BrokerVolume> keyValuePair in this.sellers)
            {
                list.Add(this.CreateStatistic(keyValuePair.Value, AggressorBalanceType.Seller, keyValuePair.Key, this.totalSellVolume));
            }
            return list;
        }

        /// <summary>
        /// Zeroes the quantity extremes first, then covers every broker seen on either side, using
        /// an empty item for a side the broker never traded.
        /// </summary>
        public  List<InstrumentStatisticData> GetBrokerDifferences()
        {
            List<InstrumentStatisticData> list = new List<InstrumentStatisticData>();
            this.maxQuantity = 0.0;
            this.minQuantity = 0.0;
            foreach (int num in this.SnapshotBrokerIds())
            {
                BrokerVolume sellItem;
                if (!this.sellers.TryGetValue(num, out sellItem))
                {
                    sellItem = new BrokerVolume();
                }
                BrokerVolume buyItem;
                if (!this.buyers.TryGetValue(num, out buyItem))
                {
                    buyItem = new BrokerVolume();
                }
                list.Add(this.CreateDifference(sellItem, buyItem, num, this.totalBuyVolume, this.totalSellVolume));
            }
            return list;
        }

        /// <summary>
        /// Covers the same brokers as GetBrokerDifferences but builds summed rows and leaves the
        /// quantity extremes alone.
        /// </summary>
        public  List<InstrumentStatisticData> GetTotalStatistics()
        {
            List<InstrumentStatisticData> list = new List<InstrumentStatisticData>();
            foreach (int num in this.SnapshotBrokerIds())
            {
                BrokerVolume sellItem;
                if (!this.sellers.TryGetValue(num, out sellItem))
                {
                    sellItem = new BrokerVolume();
                }
                BrokerVolume buyItem;
                if (!this.buyers.TryGetValue(num, out buyItem))
                {
                    buyItem = new BrokerVolume();
                }
                list.Add(this.CreateTotal(sellItem, buyItem, num, this.totalBuyVolume, this.totalSellVolume));
            }
            return list;
        }

        /// <summary>
        /// Returns points at or after from, keyed by session local time; an unknown broker gives an
        /// empty result. The history is copied with ToList before filtering, and if two points
        /// convert to the same local time only the first is kept.
        /// </summary>
        public  ConcurrentDictionary<DateTime, double> GetSessionHistory(int brokerId, DateTime from)
        {
            ConcurrentDictionary<DateTime, double> concurrentDictionary = new ConcurrentDictionary<DateTime, double>();
            if (this.sessionHistory.Count == 0 || !this.sessionHistory.ContainsKey(brokerId))
            {
                return concurrentDictionary;
            }
            foreach (KeyValuePair<DateTime, double> keyValuePair in this.sessionHistory[brokerId].ToList<KeyValuePair<DateTime, double>>())
            {
                if (keyValuePair.Key >= from)
                {
                    DateTime key = TradeHistory.TradeApplication.Instance.Session.ToLocalTime(keyValuePair.Key, TradeHistory.TradeApplication.Instance.TradeManager.DCache);
                    concurrentDictionary.TryAdd(key, keyValuePair.Value);
                }
            }
            return concurrentDictionary;
        }

        public  InstrumentStatisticData GetBuyerStatistic(int brokerId)
        {
            return this.CreateStatistic(this.GetBrokerItem(this.buyers, brokerId), AggressorBalanceType.Buyer, brokerId, this.totalBuyVolume);
        }

        public  InstrumentStatisticData GetSellerStatistic(int brokerId)
        {
            return this.CreateStatistic(this.GetBrokerItem(this.sellers, brokerId), AggressorBalanceType.Seller, brokerId, this.totalSellVolume);
        }

        public  InstrumentStatisticData GetBrokerDifference(int brokerId)
        {
            return this.CreateDifference(this.GetBrokerItem(this.sellers, brokerId), this.GetBrokerItem(this.buyers, brokerId), brokerId, this.totalBuyVolume, this.totalSellVolume);
        }

        public  InstrumentStatisticData GetBrokerTotal(int brokerId)
        {
            return this.CreateTotal(this.GetBrokerItem(this.sellers, brokerId), this.GetBrokerItem(this.buyers, brokerId), brokerId, this.totalBuyVolume, this.totalSellVolume);
        }

        /// <summary>
        /// An id of -1 or a missing instrument collection gives an empty string.
        /// </summary>
        public  string GetExternalId(int Id)
        {
            if (this.Instruments == null || Id == -1)
            {
                return string.Empty;
            }
            return this.Instruments[Id].ExternalId;
        }

        public  int GetInstrumentId(string externalId)
        {
            if (this.Instruments == null)
            {
                return -1;
            }
            return this.Instruments.GetIdByExternalId(externalId);
        }

        /// <summary>
        /// Recomputes every broker's average price and volume and sums volumes per side into the
        /// totals; a broker whose volume is NaN stays out of the totals.
        /// </summary>
        public  void Recalculate(IInstrument instrument)
        {
            this.totalBuyVolume = 0.0;
            this.totalSellVolume = 0.0;
            foreach (KeyValuePair<int, BrokerVolume> keyValuePair in this.sellers)
            {
                double num = this.CalculateVolume(keyValuePair.Value, instrument);
                if (!double.IsNaN(num))
                {
                    this.totalSellVolume += num;
                }
            }
            foreach (KeyValuePair<int, BrokerVolume> keyValuePair2 in this.buyers)
            {
                double num2 = this.CalculateVolume(keyValuePair2.Value, instrument);
                if (!double.IsNaN(num2))
                {
                    this.totalBuyVolume += num2;
                }
            }
        }

        /// <summary>
        /// Example: amount 500 over quantity 50 gives average price 10 and volume 500; percent
        /// quoting multiplies that volume by the contract factor. An item with zero amount and
        /// quantity gets 0/0, which is NaN, in both fields.
        /// </summary>
        private double CalculateVolume(BrokerVolume brokerItem, IInstrument instrument)
        {
            brokerItem.AveragePrice = brokerItem.Amount / brokerItem.Quantity;
            if (instrument.QuotingType == QuotingType.Percents)
            {
                return brokerItem.Volume = brokerItem.AveragePrice * brokerItem.Quantity * Position2.GetContractFactor(instrument);
            }
            return brokerItem.Volume = brokerItem.AveragePrice * brokerItem.Quantity;
        }

        /// <summary>
        /// VolumePercentage is a fraction of the side total, not a percentage: 250 of 1000 gives
        /// 0.25.
        /// </summary>
        private InstrumentStatisticData CreateStatistic(BrokerVolume bItem, AggressorBalanceType type, int brokerId, double totalFinancialVolume)
        {
            InstrumentStatisticData result = new InstrumentStatisticData
            {
                IsBuy = true,
                Quantity = bItem.Quantity,
                SourceId = (short)brokerId,
                Volume = bItem.Volume,
                VolumePercentage = bItem.Volume / totalFinancialVolume,
                Price = bItem.AveragePrice
            };
            return result;
        }

        /// <summary>
        /// Volume and quantity are buy minus sell. Example: buy volume 300 and sell 100 give 200,
        /// priced at the buy average; a negative result takes the sell average, and zero gives
        /// price 0. VolumePercentage is the absolute gap between the broker's share of buy volume
        /// and its share of sell volume, and the net quantity widens the running min and max.
        /// </summary>
        private InstrumentStatisticData CreateDifference(BrokerVolume sellBIten, BrokerVolume buyBItem, int brokerId, double totalFVbuy, double totalFVsell)
        {
            InstrumentStatisticData statistic = new InstrumentStatisticData();
            statistic.SourceId = (short)brokerId;
            statistic.Volume = buyBItem.Volume - sellBIten.Volume;
            if (statistic.Volume == 0.0)
            {
                statistic.Price = 0.0;
            }
            else if (statistic.Volume > 0.0)
            {
                statistic.Price = buyBItem.AveragePrice;
            }
            else
            {
                statistic.Price = sellBIten.AveragePrice;
            }
            statistic.Quantity = buyBItem.Quantity - sellBIten.Quantity;
            statistic.VolumePercentage = Math.Abs(buyBItem.Volume / totalFVbuy - sellBIten.Volume / this.totalSellVolume);
            if (statistic.Quantity > this.maxQuantity)
            {
                this.maxQuantity = statistic.Quantity;
            }
            if (statistic.Quantity < this.minQuantity)
            {
                this.minQuantity = statistic.Quantity;
            }
            return statistic;
        }

        /// <summary>
        /// Adds both sides; the share is of the combined buy and sell totals, and Price is the buy
        /// average whenever combined volume is positive, else the sell average.
        /// </summary>
        private InstrumentStatisticData CreateTotal(BrokerVolume sellBIten, BrokerVolume buyBItem, int brokerId, double totalFVbuy, double totalFVsell)
        {
            InstrumentStatisticData result = new InstrumentStatisticData
            {
                SourceId = (short)brokerId,
                Quantity = buyBItem.Quantity + sellBIten.Quantity,
                Volume = buyBItem.Volume + sellBIten.Volume
            };
            result.VolumePercentage = result.Volume / (totalFVbuy + totalFVsell);
            InstrumentStatisticData statistic = result;
            statistic.Price = ((statistic.Volume > 0.0) ? buyBItem.AveragePrice : sellBIten.AveragePrice);
            return result;
        }

        /// <summary>
        /// Swaps in new empty collections and zeroes totals and extremes; Instruments is left as it
        /// is.
        /// </summary>
        public  void Reset()
        {
            this.maxQuantity = 0.0;
            this.minQuantity = 0.0;
            this.totalBuyVolume = 0.0;
            this.totalSellVolume = 0.0;
            this.sellers = new ConcurrentDictionary<int, BrokerVolume>();
            this.buyers = new ConcurrentDictionary<int, BrokerVolume>();
            this.brokerIds = new HashSet<int>();
            this.sessionHistory = new ConcurrentDictionary<int, ConcurrentDictionary<DateTime, double>>();
        }

        /// <summary>
        /// An unknown id yields a fresh zero item that is not stored, so reading never adds
        /// brokers.
        /// </summary>
        private BrokerVolume GetBrokerItem(ConcurrentDictionary<int, BrokerVolume> dictionary, int brokerId)
        {
            if (!dictionary.ContainsKey(brokerId))
            {
                return new BrokerVolume();
            }
            return dictionary[brokerId];
        }

        /// <summary>
        /// Example: size 5 at price 10 adds 50 to Amount and 5 to Quantity on both the buyer and
        /// seller items, plus 5 to SessionQuantity when date is at or after the session start, else
        /// 0. Items are created on first use and stored back, and both ids join the broker set.
        /// </summary>
        private void AddTrade(DateTime date, double volume, double price, int buyerId, int sellerId, DateTime sessionStart, bool isUpdateSessionHistory)
        {
            double num = price * volume;
            double num2 = (date >= sessionStart) ? volume : 0.0;
            BrokerVolume buyer;
            if (!this.buyers.TryGetValue(buyerId, out buyer))
            {
                buyer = new BrokerVolume();
            }
            BrokerVolume seller;
            if (!this.sellers.TryGetValue(sellerId, out seller))
            {
                seller = new BrokerVolume();
            }
            buyer.Amount += num;
            buyer.Quantity += volume;
            buyer.SessionQuantity += num2;
            seller.Amount += num;
            seller.Quantity += volume;
            seller.SessionQuantity += num2;
            this.buyers[buyerId] = buyer;
            this.sellers[sellerId] = seller;
            lock (this.brokerIdsLock)
            {
                this.brokerIds.Add(buyerId);
                this.brokerIds.Add(sellerId);
            }
            // Returning here skips only the history; the totals above are already updated.
            if (!isUpdateSessionHistory)
            {
                return;
            }
            // Each broker's history stores its own bought session quantity minus its sold one.
            // A later trade at the same time overwrites the earlier point.
            double buyerValue = buyer.SessionQuantity - this.GetBrokerItem(this.sellers, buyerId).SessionQuantity;
            double sellerValue = this.GetBrokerItem(this.buyers, sellerId).SessionQuantity - seller.SessionQuantity;
            ConcurrentDictionary<DateTime, double> buyerHistory;
            if (!this.sessionHistory.TryGetValue(buyerId, out buyerHistory))
            {
                buyerHistory = new ConcurrentDictionary<DateTime, double>();
            }
            ConcurrentDictionary<DateTime, double> sellerHistory;
            if (!this.sessionHistory.TryGetValue(sellerId, out sellerHistory))
            {
                sellerHistory = new ConcurrentDictionary<DateTime, double>();
            }
            buyerHistory[date] = buyerValue;
            sellerHistory[date] = sellerValue;
            this.sessionHistory[buyerId] = buyerHistory;
            this.sessionHistory[sellerId] = sellerHistory;
        }

        /// <summary>
        /// Optional lookup collection; when null, id lookups return -1 and external id lookups an
        /// empty string.
        /// </summary>
        public  App.Alerts.InstrumentCollection Instruments;

        private double minQuantity;

        private double maxQuantity;

        private double totalBuyVolume;

        private double totalSellVolume;

        /// <summary>
        /// Keyed by broker id; items are changed in place by AddTrade and Recalculate.
        /// </summary>
        private ConcurrentDictionary<int, BrokerVolume> sellers;

        private ConcurrentDictionary<int, BrokerVolume> buyers;

        private ConcurrentDictionary<int, ConcurrentDictionary<DateTime, double>> sessionHistory;

        /// <summary>
        /// A plain HashSet, so every access goes through brokerIdsLock.
        /// </summary>
        private HashSet<int> brokerIds;

        private readonly object brokerIdsLock = new object();

        /// <summary>
        /// Copies the ids under the lock so callers can iterate while trades add new ids.
        /// </summary>
        private int[] SnapshotBrokerIds()
        {
            lock (this.brokerIdsLock)
            {
                return this.brokerIds.ToArray();
            }
        }
    }

    /// <summary>
    /// ToString joins the id and the enum name with no separator, so 12 and Buyer give "12Buyer".
    /// </summary>
    public struct AggressorKey
    {
        public  int BrokerId;

        public  AggressorBalanceType BalanceType;

        public override string ToString()
        {
            return this.BrokerId.ToString() + this.BalanceType.ToString();
        }
    }

    /// <summary>
    /// Running totals for one broker on one side. Amount sums price times size, and SessionQuantity
    /// counts only trades from session start; Recalculate fills AveragePrice and Volume.
    /// </summary>
    internal class BrokerVolume
    {
        public  double Amount;

        public  double Quantity;

        public  double SessionQuantity;

        public  double AveragePrice;

        public  double Volume;

        public  BrokerVolume()
        {
        }
    }
}
