/*
 * Groups trades into volume bars and tracks VWAP series for a chart. VolumeDotsIndicator replays
 * the chart's history on a background task into VolumeBar objects, which it closes according to
 * VolumeDotsSettings, and then feeds live trades into the same path; trades that arrive while
 * history loads wait in a queue. VwapIndicator builds time-bounded series up front, calculates
 * them in CalculateVwap and queues live quotes until its status leaves Normal. Both classes keep
 * the live feed behind the historical data by draining the queue in arrival order before handling
 * new messages directly.
 */
namespace Trading.Orders
{
	using com.TalnoNor.Trading.message;
	using com.TalnoNor.Trading.cache;
	using Newtonsoft.Json;
	using System;
	using System.Collections;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using ChartSeries = Charting3.ChartHost;
	using PriceInterval = Charting3.BaseInterval;
	using TradingInstrument = Trading.Orders.IInstrument;
	using MarketDataSource = TradeHistory.QuoteCache;
	using OrderProperty = ChartStyles.PropertyItem;
	using PropertyEditorKind = ChartStyles.PropertyEditorKind;
	using IInfoBarSource = Charting.ActionBase;
	using Localizer = Charting.Localization2;
	using DataProvider = Trading.Scheduling.IVwapProvider;
	using ChartRenderer = Trading.Scheduling.IVwapConsumer;
	using VwapPoint = MarketData.VwapPoint;
	using VwapSettings = MarketData.VwapSettings;
	using VwapStatus = MarketData.Priority;
	using VwapUpdate = MarketData.OperationResult;
	
	/// <summary>
	/// Accumulates trades into one bar: total, buy and sell volume and a running volume-weighted
	/// price.
	/// </summary>
	public class VolumeBar
	{
		public readonly System.DateTime StartTime;

		private System.DateTime lastTradeTime;

		public System.DateTime LastTradeTime
		{
			get
			{
				return lastTradeTime;
			}
			private set
			{
				lastTradeTime = value;
			}
		}

		private System.DateTime endTime;

		public System.DateTime EndTime
		{
			get
			{
				return endTime;
			}
			private set
			{
				endTime = value;
			}
		}

		private double buyVolume;

		public double BuyVolume
		{
			get
			{
				return buyVolume;
			}
			private set
			{
				buyVolume = value;
			}
		}

		private double sellVolume;

		public double SellVolume
		{
			get
			{
				return sellVolume;
			}
			private set
			{
				sellVolume = value;
			}
		}

		private double totalVolume;

		public double TotalVolume
		{
			get
			{
				return totalVolume;
			}
			private set
			{
				totalVolume = value;
			}
		}

		private double vwap;

		public double Vwap
		{
			get
			{
				return vwap;
			}
			private set
			{
				vwap = value;
			}
		}

		private double priceVolumeSum;

		/// <summary>
		/// StartTime, EndTime and LastTradeTime all begin at leftTime, so an empty bar has zero
		/// length.
		/// </summary>
		public VolumeBar(System.DateTime leftTime)
		{
			this.LastTradeTime= (StartTime = this.EndTime=leftTime);
		}

		/// <summary>
		/// Vwap is the running sum of price times volume divided by total volume, e.g. trades of 2
		/// at 10 and 1 at 12 give (20 + 12) / 3 ≈ 10.667. If the only trades so far have zero
		/// volume, the division is 0.0 / 0.0 and Vwap becomes NaN.
		/// </summary>
		public void AddTrade(System.DateTime lastTradeTime, System.DateTime rightTime, double price, double volume, bool isBuy)
		{
			this.LastTradeTime = lastTradeTime;
			this.EndTime = rightTime;
			this.priceVolumeSum += volume * price;
			this.TotalVolume += volume;
			this.Vwap = this.priceVolumeSum / this.TotalVolume;
			if (isBuy)
			{
				this.BuyVolume += volume;
			}
			else
			{
				this.SellVolume += volume;
			}
		}

