/*
 * Maps keys to values held only through WeakReference, so the garbage collector may reclaim a
 * value while its key is still stored. A read that finds a collected target removes that entry on
 * the spot. ContainsKey, TryGetValue and the indexer drop just the key asked for. ContainsValue,
 * Count, CopyTo and enumeration remove the dead entry they meet and then restart their scan from
 * the beginning. Most members lock the inner dictionary as the shared lock object, and enumeration
 * hands out a snapshot copy rather than the live map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Caching
{
    /// <summary>
    /// 弱引用字典
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class WeakDictionary<TKey, TValue> :
        System.Collections.Generic.IDictionary<TKey, TValue>,
        System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<TKey, TValue>>,
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue>>,
        System.Collections.IEnumerable where TValue : class
    {
        /// <summary>
        /// Values are wrapped so this map does not keep them alive; the same instance is also the
        /// lock object for the locking members, so replacing it would break their mutual exclusion.
        /// </summary>
        private Dictionary<TKey, WeakReference> entries;

        /// <summary>
        /// 初始化新实例
        /// </summary>
        public WeakDictionary()
        {
            entries = new Dictionary<TKey, WeakReference>();
        }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        /// <param name="capacity">初始容量</param>
        public WeakDictionary(int capacity)
        {
            // The capacity goes straight to the inner Dictionary, which throws
            // ArgumentOutOfRangeException when it is negative.
            entries = new Dictionary<TKey, WeakReference>(capacity);
        }

        /// <summary>
        /// 添加键值对
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            lock (entries)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key, even when the stored
                // reference is already dead; the indexer setter replaces instead.
                entries.Add(key, new WeakReference(value));
            }
        }

        public bool ContainsKey(TKey key)
        {
            WeakReference r;
            lock (entries)
            {
                if (!entries.TryGetValue(key, out r))
                {
                    return false;
                }
                // A key whose target was collected counts as absent and is removed now, so a later
                // Add with that key can succeed.
                if (r.IsAlive == false)
                {
                    entries.Remove(key);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 是否有指定值的预定义键
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ContainsValue(TValue value)
        {
            lock (entries)
            {
                foreach (KeyValuePair<TKey, WeakReference> x in entries)
                {
                    if (x.Value.IsAlive == false)
                    {
                        // Removing inside the foreach invalidates the enumerator, so the method
                        // returns at once into a fresh call that rescans from the start; each
                        // restart follows one removal, so the recursion depth is bounded by the
                        // number of dead entries.
                        entries.Remove(x.Key);
                        return ContainsValue(value);
                    }
                    // With TValue constrained only to class, == compares references, so an equal
                    // but distinct object does not match.
                    if ((TValue)x.Value.Target == value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 获取包含此词典中键的集合
        /// </summary>
        public ICollection<TKey> Keys
        {
            get
            {
                // Returns the inner dictionary's key view without filtering, so it can list keys
                // whose values were already collected, and it reflects later additions and
                // removals.
                return entries.Keys;
            }
        }

        /// <summary>
        /// 移除指定键
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            lock (entries)
            {
                return entries.Remove(key);
            }
        }

        /// <summary>
        /// 获取与指定键关联的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (entries)
            {
                WeakReference r;
                if (!entries.TryGetValue(key, out r))
                {
                    value = default(TValue);
                    return false;
                }
                // Target is read once into a local so that strong reference keeps the object alive
                // between the null check and the cast.
                object target = r.Target;
                if (target == null)
                {
                    lock (entries)
                    {
                        entries.Remove(key);
                    }
                    value = default(TValue);
                    return false;
                }
                else
                {
                    value = (TValue)target;
                    return true;
                }
            }
        }

        /// <summary>
        /// 获取包含此词典中值的集合
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                // Only values still alive at read time are copied; the list is detached, so
                // changing it does not touch the map.
                List<TValue> list = new List<TValue>(entries.Count);
                lock (entries)
                {
                    foreach (WeakReference r in entries.Values)
                    {
                        TValue target = (TValue)r.Target;
                        if (target != null)
                        {
                            list.Add(target);
                        }
                    }
                }
                return list;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                WeakReference r;
                lock (entries)
                {
                    // The inner indexer throws KeyNotFoundException for a missing key; a collected
                    // target also removes the key and throws the same exception type.
                    r = entries[key];
                    object target = r.Target;
                    if (target == null)
                    {
                        entries.Remove(key);
                        throw new KeyNotFoundException("The specified key is not exist in the WeakDictionary");
                    }
                    else
                    {
                        return (TValue)target;
                    }
                }
            }
            set
            {
                lock (entries)
                {
                    // Setting replaces any existing entry, live or dead, without throwing.
                    entries[key] = new WeakReference(value);
                }
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            lock (entries)
            {
                // Same duplicate-key behaviour as the public Add.
                entries.Add(item.Key, new WeakReference(item.Value));
            }
        }

        /// <summary>
        /// 清除此词典的所有内容
        /// </summary>
        public void Clear()
        {
            lock (entries)
            {
                entries.Clear();
            }
        }


        /// <summary>
        /// 获取一个值，该值指示此词典中是否包含特定值
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            WeakReference r;
            if (!entries.TryGetValue(item.Key, out r))
            {
                return false;
            }
            if (r.IsAlive == false)
            {
                lock (entries)
                {
                    entries.Remove(item.Key);
                }
                return false;
            }
            // A pair matches only when its value is the very object still held under that key.
            return (TValue)r.Target == item.Value;
        }

        /// <summary>
        /// 从特定的System.Array索引处开始，向此副本词典中的所有元素
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Writing restarts at arrayIndex after each removal. Example: A live, B dead, C live,
            // arrayIndex 0. A goes to slot 0, B is removed, and the rerun writes A to slot 0 again
            // and C to slot 1.
            int index = arrayIndex;
            lock (entries)
            {
                foreach (KeyValuePair<TKey, WeakReference> x in entries)
                {
                    if (x.Value.IsAlive == false)
                    {
                        entries.Remove(x.Key);
                        ((ICollection<KeyValuePair<TKey, TValue>>)this).CopyTo(array, arrayIndex);
                        return;
                    }
                    array[index++] = new KeyValuePair<TKey, TValue>(x.Key, (TValue)x.Value.Target);
                }
            }
        }

        /// <summary>
        /// 获取此词典中存在的键的数目
        /// </summary>
        public int Count
        {
            get
            {
                // The count covers live entries only. Example: three entries with one dead: the
                // first pass stops at the dead one and removes it, and the rerun counts the
                // remaining two.
                int i = 0;
                lock (entries)
                {
                    foreach (KeyValuePair<TKey, WeakReference> x in entries)
                    {
                        if (x.Value.IsAlive == false)
                        {
                            entries.Remove(x.Key);
                            return Count;
                        }
                        i++;
                    }
                }
                return i;
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            WeakReference r;
            if (!entries.TryGetValue(item.Key, out r))
            {
                return false;
            }
            if (r.IsAlive == false)
            {
                lock (entries)
                {
                    entries.Remove(item.Key);
                }
                return false;
            }
            // The entry is removed only when the live target is the same object as item.Value; a
            // different value leaves it in place and returns false.
            if ((TValue)r.Target != item.Value)
            {
                return false;
            }
            lock (entries)
            {
                entries.Remove(item.Key);
            }
            return true;
        }


        /// <summary>
        /// 返回循环访问集合的枚举数
        /// </summary>
        /// <returns></returns>
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            // Targets are copied into a plain dictionary so the returned enumerator does not
            // depend on the weak entries or the lock.
            Dictionary<TKey, TValue> copy = new Dictionary<TKey, TValue>(entries.Count);
            lock (entries)
            {
                foreach (KeyValuePair<TKey, WeakReference> x in entries)
                {
                    if (x.Value.IsAlive == false)
                    {
                        entries.Remove(x.Key);

                        //遇到无效的键，需要重新获取
                        return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
                    }
                    // Keys come from the inner dictionary, so copy.Add cannot hit a duplicate
                    // here.
                    copy.Add(x.Key, (TValue)x.Value.Target);
                }
            }
            // Callers iterate the copy, so they may change this dictionary during the loop without
            // invalidating the enumerator.
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic form reuses the snapshot enumerator above, so both forms skip
            // collected entries the same way.
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }
    }
}
