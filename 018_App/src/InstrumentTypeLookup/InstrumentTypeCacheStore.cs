/*
 * Keeps two concurrent lookup maps: instrument types, filled one at a time from
 * InstrumentTypeMessage or replaced wholesale, and per-category trading settings keyed by name and
 * seeded in the constructor. InstrumentTypes returns every cached type, arranged from parent and
 * child links and finally sorted by InstrumentTypeComparer. GetInstrumentTypeIds expands a type id
 * into itself plus all its descendants. ApplyLimits copies each settings entry's MaxVolume onto
 * the settings of its matching category. Both list properties return copies of the map values, so
 * callers can change the lists freely.
 */
namespace InstrumentTypeLookup
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.message;
    using Trading.Orders;
    using OrderTypes;
    using TradeHistory;

    public class InstrumentTypeCacheStore : IInstrumentTypeCache
    {
        private readonly DataCache2 dataCacheTerm;

        public List<InstrumentTypeSettings> InstrumentTypeSettingsList
        {
            get
            {
                return new List<InstrumentTypeSettings>(this.instrumentTypesTerminals.Values);
            }
        }

        public List<InstrumentType> InstrumentTypes
        {
            get
            {
                List<InstrumentType> respList = new List<InstrumentType>(this.instrumentTypesCache.Values);
                List<InstrumentType> ret = new List<InstrumentType>();

                int i = 0;
                while (i < respList.Count)
                {
                    InstrumentType itype = respList[i];
                    
                    // Roots are types whose SuperGroupId is not in the cache or equals their own
                    // GroupId; e.g. A (group 1, super 1) and C (group 3, super 9, absent) move to
                    // ret, while B (group 2, super 1) stays.
                    if (GetInstrumentType(itype.SuperGroupId) == null || itype.SuperGroupId == itype.GroupId)
                    {
                        ret.Add(itype);
                        // i is not advanced after RemoveAt, since the next element has moved into
                        // index i.
                        respList.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                while (respList.Count > 0)
                {
                    int index = 0;
                    // Each remaining type goes right after its parent in ret, so B from the
                    // example lands after A; if no parent is found, index stays 0 and the type is
                    // inserted at position 1.
                    for (int j = 0; j < ret.Count; j++)
                    {
                        if (respList[0].SuperGroupId == ret[j].GroupId)
                        {
                            index = j;
                            break;
                        }
                    }
                    index++;
                    ret.Insert(index, respList[0]);
                    respList.RemoveAt(0);
                }

                // The returned order is the comparer's: higher SortId first, then Name; List.Sort
                // is unstable, so types equal on both keys keep no fixed order.
                ret.Sort(new InstrumentTypeComparer());

                return ret;
            }
        }

        /// <summary>
        /// Keyed by TypeId in UpdateType and by GroupId in ReplaceTypes; GetInstrumentType and the
        /// SuperGroupId lookups go through these keys.
        /// </summary>
        private readonly ConcurrentDictionary<int, InstrumentType> instrumentTypesCache = new ConcurrentDictionary<int, InstrumentType>();

        private readonly ConcurrentDictionary<string, InstrumentTypeSettings> instrumentTypesTerminals = new ConcurrentDictionary<string, InstrumentTypeSettings>();

        public InstrumentTypeCacheStore(DataCache2 dataCache)
        {
            dataCacheTerm = dataCache;
            // The defaults exist so ApplyLimits finds its entries before any settings arrive; only
            // Forex gets 0.1 as minimal amount and lot step.
            instrumentTypesTerminals["Stocks"] = new InstrumentTypeSettings("Stocks", 1);
            instrumentTypesTerminals["Forex"] = new InstrumentTypeSettings("Forex", 1) 
            {
                MinimalAmount = 0.1m,
                LotStep = 0.1m
            };
            instrumentTypesTerminals["Options"] = new InstrumentTypeSettings("Options", 1);
            instrumentTypesTerminals["Futures"] = new InstrumentTypeSettings("Futures", 1);
            instrumentTypesTerminals["Forwards"] = new InstrumentTypeSettings("Forwards", 1);
            instrumentTypesTerminals["FixedIncome"] = new InstrumentTypeSettings("FixedIncome", 1);
            instrumentTypesTerminals["ETF"] = new InstrumentTypeSettings("ETF", 1);
            instrumentTypesTerminals["TBill"] = new InstrumentTypeSettings("TBill", 1);
            instrumentTypesTerminals["Spot"] = new InstrumentTypeSettings("Spot", 1);
            instrumentTypesTerminals["Corporate"] = new InstrumentTypeSettings("Corporate", 1);
        }

        internal void UpdateType(InstrumentTypeMessage mess)
        {
            // A newer message for the same id replaces the earlier type.
            this.instrumentTypesCache[mess.TypeId] = new InstrumentType(mess, this.dataCacheTerm, mess.LanguageAliases);
        }

        internal void ReplaceSettings(List<InstrumentTypeSettings> settings)
        {
            // The map is cleared before the null check, so null leaves no settings at all, the
            // constructor's defaults included; a duplicate name keeps the last entry.
            this.instrumentTypesTerminals.Clear();
            
            if (settings == null)
            {
                return;
            }

            foreach (InstrumentTypeSettings ins in settings)
            {
                this.instrumentTypesTerminals[ins.Name] = ins;
            }
        }

        internal void ReplaceTypes(List<InstrumentType> instrumentTypes)
        {
            // As with settings, null empties the cache, and duplicate GroupIds keep the last type.
            this.instrumentTypesCache.Clear();
            
            if (instrumentTypes == null)
            {
                return;
            }

            foreach (InstrumentType ins in instrumentTypes)
            {
                this.instrumentTypesCache[ins.GroupId] = ins;
            }
        }

        internal void ApplyLimits(InstrumentSettings[] temp)
        {
            InstrumentTypeSettings instrumentType = null;

            for (int i = 0; i < temp.Length; i++)
            {
                // Reset each round so a base type without a case does not write into the previous
                // entry's settings.
                instrumentType = null;
                var litem = temp[i];
                // Seven base types map to settings names and any other value is skipped, so Spot,
                // TBill and Corporate never get a limit here; the indexer throws
                // KeyNotFoundException if ReplaceSettings removed the name.
                switch (temp[i].InstrumentType)
                {
                    case BaseInstrumentType.Forex:
                        instrumentType = this.instrumentTypesTerminals["Forex"];
                        break;
                    case BaseInstrumentType.Futures:
                        instrumentType = this.instrumentTypesTerminals["Futures"];
                        break;
                    case BaseInstrumentType.Options:
                        instrumentType = this.instrumentTypesTerminals["Options"];
                        break;
                    case BaseInstrumentType.Stocks:
                        instrumentType = this.instrumentTypesTerminals["Stocks"];
                        break;
                    case BaseInstrumentType.Forward:
                        instrumentType = this.instrumentTypesTerminals["Forwards"];
                        break;
                    case BaseInstrumentType.Bond:
                        instrumentType = this.instrumentTypesTerminals["FixedIncome"];
                        break;
                    case BaseInstrumentType.ETF :
                        instrumentType = this.instrumentTypesTerminals["ETF"];
                        break;
                }
                if (instrumentType != null)
                {
                    // Only the maximum is set, and a later entry of the same base type overwrites
                    // an earlier one's limit.
                    instrumentType.MaximalAmount = litem.MaxVolume;
                }
            }
        }

        internal void ClearTypes()
        {
            this.instrumentTypesCache.Clear();
        }

        public InstrumentType GetInstrumentType(int typeId)
        {
            InstrumentType instrumentType;
            // TryGetValue leaves null for an unknown id, so callers get null rather than an
            // exception.
            this.instrumentTypesCache.TryGetValue(typeId, out instrumentType);
            return instrumentType;
        }

        public InstrumentTypeSettings GetInstrumentTypeSettings(string typeSettingsName)
        {
            InstrumentTypeSettings instrumentTypeSettings;
            this.instrumentTypesTerminals.TryGetValue(typeSettingsName, out instrumentTypeSettings);
            return instrumentTypeSettings;
        }

        public List<int> GetInstrumentTypeIds(int typeId)
        {
            List<int> ret = new List<int>();
            ret.Add(typeId);
            // The id comes first, then each direct child with its descendants depth-first; e.g. 1
            // with children 2 and 3, and 4 under 2, gives 1, 2, 4, 3 or 1, 3, 2, 4 depending on
            // enumeration order. The given id is included even if no type has it.
            foreach (InstrumentType instType in this.instrumentTypesCache.Values)
            {
                if (instType.SuperGroupId == typeId)
                {
                    ret.AddRange(this.GetInstrumentTypeIds(instType.GroupId));
                }
            }

            return ret;
        }
    }
}
