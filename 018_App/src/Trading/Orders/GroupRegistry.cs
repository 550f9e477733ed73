/*
 * Stores CacheGroup objects keyed by bajw, gives each one the shared data cache when it is
 * registered, and returns them as a list in which each group follows the group whose bajw equals
 * its bajv. Registering a group with an existing bajw replaces the earlier one.
 */
using ap;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Trading.Orders
{
    internal class GroupRegistry
    {
        private hv.DataCache2 dataCache;
        private ConcurrentDictionary<long, CacheGroup> groups = new ConcurrentDictionary<long, CacheGroup>();

        public GroupRegistry(hv.DataCache2 dCache)
        {
            this.dataCache = dCache;
        }

        public void Register(CacheGroup group)
        {
            // Attaches the cache before storing, so any group read back from the registry already
            // has bajy set.
            group.bajy = this.dataCache;
            this.groups[(long) group.bajw] = group;
        }

        public List<CacheGroup> OrderedGroups
        {
            get
            {
                // ConcurrentDictionary.Values returns a snapshot, so groups registered during
                // ordering do not affect this pass.
                List<CacheGroup> list = new List<CacheGroup>((IEnumerable<CacheGroup>) this.groups.Values);
                list.Sort(new GroupIdComparer());
                List<CacheGroup> result = new List<CacheGroup>();
                int index1 = 0;
                while (index1 < list.Count)
                {
                    CacheGroup group = list[index1];
                    // A group stays for the second pass only if its bajv names another registered
                    // group; groups whose bajv is missing or equals their own bajw are roots.
                    // Example: ids 1 (bajv 1), 2 (bajv 1), 3 (bajv 2): only 1 is taken here.
                    if (this.FindGroup(group.bajv) != null && group.bajv != group.bajw)
                    {
                        ++index1;
                    }
                    else
                    {
                        result.Add(group);
                        list.RemoveAt(index1);
                    }
                }

                // Each remaining group goes right after its parent, so children of one parent come
                // out in reverse id order. A group is placed only once its parent is in the
                // result; if none can be, it lands after index 0.
                while (list.Count > 0)
                {
                    // Prefers a group whose parent is already placed. In the example, 2 goes after
                    // 1 at index 1, then 3 after 2 at index 2, giving 1, 2, 3.
                    int k = list.FindIndex(g => result.Exists(r => (long) r.bajw == (long) g.bajv));
                    if (k < 0)
                        k = 0;
                    int num = this.FindParentIndex(result, list[k]);
                    int index2 = num + 1;
                    result.Insert(index2, list[k]);
                    list.RemoveAt(k);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public CacheGroup FindGroup(long typeId)
        {
            CacheGroup group;
            if (!this.groups.TryGetValue(typeId, out group))
                return (CacheGroup) null;
            return group;
        }

        public void Clear()
        {
            this.groups.Clear();
        }

        private int FindParentIndex(List<CacheGroup> list, CacheGroup uGrMsg)
        {
            for (int index = 0; index < list.Count; ++index)
            {
                if ((long) uGrMsg.bajv == (long) list[index].bajw)
                    return index;
            }

            // Returning 0 when no parent is found is the same result as a parent at index 0.
            return 0;
        }
    }
}
