/*
 * A growable list of boxed doubles in an ArrayList, locked on that list for each access. Reads
 * subtract Offset and give 0 outside the stored range, while writes use the raw index and drop
 * out-of-range values. Setting Length replaces the contents with that many zeros.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TradeHistory
{
	public class VectorBase : IDoubleVector, IDisposable
	{
		protected ArrayList items;
		protected int offset;
		public ArrayList Items { get { return items; } }

		public virtual void Add(double value)
		{
			lock (items)
			{
				items.Add(value);
			}
		}

		public virtual void Clear()
		{	
			lock(items)
			{
				items.Clear();
			}
		}

		public VectorBase()
		{
			items = new ArrayList();
		}
		public VectorBase(int count) : this() 
		{ 
			items.AddRange(new double[count]); 
		}

		private object accessSync = new object();

		public int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public virtual double this[int index]
		{
			get { 
				index -= offset;
				lock(items)
					return (index >= 0 && index < items.Count)?(double)items[index]:0f; 
			}
			set 
			{
			lock(items)
				if (index >= 0 && index < items.Count)
					items[index] = value;
			}
		}

		public virtual int Length { get { lock(items) return items.Count; } set { lock(items) { items.Clear();items.AddRange(new double[value]); } } }
		public object AccessSync { get { return accessSync; } }

		public virtual void Dispose()
		{
			// After Dispose, AccessSync returns null and the list is empty.
			accessSync=null;
			if (items != null)
				items.Clear();
		}
	}
}
