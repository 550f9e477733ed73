/*
 * Keeps a bounded first-in-first-out set of distinct items, where adding a new item evicts the
 * oldest ones once the count exceeds Capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace App.Trading.Ui
{
    public class RecentItemBuffer<T> : IEnumerable
    {
        Queue<T> items = new Queue<T>();
        int capacity;

        public RecentItemBuffer(int limit)
        {
            Capacity = limit;
        }

        public int Capacity
        {
            get { return capacity; }
            set { capacity = value; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool TryAdd(T obj)
        {
            // Duplicates are found with the queue's default equality comparison.
            if (items.Contains(obj))
            {
                return false;
            }

            items.Enqueue(obj);

            // With Capacity 2 holding a and b, adding c drops a. With Capacity zero or less, the
            // new item is removed at once, yet true is still returned.
            while (items.Count > Capacity)
            {
                items.Dequeue();
            }

            return true;
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
