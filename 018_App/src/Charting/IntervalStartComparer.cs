/*
 * Orders DateTime intervals by their start only, so intervals with the same From compare equal
 * whatever their To.
 */
using System;
using System.Collections.Generic;

namespace Charting {
	public class IntervalStartComparer : IComparer<Interval<DateTime>> {
		// Methods
		public int Compare(Interval<DateTime> x, Interval<DateTime> y) => x.From.CompareTo(y.From);
	}
}
