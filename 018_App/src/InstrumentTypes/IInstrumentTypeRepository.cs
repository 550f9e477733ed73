/*
 * Contract of a read-only instrument type store: a type by int id, settings by name, the ids
 * related to a type, and both full lists.
 */
using System.Collections.Generic;

namespace InstrumentTypes
{
    public interface IInstrumentTypeRepository
    {
        com.TalnoNor.Trading.cache.InstrumentType GetInstrumentType(int typeId);
        com.TalnoNor.Trading.cache.InstrumentTypeSettings GetInstrumentTypeSettings(string typeSettingsName);
        List<int> GetRelatedTypeIds(int typeId);
        List<com.TalnoNor.Trading.cache.InstrumentType> InstrumentTypes { get; }
        List<com.TalnoNor.Trading.cache.InstrumentTypeSettings> InstrumentTypeSettings { get; }

    }
}
