/*
 * Reads best bid and ask prices, sizes, volume and time from a cash item by offset back from its
 * newest entry, and provides two cash items of its own. CustomDataCashItem keeps a list of
 * CustomItem entries padded to the length of its history's cash item and refilled on reload or
 * expansion, which scripts read, write and search by offset. FuncCashItem answers indexer reads by
 * calling a supplied function, and FuncHistoricalData wraps one as historical data.
 */
using System;
using CashBar = ScriptEngine.ScriptContext;
using CashItem = Charting3.ChartHost;
using HistoryBackupedModified = Charting3.HistoryBackupedModified;
namespace TradeApi.History
{
    /// <summary>
    /// Represents BBO historical data for an instrument.
    /// </summary>
    public sealed class BBOData : HistoricalData
    {
        public double GetAsk(int offset = 0) 
        {
            Check(offset);
            // Offset 0 is the newest entry: with Count 100 and offset 3 the read goes to index 96;
            // this getter reads column 2 and GetBid reads column 1.
            return cashItem[Count - 1 - offset, 2]; 
        }
        public double GetBid(int offset = 0) 
        {
            Check(offset);
            return cashItem[Count - 1 - offset, 1]; 
        }
        public double GetAskSize(int offset = 0) 
        {
            Check(offset);
            return cashItem.GetVolumeAsk(Count - 1 - offset); 
        }
        public double GetBidSize(int offset = 0) 
        {
            Check(offset);
            return cashItem.GetVolume(Count - 1 - offset); 
        }
        public double GetVolume(int offset = 0) 
        {
            Check(offset);
            return cashItem.GetVolume(Count - 1 - offset); 
        }

        public override DateTime GetTimeUtc(int offset = 0)
        {
           
            Check(offset);
            var t = cashItem.GetOpenTime(Count - 1 - offset);

            // A negative open time marks an entry with no time and comes back as
            // DateTime.MinValue; any other value is taken as ticks in UTC.
            if (t < 0)
                return DateTime.MinValue;

            return new DateTime(t, DateTimeKind.Utc);
        }

        internal BBOData(CashBar cache, Instruments.Instrument instrument, CashItem cashItem, HistoricalRequest historicalRequest) : base(cache, instrument, cashItem, historicalRequest)
        {

        }
    }

    internal partial class CustomDataCashItem : CashItem, System.IDisposable
    {
        public override int Count => historicalData.Count;

        ~CustomDataCashItem()
        {
            Dispose(false);
        }

        /// <summary>
        /// This conversion and the one inside GetValue cancel out, so the read lands on
        /// customData[index]: with Count 5 and index 1, new_index is 3 and GetValue reads
        /// customData[5 - 1 - 3], which is customData[1]. An index outside 0..Count-1 returns 0
        /// instead of throwing.
        /// </summary>
        public override double this[int index, com.TalnoNor.Trading.cash.PriceType priceType] { get { var new_index = Count - 1 - index;  if (new_index >=0 && new_index < Count) return GetValue((PriceType)priceType, new_index); else return 0; } }
        /// <summary>
        /// Integer price types map 1 to Open, 2 to Close, 3 to High and 4 to Low; any other value,
        /// or an index out of range, returns 0.
        /// </summary>
        public override double this[int index, int priceType] { get { var new_index = Count - 1 - index; if (new_index >= 0 && new_index < Count) { var ncd = customData[index]; switch (priceType) { case 1: return ncd.Open; case 3: return ncd.High; case 4: return ncd.Low; case 2: return ncd.Close; default: return 0; } } else return 0; } }

        void CashItem_HistoryReload(object sender, EventArgs e)
        {
            InsertEmptyItems(isReload: true);
        }

        void CashItem_HistoryExpanded(CashItem cashItem, int oldLength, int newLength)
        {
            InsertEmptyItems(newLength == 0);
        }

        /// <summary>
        /// Pads customData with empty items until it is as long as the source cash item; existing
        /// items are kept unless isReload clears them first, so after a reload every value starts
        /// from a fresh CustomItem.
        /// </summary>
        void InsertEmptyItems(bool isReload)
        {
            if (isReload)
            {
                customData.Clear();
            }

            while (customData.Count < historicalData.CashItem.Count)
            {
                customData.Add(new CustomItem());
            }
        }

        void CheckCustomDataIndex(int index)
        {
            if (index >= Count || index < 0)
                throw new ArgumentException("Invalid index");
        }
        
        public DateTime GetTimeUtc(int offset = 0)
        {
            return historicalData.GetTimeUtc(offset);
        }