		/// <summary>
		/// Moves only the end time, so the owner can close the bar at a unique key time without
		/// altering its volume.
		/// </summary>
		public void SetEndTime(System.DateTime rightTime)
		{
			this.EndTime = rightTime;
		}
	}
	
	/// <summary>
	/// Builds volume bars from a chart's history and live trades and exposes the closed bars with
	/// the running extremes of bar volume.
	/// </summary>
	public class VolumeDotsIndicator : IQuoteListener, IInfoBarSource
	{
		/// <summary>
		/// Holds closed bars only, keyed by their unique end time; the bar being filled is kept
		/// separately in currentBar until it closes.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<System.DateTime, VolumeBar> barsByEndTime = new System.Collections.Generic.Dictionary<System.DateTime, VolumeBar>();
		
		/// <summary>
		/// Live trades received while history is loading are queued here and drained in order at
		/// the end of LoadHistory.
		/// </summary>
		private System.Collections.Generic.Queue<com.TalnoNor.Trading.message.Quote3Message> pendingQuotes = new System.Collections.Generic.Queue<com.TalnoNor.Trading.message.Quote3Message>();
		
		private TradingInstrument instrument;
		
		private ChartSeries chart;

		/// <summary>
		/// Returns a new list on each call, so callers can iterate it while bars are still being
		/// added.
		/// </summary>
		public System.Collections.Generic.List<VolumeBar> Bars
		{
			get
			{
				return System.Linq.Enumerable.ToList<VolumeBar>(this.barsByEndTime.Values);
			}
		}
		
		/// <summary>
		/// Starts at the lowest double so the first trade always raises it; Reset restores the same
		/// value.
		/// </summary>
		private double maxBarVolume = -1.7976931348623157E+308;

		public double MaxBarVolume
		{
			get
			{
				return this.maxBarVolume;
			}
			private set
			{
				this.maxBarVolume = value;
			}
		}

		/// <summary>
		/// Starts at the highest double so the first trade always lowers it.
		/// </summary>
		private double minBarVolume = 1.7976931348623157E+308;

		public double MinBarVolume
		{
			get
			{
				return this.minBarVolume;
			}
			private set
			{
				this.minBarVolume = value;
			}
		}

		public TradingInstrument Instrument
		{
			get
			{
				return this.instrument;
			}
			private set
			{
				this.instrument = value;
			}
		}

		public ChartSeries Chart
		{
			get
			{
				return this.chart;
			}
			set
			{
				this.SetChart(value);
			}
		}

		/// <summary>
		/// Tears down first (unsubscribe, cancel the load, clear every bar) so that no old trades
		/// or bars mix with the new chart; it is also called with the same chart to rebuild after a
		/// settings change.
		/// </summary>
		private void SetChart(ChartSeries newChart)
		{
			this.Unsubscribe();
			this.CancelLoading();
			if (this.chart != null)
			{
				this.chart = null;
			}
			this.Reset();
			// The indicator attaches only to charts whose Period and ChartDataType are both 0.
			// For any other chart it stays reset and unsubscribed.
			if (newChart != null && newChart.Period == 0 && newChart.ChartDataType == 0)
			{
				this.chart = newChart;
				this.Instrument = this.chart.GetInstrument();
                this.StartLoading();
				this.Subscribe();
			}
		}
		
		private VolumeBar currentBar;
		
		private System.Threading.CancellationTokenSource cancellationSource;
		
		private System.Threading.Tasks.Task loadTask;
		public bool IsProcessing;

		public VolumeBar CurrentBar
		{
			get
			{
				return this.currentBar;
			}
			private set
			{
				this.currentBar = value;
			}
		}

		/// <summary>
		/// Registers this object for trade messages of the chart's instrument; a chart or quote
		/// source that is null leaves it unsubscribed.
		/// </summary>
		private void Subscribe()
		{
			if (this.chart == null)
			{
				return;
			}
			MarketDataSource dataSource = this.chart.Quotes;
			if (dataSource == null)
			{
				return;
			}
			dataSource.SubscribeListener(this.chart.InstrumentDescription, this, TradeHistory.SubscriptionFlags.Trades, TradeHistory.SubscriptionSource.Default);
		}
		
