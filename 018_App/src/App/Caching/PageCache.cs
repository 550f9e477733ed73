/*
 * Keeps PTAX points from the session data cache, keyed by date, and combines them with a VWAP
 * series for the FRP0 instrument to produce future prices per point. Start looks up the two
 * instruments, subscribes to PtaxDataReceived and sends a PtaxRequest. Each received batch widens
 * the firstDate–lastDate span, stores that date's points and raises DataReceived. GetVWAPSettings
 * builds the VWAP range from that span when RestartCalculation creates the calculator, and
 * UpdateVWAP raises CalculationCompleted once the calculator reports completion.
 */
using ae;
using bm;
using bq;
using hv;
using ho;
using Trading.Orders;
using com.TalnoNor.Trading.cache;
using PTAXData = com.TalnoNor.Trading.cache.PTAXData;
using com.TalnoNor.Trading.VWAP;
using LorbeVik.Cache.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppContext = hv.AppContext;
using ChartRenderer = Trading.Scheduling.IVwapConsumer;

namespace App.Caching
{
	public class PageCache : ChartRenderer, IDisposable
	{
		/// <summary>
		/// One inner dictionary per snapshot date; a later snapshot for the same date replaces the
		/// whole inner dictionary rather than merging types.
		/// </summary>
		public readonly Dictionary<DateTime, Dictionary<PTAXData.PointType, PtaxPoint>> PointsByDate = new Dictionary<DateTime, Dictionary<PTAXData.PointType, PtaxPoint>>();
		private const string ForwardPointsSymbol = "FRP0";

		private const string DollarSymbol = "DOL";

		/// <summary>
		/// Starts at MaxValue, and lastDate at MinValue, so the first snapshot sets both; until
		/// data arrives they keep these extremes.
		/// </summary>
		private DateTime firstDate = DateTime.MaxValue;

		private DateTime lastDate = DateTime.MinValue;

		public Instrument ForwardPointsInstrument;

		private Instrument dollarInstrument;

		private VwapIndicator vwapIndicator;

