using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.Alerts;

namespace AlertManagement
{
    /// <summary>
    /// The names the alerts list calls the manager by: the alerts it holds, the created / deleted / modified events,
    /// the alert that fired (OnAlertImportance: the list plays its importance sound), a command sent in the alert's
    /// own account, the new alert the editor opens with and the default alert settings.
    /// </summary>
    public partial class AlertManager
    {
        public void SendCommand(long alertId, AlertCommand command)
        {
            alerts.TryGetValue(alertId, out InstrumentAlert alert);
            SendCommand(alertId, alert?.AccountId, command);
        }
    }
}