		/// <summary>
		/// Uses the same instrument, flags and source as Subscribe so that the exact registration
		/// is removed.
		/// </summary>
		private void Unsubscribe()
		{
			if (this.chart == null)
			{
				return;
			}
			MarketDataSource dataSource = this.chart.Quotes;
			if (dataSource == null)
			{
				return;
			}
			dataSource.UnsubscribeListener(this.chart.InstrumentDescription, this, TradeHistory.SubscriptionFlags.Trades, TradeHistory.SubscriptionSource.Default);
		}
		
		/// <summary>
		/// Runs LoadHistory on a new task whose token CancelLoading can cancel; the token is also
		/// checked inside the loop, so cancellation stops a load already running.
		/// </summary>
		private void StartLoading()
		{
			if (this.chart != null)
			{
				this.cancellationSource = new System.Threading.CancellationTokenSource();
				this.loadTask = new System.Threading.Tasks.Task(new System.Action(this.LoadHistory), this.cancellationSource.Token);
				this.loadTask.Start();
			}
		}
		
		private void CancelLoading()
		{
			if (this.cancellationSource != null)
			{
				this.cancellationSource.Cancel();
			}
		}

		/// <summary>
		/// Turns each chart interval into one trade at the midpoint of Values[0] and Values[1]. In
		/// TickCount mode each interval counts 1 and its side comes from the move against the
		/// previous midpoint; the first interval and unchanged prices get no side and are skipped.
		/// Otherwise the aggressor flag decides, and auction trades count as sells unless
		/// IgnoreAuctionTrades is set.
		/// </summary>
		private void LoadHistory()
		{
			try
			{
				System.Threading.CancellationToken token = this.cancellationSource.Token;
				// While this is true, newQuote queues live trades instead of adding them, which
				// keeps them behind the history.
				this.IsProcessing = true;
				for (int index = 0; index < this.chart.Count; index++)
				{
					PriceInterval interval = this.chart.GetInterval(index);
					double price = (interval.Values[0] + interval.Values[1]) / 2.0;
					double volume = interval.Volume;
					bool? isBuy = default(bool?);
					if (this.Instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.TickCount)
					{
						volume = 1.0;
						if (index > 0)
						{
							PriceInterval previousInterval = this.chart.GetInterval(index - 1);
							double previousPrice = (previousInterval.Values[0] + previousInterval.Values[1]) / 2.0;
							if (price > previousPrice)
							{
								isBuy = new bool?(true);
							}
							else if (price < previousPrice)
							{
								isBuy = new bool?(false);
							}
						}
					}
					else
					{
						switch (interval.AgressorFlag)
						{
						case com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Ask:
							isBuy = new bool?(true);
							break;
						case com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Bid:
							isBuy = new bool?(false);
							break;
						case com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Auction:
							if (!this.Settings.IgnoreAuctionTrades)
							{
								isBuy = new bool?(false);
							}
							break;
						}
					}
					if (isBuy != null)
					{
						// A bar's end reaches the next interval's left time, so adjacent bars
						// meet; the last interval uses its own right time.
						System.DateTime rightTime = (index < this.chart.Count - 1) ? this.chart.GetInterval(index + 1).LeftTime : interval.RightTime;
						this.AddTrade(interval.RightTime, rightTime, price, volume, isBuy.Value);
					}
					token.ThrowIfCancellationRequested();
				}
				// Drains trades that arrived during the load before IsProcessing is cleared, so
				// they are added after all history.
				while (this.pendingQuotes.Count > 0)
				{
					this.ProcessTrade(this.pendingQuotes.Dequeue());
					token.ThrowIfCancellationRequested();
				}
			}
			catch (System.OperationCanceledException)
			{
			}
			finally
			{
				// Runs on completion and on cancellation, so the token source is disposed and the
				// processing flag cleared either way.
				if (this.cancellationSource != null)
				{
					this.cancellationSource.Dispose();
				}
				this.cancellationSource = null;
				this.IsProcessing = false;
			}
		}
		
