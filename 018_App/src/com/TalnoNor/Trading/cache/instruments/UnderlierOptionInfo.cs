/*
 * Immutable record of an option on an underlier, holding its name, group id and instrument id, all
 * fixed at construction.
 */
namespace com.TalnoNor.Trading.cache.instruments {
  [System.Serializable]
  public class UnderlierOptionInfo {
    public readonly string Name;
    public readonly int InstrumentGroupId;
    public readonly int InstrumentId;

    public UnderlierOptionInfo(string name, int instrumentGroupId, int instrumentId) {
      Name = name;
      InstrumentGroupId = instrumentGroupId;
      InstrumentId = instrumentId;
    }
  }
}
