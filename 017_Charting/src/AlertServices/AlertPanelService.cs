using System;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace AlertServices
{
    /// <summary>
    /// Creates the alerts the chart's add-alert button asks for: the alert of the instrument and
    /// account at the price the user pointed at, with the condition the current price implies and
    /// the button's settings, handed to whoever shows the alert screen (the chart panel subscribes
    /// to AlertRequested and opens the screen, as its own "create alert" command does). The button
    /// is offered while the user may use alerts (FUNCTION_ALERTS).
    /// </summary>
    public class AlertPanelService
    {
        private static readonly AlertPanelService instance = new AlertPanelService();

        public static AlertPanelService GetInstance() { return instance; }

        /// <summary>A new alert to show in the alert screen (created, not yet sent).</summary>
        public event Action<InstrumentAlert> AlertRequested;

        public bool IsVisualTradingVisible()
        {
            var session = AppHost.AppContext.CurrentContext()?.DateCache;
            return session != null && session.IsAllowed(com.TalnoNor.Trading.RulesSet.FUNCTION_ALERTS);
        }

        public InstrumentAlert CreateVisualTradingPanel(InstrumentDescription instrument, Account account, AlertSettings settings, double price, AlertType alertType, AlertCondition condition)
        {
            var alert = new InstrumentAlert(0, instrument);
            alert.AccountId = account?.AccountId;
            alert.Value = price;
            alert.Settings.SetAlertType(alertType);
            alert.Settings.SetCondition(condition);
            if (settings != null)
            {
                alert.Settings.Importance = settings.Importance;
                alert.Settings.Notifications = settings.Notifications;
                alert.Settings.AfterExecuteAction = settings.AfterExecuteAction;
            }
            AlertRequested?.Invoke(alert);
            return alert;
        }
    }
}
