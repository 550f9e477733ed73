/*
 * Computes a volume-weighted average price on the chart from one-minute bars loaded apart from the
 * chart series, then extends it with live data. A status field drives the flow: the first Update
 * requests the minute history, and OnLoaded passes it to ProcessVWAPHistory. That method feeds
 * each bar into VWAPCalculator, oldest first, and marks the history processed. From then on only
 * Completed updates add points, taken from the last trade or quote.
 */
using System;
using System.Drawing;
using TradeApi;
using TradeApi.History;
using TradeApi.Indicators;
using TradeApi.Instruments;
using TradeApi.ToolBelt;
using Runtime.Script;

namespace Volume
{
	/// <summary>
	/// Plots VWAP from minute bars requested separately from the chart. Typical price times volume
	/// is accumulated within a cycle of DaysCount days, limited to a daily time window.
	/// </summary>
	public class VWAP : IndicatorBuilder
	{
		private enum VWAPHistoryStatus
		{
			Invalid = -1,
			None = 0,
			Loading,
			Processed
		}

		/// <summary>
		/// Moves None → Loading → Processed. Invalid is set in Init for unsupported chart types,
		/// and Update then does nothing.
		/// </summary>
		private VWAPHistoryStatus vwapHistoryStatus;
		private HistoricalRequest vwapHistoricalRequest;
        private VWAPCalculator calculator;

        [InputParameter(InputType.Integer, "Days number", 0)]
		[SimpleNumeric(1, 366, 0, 1)]
		public int DaysCount = 1;

		[InputParameter(InputType.Time, "Start/End day time", 1)]
		public TimeInterval TimeInterval = new TimeInterval();

		public VWAP()
		{
            // Init credentials
            Credentials.ProjectName = "Volume Weighted Average Price";
			// Init Lines
			Lines.Set("VWAP");
			Lines["VWAP"].Color = Color.DodgerBlue;
			Lines["VWAP"].Width = 2;

            SeparateWindow = false;
		}

        public override void Init()
        {
            calculator = new VWAPCalculator(DaysCount, TimeInterval);

            ScriptShortName = $"VWAP({DaysCount})";
			HistoricalRequest hr = HistoryDataSeries.HistoricalRequest;
			if (calculator.IsValidTimeFrame(hr))
			{
				// The handler is attached only for supported chart types.
				HistoricalDataManager.OnLoaded += OnLoaded;
				// Minute bars for the chart's instrument and data type feed the calculation
				// whatever the chart's own period is.
				vwapHistoricalRequest = new TimeHistoricalRequest(hr.Instrument, hr.DataType, Period.Minute, 1);
			}
			else
			{
				vwapHistoryStatus = VWAPHistoryStatus.Invalid;
			}
		}

		private void OnLoaded(HistoricalData historicalData)
		{
			var barData = historicalData as BarData;
			// Ignores non-bar data and any load event that arrives when no request is pending.
			if (vwapHistoryStatus != VWAPHistoryStatus.Loading || barData == null)
				return;
			ProcessVWAPHistory(historicalData);
		}

		public override void Update(TickStatus args)
		{
			switch (vwapHistoryStatus)
			{
				case VWAPHistoryStatus.None:
					LoadVWAPHistory();
					break;
				case VWAPHistoryStatus.Processed:
					// Once history is processed, only Completed ticks add a point, using the
					// current local time and the instrument's last price and size.
					if (args == TickStatus.Completed)
					{
						DateTime dateTime = Tools.TimeConvertor.UtcToCurrentTimeZone(DateTime.UtcNow);
						double volume = GetLastSize();
						double price = GetLastPrice();
						UpdateVWAPLine(dateTime, volume, price);
					}
					break;
			}
		}

