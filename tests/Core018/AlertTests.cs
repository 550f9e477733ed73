using com.TalnoNor.Trading.Alerts;
using Xunit;

namespace Tests.Core018
{
    public class AlertTests
    {
        /// <summary>
        /// An alert set at a price (on a chart) waits for the price to rise to it when above the
        /// market and to fall to it when below; at the market price no direction is known.
        /// </summary>
        [Fact]
        public void ConditionOfAnAlertFollowsWhereItsPriceIsFromTheMarket()
        {
            Assert.Equal(AlertCondition.More, InstrumentAlert.GetConditionByCurrentPriceAndAlertPrice(1.10, 1.15));
            Assert.Equal(AlertCondition.Less, InstrumentAlert.GetConditionByCurrentPriceAndAlertPrice(1.10, 1.05));
            Assert.Null(InstrumentAlert.GetConditionByCurrentPriceAndAlertPrice(1.10, 1.10));
        }

        /// <summary>
        /// An alert's message tells its condition and follows changes to it until the user writes
        /// one of his own; only active price alerts are drawn on a chart.
        /// </summary>
        [Fact]
        public void MessageFollowsTheConditionUntilWrittenAndOnlyPriceAlertsGoOnCharts()
        {
            InstrumentAlert alert = new InstrumentAlert(1, null);
            alert.Settings.AlertTypeValue = AlertType.ChangePR;
            alert.Settings.AlertConditionValue = AlertCondition.More;
            alert.Value = 2;
            string condition = " " + InstrumentAlert.GetTypeStr(AlertType.ChangePR) + " " + InstrumentAlert.GetConditionStr(AlertCondition.More) + " ";
            Assert.Equal(condition + 2.0.ToString("N2"), alert.MessageText);

            // writing the text it already shows keeps it following
            string shown = alert.MessageText;
            alert.MessageText = shown;
            alert.Value = 3;
            Assert.Equal(condition + 3.0.ToString("N2"), alert.MessageText);

            alert.MessageText = "EUR/USD moves";
            alert.Value = 4;
            Assert.Equal("EUR/USD moves", alert.MessageText);

            Assert.False(alert.IsAllowedForChart());
            alert.Settings.AlertTypeValue = AlertType.Last;
            Assert.True(alert.IsAllowedForChart());
            alert.State = AlertState.NotActive;
            Assert.False(alert.IsAllowedForChart());
        }

        /// <summary>
        /// A message the user wrote, written back to the default wording, gives way to the default.
        /// </summary>
        [Fact]
        public void WritingTheDefaultWordingOverAnOwnMessageShowsTheDefaultAgain()
        {
            InstrumentAlert alert = new InstrumentAlert(1, null);
            alert.Settings.AlertTypeValue = AlertType.ChangePR;
            alert.Value = 2;
            alert.MessageText = "EUR/USD moves";
            alert.MessageText = alert.DefaultMessage;
            alert.Value = 3;
            Assert.Equal(alert.DefaultMessage, alert.MessageText);
        }
    }
}
