using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccountLookup;
using OptionCharts;
using OptionTrading;
using OrderEntry2;
using Tests.Connect006;
using Tests.Scripts014;
using Trading.Orders;
using TradeHistory;
using Xunit;
using OptionTrader = PricingLibrary.OptionTrader;

namespace Tests.Panels015
{
    /// <summary>
    /// The option trader's charts over the stand-in's option chain (XYZ with calls and puts at five
    /// strikes), joined as the option trader panel joins them: its symbol lookup (option master mode)
    /// finds the option root by the underlier's name, the trader takes it and starts its updates.
    /// </summary>
    public class OptionTraderTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public OptionTraderTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The volatility smile tab's chart (VolatilitySmileChart) draws the implied volatilities the smile
        /// calculator solves from the chain's call and put quotes, a line each over the strikes (the call and
        /// the put colour appear).
        /// </summary>
        [Fact]
        public void SmileDrawsTheChainsVolatilities()
        {
            ChartScriptTests.Connect(server);
            OptionTrader trader = OpenTrader();
            VolatilitySmilePanel smile = new VolatilitySmilePanel(trader) { Size = new Size(600, 300) };
            try
            {
                Color call = AppContext2.Instance.ThemeColors.Colors.QuickTable_Side_BuyColor;
                Color put = AppContext2.Instance.ThemeColors.Colors.QuickTable_Side_SellColor;
                Assert.True(ChartScriptTests.WaitFor(() =>
                {
                    smile.Recalculate();
                    using (Bitmap bitmap = smile.Controls.OfType<AdvancedCharts.VolatilitySmileChart>().Single().ToBitmap(smile.Size))
                        return Count(bitmap, call) > 50 && Count(bitmap, put) > 50;
                }), "the smile drew no calls' and puts' line");
            }
            finally
            {
                smile.Dispose();
                trader.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The smile over deltas draws no price line (only the smile over strike prices has one).
        /// </summary>
        [Fact]
        public void SmileOverDeltasHasNoPriceLine()
        {
            using (var chart = new AdvancedCharts.VolatilitySmileChart(new List<Charting.ChartSeries>(), com.TalnoNor.Trading.util.VolatilitySmileUnderlierPriceType.Delta))
                Assert.DoesNotContain(chart.priceLine, chart.windowsManager.SharedRenderers);
        }

        /// <summary>
        /// The analyzer draws the profit and loss at expiration of the papers typed into the chain: 100 bought
        /// in the 100 call's quantity cell lose the premium flat below the strike and gain above it; its base
        /// price line stands at the underlying XYZ's price (the papers' forward base is the underlier).
        /// </summary>
        [Fact]
        public void AnalyzerDrawsTheChainsPaperProfitAndLoss()
        {
            ChartScriptTests.Connect(server);
            OptionTrader trader = OpenTrader();
            Form form = new Form { Size = new Size(900, 700) };
            OptionTraderAnalyzerControl analyzer = new OptionTraderAnalyzerControl(trader) { Dock = DockStyle.Fill };
            OptionChainTable chain = new OptionChainTable(trader) { Dock = DockStyle.Top, Height = 250 };
            form.Controls.Add(analyzer);
            form.Controls.Add(chain);
            try
            {
                form.Show();
                chain.Activate();
                trader.Reload(true);
                QuickTableControls.QuickTable calls = Descendants(chain).OfType<OptionChainControl>().Select(c => c.agvq).First(t => (int)t.Tag == 0);
                DateTime expiry = trader.Series.GetAll()[0].Series.Date;
                QuickTableControls.TableRow row = calls.FindRow(OptionTrader.MakeStrikeKey(expiry, "", 100m));
                QuickTableControls.QuickTableCell cell = row.Cells[3, true];
                NumericUpDown quantity = (NumericUpDown)calls.BeginCellEdit(cell.Style, cell, row);
                quantity.Value = 100;
                calls.EndEdit(true);
                OptionChart chart = analyzer.Controls.OfType<OptionChart>().First();
                Color line = chart.GetPlot().ColorStyleWidth.lineColor;
                Assert.True(ChartScriptTests.WaitFor(() =>
                {
                    analyzer.MarkChartDirty();
                    analyzer.RefreshChartIfNeeded();
                    using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
                    {
                        chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                        int left = Top(bitmap, line, chart.Width / 10), middle = Top(bitmap, line, chart.Width * 3 / 10);
                        int right = Top(bitmap, line, chart.Width * 9 / 10);
                        return left >= 0 && Math.Abs(left - middle) <= 2 && right >= 0 && right < left - 50;
                    }
                }), "the analyzer drew no flat, then rising line of the call's profit and loss");
                double underlier = trader.GetUnderlying().Level1.getLastPrice(null);
                Assert.InRange(chart.GetCrossCursor().BasePrice, underlier * 0.99, underlier * 1.01);
            }
            finally
            {
                form.Close();
                trader.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An option trader panel on XYZ, opened into a workspace as the menu opens it, shows its calls beside their
        /// strikes, both scrolled to the centred strike, and the chain's quotes once the workspaces have started
        /// (WorkspaceManager.RestoreWorkspaces, as the main window's start runs it): the workspaces' update thread has
        /// the chain's tables take the values of the drawn rows that the quotes marked changed, and the row keeps
        /// following its option's streamed quotes.
        /// </summary>
        [Fact]
        public void ChainFollowsQuotesOnceTheWorkspacesStart()
        {
            ChartScriptTests.Connect(server);
            CachedInstrument root = FindRoot();
            // The UI thread's control (the main window's, in the program), that the panel's account events go through.
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                // As the menu opens it (ActionRegistry: PANELS_OPTIONTRADERPANEL).
                panel = new App.Panels.AccessControl(null).OpenPanel("OPTIONTRADERPANEL");
                Assert.NotNull(panel);
                OptionTrader trader = (OptionTrader)typeof(App.Panels.OptionTraderPanel).GetField("optionTrader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                // As the panel's symbol box hands the root on (OnSymbolChanged).
                trader.SetInstrument(root);
                trader.Reload(true);
                OptionChainTable chain = (OptionChainTable)typeof(App.Panels.OptionTraderPanel).GetField("chainTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                QuickTableControls.QuickTable calls = Descendants(chain).OfType<OptionChainControl>().Select(c => c.agvq).First(t => (int)t.Tag == 0);
                Assert.True(ChartScriptTests.WaitFor(() => calls.rows.Count > 0), "the chain has no calls");
                // The table draws its rows (the rows it refreshes are those it drew).
                using (Bitmap bitmap = new Bitmap(800, 300))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(calls, new object[] { new PaintEventArgs(graphics, new Rectangle(0, 0, 800, 300)) });
                }
                // The chain, two rows high, centres its selected strike (100, the third): the calls follow the strikes'
                // scroll place after their next paint.
                QuickTableControls.QuickTable strikes = (QuickTableControls.QuickTable)typeof(OptionChainTable).GetField("strikeTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chain);
                Func<QuickTableControls.TableRow> drawn = () => ((List<QuickTableControls.TableRow>)typeof(QuickTableControls.QuickTable).GetField("cachedRows", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(calls)).First();
                Assert.True(ChartScriptTests.WaitFor(() => strikes.GetBorderWidth() > 0 && calls.GetBorderWidth() == strikes.GetBorderWidth() && calls.rows.IndexOf(drawn()) == calls.GetBorderWidth()),
                    "the calls stay at row " + calls.GetBorderWidth() + ", the strikes at " + strikes.GetBorderWidth());
                QuickTableControls.TableRow row = drawn();
                Func<string> shown = () => string.Join("|", Enumerable.Range(0, calls.tableColumns.Count).Select(i => row.Cells[i, true]?.FormattedText));
                string first = shown();

                workspaces.RestoreWorkspaces();

                Assert.True(ChartScriptTests.WaitFor(() => shown() != first), "the chain's first call still shows " + first);
                // The option's later quotes reach its row, found by the row's key (expiration, series version, strike).
                string next = shown();
                Assert.True(ChartScriptTests.WaitFor(() => shown() != next), "the chain's first call stays at " + next + " while its quotes stream");
            }
            finally
            {
                workspaces.CloseWorkspace(workspace, true);
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The option trader panel's top bar, given XYZ's option root as its lookup takes a symbol, shows the underlying
        /// XYZ's quote, and the trader prices the chain from XYZ (the root itself has no quotes).
        /// </summary>
        [Fact]
        public void TopBarAndChainReadTheUnderlyingsQuotes()
        {
            ChartScriptTests.Connect(server);
            CachedInstrument root = FindRoot();
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            App.Panels.ApplicationPanelBase panel = null;
            try
            {
                panel = new App.Panels.AccessControl(null).OpenPanel("OPTIONTRADERPANEL");
                TopPanel top = (TopPanel)typeof(App.Panels.OptionTraderPanel).GetField("topPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                AdvancedSymbolLookup lookup = (AdvancedSymbolLookup)typeof(TopPanel).GetField("symbolLookup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(top);
                lookup.SelectInstrumentInternalAsync(root).Wait();
                OptionTrader trader = (OptionTrader)typeof(App.Panels.OptionTraderPanel).GetField("optionTrader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                Assert.Same(root.ForwardBaseInstrument, trader.GetUnderlying());
                DetailQuoteDesign quotes = (DetailQuoteDesign)typeof(TopPanel).GetField("mQuoteDesign", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(top);
                Assert.True(ChartScriptTests.WaitFor(() =>
                {
                    quotes.RefreshQuotes();
                    return quotes.Items.First(c => c.Quote.Key == "panel.detail.last").Quote.Value != "N/A";
                }), "the top bar shows no last price");
            }
            finally
            {
                workspaces.CloseWorkspace(workspace, true);
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An option trader panel on XYZ saved with its analyzer's probability type OR comes back from its saved
        /// settings (callBack, as the workspace restores it): the trader takes XYZ's option root again and the
        /// analyzer's probability range reads the underlier, also once the panel's updates start.
        /// </summary>
        [Fact]
        public void PanelWithTheAnalyzersOrRangeComesBackFromItsSettings()
        {
            ChartScriptTests.Connect(server);
            CachedInstrument root = FindRoot();
            if (Bindings2.ComboBoxHelper.UiThreadControl == null || Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Control uiThread = new Control();
                uiThread.CreateControl();
                Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            }
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            App.Panels.ApplicationPanelBase panel = null, restored = null;
            try
            {
                panel = new App.Panels.AccessControl(null).OpenPanel("OPTIONTRADERPANEL");
                TopPanel top = (TopPanel)typeof(App.Panels.OptionTraderPanel).GetField("topPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                ((AdvancedSymbolLookup)typeof(TopPanel).GetField("symbolLookup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(top)).SelectInstrumentInternalAsync(root).Wait();
                System.Collections.ArrayList saved = panel.Properties;
                ChartStyles.PropertyItem.Find(saved, "cbox_ProbabilityCalculationType").Value = 2;
                restored = App.Panels.AccessControl.Instance.CreatePanel("OPTIONTRADERPANEL");

                restored.callBack(saved);
                restored.populate();

                OptionTrader trader = (OptionTrader)typeof(App.Panels.OptionTraderPanel).GetField("optionTrader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(restored);
                Assert.Same(root.ForwardBaseInstrument, trader.GetUnderlying());
                OptionTraderAnalyzerControl analyzer = (OptionTraderAnalyzerControl)typeof(App.Panels.OptionTraderPanel).GetField("analyzerControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(restored);
                ProbabilityAnalyzer probability = (ProbabilityAnalyzer)typeof(OptionTraderAnalyzerControl).GetField("probabilityAnalyzer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(analyzer);
                Assert.Equal(com.TalnoNor.Trading.util.ProbabilityCalculationType.OR, probability.ProbabilityType);
                Assert.Same(root.ForwardBaseInstrument, probability.Instrument);
            }
            finally
            {
                workspaces.CloseWorkspace(workspace, true);
                restored?.Dispose();
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandchild in Descendants(child))
                    yield return grandchild;
            }
        }

        /// <summary>The topmost row of the colour in the column (-1: none).</summary>
        private static int Top(Bitmap bitmap, Color color, int x)
        {
            for (int y = 0; y < bitmap.Height; y++)
                if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                    return y;
            return -1;
        }

        /// <summary>The trader as the panel joins it, on XYZ's option root, its updates started.</summary>
        private static OptionTrader OpenTrader()
        {
            OptionTrader trader = new OptionTrader();
            trader.SetInstrument(FindRoot());
            trader.StartUpdates();
            return trader;
        }

        /// <summary>The option master lookup finds XYZ's option root by its underlier's name.</summary>
        private static CachedInstrument FindRoot()
        {
            OptionLookupDataProvider lookup = new OptionLookupDataProvider();
            lookup.SearchAsync("XYZ", null, null, true, false, default(LookupInstrumentType)).Wait();
            CachedInstrument root = lookup.LookupInstruments.OfType<CachedInstrument>().FirstOrDefault();
            Assert.NotNull(root);
            Assert.Equal("XYZ", root.ForwardBaseInstrument?.ShortName);
            return root;
        }

        private static int Count(Bitmap bitmap, Color color)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                        count++;
            return count;
        }
    }
}
