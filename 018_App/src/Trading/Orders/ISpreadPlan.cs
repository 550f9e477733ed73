/*
 * A named spread plan. It derives bid and ask from both raw prices and an instrument, rounding by
 * default. It finds items by id and an optional type id, or by InstrumentDescription. It is
 * initialized from a PlanMessage and a cache.
 */
using ap;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
    public interface ISpreadPlan
    {
        string SpreadId { get; set; }

        string Name { get; set; }

        /// <summary>
        /// CalcBid and CalcAsk each take both bid and ask, and round unless round is passed as
        /// false.
        /// </summary>
        double CalcBid(double bid, double ask, IInstrument ins, bool round = true);

        double CalcAsk(double bid, double ask, IInstrument ins, bool round = true);

        /// <summary>
        /// A null instrumentTypeId is allowed, since the parameter is a nullable int.
        /// </summary>
        SpreadItem GetItem(string instrumentId, int? instrumentTypeId);

        void InitBy(PlanMessage message, hv.DataCache2 dc);

        SpreadItem GetItem(InstrumentDescription instrDescr);

        bool IsNotEmptyPlan(InstrumentDescription instrDescr);

        bool IsNeedLoadHistoryForSpread(InstrumentDescription instrDescr, int historyType);

        bool IsSpreadPlanForCrossRatesAllowed(Account account);
    }
}
