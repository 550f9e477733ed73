/*
 * Stores key-value pairs that can be reached both by key and by insertion position. Four
 * collections are kept in step: a Hashtable from key to value, an ArrayList of values in index
 * order, and two Hashtables mapping key to index and index to key. Every change must update all
 * four, and removals shift the later positions down by one through Reindex or the loops in
 * _RemoveRange. Each public member wraps a private one and takes _syncObj only when the instance
 * was made through Synchronized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace com.TalnoNor.Trading
{
	[Serializable()]
    public class IndexedHashtable : IEnumerable
    {
        // Hashtable for fast access of key-value pairs based on key
        private Hashtable FHashTable = new Hashtable();

        // ArrayList for fast access of key-value pairs based on index
        private ArrayList FArrayList = new ArrayList();

        // Hashtable for finding index of object from key
        private Hashtable FKeyToIndex = new Hashtable();

        // Hashtable for finding key from index of object
        private Hashtable FIndexToKey = new Hashtable();

        // object to hold synchronization lock
        private object _syncObj = new object();

        // Flag for thread-safe or not
        private bool FIsSynchronized = false;

        #region Inner Method

        private int _Count
        {
            get { return this.FArrayList.Count; }
        }

        private object _getObjectByIndex(int index)
        {
            return this.FArrayList[index];
        }

        /// <summary>
        /// Writes the value through the index-to-key map, so the key at that position keeps its
        /// slot and only its value changes.
        /// </summary>
        private void _setObjectByIndex(int index, object value)
        {
            // Since we allow user to set value by index, we need to modified both
            // ArrayList and Hashtable accordingly.
            this.FArrayList[index] = value;
            this.FHashTable[this.FIndexToKey[index]] = value;
        }

        private object _getObject(object key)
        {
			// A null or missing key gives null, which looks the same as a stored null value.
			if (key != null && FHashTable != null && FHashTable.ContainsKey(key))
				return this.FHashTable[key];

			return null;
        }

        private void _setObject(object key, object value)
        {
            // A new key is appended at the end; an existing key keeps its index and only its value
            // is replaced in both value collections.
            if (!this._ContainsKey(key))
            {
                // Doesn't exist before
                this._Add(key, value);
            }
            else
            {
                // Need to update 2 collections
                this.FHashTable[key] = value;
                this.FArrayList[(int)this.FKeyToIndex[key]] = value;
            }
        }

        /// <summary>
        /// Called with the position just after a removed item. Example: with items at 0 to 4 and
        /// index 2 removed, the call passes 3, the loop moves the keys at 3 and 4 down to 2 and 3
        /// (the new Count is 4, so the loop ends at 4), and then the stale entry at 4 is removed.
        /// </summary>
        private void Reindex(int index)
        {
            for (; index <= this.FArrayList.Count; ++index)
            {
                object key = this.FIndexToKey[index];

                this.FIndexToKey[index - 1] = key;
                this.FKeyToIndex[key] = index - 1;
            }
            this.FIndexToKey.Remove(index - 1);
        }

        private int _Add(object key, object value)
        {
            // Update all collections, return index
            this.FHashTable.Add(key, value);
            // Hashtable.Add above throws on a duplicate or null key before any other collection
            // changes, so a failed add leaves all four in step.
            int index = this.FArrayList.Add(value);
            this.FKeyToIndex.Add(key, index);
            this.FIndexToKey.Add(index, key);
            return index;
        }

        private void _Remove(object key)
        {
            // Check the key existent first
            if (this.FHashTable.ContainsKey(key))
            {
                this.FHashTable.Remove(key);
                int index = (int)this.FKeyToIndex[key];
                this.FArrayList.RemoveAt(index);
                this.FKeyToIndex.Remove(key);
                this.FIndexToKey.Remove(index);

                this.Reindex(index + 1);
            }
        }

        private void _Remove(int index)
        {
            this.FArrayList.RemoveAt(index);
            object key = this.FIndexToKey[index];
            this.FHashTable.Remove(key);
            this.FKeyToIndex.Remove(key);
            this.FIndexToKey.Remove(index);

            this.Reindex(index + 1);
        }

        private void _RemoveRange(int startIndex, int count)
        {
            // Example: five items, startIndex 1, count 2. The keys at 1 and 2 are dropped, the
            // keys at 3 and 4 move to 1 and 2, and the last loop removes the leftover entries at 3
            // and 4.
            this.FArrayList.RemoveRange(startIndex, count);
            for (int i = startIndex; i < startIndex + count; ++i)
            {
                object key = this.FIndexToKey[i];
                this.FHashTable.Remove(key);
                this.FKeyToIndex.Remove(key);
                this.FIndexToKey.Remove(i);
            }

            for (; startIndex < this.FArrayList.Count; ++startIndex)
            {
                object key = this.FIndexToKey[startIndex + count];
                if (key != null)
                {
                    this.FIndexToKey[startIndex] = key;
                    this.FKeyToIndex[key] = startIndex;
                }
            }

            for (int i = this.FArrayList.Count; i < this.FArrayList.Count + count; ++i)
            {
                this.FIndexToKey.Remove(i);
            }
        }

        private void _Clear()
        {
            this.FHashTable.Clear();
            this.FArrayList.Clear();
            this.FIndexToKey.Clear();
            this.FKeyToIndex.Clear();
        }

        // Query Methods
        private int _IndexOfKey(object key)
        {
            // A key that is absent gives -1, because the lookup then gives null.
            object index = this.FKeyToIndex[key];
            return index == null ? -1 : (int)index;
        }

        private int _IndexOfValue(object value)
        {
            return this.FArrayList.IndexOf(value);
        }

        private object _KeyOfIndex(int index)
        {
            return this.FIndexToKey[index];
        }

        private bool _ContainsKey(object key)
        {
            return this.FHashTable.ContainsKey(key);
        }

        private bool _ContainsValue(object value)
        {
            return this.FHashTable.ContainsValue(value);
        }

        /// <summary>
        /// Checks only the bounds against the value list, which has one slot per stored key.
        /// </summary>
        private bool _ContainsIndex(int index)
        {
            return ((index >= 0) && (index < this.FArrayList.Count));
        }

        // Accessor
        public ICollection _Keys
        {
            get { return this.FHashTable.Keys; }
        }

        private ICollection _Values
        {
            get { return this.FHashTable.Values; }
        }

        // Enumerator
        private IEnumerator _GetEnumerator()
        {
            // Enumerates values in index order, unlike GetValues and Values, which follow the
            // Hashtable's own unspecified order.
            return this.FArrayList.GetEnumerator();
        }

        #endregion Inner Method

        #region Public Properties & Methods

        #region Properties

        public bool IsSynchronized
        {
            get { return this.FIsSynchronized; }
        }

        public int Count
        {
            get
            {
                // The lock is taken only when the flag is set; otherwise callers must serialize
                // access themselves.
                if (this.FIsSynchronized)
                    lock (this._syncObj)
                        return _Count;
                else
                    return _Count;
            }
        }

        #endregion

        #region Queries Methods

        public object GeByIndex(int index)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._getObjectByIndex(index);
            else
                return this._getObjectByIndex(index);
        }

        public void SetByIndex(int index, object value)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    this._setObjectByIndex(index, value);
            else
                this._setObjectByIndex(index, value);
        }

        /// <summary>
        /// Copies the values in Hashtable order, not index order; it takes no lock itself, so
        /// GetValues supplies one when needed.
        /// </summary>
        public object[] _GetValue()
        {
            object[] objectArray = new object[this.FHashTable.Count];
            int i = 0;
            foreach (object val in this.FHashTable.Values)
            {
                objectArray[i++] = val;
            }

            return objectArray;
        }

        public object[] GetValues()
        {
            if (this.FIsSynchronized)
            {
                lock (this._syncObj)
                {
                    return this._GetValue();
                }
            }
            else
            {
                return this._GetValue();
            }
        }
        #endregion

        #region Accessor Methods

        public object this[object key]
        {
            get
            {
                if (this.FIsSynchronized)
                    lock (this._syncObj)
                        return this._getObject(key);
                else
                    return this._getObject(key);
            }

            set
            {
                if (this.FIsSynchronized)
                    lock (this._syncObj)
                        this._setObject(key, value);
                else
                    this._setObject(key, value);
            }
        }

        #endregion

        #region Modification Methods

        public int Add(object key, object value)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._Add(key, value);
            else
                return this._Add(key, value);
        }

        public void Remove(object key)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    this._Remove(key);
            else
                this._Remove(key);
        }

        public void Remove(int index)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    this._Remove(index);
            else
                this._Remove(index);
        }

        public void RemoveRange(int startIndex, int count)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    this._RemoveRange(startIndex, count);
            else
                this._RemoveRange(startIndex, count);
        }

        public void RemoveValue(object value)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    this._Remove(this.FArrayList.IndexOf(value));
            else
                this._Remove(this.FArrayList.IndexOf(value));
        }


        #endregion

        #region Query Methods

        public int IndexOfKey(object key)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._IndexOfKey(key);
            else
                return this._IndexOfKey(key);
        }

        public int IndexOfValue(object value)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._IndexOfValue(value);
            else
                return this._IndexOfValue(value);
        }

        public object KeyOfIndex(int index)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._KeyOfIndex(index);
            else
                return this._KeyOfIndex(index);
        }

        public void Clear()
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    this._Clear();
            else
                this._Clear();
        }

        public bool ContainsKey(object key)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._ContainsKey(key);
            else
                return this._ContainsKey(key);
        }

        public bool ContainsValue(object value)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._ContainsValue(value);
            else
                return this._ContainsValue(value);
        }

        public bool ContainsIndex(int index)
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._ContainsIndex(index);
            else
                return this._ContainsIndex(index);
        }

        #endregion

        #region Global Accessor Methods

        /// <summary>
        /// Returns the Hashtable's key collection; the lock covers only this getter, not any later
        /// enumeration.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                if (this.FIsSynchronized)
                    lock (this._syncObj)
                        return this._Keys;
                else
                    return this._Keys;
            }
        }

        public ICollection Values
        {
            get
            {
                if (this.FIsSynchronized)
                    lock (this._syncObj)
                        return this._Values;
                else
                    return this._Values;
            }
        }

        // Enumerator
        public IEnumerator GetEnumerator()
        {
            if (this.FIsSynchronized)
                lock (this._syncObj)
                    return this._GetEnumerator();
            else
                return this._GetEnumerator();
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// Creates an empty instance whose public members all lock _syncObj.
        /// </summary>
        public static IndexedHashtable Synchronized()
        {
            IndexedHashtable ht = new IndexedHashtable();
            ht.FIsSynchronized = true;
            return ht;
        }

        /// <summary>
        /// Sets the flag on the given instance and returns that same object, so every existing
        /// reference to it starts locking too.
        /// </summary>
        public static IndexedHashtable Synchronized(IndexedHashtable indexedHashTable)
        {
            indexedHashTable.FIsSynchronized = true;
            return indexedHashTable;
        }

        #endregion

        #endregion Public Methods
    }
}
