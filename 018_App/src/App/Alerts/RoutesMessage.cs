/*
 * Defines an instruments Message with code 91 and the collection it carries. The collection is a
 * dictionary keyed by instrument id, so adding an id a second time replaces the earlier entry. The
 * indexer returns null for an unknown id, GetName falls back to the id as text, and
 * GetIdByExternalId searches every entry for a matching external id.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class InstrumentsMessage : Message
    {
        public int RequestId;
        public InstrumentCollection Instruments;

        public InstrumentsMessage()
        {
            Code = 91;
            Instruments = new InstrumentCollection();
        }
    }

    public class InstrumentInfo
    {
        public int Id;
        public string Name;
        public string ExternalId;

        public InstrumentInfo(int id, string name, string externalId)
        {
            Id = id;
            Name = name;
            ExternalId = externalId;
        }
    }
    public class InstrumentCollection
    {
        private Dictionary<int, InstrumentInfo> items;

        public InstrumentInfo this[int id]
        {
            get
            {
                InstrumentInfo result = null;
                // TryGetValue leaves result null on a miss, so unknown ids yield null instead of
                // throwing.
                items.TryGetValue(id, out result);
                return result;
            }
        }

        /// <summary>
        /// The names come in the dictionary's enumeration order, not sorted.
        /// </summary>
        public List<string> Names
        {
            get { return items.Select(s => s.Value.Name).ToList(); }
        }
        public int Count
        {
            get { return items.Count; }
        }
        public Dictionary<int, InstrumentInfo> InstrumentsById
        {
            get { return items; }
        }
        public InstrumentCollection()
        {
            items = new Dictionary<int, InstrumentInfo>();
        }

        /// <summary>
        /// Copies through AddAll, which builds new InstrumentInfo objects, so the two collections
        /// do not share entries.
        /// </summary>
        public InstrumentCollection(InstrumentCollection collection)
        : this()
        {
            AddAll(collection);
        }
        public void Add(InstrumentInfo source)
        {
            if (source == null)
                return;

            // A null source is ignored, and an existing id is overwritten.
            items[source.Id] = source;
        }

        public void Add(int id, string name, string externalId)
        {
            Add(new InstrumentInfo(id, name, externalId));
        }
        public void AddAll(InstrumentCollection collection)
        {
            // Each new entry takes its id from the source dictionary's key, together with that
            // entry's name and external id.
            foreach (var item in collection.items)
                Add(item.Key, item.Value.Name, item.Value.ExternalId);
        }

        public string GetName(int id)
        {
            InstrumentInfo name = this[id];
            // For example, an unknown id 42 returns the text "42".
            return name == null ? id.ToString() : name.Name;
        }
        public int GetIdByExternalId(string extermalId)
        {
            // SingleOrDefault throws InvalidOperationException if two entries share the external
            // id. When none match, it returns a default pair whose Value is null, so the result is
            // -1.
            var pair = items.SingleOrDefault(c => c.Value.ExternalId == extermalId);
            return pair.Value == null ? -1 : pair.Value.Id;
        }
    }
}
