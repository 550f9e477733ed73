using com.TalnoNor.Trading.Alerts;
using AccountSelection;

namespace App.Alerts
{
    partial class InstrumentAlertItem
    {
        private static ColumnParams[] columnParams;
        private InstrumentAlert instrumentAlert;
        private string accountLogin;
    }
}
