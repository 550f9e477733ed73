using System;
using System.Collections.Generic;
using System.Linq;

namespace PricingLibrary
{
	/// <summary>
	/// The ways a series of the chain can be marked (flags): the series the chain tables show.
	/// </summary>
	[Flags]
	public enum SeriesMarks
	{
		None = 0,
		/// <summary>The series shown in the chain tables.</summary>
		Shown = 1
	}

	/// <summary>Which strikes of the marked series are meant: all of them (the strike table's list).</summary>
	public enum StrikeKind
	{
		All
	}

	/// <summary>How the chain rows are coloured: by moneyness from the underlier's quote (the default), or by the trader's highlight ranges.</summary>
	public enum ChainColoring
	{
		Moneyness = 0,
		Highlights = 1
	}

	/// <summary>Whether the chain scrolls the selected strike to the middle (the default) or stays where the user scrolled.</summary>
	public enum StrikeScrolling
	{
		Centered = 0,
		Manual = 1
	}

	/// <summary>A change of the series marks: which marks changed.</summary>
	public class SeriesMarksChange
	{
		public SeriesMarks Changed;

		public SeriesMarksChange(SeriesMarks changed)
		{
			Changed = changed;
		}
	}

	/// <summary>A strike of the chain whose row state changed: its expiration series, series version and strike.</summary>
	public class StrikeInfo
	{
		public OrderTypes.ExpiryDate Series;

		public string Version;

		public decimal Strike;

		public StrikeInfo(OrderTypes.ExpiryDate series, string version, decimal strike)
		{
			Series = series;
			Version = version;
			Strike = strike;
		}
	}

	/// <summary>One expiration series of the underlying's options, with the marks it carries.</summary>
	public class SeriesItem
	{
		public SeriesItem(OrderTypes.ExpiryDate series)
		{
			Series = series;
		}

		/// <summary>The expiration series (its text is the series combo's entry).</summary>
		public OrderTypes.ExpiryDate Series { get; private set; }

		public SeriesMarks Marks { get; set; }
	}

	/// <summary>
	/// The expiration series of the trader's underlying and which of them are marked (the series the
	/// chain shows). Marking with notification raises the trader's parameter change.
	/// </summary>
	public class SeriesList
	{
		private readonly List<SeriesItem> items = new List<SeriesItem>();

		private readonly Action<SeriesMarks> changed;

		public SeriesList(Action<SeriesMarks> changed)
		{
			this.changed = changed;
		}

		/// <summary>Takes the underlying's series (sorted by date); a series marked before keeps its marks.</summary>
		internal void Load(IEnumerable<OrderTypes.ExpiryDate> series)
		{
			List<SeriesItem> old;
			lock (items)
			{
				old = new List<SeriesItem>(items);
				items.Clear();
				foreach (OrderTypes.ExpiryDate s in (series ?? Enumerable.Empty<OrderTypes.ExpiryDate>()).OrderBy(x => x.Date))
				{
					SeriesItem item = new SeriesItem(s);
					SeriesItem before = old.FirstOrDefault(o => o.Series.Date == s.Date && o.Series.SeriesGroupName == s.SeriesGroupName);
					if (before != null)
					{
						item.Marks = before.Marks;
					}
					items.Add(item);
				}
			}
		}

		/// <summary>All series.</summary>
		public List<SeriesItem> GetAll()
		{
			lock (items)
			{
				return new List<SeriesItem>(items);
			}
		}

		/// <summary>The series carrying that mark.</summary>
		public List<SeriesItem> GetMarked(SeriesMarks mark)
		{
			lock (items)
			{
				return items.Where(i => (i.Marks & mark) != 0).ToList();
			}
		}

		/// <summary>Sets or clears the mark on every series (no notification).</summary>
		public void SetMarkOnAll(SeriesMarks mark, bool set)
		{
			lock (items)
			{
				foreach (SeriesItem item in items)
				{
					item.Marks = set ? item.Marks | mark : item.Marks & ~mark;
				}
			}
		}

		/// <summary>Sets or clears the mark on that series; with notify the trader's listeners hear of the change.</summary>
		public void SetMark(OrderTypes.ExpiryDate series, SeriesMarks mark, bool set, bool notify)
		{
			lock (items)
			{
				foreach (SeriesItem item in items)
				{
					if (Equals(item.Series, series))
					{
						item.Marks = set ? item.Marks | mark : item.Marks & ~mark;
					}
				}
			}
			if (notify)
			{
				changed?.Invoke(mark);
			}
		}
	}
}
