using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Charting3;
using com.TalnoNor.Trading.util;
using AgressorFlagType = com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType;

namespace Charting
{
    /// <summary>
    /// The volume dots of a tick series: its trades grouped into dots, a new dot when the time
    /// range, the volume or the price of the current one is passed (or one dot a trade), each dot
    /// at its trades' volume-weighted price with their buy and sell volume. The series' history is
    /// gone through on a worker thread when the data is set; trades that arrive later are added as
    /// their bars come in.
    /// </summary>
    public class VolumeDotCalculator
    {
        /// <summary>How trades are grouped into dots (the values the settings combo stores).</summary>
        public enum AggregationScheme
        {
            ByTime = 0,
            ByVolume = 1,
            ByPrice = 2,
            None = 3
        }

        private readonly object sync = new object();
        private readonly List<VolumeDot> dots = new List<VolumeDot>();
        private ChartHost data;
        private VolumeDot currentDot;
        private int processedCount;
        private double previousPrice = double.NaN;
        private double maxVolume = double.MinValue;
        private double minVolume = double.MaxValue;
        private CancellationTokenSource cancellation;

        private AggregationScheme aggregation = AggregationScheme.ByTime;
        private TimeSpan timeRange = TimeSpan.FromMinutes(1.0);
        private int maxDotVolume = 1000;
        private bool ignoreAuctionTrades = true;

        /// <summary>True while the history is being gone through (the dots are incomplete).</summary>
        public bool IsCalculating { get; private set; }

