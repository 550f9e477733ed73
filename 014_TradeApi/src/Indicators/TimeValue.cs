/*
 * Immutable pair of a UTC time and a value, compared by both fields.
 */
using System;

namespace TradeApi.Indicators
{
	public struct TimeValue
	{
		/// <summary>
		/// Default DateTime with a value of 0.
		/// </summary>
		public static TimeValue Empty { get; } = 
			new TimeValue(default(DateTime), 0);

		public DateTime TimeUtc { get; }

		public double Value { get; }

		public TimeValue(DateTime timeUTC, double value)
		{
			TimeUtc = timeUTC;
			Value = value;
		}

		public static bool operator ==(TimeValue timeValue1, TimeValue timeValue2)
		{
			return timeValue1.Equals(timeValue2);
		}

		public static bool operator !=(TimeValue timeValue1, TimeValue timeValue2)
		{
			return !timeValue1.Equals(timeValue2);
		}

		public override int GetHashCode()
		{
			// Mixes the hashes of Value and TimeUtc so that values equal under Equals always hash
			// alike.
			return ((unchecked((int)2166136261 * 16777619) ^ Value.GetHashCode()) * 16777619 ^ TimeUtc.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			// Only another TimeValue can be equal; null or a boxed value of any other type gives
			// false.
			if (obj is TimeValue)
			{
				TimeValue other = (TimeValue)obj;
				return other.Value == Value && other.TimeUtc == TimeUtc;
			}
			return false;
		}
	}
}
