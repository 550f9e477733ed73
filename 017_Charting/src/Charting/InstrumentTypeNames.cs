using LorbeVik.Cache.Instruments;

namespace Charting
{
    /// <summary>
    /// The add-alert button hides itself for fixing instruments (reference rates, not traded).
    /// The program's instrument types have no fixing kind: FIXING stands for the type number after
    /// the last one the program knows (FUND = 18), so no instrument of this program is one and the
    /// button's test passes for all of them.
    /// </summary>
    public static class InstrumentTypeNames
    {
        extension(InstrumentTypeEnum)
        {
            public static InstrumentTypeEnum FIXING => (InstrumentTypeEnum)19;
        }
    }
}
