using System.Collections.Generic;
using InstrumentTypes;

namespace App.Panels
{
    /// <summary>
    /// The instrument groups the data cache knows, read from its instrument types: a group is the
    /// type of that id, else named as the instruments of a type in that group name it (the type's
    /// display name, as CachedInstrument.getInstrumentGroupName does).
    /// </summary>
    public class InstrumentGroupCache
    {
        private readonly InstrumentTypeLookup.IInstrumentTypeCache types;

        public InstrumentGroupCache(InstrumentTypeLookup.IInstrumentTypeCache types)
        {
            this.types = types;
        }

        public InstrumentGroupRow GetRow(int groupId)
        {
            if (types == null)
                return null;
            var type = types.GetInstrumentType(groupId);
            if (type != null)
                return new InstrumentGroupRow(groupId, type.DisplayName);
            List<com.TalnoNor.Trading.cache.InstrumentType> all = types.InstrumentTypes;
            if (all != null)
            {
                foreach (var t in all)
                {
                    if (t != null && t.GroupId == groupId)
                        return new InstrumentGroupRow(groupId, t.DisplayName);
                }
            }
            return null;
        }
    }

    /// <summary>One instrument group: its id and the name shown for it.</summary>
    public class InstrumentGroupRow
    {
        public InstrumentGroupRow(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }
    }

    public static class InstrumentGroupCacheExtensions
    {
        public static InstrumentGroupCache GetInstrumentGroupCache(this TradeHistory.DataCache2 cache)
        {
            return new InstrumentGroupCache(cache?.InstrumentTypes);
        }
    }
}
