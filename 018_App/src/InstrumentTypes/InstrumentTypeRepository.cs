using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using OrderTypes;
using TradeHistory;

namespace InstrumentTypes
{
    /// <summary>
    /// The instrument types (groups) of one connection, from the instrument type messages, and the
    /// trading settings per kind of instrument ("Forex", "Stocks", "Options" ...), which the
    /// server may replace. A type belongs to its super type: asking for a type's related ids gives
    /// the type and the types below it.
    /// </summary>
    public class InstrumentTypeRepository : IInstrumentTypeRepository
    {
        private readonly DataCache2 dataCache;
        private readonly ConcurrentDictionary<int, InstrumentType> types = new ConcurrentDictionary<int, InstrumentType>();
        private readonly ConcurrentDictionary<string, InstrumentTypeSettings> settings = new ConcurrentDictionary<string, InstrumentTypeSettings>();

        public InstrumentTypeRepository(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
            AddDefaultSettings();
        }

        public List<InstrumentType> Types => types.Values.OrderBy(t => t.SortId).ToList();

        public List<InstrumentTypeSettings> Settings => settings.Values.ToList();

        public List<InstrumentType> InstrumentTypes => Types;

        public List<InstrumentTypeSettings> InstrumentTypeSettings => Settings;

        /// <summary>
        /// Every kind of instrument starts with the plain settings, so an instrument always has
        /// some until the server sends its own.
        /// </summary>
        private void AddDefaultSettings()
        {
            foreach (BaseInstrumentType kind in Enum.GetValues(typeof(BaseInstrumentType)))
                settings[kind.ToString()] = new InstrumentTypeSettings(kind.ToString(), 1);
        }

        public void AddInstrumentType(InstrumentTypeMessage message)
        {
            types[message.TypeId] = new InstrumentType(message, dataCache, message.LanguageAliases);
        }

        public void SetTypes(List<InstrumentType> list)
        {
            types.Clear();
            if (list == null)
                return;
            foreach (InstrumentType type in list)
            {
                type.DataCache = dataCache;
                types[type.GroupId] = type;
            }
        }

        public void SetSettings(List<InstrumentTypeSettings> list)
        {
            if (list == null)
                return;
            foreach (InstrumentTypeSettings item in list)
                settings[item.Name] = item;
        }

        /// <summary>
        /// The server's settings per kind of instrument: price steps, default quantity and lot
        /// limits.
        /// </summary>
        public void ApplySettings(InstrumentSettings[] items)
        {
            if (items == null)
                return;
            foreach (InstrumentSettings item in items)
            {
                string name = item.InstrumentType.ToString();
                InstrumentTypeSettings target = new InstrumentTypeSettings(name, 1);
                target.PriceIncKoef = (decimal)item.PriceStep;
                target.PriceIncCtrl = (decimal)item.BigPriceStep;
                target.PriceIncAlt = (decimal)item.SmallPriceStep;
                target.Qty = item.DefaultVolume;
                target.MaximalAmount = item.MaxVolume;
                target.MinimalAmount = item.MinVolume;
                target.LotStep = item.VolumeStep;
                settings[name] = target;
            }
        }

        public void Clear()
        {
            types.Clear();
            settings.Clear();
            AddDefaultSettings();
        }

        public InstrumentType GetInstrumentType(int typeId)
        {
            types.TryGetValue(typeId, out InstrumentType type);
            return type;
        }

        public InstrumentType GetById(int typeId) => GetInstrumentType(typeId);

        public InstrumentTypeSettings GetInstrumentTypeSettings(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            settings.TryGetValue(name, out InstrumentTypeSettings result);
            return result;
        }

        public InstrumentTypeSettings GetSettings(string name) => GetInstrumentTypeSettings(name);

        /// <summary>
        /// The type and every type whose super type it is.
        /// </summary>
        public List<int> GetRelatedTypeIds(int typeId)
        {
            List<int> result = new List<int> { typeId };
            result.AddRange(types.Values.Where(t => t.SuperGroupId == typeId && t.GroupId != typeId).Select(t => t.GroupId));
            return result;
        }

        public List<int> GetLinkedRanks(int typeId) => GetRelatedTypeIds(typeId);

        public List<int> GetTypeAndSubTypeIds(int typeId) => GetRelatedTypeIds(typeId);

        public List<int> GetGroupIds(int typeId) => GetRelatedTypeIds(typeId);
    }
}
