/*
 * Orders time zones by base UTC offset, which leaves daylight saving out. Zones with the same
 * offset are ordered ordinally by display name.
 */
using System;
using System.Collections.Generic;

namespace Charting {
	public class TimeZoneComparer : IComparer<TimeZoneInfo> {
		// Methods
		public int Compare(TimeZoneInfo x, TimeZoneInfo y) {
			int num = x.BaseUtcOffset.CompareTo(y.BaseUtcOffset);
			return num != 0 ? num : String.CompareOrdinal(x.DisplayName, y.DisplayName);
		}
	}
}
