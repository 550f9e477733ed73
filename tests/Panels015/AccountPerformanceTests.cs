using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AccountPerformanceUi;
using App.Runtime;
using Charting;
using ChartViews;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class AccountPerformanceTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AccountPerformanceTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
        }

        /// <summary>
        /// A trade opened and closed against the server is in the account performance panel's data (its
        /// series' reload of the account's trades and balance operations reports, as the panel's period
        /// selector asks for it), and the panel's chart control
        /// draws the cumulative P/L from the start capital to the capital after the trade, over the view's
        /// height, and the trades population: the pie of the instrument's trades and its balance line.
        /// </summary>
        [Fact]
        public void ClosedTradeDrawsTheCumulativePnL()
        {
            Form form = null;
            AccountPerformance.AccountPerformancePanel provider = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == 1), "the buy was not filled");
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Sell, account)).Success);
                Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == 2), "the sell was not filled");

                provider = new AccountPerformance.AccountPerformancePanel(new App.Panels.BacktestContext());
                provider.Accounts = new System.Collections.Generic.List<Account> { account };
                ManualResetEventSlim loaded = new ManualResetEventSlim();
                provider.ReloadDataFinished += loaded.Set;
                Assert.True(provider.ReloadData(DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), false, true));
                Assert.True(loaded.Wait(20000), "the reload did not end");
                Assert.Equal(2, provider.Item.Report.TradesReportHistory.Count);
                Assert.Equal(1, provider.Item.Report.NumberOfTrades.Total);

                form = new Form { Size = new Size(700, 450), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                AccountPerformanceChartControl control = new AccountPerformanceChartControl(Charting.AppContext.Instance);
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                control.ThemeChanged();
                form.Show();
                Application.DoEvents();
                control.UpdateData3(provider);
                Application.DoEvents();

                AssertLineOverTheHeight(Find<AdvancedCharts.CumulativePlChart>(control));
                AssertTradesPopulationDrawn(Find<AdvancedCharts.AdvancedCumulativePLAgregatedChart>(control));
            }
            finally
            {
                form?.Close();
                provider?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The builder's performance panel, where a back test's result is shown: the result handed to it
        /// (CurrentPerformItems, as the back tester's panel hands it) is drawn on its chart tab as the
        /// cumulative P/L of the result's trades, as their drawdown (from the top to the loss after it), and as
        /// their P/L bars per hour (the profit above the zero line, the loss below it).
        /// </summary>
        [Fact]
        public void BacktestResultDrawsItsCumulativePnLAndDrawdownInTheBuilderPerformancePanel()
        {
            PositionTests.Connect(server.Address);
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            Form form = new Form { ShowInTaskbar = false, Size = new Size(700, 450) };
            BuilderPanels.PerformancePanel panel = null;
            try
            {
                panel = new BuilderPanels.PerformancePanel(Charting.AppContext.Instance, true) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();
                panel.Show();
                Find<AdvancedTabStrip>(panel).SelectedTabIndex = 1;
                Application.DoEvents();

                BuilderPanels.BacktestResult result = new BuilderPanels.BacktestResult(null);
                result.Report = new com.TalnoNor.Trading.util.StatisticReport();
                result.Report.InitialBalance = 1000;
                DateTime time = new DateTime(2026, 12, 1, 10, 0, 0);
                result.Report.AddToStatisticReport(PositionTests.Buy, 50, 0, 1050, true, time, com.TalnoNor.Trading.util.AccountPerformanceRowsType.Closed, 1, "Trading", "1001", 1);
                result.Report.AddToStatisticReport(PositionTests.Sell, -20, 0, 1030, true, time.AddHours(1), com.TalnoNor.Trading.util.AccountPerformanceRowsType.Closed, 1, "Trading", "1001", 1);
                panel.CurrentPerformItems = result;
                Application.DoEvents();

                AssertLineOverTheHeight(Find<AdvancedCharts.CumulativePlChart>(panel));
                AssertLineOverTheHeight(Find<AdvancedCharts.DrawDownChart>(panel));
                AssertBarDrawn(Find<AdvancedCharts.AdvancedColumnZeroCenterChart>(panel));
            }
            finally
            {
                panel?.destroy();
                form.Close();
                form.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The builder's performance panel's P/L bars per hour count every hour of the day: a result with a win of 10 in
        /// each hour, midnight's included, sums to 240 over the bars.
        /// </summary>
        [Fact]
        public void BacktestResultPnLPerHourCountsTheMidnightHour()
        {
            PositionTests.Connect(server.Address);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            Form form = new Form { ShowInTaskbar = false, Size = new Size(700, 450) };
            BuilderPanels.PerformancePanel panel = null;
            try
            {
                panel = new BuilderPanels.PerformancePanel(Charting.AppContext.Instance, true) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();
                panel.Show();
                Application.DoEvents();

                BuilderPanels.BacktestResult result = new BuilderPanels.BacktestResult(null);
                result.Report = new com.TalnoNor.Trading.util.StatisticReport();
                result.Report.InitialBalance = 1000;
                DateTime time = new DateTime(2026, 12, 1, 0, 30, 0);
                for (int hour = 0; hour < 24; hour++)
                    result.Report.AddToStatisticReport(PositionTests.Buy, 10, 0, 1010 + hour * 10, true, time.AddHours(hour), com.TalnoNor.Trading.util.AccountPerformanceRowsType.Closed, 1, "Trading", "1001", 1);
                panel.CurrentPerformItems = result;
                Application.DoEvents();

                var bars = (System.Collections.Generic.List<Charting.Series>)typeof(AccountPerformanceChartControl).GetMethod("_getDataForAggregatePnL", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(Find<AccountPerformanceChartControl>(panel), null);
                Assert.Equal(240d, bars[1].Values.Sum() + bars[3].Values.Sum());
            }
            finally
            {
                panel?.destroy();
                form.Close();
                form.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The builder's performance panel shows a back test's final capital as its start capital plus its net result, its
        /// losses included: a win of 50 and a loss of 20 on 1000 end at 1030.
        /// </summary>
        [Fact]
        public void BacktestResultFinalCapitalCountsItsLosses()
        {
            PositionTests.Connect(server.Address);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            Form form = new Form { ShowInTaskbar = false, Size = new Size(700, 450) };
            BuilderPanels.PerformancePanel panel = null;
            try
            {
                panel = new BuilderPanels.PerformancePanel(Charting.AppContext.Instance, true) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                form.Show();
                panel.Show();
                Application.DoEvents();

                BuilderPanels.BacktestResult result = new BuilderPanels.BacktestResult(null);
                result.Report = new com.TalnoNor.Trading.util.StatisticReport();
                result.Report.InitialBalance = 1000;
                DateTime time = new DateTime(2026, 12, 1, 10, 0, 0);
                result.Report.AddToStatisticReport(PositionTests.Buy, 50, 0, 1050, true, time, com.TalnoNor.Trading.util.AccountPerformanceRowsType.Closed, 1, "Trading", "1001", 1);
                result.Report.AddToStatisticReport(PositionTests.Sell, -20, 0, 1030, true, time.AddHours(1), com.TalnoNor.Trading.util.AccountPerformanceRowsType.Closed, 1, "Trading", "1001", 1);
                panel.CurrentPerformItems = result;
                Application.DoEvents();

                Assert.Equal("1030", Find<PerformanceSummaryStrip>(panel).Cells[1].Data.Text);
            }
            finally
            {
                panel?.destroy();
                form.Close();
                form.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The chart's balance line is drawn in its colour in the top and the bottom quarter of the view.</summary>
        private static void AssertLineOverTheHeight(AdvancedCharts.CumulativePlChart chart)
        {
            Color line = AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor;
            int top = 0, bottom = 0;
            using (Bitmap bitmap = chart.ToBitmap(new Size(600, 300)))
            {
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() == line.ToArgb())
                        {
                            if (y < bitmap.Height / 4)
                                top++;
                            else if (y > bitmap.Height * 3 / 4)
                                bottom++;
                        }
            }
            Assert.True(top > 0 && bottom > 0, "the line is not drawn over the view's height: " + top + " pixels at the top, " + bottom + " at the bottom");
        }

        /// <summary>The trades' P/L stand as bars in the aggregate chart's gross and net colours, below its legend strip.</summary>
        private static void AssertBarDrawn(AdvancedCharts.AdvancedColumnZeroCenterChart chart)
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            int[] bars = { colors.AccountPerformance_AgregatePlChartGrossPositive.ToArgb(), colors.AccountPerformance_AgregatePlChartNetPositive.ToArgb(),
                colors.AccountPerformance_AgregatePlChartGrossNegative.ToArgb(), colors.AccountPerformance_AgregatePlChartNetNegative.ToArgb() };
            int drawn = 0;
            using (Bitmap bitmap = chart.ToBitmap(new Size(600, 300)))
            {
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 20; y < bitmap.Height; y++)
                        if (bars.Contains(bitmap.GetPixel(x, y).ToArgb()))
                            drawn++;
            }
            Assert.True(drawn > 0, "no bar is drawn");
        }

        /// <summary>
        /// The trades population chart draws the pie of the instruments' trade counts (one instrument with its two trades,
        /// the buy and the sell: its slice in the slice's colour) and, beside it, the balance line of the instrument
        /// selected first.
        /// </summary>
        private static void AssertTradesPopulationDrawn(AdvancedCharts.AdvancedCumulativePLAgregatedChart chart)
        {
            SeriesCollection counts = (SeriesCollection)((ChartControl)chart).MainWindow.Renderers.OfType<PieSeriesRenderer>().Single().Series;
            Assert.Equal(new[] { 2d }, counts.Series.Select(s => s.Values[0]));
            int slice = Color.FromArgb(255, counts.GetColor(0)).ToArgb(), line = AppContext2.Instance.ThemeColors.Colors.Chart_SolidPriceColor.ToArgb();
            int slicePixels = 0, linePixels = 0;
            using (Bitmap bitmap = chart.ToBitmap(new Size(600, 300)))
            {
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        int pixel = bitmap.GetPixel(x, y).ToArgb();
                        if (pixel == slice)
                            slicePixels++;
                        else if (pixel == line)
                            linePixels++;
                    }
            }
            Assert.True(slicePixels > 0 && linePixels > 0, "the pie or the line is not drawn: " + slicePixels + " slice pixels, " + linePixels + " line pixels");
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
    }
}
