/*
 * Keeps the latest value apart from a FIFO of older ones. SetCurrent pushes the previous non-null
 * current value into the queue, and TakeNext hands out the oldest queued item, or the current
 * value once the queue is empty.
 */
using System.Collections;

namespace ValueQueues
{
	public class ValueQueue
	{
		private System.Collections.Queue queue;
		private object current;

		/// <summary>
		/// A null value clears current without enqueuing anything and is not counted by Count.
		/// </summary>
		public void SetCurrent(object value)
		{
			if(current!=null)
				queue.Enqueue(current);
            
			current=value;
		}

		public object TakeNext()
		{
            if(queue.Count==0)
            {
				if(current!=null)
				{
					object item=current;
					current=null;
					return item;
				}
				return null;
            }
			else
				return queue.Dequeue();
		}

		public object Peek()
		{
			if(queue.Count!=0)
				return queue.Peek();
			else
				return current;

		}

		public object GetCurrent()
		{
			return current;
		}

		public void Clear()
		{
			queue.Clear();
			current=null;
		}

		public int Count
		{
			get
			{
				int qc = current==null ? 0 : 1;
				return qc + queue.Count;
			}
		}

		/// <summary>
		/// Returns the last maxSize items, oldest first, with current last. For example, 5 items
		/// and maxSize 2 keep only the fourth and fifth.
		/// </summary>
		public System.Collections.ArrayList Snapshot(int maxSize)
		{
			int j=0;

			int size = Count;

			System.Collections.ArrayList list = new System.Collections.ArrayList(size);
			
			if(queue.Count>0)
			{
				foreach(object v in queue)
				{
				    if(size-j<=maxSize)
						list.Add(v);
					j++;
				}
			}

			if(current!=null && size-j<=maxSize)
				list.Add(current);
	
			return list;
        }

		public ValueQueue()
		{
			queue = new System.Collections.Queue();
			current=null;
		}

        public ValueQueue(int initSize)
		{
			queue = new System.Collections.Queue(initSize);
		}
	}
}
