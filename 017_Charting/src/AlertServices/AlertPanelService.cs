using System;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace AlertServices
{
    /// <summary>
    /// Creates the alerts the chart's add-alert button asks for: the alert of the instrument and
    /// account at the price the user pointed at, with the condition the current price implies and
    /// the button's settings, sent to the server through the alert manager (the alert comes back
    /// as the server creates it). The button is offered while the user may use alerts
    /// (FUNCTION_ALERTS).
    /// </summary>
    public class AlertPanelService
    {
        private static readonly AlertPanelService instance = new AlertPanelService();

        public static AlertPanelService GetInstance() { return instance; }

        public bool IsVisualTradingVisible()
        {
            var session = global::Charting.UserSession.Current;
            return session != null && session.IsFunctionAllowed(com.TalnoNor.Trading.RulesSet.FUNCTION_ALERTS);
        }

        public void CreateVisualTradingPanel(InstrumentDescription instrument, Account account, AlertSettings.AlertSettingsBase settings, double price, AlertType alertType, AlertCondition condition)
        {
            AlertManagement.AlertManager.Instance.SendCreateRequest(instrument, account, settings, price, alertType, condition);
        }
    }
}
