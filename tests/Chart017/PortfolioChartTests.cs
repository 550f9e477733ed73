using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AdvancedCharts;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Chart017
{
    public class PortfolioChartTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public PortfolioChartTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The drawdowns panel of an account asks the server for the account's drawdowns over the panel's
        /// period (the last seven days and today) and its chart draws them: a round trip's spread is today's
        /// drawdown, the deepest one, below the earlier days at 0.
        /// </summary>
        [Fact]
        public void DrawdownsPanelDrawsTheServersDrawdownsOfTheAccount()
        {
            Form form = null;
            App.PortfolioDrawDowns.PortfolioDrawDownsPanel panel = null;
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == 2), "the round trip was not filled");

                // The date formats the panel's period selector takes, as the program's start sets them.
                ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
                com.TalnoNor.Trading.util.Utils.PrepareCulture();
                AdvancedChartControl other = ChartTests.OpenChart(out form);
                form.Controls.Remove(other);
                other.Dispose();
                panel = new App.PortfolioDrawDowns.PortfolioDrawDownsPanel(Charting.AppContext.Instance) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Application.DoEvents();
                Charting2.PortfolioDrawDownsChart chart = Find<Charting2.PortfolioDrawDownsChart>(panel);
                Dictionary<int, int> empty = ChartTests.Paint(chart);
                panel.SetAccount(account);
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); return chart.CurrentSeries?.Count == 8; }), "no drawdowns came");
                Assert.Equal(0, chart.CurrentSeries.GetValue(6, 4));
                Assert.True(chart.CurrentSeries.GetValue(7, 4) < 0);
                Assert.Equal(chart.CurrentSeries.GetValue(7, 4), chart.maxDrawdownRenderer.MaxDrawdown);
                Dictionary<int, int> colours = ChartTests.Paint(chart);
                // The drawdowns' line and the deepest one's mark change the picture of the empty chart.
                int changed = colours.Keys.Union(empty.Keys).Sum(c => Math.Abs(ChartTests.Count(colours, Color.FromArgb(c)) - ChartTests.Count(empty, Color.FromArgb(c)))) / 2;
                Assert.True(changed > 500, changed + " pixels changed");
            }
            finally
            {
                panel?.Dispose();
                form?.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The portfolio growth chart as its panel feeds it (SetData with the server's growth amounts):
        /// one bar a day whose close is that day's balance, drawn as the rising balance's dotted line; the
        /// view shows the newest day also after the empty series the panel shows while no account is chosen.
        /// </summary>
        [Fact]
        public void GrowthChartDrawsTheDailyBalancesAsALine()
        {
            GrowthChart chart = (GrowthChart)ChartTests.OpenChart(out Form form, app => new GrowthChart(app));
            try
            {
                chart.SetData(new List<Connections.AmountResult>(), null);
                ChartTests.Paint(chart);
                DateTime day = new DateTime(2026, 11, 2);
                chart.SetData(Enumerable.Range(0, 30).Select(i => new Connections.AmountResult(day.AddDays(i), 1000 + 10 * i)).ToList(), null);
                Assert.Equal(30, chart.CurrentSeries.Count);
                Assert.Equal(1000, chart.CurrentSeries.GetValue(0, 4));
                Assert.Equal(1290, chart.CurrentSeries.GetValue(29, 4));
                Assert.Equal(29 + chart.BarsToRightBars, chart.MainWindow.LastBar);
                Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.dotUpPen.Color) > 300);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The portfolio drawdowns chart as its panel feeds it (the server's day and drawdown in percent):
        /// one bar a day closing at that day's drawdown, the deepest one marked as the maximal drawdown,
        /// the last one as the level line; the time scale writes each bar's day (daily bars by their close).
        /// </summary>
        [Fact]
        public void DrawDownsChartMarksTheDeepestDrawdown()
        {
            Charting2.PortfolioDrawDownsChart chart = (Charting2.PortfolioDrawDownsChart)ChartTests.OpenChart(out Form form, app => new Charting2.PortfolioDrawDownsChart(app));
            try
            {
                double[] drawdowns = { 0, -1.5, -4, -2, -6.5, -3, -1, 0, -2.5, -0.5 };
                DateTime day = new DateTime(2026, 11, 2);
                chart.SetDrawDownsSeries(drawdowns.Select((value, i) => new App.PortfolioDrawDowns.BalanceSeriesResult(day.AddDays(i), value)).ToList());
                Assert.Equal(drawdowns.Length, chart.CurrentSeries.Count);
                Assert.Equal(-6.5, chart.CurrentSeries.GetValue(4, 4));
                Assert.Equal(-6.5, chart.maxDrawdownRenderer.MaxDrawdown);
                Assert.Equal(-0.5, chart.levelRenderer.Level);
                Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.Equal(day.AddDays(9), chart.CurrentSeries.Bars.Single(bar => bar.SourceIndex == 9).eew.Date);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.dotDownPen.Color) > 100);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The portfolio returns chart as its panel feeds it (the server's daily returns in percent): one
        /// bar a day closing at that day's return, the view moved to the newest return so that a series
        /// shorter than the view is drawn.
        /// </summary>
        [Fact]
        public void ReturnsChartDrawsTheDailyReturns()
        {
            PortfolioReturnsChart chart = (PortfolioReturnsChart)ChartTests.OpenChart(out Form form, app => new PortfolioReturnsChart(null, app));
            try
            {
                double[] returns = { 0.5, 1.2, -0.4, 2.0, 2.6, 1.1, 3.4 };
                DateTime day = new DateTime(2026, 11, 2);
                chart.SetData(returns.Select((value, i) => new Connections.PercentResult(day.AddDays(i), value)).ToList());
                Assert.Equal(returns.Length, chart.CurrentSeries.Count);
                Assert.Equal(2.0, chart.CurrentSeries.GetValue(3, 4));
                Assert.Equal(returns.Length - 1 + chart.BarsToRightBars, chart.MainWindow.LastBar);
                Dictionary<int, int> colours = ChartTests.Paint(chart);
                Assert.True(ChartTests.Count(colours, chart.MainPriceRenderer.dotUpPen.Color) > 20);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
