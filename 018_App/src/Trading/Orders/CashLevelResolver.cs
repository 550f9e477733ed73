/*
 * Resolves the ask and bid cash collections of an instrument's level-2 cache for an account.
 * Multi-instruments get an empty pair, and null is returned when the instrument, its caches or the
 * level-2 entry is missing.
 */
using com.TalnoNor.Trading.cache;
using av;

namespace Trading.Orders
{
    public class CashLevelResolver
    {
        public static CashLevels GetLevel2Cash(TradingInstrument FInstrument)
        {
            return FInstrument.DataCache?.Level2Cache.GetLevel2Cash(FInstrument?.InstrumentDescription);
        }

        public static CashLevelPair ResolveCash(TradingInstrument instrument, Account acc)
        {
            // A null instrument fails this pattern test and reaches the null checks below.
            if (instrument is MultiInstrument multiInstrument)
                return EmptyCashLevelResolver.CreateEmptyPair(multiInstrument, acc);

            if (instrument == null || instrument.DataCache == null || instrument.DataCache.Level2Cache == null)
                return null;

            CashLevels container = GetLevel2Cash(instrument);

            if (container == null)
                return null;

            return new CashLevelPair(container.GetAsks(acc), container.GetBids(acc));
        }
    }
}