		private void LoadVWAPHistory()
		{
			if (HistoryDataSeries != null && HistoryDataSeries.Count > 0)
			{
				vwapHistoryStatus = VWAPHistoryStatus.Loading;

				// Offset Count − 1 is the oldest chart bar, so the request covers from that bar to
				// the start of tomorrow in local time.
				DateTime fromUtcDateTime = HistoryDataSeries.GetTimeUtc(HistoryDataSeries.Count -1);
				DateTime toUtcDateTime = Tools.TimeConvertor.СurrentTimeZoneToUtc(DateTime.Now.Date.AddDays(1));
				var interval = new Interval(fromUtcDateTime, toUtcDateTime);

				HistoricalDataManager.Get(vwapHistoricalRequest, interval);
			}
		}

		private void ProcessVWAPHistory(HistoricalData historicalData)
		{
			var barData = historicalData as BarData;
			if (barData != null)
			{
				// Iterates from the oldest bar to the newest, since the running sums and cycle
				// changes depend on time order.
				for (int i = barData.Count - 1; i >= 0; i--)
				{
					// Trade charts weight by bar volume; other data types weight by tick count.
					double volumeBar = barData.HistoricalRequest.DataType == DataType.Trades
						? barData.GetVolume(i)
						: barData.GetTicks(i);
					double priceBar = barData.GetValue(PriceType.Typical, i);
					DateTime dateTimeBarUtc = historicalData.GetTimeUtc(i);
					// Minute bars with no matching chart bar are skipped. The rest are written at
					// the chart offset that was found.
					int localOffset = HistoryDataSeries.FindInterval(dateTimeBarUtc);
					if (localOffset != -1)
					{
						DateTime dateTimeBarLocal = Tools.TimeConvertor.UtcToCurrentTimeZone(dateTimeBarUtc);
						UpdateVWAPLine(dateTimeBarLocal, volumeBar, priceBar, localOffset);
					}
				}
			}
			vwapHistoryStatus = VWAPHistoryStatus.Processed;
		}

		private void UpdateVWAPLine(DateTime dateTime, double volume, double price, int offset = 0)
		{
			calculator.CalculateVWAP(dateTime, volume, price);
			// The line is written for any time inside the cycle, so outside the daily window it
			// repeats the last VWAP.
			if (calculator.AllowSetVWAP(dateTime))
			{
				Lines["VWAP"].SetValue(calculator.LastVWAPValue, offset);
			}
		}

		private double GetLastPrice()
		{
			switch (HistoryDataSeries.HistoricalRequest.DataType)
			{
				case DataType.BID:
					return InstrumentsManager.Current.DayInfo.LastBBO.Bid;
				case DataType.ASK:
					return InstrumentsManager.Current.DayInfo.LastBBO.Ask;
				case DataType.Trades:
					return InstrumentsManager.Current.DayInfo.LastTrade.Price;
				default:
					return double.NaN;
			}
		}

		private double GetLastSize()
		{
			switch (InstrumentsManager.Current.Type)
			{
				case InstrumentType.Index:
				case InstrumentType.IndicativeIndex:
				case InstrumentType.Synthetic:
					// Indices and synthetics report a size of 1, so each live point counts with
					// equal weight.
					return 1;
			}
			switch (HistoryDataSeries.HistoricalRequest.DataType)
			{
				case DataType.BID:
					return InstrumentsManager.Current.DayInfo.LastBBO.BidSize;
				case DataType.ASK:
					return InstrumentsManager.Current.DayInfo.LastBBO.AskSize;
				case DataType.Trades:
					return InstrumentsManager.Current.DayInfo.LastTrade.Size;
				default:
					return double.NaN;
			}
		}

        /// <summary>
        /// Holds the running sums and the current cycle. Points must arrive in rising time order,
        /// because a point at or after the cycle end starts a new cycle and resets the sums.
        /// </summary>
        public class VWAPCalculator
        {
			public int DaysCount { get; private set; }
			public TimeInterval TimeInterval { get; private set; }
			public double SumSize { get; private set; }
			public double SumPriceSize { get; private set; }
			public double LastVWAPValue { get; private set; }
			public Interval CurrentCycleInterval { get; private set; }

			public VWAPCalculator(int daysCount, TimeInterval timeInterval)
			{
				DaysCount = daysCount;
				TimeInterval = timeInterval;
			}