        /// <summary>
        /// Offset 0 is the newest item. Derived types are computed from stored values: with High
        /// 12, Low 6 and Close 11, Medium is 9, Typical is 29 / 3, about 9.67, and Weighted counts
        /// Close twice for 40 / 4 = 10.
        /// </summary>
        public double GetValue(PriceType priceType, int offset = 0)
        {
            CheckCustomDataIndex(offset);

            CustomItem ncd = customData[Count - 1 - offset];
            switch (priceType)
            {
                case PriceType.Open:
                    return ncd.Open;
                case PriceType.Close:
                    return ncd.Close;
                case PriceType.High:
                    return ncd.High;
                case PriceType.Low:
                    return ncd.Low;
                case PriceType.Medium:
                    return (ncd.High + ncd.Low) / 2;
                case PriceType.Typical:
                    return (ncd.High + ncd.Low + ncd.Close) / 3;
                case PriceType.Weighted:
                    return (ncd.High + ncd.Low + ncd.Close + ncd.Close) / 4;
            }

            throw new ArgumentException("Invalid PriceType");
        }

        /// <summary>
        /// Only Open, Close, High and Low can be written; derived types such as Medium reach the
        /// throw below.
        /// </summary>
        public void SetValue(PriceType priceType, double value, int offset = 0)
        {
            CheckCustomDataIndex(offset);

            CustomItem ncd = customData[Count - 1 - offset];
            switch (priceType)
            {
                case PriceType.Open:
                    ncd.Open = value;
                    return;
                case PriceType.Close:
                    ncd.Close = value;
                    return;
                case PriceType.High:
                    ncd.High = value;
                    return;
                case PriceType.Low:
                    ncd.Low = value;
                    return;
            }

            throw new ArgumentException("Invalid PriceType");
        }

        /// <summary>
        /// Walks offsets from newest to oldest, skips bars whose time falls outside the inclusive
        /// interval, and returns the offsets of every bar tied at the extreme; func(previous,
        /// value) returning true keeps the current extreme. With func (a, b) =&gt; a &gt; b over
        /// values 5, 7, 7, 3 the list goes [0], [1], [1, 2], then 3 is skipped, giving [1, 2]. No
        /// bar in the interval gives an empty list.
        /// </summary>
        public System.Collections.Generic.List<int> GetHighestLowest(PriceType type, Interval interval, System.Func<double, double, bool> func)
        {
            var result = new System.Collections.Generic.List<int>();

            double previousValue = double.NaN;
            for (int i = 0; i < Count; i++)
            {
                var val = GetValue(type, i);
                var time = historicalData.GetTimeUtc(i);

                if (time < interval.FromUtc || time > interval.ToUtc)
                    continue;

                var value = GetValue(type, i);

                if (double.IsNaN(previousValue))
                {
                    previousValue = value;
                    result.Add(i);
                    continue;
                }

                if (func(previousValue, value))
                    continue;

                if (previousValue == value)
                {
                    result.Add(i);
                    continue;
                }

                previousValue = value;
                result.Clear();
                result.Add(i);
            }

            return result;
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                historicalData.CashItem.UCashItem -= new EventHandler(CashItem_HistoryReload);
                historicalData.CashItem.backupedModified -= new HistoryBackupedModified(CashItem_HistoryExpanded);

                customData.Clear();

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        internal partial class CustomItem
        {
            public CustomItem()
            {

            }
        }
    }

    internal partial class FuncHistoricalData : HistoricalData
    {
        /// <summary>
        /// Builds the instrument from the function cash item's own instrument through
        /// InstrumentFactory and passes null for both the cache and the request.
        /// </summary>
        public FuncHistoricalData(FuncCashItem funcCashItem) : base(null, Instruments.Instrument.InstrumentFactory(funcCashItem.GetInstrument()), funcCashItem, null)
        {

        }
    }
    internal partial class FuncCashItem : CashItem
    {
        public override double this[int index, com.TalnoNor.Trading.cash.PriceType priceType]
        {
            get
            {
                // The function takes offsets from the script's current bar, as CustomDataCashItem's
                // indexers convert them.
                return _func(Count - 1 - index);
            }
        }

        public override double this[int index, int priceType]
        {
            get
            {
                return _func(Count - 1 - index);
            }
        }

        public FuncCashItem(Func<int, double> func, CashItem cashItem, CashBar script = null) : base(cashItem.InstrumentDescription, cashItem.Quotes, cashItem.TimeFrame, false, false)
        {
            _func = func;
            source = cashItem;
            this.script = script;
        }
    }
}
