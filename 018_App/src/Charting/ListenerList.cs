using System.Collections;
using System.Collections.Generic;

namespace Charting
{
    /// <summary>
    /// Keeps listeners in insertion order in a list and in a hashtable for fast Contains lookups.
    /// </summary>
    public class ListenerList<T>
    {
        public List<T> Listeners = new List<T>();
        public Hashtable ListenerIndex = new Hashtable();

        public void Remove(T listener)
        {
            this.Listeners.Remove(listener);
            // The key is dropped from the hashtable only once the list holds no other
            // copy of the same listener.
            if (!this.Listeners.Contains(listener))
                this.ListenerIndex.Remove(listener);
        }

        public void Add(T listener)
        {
            this.Listeners.Add(listener);
            // Adding a listener twice puts it in the list twice but only once in the index.
            this.ListenerIndex[listener] = true;
        }

        public bool Contains(T listener)
        {
            return this.ListenerIndex.ContainsKey(listener);
        }
    }
}
