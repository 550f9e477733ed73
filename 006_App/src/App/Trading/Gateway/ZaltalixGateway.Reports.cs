using App.Messaging;
using OrderReport = Trading.Orders.QuickTableSet;
using ReportParams = App.Messages.ReportDefinition;
using VendorMessageEnvelope = Connections.TradeMessage2;

namespace App.Trading.Gateway
{
    /// <summary>
    /// Reports and the history reload request: the per-server processor's report service.
    /// </summary>
    public partial class ZaltalixGateway
    {
        private ReportService reportManager;

        partial void CreateReportManager()
        {
            this.reportManager = new ReportService(this, this.orderCache);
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
