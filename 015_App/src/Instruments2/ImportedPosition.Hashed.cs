using System;
using com.TalnoNor.Trading.cache;

namespace Instruments2
{
    /// <summary>
    /// The cells under the hashed names the import table's row (MarketDepth.ImportPositionItem) reads them
    /// by, column by column in the order of the import columns.
    /// </summary>
    public partial class ImportedPosition
    {
        public Guid ayhz { get { return Id; } }
        public Account ayia { get { return TradingAccount; } }
        public string ayib { get { return InstrumentName; } }
        public string ayic { get { return RouteName; } }
        public double ayid { get { return OpenPrice; } }
        public DateTime ayie { get { return OpenTime; } }
        public int ayif { get { return PositionType; } }
        public double ayig { get { return Amount; } }
        public string ayih { get { return PowerOfAttorney; } }
        public Trading.Orders.MessengerType? ayii { get { return ExecutionAlgorithm; } }
        public ManualSpread ayij { get { return ManualSpreadPlan; } }
        public string ayik { get { return ExchangeName; } }
        public string ayil { get { return CounterpartyName; } }
        public ExecutionForManualAlgorithm? ayim { get { return ManualAlgo; } }
        public int? ayin { get { return ManualUserId; } }
        public int ayio { get { return ManualCommissionPlanType; } }
        public double? ayip { get { return OpenCrossRatePrice; } }
        public string ayiq { get { return Comment; } }

        public Trading.Orders.IInstrument aoel() { return GetInstrument(); }
    }
}