        /// <summary>
        /// Starts over on the given series (null: no dots). The history is read on a worker
        /// thread; the series' new bars are followed until other data is set.
        /// </summary>
        public void SetData(ChartHost value)
        {
            lock (sync)
            {
                if (data != null)
                    data.OnNewBarIsAdded -= OnNewBar;
                if (cancellation != null)
                    cancellation.Cancel();
                cancellation = null;
                data = value;
                Reset();
                if (data == null)
                    return;
                data.OnNewBarIsAdded += OnNewBar;
                IsCalculating = true;
                cancellation = new CancellationTokenSource();
                CancellationToken token = cancellation.Token;
                ChartHost source = data;
                Task.Factory.StartNew(() => LoadHistory(source, token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
        }

        /// <summary>The finished dots (a copy the caller may change).</summary>
        public List<VolumeDot> GetDots()
        {
            lock (sync)
                return new List<VolumeDot>(dots);
        }

        /// <summary>The dot still being filled, or null.</summary>
        public VolumeDot GetCurrentDot()
        {
            return currentDot;
        }

        public double GetMaxVolume() { return maxVolume; }

        public double GetMinVolume() { return minVolume; }

        public IInstrument GetInstrument()
        {
            return data != null ? data.GetInstrument() : null;
        }

        private void Reset()
        {
            dots.Clear();
            currentDot = null;
            processedCount = 0;
            previousPrice = double.NaN;
            maxVolume = double.MinValue;
            minVolume = double.MaxValue;
            IsCalculating = false;
        }

        private void LoadHistory(ChartHost source, CancellationToken token)
        {
            try
            {
                lock (sync)
                {
                    if (source != data)
                        return;
                    ProcessNewBars(source, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                lock (sync)
                {
                    if (source == data)
                        IsCalculating = false;
                }
            }
        }

        private void OnNewBar(object sender, EventArgs e)
        {
            lock (sync)
            {
                // While the history is read, the worker takes the new bars in the same pass.
                if (IsCalculating || sender != data)
                    return;
                ProcessNewBars(data, CancellationToken.None);
            }
        }

        /// <summary>The bars not gone through yet, in order.</summary>
        private void ProcessNewBars(ChartHost source, CancellationToken token)
        {
            bool tickCount = source.GetVolumeHistoryMode() == VolumeHistoryMode.TickCount;
            int count = source.Count;
            for (int index = processedCount; index < count; index++)
            {
                token.ThrowIfCancellationRequested();
                BaseInterval interval = source.GetInterval(index);
                if (interval == null)
                    continue;
                double price = (interval.Values[BaseInterval.IndexOpen] + interval.Values[BaseInterval.IndexClose]) / 2.0;
                double volume = interval.Volume;
                bool? isBuy = null;
                if (tickCount)
                {
                    // Counted in ticks: each trade counts 1, and its side follows the price move
                    // from the trade before (none when the price did not move).
                    volume = 1.0;
                    if (!double.IsNaN(previousPrice))
                    {
                        if (price > previousPrice)
                            isBuy = true;
                        else if (price < previousPrice)
                            isBuy = false;
                    }
                }
                else
                {
                    switch (interval.AgressorFlag)
                    {
                        case AgressorFlagType.Ask:
                            isBuy = true;
                            break;
                        case AgressorFlagType.Bid:
                            isBuy = false;
                            break;
                        case AgressorFlagType.Auction:
                            // Auction trades count as sells unless they are left out.
                            if (!ignoreAuctionTrades)
                                isBuy = false;
                            break;
                    }
                }
                previousPrice = price;
                if (isBuy != null)
                {
                    // A trade's dot reaches to the next trade, so the dots cover the gaps between
                    // them; the last trade ends at its own right time.
                    DateTime rightTime = index < count - 1 ? source.GetInterval(index + 1).LeftTime : interval.RightTime;
                    AddTrade(interval.RightTime, rightTime, price, volume, isBuy.Value);
                }
            }
            processedCount = count;
        }

        private void AddTrade(DateTime tradeTime, DateTime rightTime, double price, double volume, bool isBuy)
        {
            if (IsNewDotRequired(tradeTime, price))
            {
                if (currentDot != null)
                {
                    currentDot.SetEndTime(tradeTime);
                    dots.Add(currentDot);
                }
                currentDot = new VolumeDot(tradeTime);
            }
            currentDot.AddTrade(tradeTime, rightTime, price, volume, isBuy);
            if (currentDot.GetVolume() > maxVolume)
                maxVolume = currentDot.GetVolume();
            if (currentDot.GetVolume() < minVolume)
                minVolume = currentDot.GetVolume();
        }

        private bool IsNewDotRequired(DateTime time, double price)
        {
            if (currentDot == null)
                return true;
            switch (aggregation)
            {
                case AggregationScheme.ByTime:
                    // A trade exactly the time range after the dot's first one still joins it.
                    return time - currentDot.GetTime() > timeRange;
                case AggregationScheme.ByVolume:
                    // The volume before the trade decides, so a dot may pass the limit by its last
                    // trade.
                    return currentDot.GetVolume() >= maxDotVolume;
                case AggregationScheme.ByPrice:
                    return currentDot.GetPrice() != price;
                case AggregationScheme.None:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The grouping settings, shown with the volume dots' own settings.</summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList result = new ArrayList();
                int order = 10;
                ChartStyles.PropertyItem item = new ChartStyles.PropertyItem("VolumeDots.AggregationSchemes", (int)aggregation, 185, "property.VolumeDots",
                    new Utils.ComboItem(Localization2.Translate("property.VolumeDots.AggregationSchemes.None"), (int)AggregationScheme.None),
                    new Utils.ComboItem(Localization2.Translate("property.VolumeDots.AggregationSchemes.ByTime"), (int)AggregationScheme.ByTime),
                    new Utils.ComboItem(Localization2.Translate("property.VolumeDots.AggregationSchemes.ByVolume"), (int)AggregationScheme.ByVolume),
                    new Utils.ComboItem(Localization2.Translate("property.VolumeDots.AggregationSchemes.ByPrice"), (int)AggregationScheme.ByPrice));
                item.PropertyOrder = order++;
                item.LinkedProperties = new List<string> { "VolumeDots.TimeRange", "VolumeDots.MaxVolume" };
                result.Add(item);

                // The time range is edited in whole minutes and shown only for grouping by time.
                item = new ChartStyles.PropertyItem("VolumeDots.TimeRange", (int)timeRange.TotalMinutes, 0, "property.VolumeDots");
                item.SetMinimum(0);
                item.PropertyOrder = order++;
                item.CompareValue = new int[] { (int)AggregationScheme.ByTime };
                item.IsVisible = aggregation == AggregationScheme.ByTime;
                result.Add(item);

                item = new ChartStyles.PropertyItem("VolumeDots.MaxVolume", maxDotVolume, 0, "property.VolumeDots");
                item.SetMinimum(0);
                item.PropertyOrder = order++;
                item.CompareValue = new int[] { (int)AggregationScheme.ByVolume };
                item.IsVisible = aggregation == AggregationScheme.ByVolume;
                result.Add(item);

                item = new ChartStyles.PropertyItem("property.VolumeDots.IgnoreAuctionTrades", ignoreAuctionTrades, 4, "property.VolumeDots");
                item.PropertyOrder = order++;
                item.Tooltip = Localization2.Translate("property.VolumeDots.IgnoreAuctionTrades.Tooltip");
                result.Add(item);
                return result;
            }
        }

        /// <summary>Takes the edited grouping settings and goes through the series again with them.</summary>
        public void callBack(ArrayList properties)
        {
            ChartStyles.PropertyItem item = ChartStyles.PropertyItem.Find(properties, "VolumeDots.AggregationSchemes");
            if (item != null && item.GetValue() is int)
                aggregation = (AggregationScheme)(int)item.GetValue();
            item = ChartStyles.PropertyItem.Find(properties, "VolumeDots.TimeRange");
            if (item != null && item.GetValue() is int)
                timeRange = TimeSpan.FromMinutes((int)item.GetValue());
            item = ChartStyles.PropertyItem.Find(properties, "VolumeDots.MaxVolume");
            if (item != null && item.GetValue() is int)
                maxDotVolume = (int)item.GetValue();
            item = ChartStyles.PropertyItem.Find(properties, "property.VolumeDots.IgnoreAuctionTrades");
            if (item != null && item.GetValue() is bool)
                ignoreAuctionTrades = (bool)item.GetValue();
            SetData(data);
        }
    }
}
