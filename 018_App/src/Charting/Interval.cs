/*
 * A closed range of comparable values that offers containment tests, intersection and equality by
 * value. Both ends are inclusive, and Empty is the interval whose two ends are the type's default
 * value.
 */
using System;

namespace Charting {
	[Serializable]
	public struct Interval<TValue> : IEquatable<Interval<TValue>> where TValue : IEquatable<TValue>, IComparable<TValue> {
		public TValue From, To;

		public static Interval<TValue> Empty => new Interval<TValue>(default, default);

		public Interval(TValue from, TValue to) {
			this.From = from;
			this.To = to;
		}

		/// <summary>
		/// Ranges that do not overlap give Empty. Ends that touch count as an overlap, so [1,3]
		/// with [3,5] gives [3,3]. If one range contains the other, the inner one is returned. For
		/// a partial overlap the later start and the earlier end are taken, so [1,5] with [3,8]
		/// gives [3,5].
		/// </summary>
		public Interval<TValue> Intersect(Interval<TValue> other) {
			if (other.To.CompareTo(this.From) < 0 || this.To.CompareTo(other.From) < 0)
                return Interval<TValue>.Empty;
			Interval<TValue> result = default (Interval<TValue>);
			if (this.Contains(other))
				return other;
			if (other.Contains(this))
				return this;
			if (this.From.CompareTo(other.From) > 0 && this.To.CompareTo(other.To) > 0) {
				result.From = this.From;
				result.To = other.To;
			}
			if (this.From.CompareTo(other.From) < 0 && this.To.CompareTo(other.To) < 0) {
				result.From = other.From;
				result.To = this.To;
			}
			return result;
		}

		public bool Contains(TValue value) => this.From.CompareTo(value) <= 0 && this.To.CompareTo(value) >= 0;

		public bool Contains(Interval<TValue> other) => this.From.CompareTo(other.From) <= 0 && this.To.CompareTo(other.To) >= 0;

		public bool Equals(Interval<TValue> other) => this.From.Equals(other.From) && this.To.Equals(other.To);

		public static bool operator ==(Interval<TValue> interval1, Interval<TValue> interval2) => interval1.Equals(interval2);

		public static bool operator !=(Interval<TValue> interval1, Interval<TValue> interval2) => !interval1.Equals(interval2);

		public override string ToString() => string.Format("{0} - {1}", this.From, this.To);
	}
}
