using System.Collections.Generic;
using CashItem = Charting3.ChartHost;

namespace TradeApi.History
{
    /// <summary>
    /// The program's side of CustomDataCashItem: one custom bar for each bar of the data it was
    /// made for, grown with that data's series and cleared when the series reloads.
    /// </summary>
    internal partial class CustomDataCashItem
    {
        private readonly HistoricalData historicalData;
        private readonly List<CustomItem> customData = new List<CustomItem>();

        public CustomDataCashItem(CashItem cashItem, HistoricalData historicalData)
            : base(cashItem.InstrumentDescription, cashItem.Quotes, cashItem.TimeFrame, false, false)
        {
            this.historicalData = historicalData;
            InsertEmptyItems(true);
            cashItem.UCashItem += CashItem_HistoryReload;
            cashItem.backupedModified += CashItem_HistoryExpanded;
        }

        internal partial class CustomItem
        {
            public double Open { get; internal set; }

            public double High { get; internal set; }

            public double Low { get; internal set; }

            public double Close { get; internal set; }
        }
    }
}
