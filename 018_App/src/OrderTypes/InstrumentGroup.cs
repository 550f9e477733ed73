/*
 * Stores group messages by group id in a concurrent dictionary and returns them with parents
 * before their children. Register points each group at the shared data cache, and registering the
 * same id again replaces the earlier group. SortedGroups first sorts by id and takes out the roots
 * in id order. A root is a group whose parent id is not registered or equals its own id. It then
 * places the remaining groups one at a time next to their parents.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using App.Alerts;
using TradeHistory;

namespace OrderTypes
{
    public class GroupRegistry
    {
        private DataCache2 dataCache;
        private ConcurrentDictionary<long, GroupMessage> groups = new ConcurrentDictionary<long, GroupMessage>();

        public GroupRegistry(DataCache2 dCache)
        {
            this.dataCache = dCache;
        }

        public void Register(GroupMessage group)
        {
            group.GroupTree = this.dataCache;
            this.groups[group.GroupId] = group;
        }

        public List<GroupMessage> SortedGroups
        {
            get
            {
                List<GroupMessage> list = new List<GroupMessage>(this.groups.Values);
                list.Sort(new GroupTypeIdComparer());
                List<GroupMessage> result = new List<GroupMessage>();
                int i = 0;
                while (i < list.Count)
                {
                    GroupMessage cur = list[i];

                    // Example: group 1 (parent 1), group 2 (parent 9, not registered) and group 3
                    // (parent 1) give roots 1 and 2, and group 3 waits for the second pass.
                    if (this.FindGroup(cur.SuperGroupId) == null || cur.SuperGroupId == cur.GroupId)
                    {
                        result.Add(cur);
                        list.RemoveAt(i);
                    }
                    else
                        i++;
                }

                // Every remaining group is inserted directly after its parent, so children
                // registered later end up before earlier siblings. A group is placed only once its
                // parent has been placed; if none can be, it falls back to index 0 and lands after the first root.
                while (list.Count > 0)
                {
                    int k = list.FindIndex(g => result.Exists(r => r.GroupId == g.SuperGroupId));
                    if (k < 0)
                        k = 0;
                    // FindParentIndex returns 0 when the parent is not in result, so the fallback
                    // group is inserted at index 1.
                    int ind = this.FindParentIndex(result, list[k]);
                    ind = ind + 1;
                    result.Insert(ind, list[k]);
                    list.RemoveAt(k);
                }
                return result;
            }
        }

        public GroupMessage FindGroup(long typeId)
        {
            GroupMessage res;
            if (!this.groups.TryGetValue(typeId, out res))
                return null;
            return res;
        }

        public void Clear()
        {
            this.groups.Clear();
        }

        /// <summary>
        /// Builds a fresh ordered list on every call; nothing is cached between calls.
        /// </summary>
        public List<GroupMessage> GetUserGroups() => this.SortedGroups;

        private int FindParentIndex(List<GroupMessage> list, GroupMessage uGrMsg)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (uGrMsg.SuperGroupId == list[i].GroupId)
                {
                    return i;
                }
            }
            return 0;
        }
    }
    
    internal class GroupTypeIdComparer : IComparer<GroupMessage>
    {
        /// <summary>
        /// Orders by GroupId ascending, which fixes the order in which roots are taken and in which
        /// the second pass scans the groups that are left.
        /// </summary>
        public int Compare(GroupMessage x, GroupMessage y)
        {
            // Compares the long ids directly.
            return x.GroupId.CompareTo(y.GroupId);
        }
    }
}
