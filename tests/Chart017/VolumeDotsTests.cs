using System;
using System.Windows.Forms;
using Charting;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using ChartHost = Charting3.ChartHost;
using Quote3Message = com.TalnoNor.Trading.message.Quote3Message;

namespace Tests.Chart017
{
    /// <summary>The chart's volume dots over the trades of a tick chart.</summary>
    public class VolumeDotsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public VolumeDotsTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The volume dots of a tick chart of EUR/USD, turned on by the time frame the time-frame
        /// editor applies with its volume dots box checked (the chart panel's time-frame request),
        /// go through its ticks; trades they are handed as the quote cache hands them (sold at the
        /// bid, then bought at the ask a minute later) are grouped into one dot a minute, drawn in the
        /// sell and the buy colour.
        /// </summary>
        [Fact]
        public void TradesOfATickChartAreDrawnAsVolumeDots()
        {
            Form form = null;
            try
            {
                DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                AdvancedChartControl chart = ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), cache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(Pumped(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost minuteBars = chart.CurrentSeries.CashItem;
                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), new Parties.TimeFrame(0, -1) { IsVolumeDotsVisible = true });
                Assert.True(Pumped(() => !chart.IsLoading && chart.CurrentSeries.CashItem != minuteBars && chart.CurrentSeries.Count > 50), "no ticks reached the chart");
                Assert.True(chart.MarkerRenderer.Visible, "the time frame did not turn the volume dots on");

                // The server's own trades stop here; the trades below start a minute after the dot
                // its trades built so far.
                TradeApplication.Instance.Connections.DisconnectAll();
                DateTime quiet = DateTime.UtcNow.AddSeconds(1);
                Pumped(() => DateTime.UtcNow > quiet);
                Trading.Orders.VolumeDotsIndicator dots = chart.MarkerRenderer.calculator;
                Assert.True(Pumped(() => dots.Chart == chart.CurrentSeries.CashItem && !dots.IsProcessing), "the volume dots did not go through the chart's ticks");
                ChartHost trades = chart.CurrentSeries.CashItem;
                Charting3.BaseInterval last = trades.GetInterval(trades.Count - 1);
                double price = last.Values[0];
                DateTime time = dots.CurrentBar == null ? last.RightTime : dots.CurrentBar.StartTime.AddSeconds(61);
                dots.newQuote(new Quote3Message { Type = com.TalnoNor.Trading.message.QuoteMessage.QUOTE_TRADES, cTime = time, Price = price, Size = 300, LType = Quote3Message.AgressorFlagType.Bid });
                dots.newQuote(new Quote3Message { Type = com.TalnoNor.Trading.message.QuoteMessage.QUOTE_TRADES, cTime = time.AddSeconds(61), Price = price, Size = 100, LType = Quote3Message.AgressorFlagType.Ask });
                dots.newQuote(new Quote3Message { Type = com.TalnoNor.Trading.message.QuoteMessage.QUOTE_TRADES, cTime = time.AddSeconds(62), Price = price, Size = 100, LType = Quote3Message.AgressorFlagType.Ask });

                // Trades that come while the history is gone through wait for it.
                Assert.True(Pumped(() => !dots.IsProcessing && dots.CurrentBar != null && dots.CurrentBar.BuyVolume == 200), "the trades were not taken");
                Assert.Equal(300, dots.Bars[dots.Bars.Count - 1].SellVolume);
                Assert.Equal(200, dots.CurrentBar.BuyVolume);
                System.Collections.Generic.Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, chart.MarkerRenderer.sellBrush.Color) > 50, "no sell dot on the chart");
                Assert.True(ChartTests.Count(colours, chart.MarkerRenderer.buyBrush.Color) > 50, "no buy dot on the chart");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>Waits for the condition, pumping the chart's thread's messages meanwhile.</summary>
        private static bool Pumped(Func<bool> condition)
        {
            return Tests.Core018.PositionTests.WaitFor(() =>
            {
                Application.DoEvents();
                return condition();
            });
        }
    }
}
