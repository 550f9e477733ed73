using System.Collections;
using System.Collections.Generic;

namespace OrderEntry2
{
	/// <summary>
	/// The last few distinct values entered, oldest first, holding at most its capacity: adding a
	/// value moves it to the newest end and drops the oldest when the list is full.
	/// </summary>
	public class RecentValueList<T> : IEnumerable<T>
	{
		private readonly int capacity;
		private readonly List<T> values = new List<T>();

		public RecentValueList(int capacity)
		{
			this.capacity = capacity;
		}

		// The number of values held.
		public int Count => values.Count;

		// Records a value; true when the list changed (false when it already was the newest).
		public bool Push(T value)
		{
			var comparer = EqualityComparer<T>.Default;
			if (values.Count > 0 && comparer.Equals(values[values.Count - 1], value))
			{
				return false;
			}
			values.Remove(value);
			values.Add(value);
			while (values.Count > capacity)
			{
				values.RemoveAt(0);
			}
			return true;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