		private Action calculationCompleted;
		/// <summary>
		/// The compare-exchange loop retries whenever another thread swapped the delegate between
		/// the read and the write, so concurrent subscribers are not lost.
		/// </summary>
		public event Action CalculationCompleted
		{
			add
			{
				Action action = this.calculationCompleted;
				Action action2;
				do
				{
					action2 = action;
					Action value2 = (Action)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this.calculationCompleted, value2, action2);
				}
				while ((object)action != action2);
			}
			remove
			{
				Action action = this.calculationCompleted;
				Action action2;
				do
				{
					action2 = action;
					Action value2 = (Action)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this.calculationCompleted, value2, action2);
				}
				while ((object)action != action2);
			}
		}
		private Action<List<PtaxSnapshot>> dataReceived;
		public event Action<List<PtaxSnapshot>> DataReceived
		{
			add
			{
				Action<List<PtaxSnapshot>> action = this.dataReceived;
				Action<List<PtaxSnapshot>> action2;
				do
				{
					action2 = action;
					Action<List<PtaxSnapshot>> value2 = (Action<List<PtaxSnapshot>>)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this.dataReceived, value2, action2);
				}
				while ((object)action != action2);
			}
			remove
			{
				Action<List<PtaxSnapshot>> action = this.dataReceived;
				Action<List<PtaxSnapshot>> action2;
				do
				{
					action2 = action;
					Action<List<PtaxSnapshot>> value2 = (Action<List<PtaxSnapshot>>)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this.dataReceived, value2, action2);
				}
				while ((object)action != action2);
			}
		}
		/// <summary>
		/// Null when there is no current context or session; Start and Stop check for this before
		/// using it.
		/// </summary>
		private DataCache2 DataCache
		{
			get
			{
				return AppContext.Current?.Session?.DCache;
			}
		}

		public void Start()
		{
			if (this.DataCache != null)
			{
				// Takes the first instrument with that display name, or null if none exists.
				this.ForwardPointsInstrument = this.DataCache.Instruments.GetInstrumentsByDisplayName(ForwardPointsSymbol).FirstOrDefault();
				// Also requires SourceName to equal the symbol and the instrument to be a
				// continuous contract; otherwise the field stays null and expiry checks are
				// skipped.
				this.dollarInstrument = this.DataCache.Instruments.GetInstrumentsByDisplayName(DollarSymbol).FirstOrDefault((Instrument instrument) => instrument.SourceName == DollarSymbol && instrument.IsContiniousContract);
				// Subscribing before sending the request ensures the reply is handled.
				this.DataCache.PtaxDataReceived += this.OnPtaxDataReceived;
				this.DataCache.Request(new PtaxRequest());
			}
		}

		public void Stop()
		{
			if (this.DataCache != null)
			{
				this.DataCache.PtaxDataReceived -= this.OnPtaxDataReceived;
			}
			// Clears the points but leaves firstDate and lastDate as they were.
			this.PointsByDate.Clear();
		}

		public void Dispose()
		{
			this.Stop();
			this.ReleaseIndicator();
		}

		/// <summary>
		/// A batch with duplicate dates keeps the last snapshot for each date; an empty batch
		/// changes nothing but still raises DataReceived.
		/// </summary>
		private void OnPtaxDataReceived(List<PtaxSnapshot> data)
		{
			for (int i = 0; i < data.Count; i++)
			{
				PtaxSnapshot snapshot = data[i];
				if (this.firstDate > snapshot.Date)
				{
					this.firstDate = snapshot.Date;
				}
				if (this.lastDate < snapshot.Date)
				{
					this.lastDate = snapshot.Date;
				}
				if (this.PointsByDate.ContainsKey(snapshot.Date))
				{
					this.PointsByDate[snapshot.Date] = snapshot.PointsByType;
				}
				else
				{
					this.PointsByDate.Add(snapshot.Date, snapshot.PointsByType);
				}
			}
			this.dataReceived?.Invoke(data);
		}

		public void RestartCalculation()
		{
			this.ReleaseIndicator();
			this.CreateIndicator();
		}

		private void ReleaseIndicator()
		{
			if (this.vwapIndicator != null)
			{
				// The calculator is removed by its Phase, so this must run before the field is
				// cleared.
				VwapManager.Instance.RemoveCalculator(this.vwapIndicator.Phase);
				this.vwapIndicator = null;
			}
		}

		private void CreateIndicator()
		{
			this.vwapIndicator = VwapManager.Instance.CreateCalculator(this);
		}

		public VwapSettings GetVWAPSettings()
		{
			// A session covering the whole day and a range from the start of firstDate to the last
			// tick of lastDate; for days D and D+3, the range ends one tick before midnight after
			// D+3.
			VwapSettings result = new VwapSettings
			{
				Instrument = this.ForwardPointsInstrument,
				CalculationCycle = VWAPCalculationCycle.Custom,
				ShowDeviationBands = false,
				UseCustomPeriod = true,
				PeriodLength = 1,
				DeviationCount = 1,
				SessionTime = new Bounds<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1.0)),
				Range = new HistoryRange(this.firstDate, this.lastDate.AddDays(1.0).AddTicks(-1L)),
				DataSource = AppContext.Current.Session.Provider.GetDataSource()
			};
			// HistoryType is copied only when the instrument was found; otherwise the range keeps
			// its default.
			if (this.ForwardPointsInstrument != null)
			{
				result.Range.HistoryType = this.ForwardPointsInstrument.HistoryType;
			}
			return result;
		}

		public void UpdateVWAP(VwapUpdateInfo info)
		{
			// Intermediate statuses are ignored; only Completed raises the event.
			if (info.Status == VwapUpdateStatus.Completed)
			{
				this.calculationCompleted?.Invoke();
			}
		}

		/// <summary>
		/// Returns null when the dollar contract is within a day of expiry, so callers fall back to
		/// the raw point value. Returns NaN when the point or the VWAP value is missing.
		/// </summary>
		public double? GetForwardPoints(DateTime pointDate, PTAXData.PointType pointType)
		{
			if (this.PointsByDate.TryGetValue(pointDate, out var value) && value.TryGetValue(pointType, out var value2))
			{
				if (this.dollarInstrument != null)
				{
					DateTime dateTime = ((this.dollarInstrument.InstrType == InstrumentTypeEnum.SPOT) ? this.dollarInstrument.MaturityDate : this.dollarInstrument.ExpDateReal);
					// Expiry must be strictly after pointDate: with expiry exactly one day later
					// this returns null, while expiry equal to pointDate does not.
					if (dateTime > pointDate && dateTime - pointDate <= TimeSpan.FromDays(1.0))
					{
						return null;
					}
				}
				// Looks up the VWAP at the point's date plus its time of day, for example day D at
				// 10:00.
				VwapPoint vwapPoint = this.vwapIndicator.GetVwapAt((pointDate + value2.Time).Ticks);
				if (vwapPoint != null)
				{
					return Math.Round(vwapPoint.Vwap, 2);
				}
			}
			return double.NaN;
		}

		/// <summary>
		/// P1–P4 return their stored value. P5 returns its stored value or, failing that, the
		/// average of every stored point for the date. Volatilidade returns the spread: values
		/// 5.10, 5.20 and 5.15 give 0.10. Other types return NaN.
		/// </summary>
		public double GetPointValue(DateTime pointDate, PTAXData.PointType pointType)
		{
			if (this.PointsByDate.TryGetValue(pointDate, out var value))
			{
				switch (pointType)
				{
				case PTAXData.PointType.P1:
				case PTAXData.PointType.P2:
				case PTAXData.PointType.P3:
				case PTAXData.PointType.P4:
				{
					PtaxPoint value3;
					if (!value.TryGetValue(pointType, out value3))
					{
						return double.NaN;
					}
					return value3.Value;
				}
				case PTAXData.PointType.P5:
				{
					if (value.TryGetValue(pointType, out var value2))
					{
						return value2.Value;
					}
					if (value.Count <= 0)
					{
						return double.NaN;
					}
					return value.Values.Average((PtaxPoint item) => item.Value);
				}
				case PTAXData.PointType.Volatilidade:
					if (value.Count <= 0)
					{
						return double.NaN;
					}
					return value.Values.Max((PtaxPoint item) => item.Value) - value.Values.Min((PtaxPoint item) => item.Value);
				}
			}
			return double.NaN;
		}

		/// <summary>
		/// NaN and a null instrument pass through unrounded.
		/// </summary>
		public static double RoundPrice(double future, Instrument instrument)
		{
			if (double.IsNaN(future))
			{
				return future;
			}
			if (instrument == null)
			{
				return future;
			}
			return instrument.roundPrice(future);
		}

		private double RoundPrice(double future)
		{
			return RoundPrice(future, this.dollarInstrument);
		}

		public double GetFuturePrice(DateTime pointDate, PTAXData.PointType pointType)
		{
			if (this.PointsByDate.TryGetValue(pointDate, out var value))
			{
				switch (pointType)
				{
				case PTAXData.PointType.P1:
				case PTAXData.PointType.P2:
				case PTAXData.PointType.P3:
				case PTAXData.PointType.P4:
				{
					if (!value.TryGetValue(pointType, out var value2))
					{
						return double.NaN;
					}
					// A NaN from GetForwardPoints still yields NaN below, because NaN plus any
					// value is NaN and RoundPrice returns NaN unchanged.
					double? num = GetForwardPoints(pointDate, pointType);
					double num2 = GetPointValue(pointDate, pointType);
					if (!num.HasValue)
					{
						return num2;
					}
					return RoundPrice(num.Value + num2);
				}
				case PTAXData.PointType.P5:
					// Near expiry, P5 uses only its stored value and is never averaged.
					if (IsNearExpiration(pointDate))
					{
						if (value.TryGetValue(pointType, out var _))
						{
							return GetPointValue(pointDate, pointType);
						}
						return double.NaN;
					}
					{
						double num3 = 0.0;
						double num4 = 0.0;
						// Otherwise averages the future prices of the P1–P4 points present on the
						// date, recursing for each; for example, 5.20 and 5.30 give 5.25 before
						// rounding, and one NaN makes the result NaN.
						foreach (KeyValuePair<PTAXData.PointType, PtaxPoint> item in value)
						{
							if (item.Key == PTAXData.PointType.P1 || item.Key == PTAXData.PointType.P2 || item.Key == PTAXData.PointType.P3 || item.Key == PTAXData.PointType.P4)
							{
								num3 += GetFuturePrice(pointDate, item.Key);
								num4 += 1.0;
							}
						}
						if (!(num4 > 0.0))
						{
							return double.NaN;
						}
						return RoundPrice(num3 / num4);
					}
				}
			}
			return double.NaN;
		}

		/// <summary>
		/// Uses the same expiry rule as GetForwardPoints; always false without a dollar instrument.
		/// </summary>
		public bool IsNearExpiration(DateTime pointDate)
		{
			if (this.dollarInstrument != null)
			{
				DateTime dateTime = ((this.dollarInstrument.InstrType == InstrumentTypeEnum.SPOT) ? this.dollarInstrument.MaturityDate : this.dollarInstrument.ExpDateReal);
				return dateTime > pointDate && dateTime - pointDate <= TimeSpan.FromDays(1.0);
			}
			return false;
		}
	}
}