		/// <summary>
		/// Handles only Quote3Message instances and ignores other quote types.
		/// </summary>
		public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
		{
			com.TalnoNor.Trading.message.Quote3Message quote3Message = message as com.TalnoNor.Trading.message.Quote3Message;
			if (quote3Message != null)
			{
				// Once any trade is queued, later ones queue too, so live trades are never applied
				// out of arrival order.
				if (this.IsProcessing || this.pendingQuotes.Count > 0)
				{
					this.pendingQuotes.Enqueue(quote3Message);
					return;
				}
				this.ProcessTrade(quote3Message);
			}
		}
		
		/// <summary>
		/// Only trades with LType 0 or Bid are added. Volume is 1 per trade in TickCount mode,
		/// otherwise the trade size; price is the trade price when the chart's HistoryType is 4,
		/// otherwise the midpoint of the instrument's last ask and bid.
		/// </summary>
		private void ProcessTrade(com.TalnoNor.Trading.message.Quote3Message quote3)
		{
			if (quote3.LType == 0 || quote3.LType == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Bid)
			{
				double volume = (this.Instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.TickCount) ? 1.0 : quote3.Size;
				double price = (this.chart.HistoryType == 4) ? quote3.Price : ((this.Instrument.LastQuote.Ask + this.Instrument.LastQuote.Bid) / 2.0);
				bool isBuy = quote3.LType == com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType.Ask;
				this.AddTrade(quote3.cTime, quote3.cTime, price, volume, isBuy);
			}
		}

		/// <summary>
		/// Closes the current bar when a new one is needed, stores it under a unique end time and
		/// starts the next bar at that time. Duplicate keys are stepped by 100 ticks: a second bar
		/// closing at T is stored at T + 100 ticks, a third at T + 200. The extremes are compared
		/// with the current bar's running total after each trade.
		/// </summary>
		private void AddTrade(System.DateTime lastTradeTime, System.DateTime rightTime, double price, double volume, bool isBuy)
		{
			if (this.IsNewBarRequired(lastTradeTime, price))
			{
				if (this.CurrentBar != null)
				{
					while (this.barsByEndTime.ContainsKey(lastTradeTime))
					{
						lastTradeTime = lastTradeTime.AddTicks(100L);
					}
					this.CurrentBar.SetEndTime(lastTradeTime);
					this.barsByEndTime.Add(this.CurrentBar.EndTime, this.CurrentBar);
				}
				this.CurrentBar = new VolumeBar(lastTradeTime);
			}
			this.CurrentBar.AddTrade(lastTradeTime, rightTime, price, volume, isBuy);
			if (this.CurrentBar.TotalVolume > this.MaxBarVolume)
			{
				this.MaxBarVolume = this.CurrentBar.TotalVolume;
			}
			if (this.CurrentBar.TotalVolume < this.MinBarVolume)
			{
				this.MinBarVolume = this.CurrentBar.TotalVolume;
			}
		}
		
		public VolumeDotsSettings Settings = new VolumeDotsSettings();

