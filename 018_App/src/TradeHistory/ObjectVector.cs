/*
 * A fixed array of IDoubleVector slots with its own lock object; Dispose disposes every disposable
 * slot and drops the array.
 */
using System;

namespace TradeHistory
{
	public class ObjectVector : IVectorCollection, IDisposable
	{
		private object[] items;

		public ObjectVector(int length)
		{
			items = new object[length];
		}
		internal void Resize(int new_size)
		{
			// Keeps the first min(old, new) slots: going from 5 to 3 drops two, and going from 3
			// to 5 adds two null slots.
			object[] newItems = new object[new_size];
			for (int i=0;i<Math.Min(new_size, items.Length);i++)
				newItems[i] = items[i];

			items = newItems;
		}
		public IDoubleVector this[int index]
		{
			get { return(IDoubleVector)items[index]; }
			set { items[index] = value; }
		}

		public int Length { get { return items.Length; } }

		private object accessSync = new object();
		public object AccessSync { get { return accessSync; } }

		public void Dispose()
		{
			if (items != null)
			{
				for (int i=0; i<items.Length; i++)
					if (items[i] is IDisposable)
						((IDisposable)items[i]).Dispose();
				items = null;
			}
		}
	}
}