			public void CalculateVWAP(DateTime dateTime, double volume, double price)
			{
				if (TryCreateNewCycle(dateTime))
				{
					SumSize = 0;
					SumPriceSize = 0;
					LastVWAPValue = 0;
				}
				if (AllowCalculateVWAP(dateTime))
				{
					SumSize += volume;
					SumPriceSize += price * volume;
					// Example: 100 at 10.0 then 300 at 12.0 gives (1000 + 3600) / 400 = 11.5.
					LastVWAPValue = SumPriceSize / SumSize;
				}
			}

			/// <summary>
			/// Accepts time-based and Heikin Ashi requests unless their period is Period.Min, and
			/// Kagi or point-and-figure requests unless built from bid or ask. Any other request
			/// type is rejected.
			/// </summary>
			public bool IsValidTimeFrame(HistoricalRequest historicalRequest)
			{
				{
					var thr = historicalRequest as TimeHistoricalRequest;
					if (thr != null && thr.Period != Period.Min)
						return true;
				}
				{
					var krs = historicalRequest as KagiHistoricalRequest;
					if (krs != null && krs.BuildFrom != BuildFrom.UsingBid && krs.BuildFrom != BuildFrom.UsingAsk)
						return true;
				}
				{
					var pfhr = historicalRequest as PointAndFigureHistoricalRequest;
					if (pfhr != null && pfhr.BuildFrom != BuildFrom.UsingBid && pfhr.BuildFrom != BuildFrom.UsingAsk)
						return true;
				}
				{
					var habr = historicalRequest as HeikinAshiHistoricalRequest;
					if (habr != null && habr.Period != Period.Min)
						return true;
				}

				return false;
			}

			public bool AllowSetVWAP(DateTime dateTime)
			{
				return CurrentCycleInterval != null 
					&& CurrentCycleInterval.FromUtc <= dateTime 
					&& CurrentCycleInterval.ToUtc >= dateTime;
			}

			private bool AllowCalculateVWAP(DateTime dateTime)
			{
				if (AllowSetVWAP(dateTime))
				{
					// A From later than To means the window wraps midnight, e.g. 22:00 to 06:00
					// accepts 23:00 and 05:00 but not 12:00. From is inclusive and To exclusive.
					if (TimeInterval.From > TimeInterval.To)
					{
						return dateTime.TimeOfDay >= TimeInterval.From || dateTime.TimeOfDay < TimeInterval.To;
					}
					return dateTime.TimeOfDay >= TimeInterval.From && dateTime.TimeOfDay < TimeInterval.To;
				}

				return false;
			}

			private bool TryCreateNewCycle(DateTime dateTime)
			{
				if (CurrentCycleInterval == null || CurrentCycleInterval.ToUtc <= dateTime)
				{
					CurrentCycleInterval = CreateCycleInterval(dateTime);
					return true;
				}
				else { return false; }
			}

			private Interval CreateCycleInterval(DateTime dateTime)
			{
				DateTime fromDate = dateTime.Date;
				// When the old cycle ended on this same date, the new one starts the next day.
				// Example with DaysCount 1 and 09:30–16:00: a point at 17:00 on day D ends the D
				// cycle and opens D+1 from 09:30 to just before 16:00.
				if (CurrentCycleInterval != null && CurrentCycleInterval.ToUtc.Date == fromDate)
				{
					fromDate = fromDate.AddDays(1);
				}

				bool isUseCalendarDays = TimeInterval.From > TimeInterval.To;
				DateTime fromUtc = fromDate.Add(TimeInterval.From);
				// The end lies DaysCount − 1 days after the start, plus one day when the window
				// wraps midnight, and subtracting one tick keeps To exclusive. Example: DaysCount
				// 2 and 09:30–16:00 from day D gives D 09:30 to one tick before D+1 16:00.
				DateTime toUtc = fromDate.AddDays(DaysCount - 1).Add(isUseCalendarDays ? TimeInterval.To.Add(TimeSpan.FromDays(1)) : TimeInterval.To);
				toUtc = toUtc.AddTicks(-1);

                return new Interval(fromUtc, toUtc);
            }
        }
	}
}
