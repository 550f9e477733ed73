using System;
using com.TalnoNor.Trading.cache;
using VWAPCalculationCycle = com.TalnoNor.Trading.VWAP.VWAPCalculationCycle;

namespace Positions
{
	/// <summary>
	/// The data of a live VWAP subscription (Instruments2.VwapService): what to calculate, one
	/// calculated point, and the state the service reports to its consumer.
	/// </summary>
	public static class VwapData
	{
		/// <summary>Waiting: no print counted yet; Calculating: a recalculation runs; Ready: the value can be read;
		/// Updated: a new print moved the value (the result carries the point).</summary>
		public enum VwapState
		{
			Waiting,
			Calculating,
			Ready,
			Updated,
		}

		/// <summary>
		/// What a subscription calculates: the cycle the average restarts on (Custom: every Period days,
		/// Intraday: every Period minutes), whether days follow the trading session or the calendar,
		/// the time of day counted, live prints, and the instrument and account it is shown for.
		/// Two snapshots are equal when every setting is.
		/// </summary>
		public class VwapSettings : IEquatable<VwapSettings>
		{
			public VWAPCalculationCycle Cycle { get; private set; }
			public int Period { get; private set; } = 1;
			public bool UseSession { get; private set; }
			public Charting.Interval<TimeSpan> Interval { get; private set; } = new Charting.Interval<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1));
			public bool Realtime { get; private set; }
			public Trading.Orders.IInstrument Instrument { get; private set; }
			public Account Account { get; private set; }

			public void SetCycle(VWAPCalculationCycle cycle) { Cycle = cycle; }
			public void SetPeriod(int period) { Period = Math.Max(1, period); }
			public void SetUseSession(bool value) { UseSession = value; }
			public void SetInterval(Charting.Interval<TimeSpan> interval) { Interval = interval; }
			public void SetRealtime(bool value) { Realtime = value; }
			public void SetInstrument(Trading.Orders.IInstrument instrument) { Instrument = instrument; }
			public void SetAccount(Account account) { Account = account; }

			/// <summary>The start (ticks) of the cycle a print at this time belongs to.</summary>
			public long GetCycleStart(DateTime time)
			{
				if (Cycle == VWAPCalculationCycle.Intraday)
				{
					long minutes = (long)time.TimeOfDay.TotalMinutes / Period * Period;
					return time.Date.AddMinutes(minutes).Ticks;
				}
				long days = time.Date.Ticks / TimeSpan.TicksPerDay;
				return days / Period * Period * TimeSpan.TicksPerDay;
			}

			/// <summary>Whether a print at this time of day is counted (both ends included).</summary>
			public bool IsInInterval(DateTime time)
			{
				return Interval.Contains(time.TimeOfDay);
			}

			public bool Equals(VwapSettings other)
			{
				if (other == null)
					return false;
				return Cycle == other.Cycle && Period == other.Period && UseSession == other.UseSession
					&& Interval.Equals(other.Interval) && Realtime == other.Realtime
					&& ReferenceEquals(Instrument, other.Instrument) && ReferenceEquals(Account, other.Account);
			}

			public override bool Equals(object obj) => Equals(obj as VwapSettings);

			public override int GetHashCode() => (int)Cycle ^ (Period << 4) ^ Interval.GetHashCode();
		}

		/// <summary>The VWAP after one print: its value, the print's time (ticks) and the volume counted so far.</summary>
		public class VwapPoint
		{
			private readonly double price;
			private readonly long time;
			private readonly double volume;

			public VwapPoint(double price, long time, double volume)
			{
				this.price = price;
				this.time = time;
				this.volume = volume;
			}

			public double GetPrice() => price;
			public long GetTime() => time;
			public double GetVolume() => volume;
		}

		/// <summary>What the service reports: the state and, for Updated, the new point.</summary>
		public class VwapResult
		{
			private readonly VwapState state;
			private readonly VwapPoint point;

			public VwapResult(VwapState state, VwapPoint point = null)
			{
				this.state = state;
				this.point = point;
			}

			public VwapState GetState() => state;
			public VwapPoint GetPoint() => point;
		}
	}
}
