using System.Collections.Generic;
using App.Messaging;
using OrderReport = Trading.Orders.QuickTableSet;
using ReportParams = App.Messages.ReportDefinition;
using HistoryParams = Charting3.HistoryRequest;
using VendorMessageEnvelope = Connections.TradeMessage2;

namespace App.Trading.Gateway
{
    /// <summary>
    /// History and reports: the per-server processor's history loader (bars and ticks from the
    /// server) and its report service.
    /// </summary>
    public partial class ZaltalixGateway
    {
        private HistoryLoader historyManager;

        private ReportService reportManager;

        partial void CreateHistoryManagers()
        {
            this.historyManager = new HistoryLoader(this, this.orderCache);
            this.reportManager = new ReportService(this, this.orderCache);
        }

        partial void LoadHistory(HistoryParams historyParams, ref List<HistoryItem> history)
        {
            history = this.historyManager.LoadHistory(historyParams);
        }

        partial void LoadReport(ReportParams paramsTable, ref OrderReport report)
        {
            report = reportManager.GetReport(paramsTable);
        }

        partial void ReloadHistory(VendorMessageEnvelope msg)
        {
            historyManager.ReloadHistory(msg);
        }
    }
}
