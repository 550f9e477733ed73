using App.Messaging;
using OrderReport = Trading.Orders.QuickTableSet;
using ReportParams = App.Messages.ReportDefinition;

namespace App.Trading.Gateway
{
    /// <summary>
    /// Reports: the per-server processor's report service.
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
    }
}
