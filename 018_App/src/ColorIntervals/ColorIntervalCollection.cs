/*
 * Keeps the current list of color intervals built from ratio data, rebuilding it through one
 * IntervalBuilder with the stored decrease and increase colors. UpdateIntervals rebuilds, compares
 * the result with the existing list by borders, and replaces the list only when something differs,
 * carrying over one selected position. Callers read the intervals through the enumerator, indexer
 * and Count, and fire Changed themselves through RaiseChanged, since no other method here invokes
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ColorIntervals
{
    internal class ColorIntervalCollection : IEnumerable<ColorInterval>, IEnumerable
    {
        public event Action Changed;

        /// <summary>
        /// Default endpoint colors for every build; ApplyColors recolors the current list without
        /// touching these fields, so the next SetIntervals or UpdateIntervals returns to these two
        /// colors.
        /// </summary>
        private Color decreaseColor = Color.FromArgb(213, 0, 0);
        private Color increaseColor = Color.FromArgb(0, 139, 255);
        private List<ColorInterval> intervals = new List<ColorInterval>();
        private readonly IntervalBuilder builder = new IntervalBuilder();

        public void SetIntervals<T>(List<T> intervals) where T : IRatioProvider
        {
            this.intervals = builder.BuildIntervals(intervals, decreaseColor, increaseColor);
        }
        /// <summary>
        /// Returns false and keeps the old list, selection included, when the new build has the
        /// same count and the same borders in the same order. The selected position is recorded
        /// only when counts match, and a later selected index overwrites an earlier one; if the
        /// last selected old interval was at index 2 and some border differs, the rebuilt list gets
        /// index 2 selected. When counts differ, no selection is carried over.
        /// </summary>
        public bool UpdateIntervals<T>(List<T> intervals) where T : IRatioProvider
        {
            List<ColorInterval> newIntervals = builder.BuildIntervals(intervals, decreaseColor, increaseColor);
            int? selectedIndex = null;
            bool changed = newIntervals.Count != this.intervals.Count;
            if (!changed)
            {
                for (int i = 0; i < newIntervals.Count; i++)
                {
                    ColorInterval newInterval = newIntervals[i];
                    ColorInterval oldInterval = this.intervals[i];
                    if (!newInterval.Equals(oldInterval))
                    {
                        changed = true;
                    }
                    if (oldInterval.IsSelected)
                    {
                        selectedIndex = i;
                    }
                }
            }
            if (!changed)
            {
                return false;
            }
            // Builds again from the input rather than reusing newIntervals, so the stored list
            // holds fresh objects with no selection before the saved index is applied.
            SetIntervals<T>(intervals);
            if (selectedIndex.HasValue && selectedIndex <= this.intervals.Count)
            {
                this.intervals[selectedIndex.Value].IsSelected = true;
            }
            return true;
        }
        public void RaiseChanged()
        {
            Changed?.Invoke();
        }
        public IEnumerator<ColorInterval> GetEnumerator()
        {
            foreach (ColorInterval interval in intervals)
            {
                yield return interval;
            }
        }
        public ColorInterval this[int index]
        {
            get
            {
                return intervals[index];
            }
        }
        public int Count
        {
            get
            {
                return intervals.Count;
            }
        }
        public void ApplyColors(Color decreaseColor, Color increaseColor)
        {
            builder.ApplyColors(intervals, decreaseColor, increaseColor);
        }
        /// <summary>
        /// With nothing selected, returns a copy of every interval instead of an empty list; an
        /// empty collection still yields an empty list.
        /// </summary>
        public List<ColorInterval> GetSelectedIntervals()
        {
            List<ColorInterval> list = intervals.Where(x => x.IsSelected).ToList();
            if (list.Count > 0)
            {
                return list;
            }
            return new List<ColorInterval>(intervals);
        }
        /// <summary>
        /// Empties the list in place and does not raise Changed.
        /// </summary>
        public void Clear()
        {
            intervals.Clear();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return intervals.GetEnumerator();
        }
    }
}