		/// <summary>
		/// Runs before the trade is added. ByTime closes a bar once the trade is strictly more than
		/// TimeRange past its start. ByVolume closes it once its total has reached MaxVolume, so a
		/// bar can overshoot: at 900 with MaxVolume 1000, a trade of 300 gives 1200 and the next
		/// trade starts a new bar. ByPrice starts a new bar whenever the price differs from the
		/// bar's VWAP, None gives each trade its own bar, and any other value never closes one.
		/// </summary>
		private bool IsNewBarRequired(System.DateTime dateTime, double price)
		{
			if (this.CurrentBar == null)
			{
				return true;
			}
			switch (this.Settings.AggregationScheme)
			{
			case com.TalnoNor.Trading.cache.CalculationType.ByTime:
				return dateTime - this.CurrentBar.StartTime > this.Settings.TimeRange;
			case com.TalnoNor.Trading.cache.CalculationType.ByVolume:
				return this.CurrentBar.TotalVolume >= this.Settings.MaxVolume;
			case com.TalnoNor.Trading.cache.CalculationType.ByPrice:
				return this.CurrentBar.Vwap != price;
			case com.TalnoNor.Trading.cache.CalculationType.None:
				return true;
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Clears the queue as well as the bars, so trades meant for an old chart are never
		/// replayed.
		/// </summary>
		private void Reset()
		{
			this.barsByEndTime.Clear();
			this.pendingQuotes.Clear();
			this.CurrentBar = null;
			this.MaxBarVolume = double.MinValue;
			this.MinBarVolume = double.MaxValue;
		}
		
		/// <summary>
		/// Builds the four editor items with sort indices 10 to 13. The scheme combo stores the
		/// enum as an int and hides or shows its two dependents. TimeRange is shown as whole
		/// minutes (90 seconds shows as 1) and only for scheme 0, and MaxVolume only for scheme 1,
		/// matching the ByTime and ByVolume combo values.
		/// </summary>
		public System.Collections.ArrayList Properties
		{
			get
			{
				System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
				int order = 10;
				OrderProperty property = new OrderProperty("VolumeDots.AggregationSchemes", (int)this.Settings.AggregationScheme, 185, "property.VolumeDots")
				{
					SortIndex = order++,
					DecimalPlaces = 0,
					Items = new object[]
					{
						new com.TalnoNor.Trading.util.Utils.ComboItem(Localizer.Translate("property.VolumeDots.AggregationSchemes.None"), 3),
						new com.TalnoNor.Trading.util.Utils.ComboItem(Localizer.Translate("property.VolumeDots.AggregationSchemes.ByTime"), 0),
						new com.TalnoNor.Trading.util.Utils.ComboItem(Localizer.Translate("property.VolumeDots.AggregationSchemes.ByVolume"), 1),
						new com.TalnoNor.Trading.util.Utils.ComboItem(Localizer.Translate("property.VolumeDots.AggregationSchemes.ByPrice"), 2)
					},
					DependentNames = new System.Collections.Generic.List<string>
					{
						"VolumeDots.TimeRange",
						"VolumeDots.MaxVolume"
					},
					RefreshMode = PropertyEditorKind.HideandShowProps
				};
				arrayList.Add(property);
				property = new OrderProperty("VolumeDots.TimeRange", (int)this.Settings.TimeRange.TotalMinutes, 0, "property.VolumeDots")
				{
					MinValue = 0.0,
					SortIndex = order++,
					CompareValue = new int[1],
					RefreshMode = PropertyEditorKind.HideandShowProps,
					IsVisible = (this.Settings.AggregationScheme == com.TalnoNor.Trading.cache.CalculationType.ByTime)
				};
				arrayList.Add(property);
				property = new OrderProperty("VolumeDots.MaxVolume", this.Settings.MaxVolume, 0, "property.VolumeDots")
				{
					MinValue = 0.0,
					SortIndex = order++,
					CompareValue = new int[]
					{
						1
					},
					RefreshMode = PropertyEditorKind.HideandShowProps,
					IsVisible = (this.Settings.AggregationScheme == com.TalnoNor.Trading.cache.CalculationType.ByVolume)
				};
				arrayList.Add(property);
				property = new OrderProperty("property.VolumeDots.IgnoreAuctionTrades", this.Settings.IgnoreAuctionTrades, 4, "property.VolumeDots")
				{
					SortIndex = order++,
					Tooltip = Localizer.Translate("property.VolumeDots.IgnoreAuctionTrades.Tooltip")
				};
				arrayList.Add(property);
				return arrayList;
			}
		}
		
		/// <summary>
		/// Copies the edited values back into Settings and leaves any setting whose item is missing
		/// unchanged. It then reattaches the same chart, which reloads all history under the new
		/// settings.
		/// </summary>
		public void callBack(System.Collections.ArrayList properties)
		{
			OrderProperty property = OrderProperty.Find(properties, "VolumeDots.AggregationSchemes");
			if (property != null)
			{
				this.Settings.AggregationScheme = (com.TalnoNor.Trading.cache.CalculationType)property.Value;
			}
			property = OrderProperty.Find(properties, "VolumeDots.TimeRange");
			if (property != null)
			{
				this.Settings.TimeRange = System.TimeSpan.FromMinutes(((int)property.Value));
			}
			property = OrderProperty.Find(properties, "VolumeDots.MaxVolume");
			if (property != null)
			{
				this.Settings.MaxVolume = (int)property.Value;
			}
			property = OrderProperty.Find(properties, "property.VolumeDots.IgnoreAuctionTrades");
			if (property != null)
			{
				this.Settings.IgnoreAuctionTrades = (bool)property.Value;
			}
			this.SetChart(this.Chart);
		}
	}
	
	/// <summary>
	/// Defaults are a one-minute time range, a 1000 volume threshold and auction trades ignored.
	/// AggregationScheme starts at the enum's zero value, which the combo lists under ByTime.
	/// </summary>
	public class VolumeDotsSettings
	{
		public com.TalnoNor.Trading.cache.CalculationType AggregationScheme;
		
		public System.TimeSpan TimeRange = System.TimeSpan.FromMinutes(1.0);
		
		public int MaxVolume = 1000;
		
		public bool IgnoreAuctionTrades = true;
	}
	
	/// <summary>
	/// Keeps a list of VWAP series over time ranges, answers point lookups by time and feeds live
	/// quotes into the series that covers each quote's time.
	/// </summary>
	public class VwapIndicator : System.IDisposable, IQuoteListener
	{
		private int phase;

		public int Phase
		{
			get
			{
				return this.phase;
			}
			set
			{
				this.phase = value;
			}
		}

		/// <summary>
		/// Read once from the renderer in the constructor; each series gets its own clone in
		/// CreateSeries.
		/// </summary>
		private readonly VwapSettings settings;

		private DataProvider dataProvider;

		private readonly System.Collections.Generic.List<VwapSeries> seriesList;
		
		private VwapSeries currentSeries;
		
		private ChartRenderer renderer;
		
		private readonly System.Threading.CancellationTokenSource cancellationSource;
		
		private VwapStatus status;

		/// <summary>
		/// Live quotes are held here while status is Normal, that is while CalculateVwap runs, and
		/// are replayed when the status becomes High.
		/// </summary>
		private readonly System.Collections.Generic.Queue<com.TalnoNor.Trading.message.QuoteMessage> pendingQuotes;

		private const string NoDataMessageKey = "VWAP.Message.NoDataForVWAP";

		/// <summary>
		/// Builds the series for the configured range first and then appends every series from
		/// CreateAllSeries, so FindSeries finds the CreateSeries entries first.
		/// </summary>
		public VwapIndicator(ChartRenderer renderer, DataProvider dataProvider)
		{
			this.renderer = renderer;
			this.settings = renderer.GetVWAPSettings();
			this.dataProvider = dataProvider;
			this.seriesList = new System.Collections.Generic.List<VwapSeries>();
			this.CreateSeries();
			foreach (VwapSeries current in VwapSeries.CreateAllSeries(this.settings, dataProvider))
			{
				this.seriesList.Add(current);
			}
			this.SetStatus(VwapStatus.Low, "");
			this.pendingQuotes = new System.Collections.Generic.Queue<com.TalnoNor.Trading.message.QuoteMessage>();
			this.cancellationSource = new System.Threading.CancellationTokenSource();
		}
		
		public VwapPoint GetVwapAt(long ticks)
		{
			// Requests past the last received data are clamped to LastUpdate, so the newest
			// point is returned.
			if (ticks > this.dataProvider.LastUpdate.Ticks)
			{
				ticks = this.dataProvider.LastUpdate.Ticks;
			}
			// Returns null when no series covers the time or the series has no point there.
			return this.FindSeries(ticks)?.GetPointAt(ticks);
		}
		
		/// <summary>
		/// The right edge is clamped to LastUpdate and looked up first. When that finds nothing and
		/// the range crosses midnight, the series holding the last tick before the right edge's
		/// date is searched for any point in the range. For example, 22:00 Monday to 01:00 Tuesday
		/// falls back to the series containing Monday 23:59:59.9999999.
		/// </summary>
		public VwapPoint GetVwapInRange(long leftTimeTicks, long rightTimeTicks)
		{
			if (rightTimeTicks > this.dataProvider.LastUpdate.Ticks)
			{
				rightTimeTicks = this.dataProvider.LastUpdate.Ticks;
			}
			VwapPoint point = this.FindSeries(rightTimeTicks)?.GetPointAt(rightTimeTicks);
			if (point == null)
			{
				System.DateTime leftDate = new System.DateTime(leftTimeTicks).Date;
				System.DateTime rightDate = new System.DateTime(rightTimeTicks).Date;
				if (leftDate != rightDate)
				{
					point = this.FindSeries(rightDate.AddTicks(-1L).Ticks)?.FindPointInRange(leftTimeTicks, rightTimeTicks);
				}
			}
			return point;
		}
		
		/// <summary>
		/// With UseVolumeHistory and HistorySettings set, series cover From to To and empty ones
		/// are dropped; otherwise they run from a border derived from LastUpdate up to LastUpdate
		/// and are kept even when empty.
		/// </summary>
		private void CreateSeries()
		{
			bool useCustomPeriod = this.settings.UseVolumeHistory && this.settings.HistorySettings != null;
			long leftBorder = VwapSeries.GetLeftBorder(this.settings, useCustomPeriod ? this.settings.HistorySettings.From : this.dataProvider.LastUpdate, useCustomPeriod);
			long endTicks = useCustomPeriod ? this.settings.HistorySettings.To.Ticks : this.dataProvider.LastUpdate.Ticks;
			while (leftBorder < endTicks)
			{
				VwapSeries series = VwapSeries.Create(this.settings.Clone(), this.dataProvider, leftBorder);
				if (!series.IsEmpty || !useCustomPeriod)
				{
					this.seriesList.Add(series);
				}
				leftBorder = VwapSeries.GetNextLeftBorder(this.settings, leftBorder);
			}
		}
		
		/// <summary>
		/// Sets status Normal so live quotes queue, subscribes, then calculates series in list
		/// order until one starts at or after the latest update or cancellation is requested. Any
		/// exception ends the loop quietly. Unless cancelled, status becomes High, which replays
		/// the queued quotes; the no-data message is sent when every calculated series has no
		/// points, including when none was calculated.
		/// </summary>
		public void CalculateVwap()
		{
			try
			{
				if (!this.cancellationSource.IsCancellationRequested)
				{
					List<VwapSeries> calculated = new List<VwapSeries>();
					try
					{
						this.SetStatus(VwapStatus.Normal, "");
						this.Subscribe();
						System.DateTime latest = this.dataProvider.LastUpdate;
						foreach (VwapSeries series in this.seriesList)
						{
							if (series.Bounds.From >= latest.Ticks)
							{
								break;
							}
							System.Threading.CancellationToken token = this.cancellationSource.Token;
							List<PriceInterval> intervals = this.dataProvider.GetVwapQuotes(this.settings, series.Bounds, latest, token);
							series.Calculate(intervals, latest, token);
							calculated.Add(series);
							if (this.cancellationSource.IsCancellationRequested)
							{
								break;
							}
						}
					}
					catch
					{
					}
					finally
					{
						string message = string.Empty;
						if (!this.cancellationSource.IsCancellationRequested)
						{
							if (System.Linq.Enumerable.All<VwapSeries>(calculated, (VwapSeries c) => c.HasNoPoints))
							{
								message = NoDataMessageKey;
							}
							this.SetStatus(VwapStatus.High, message);
						}
					}
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Checks the last matched series first, then scans the list and caches the first series
		/// whose bounds contain the time.
		/// </summary>
		private VwapSeries FindSeries(long ticks)
		{
			if (this.currentSeries != null && this.currentSeries.Bounds.Contains(ticks))
			{
				return this.currentSeries;
			}
			for (int i = 0; i < this.seriesList.Count; i++)
			{
				VwapSeries series = this.seriesList[i];
				if (series.Bounds.Contains(ticks))
				{
					this.currentSeries = series;
					return this.currentSeries;
				}
			}
			return null;
		}
		
		public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
		{
			// Once anything is queued, later quotes queue too, so they are replayed in arrival
			// order.
			if (this.status == VwapStatus.Normal || this.pendingQuotes.Count > 0)
			{
				this.pendingQuotes.Enqueue(message);
				return;
			}
			this.ProcessQuote(message);
		}
		
		/// <summary>
		/// Sets status to Critical directly rather than through SetStatus, so no queue flush or
		/// message update happens; the renderer is null-checked because Dispose clears it.
		/// </summary>
		private void ProcessQuote(com.TalnoNor.Trading.message.QuoteMessage message)
		{
			VwapPoint point = this.FindSeries(message.cTime.Ticks)?.AddQuote(message);
			if (point != null)
			{
				this.status = VwapStatus.Critical;
				this.renderer?.UpdateVWAP(new VwapUpdate(this.status, point));
			}
		}
		
		/// <summary>
		/// Subscribes to trades when the history step, or without HistorySettings the instrument's
		/// default history type, equals 4, and otherwise to quotes.
		/// </summary>
		private void Subscribe()
		{
			if (this.settings.Instrument != null)
			{
				TradeHistory.SubscriptionFlags bTypeToSubscribe = ((this.settings.HistorySettings != null) ? this.settings.HistorySettings.Step : this.settings.Instrument.DefaultChartHistoryType) == 4 ? TradeHistory.SubscriptionFlags.Trades : TradeHistory.SubscriptionFlags.Quotes;
				this.settings.Instrument.SubscribeListener(this, bTypeToSubscribe, TradeHistory.SubscriptionSource.Default, true);
			}
		}
		
		/// <summary>
		/// Derives the flag the same way as Subscribe, so it removes the matching registration
		/// while the settings stay unchanged.
		/// </summary>
		private void Unsubscribe()
		{
			if (this.settings.Instrument != null)
			{
				TradeHistory.SubscriptionFlags bTypeToSubscribe = ((this.settings.HistorySettings != null) ? this.settings.HistorySettings.Step : this.settings.Instrument.DefaultChartHistoryType) == 4 ? TradeHistory.SubscriptionFlags.Trades : TradeHistory.SubscriptionFlags.Quotes;
				this.settings.Instrument.UnsubscribeListener(this, bTypeToSubscribe, TradeHistory.SubscriptionSource.Default);
			}
		}
		
		/// <summary>
		/// Repeating the current status does nothing and sends no update. Moving to High replays
		/// the queue before the new status is stored and reported.
		/// </summary>
		private void SetStatus(VwapStatus status, string message = "")
		{
			if (this.status == status)
			{
				return;
			}
			if (status == VwapStatus.High)
			{
				this.FlushPendingQuotes();
			}
			this.status = status;
			this.renderer.UpdateVWAP(new VwapUpdate(status, message));
		}
		
		private void FlushPendingQuotes()
		{
			while (this.pendingQuotes.Count > 0)
			{
				this.ProcessQuote(this.pendingQuotes.Dequeue());
			}
		}
		
		/// <summary>
		/// Cancels any running calculation, unsubscribes and drops the provider and renderer; any
		/// exception during teardown is swallowed.
		/// </summary>
		public void Dispose()
		{
			try
			{
				this.cancellationSource.Cancel();
				this.Unsubscribe();
				this.dataProvider = null;
				this.renderer = null;
			}
			catch
			{
			}
		}
	}
}
