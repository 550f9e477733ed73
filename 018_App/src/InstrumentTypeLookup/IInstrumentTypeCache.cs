/*
 * Declares read access to instrument types and their settings: single lookups by numeric id or
 * settings name, a lookup from one id to a list of ids, and full lists of both.
 */
namespace InstrumentTypeLookup
{
    public interface IInstrumentTypeCache
    {
        com.TalnoNor.Trading.cache.InstrumentType GetInstrumentType(int typeId);
        com.TalnoNor.Trading.cache.InstrumentTypeSettings GetInstrumentTypeSettings(string typeSettingsName);
        System.Collections.Generic.List<int> GetInstrumentTypeIds(int typeId);
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.InstrumentType> InstrumentTypes { get; }
        System.Collections.Generic.List<com.TalnoNor.Trading.cache.InstrumentTypeSettings> InstrumentTypeSettingsList { get; }
    }
}
