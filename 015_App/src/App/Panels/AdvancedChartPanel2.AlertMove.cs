using System.Threading.Tasks;

namespace App.Panels
{
    /// <summary>
    /// An alert line dragged on the chart to a new price (the chart panel's ModifyAlert): the evaluator sends the
    /// alert's modification with the new price and the condition the price implies, off the UI thread (the alert
    /// manager waits for the server's reply); the runner then lets the line take the alert's stored value again
    /// (the drag's callback), whether the modification went through or not: the alert's value changes only when
    /// the server's reply arrives.
    /// </summary>
    internal sealed class AlertConditionEvaluator
    {
        public AlertCallbackRunner runner;
        public com.TalnoNor.Trading.Alerts.AlertCondition condition;

        public bool EvaluateAlertCondition()
        {
            if (runner == null || runner.instrumentAlert == null || runner.advancedChartAlertsOperationValues == null)
                return false;
            return AlertManagement.AlertManager.Instance.SendModifyRequest(runner.instrumentAlert,
                runner.advancedChartAlertsOperationValues.Price, condition);
        }
    }

    internal sealed class AlertCallbackRunner
    {
        public com.TalnoNor.Trading.Alerts.InstrumentAlert instrumentAlert;
        public ChartStyles.AlertMoveArgs advancedChartAlertsOperationValues;

        public void HandleAlertResult(Task<bool> result)
        {
            advancedChartAlertsOperationValues?.CallBack?.Invoke();
        }
    }

    /// <summary>The alert's current price with the chart's pricing (InstrumentAlert's own overload takes the quote's parts).</summary>
    public static class InstrumentAlertChartPrices
    {
        extension(com.TalnoNor.Trading.Alerts.InstrumentAlert)
        {
            /// <summary>
            /// The live price of the history type (bid 1, ask 1000, else last) for the options' instrument and
            /// account; the chart's last price where no live quote gives one.
            /// </summary>
            public static double GetPriceByHistoryType(double chartPrice, int historyType, global::Charting.ChartPricingOptions pricing)
            {
                double live = pricing == null ? double.NaN
                    : com.TalnoNor.Trading.Alerts.InstrumentAlert.GetPriceByHistoryType(historyType, pricing.Instrument, pricing.Account);
                return double.IsNaN(live) || live <= 0 ? chartPrice : live;
            }
        }
    }
}
