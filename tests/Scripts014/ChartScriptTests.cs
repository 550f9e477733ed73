using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Charting;
using Charting3;
using Indicators;
using Runtime.Script;
using Tests.Connect006;
using TradeHistory;
using Xunit;
using VendorServices = com.TalnoNor.Trading.VendorServices;

namespace Tests.Scripts014
{
    /// <summary>
    /// A compiled indicator script on the chart of a session with the stand-in trading server, as a
    /// user adds it: the chart given the session's account and instrument loads the server's bars,
    /// the script is made an indicator of the chart (ScriptIndicator) and added to it, and runs over
    /// the chart's own bars.
    /// </summary>
    public class ChartScriptTests : IClassFixture<StandInServer>, IClassFixture<ScriptCompileFixture>
    {
        private readonly StandInServer server;
        private readonly ScriptCompileFixture scripts;

        public ChartScriptTests(StandInServer server, ScriptCompileFixture scripts)
        {
            this.server = server;
            this.scripts = scripts;
        }

        /// <summary>
        /// EMA cross added to the EUR/USD chart computes its two averages over the chart's bars: the
        /// script's built-in averages read the bars of the chart's instrument, so each average of the
        /// last bar lies within the closes of the bars. ATR Bands added beside it are drawn on the log scale too.
        /// </summary>
        [Fact]
        public void ScriptAddedToTheChartComputesOverTheServersBars()
        {
            Connect(server);
            Form form = null;
            try
            {
                AdvancedChartControl chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                Type type = scripts.Assemblies["005_Valnolor/src/EmaCross.cs"].GetType("Valnolor.EMACross");
                ScriptIndicator indicator = ScriptIndicator.FromScript((ICSharpScript)Activator.CreateInstance(type));
                Assert.True(chart.AddIndicator(indicator, false, true, false, true));
                ChartHost bars = chart.CurrentCashItem;
                Assert.True(WaitFor(() => indicator.BarCount > 0 && indicator.BarCount >= bars.Count), "the script did not run over the chart's bars");

                List<double> closes = Enumerable.Range(0, bars.Count).Select(i => bars.GetInterval(i).Values[BaseInterval.IndexClose]).ToList();
                for (int line = 0; line < 2; line++)
                    Assert.InRange(indicator[line][indicator.BarCount - 1], closes.Min(), closes.Max());

                // On the log scale ATR Bands' lines are drawn over the bars: their colours show only while its plate is shown.
                ScriptIndicator bands = ScriptIndicator.FromScript((ICSharpScript)Activator.CreateInstance(scripts.Assemblies["001_ATRBands/src/ATRBands.cs"].GetType("ATRBands.ATRBands")));
                Assert.True(chart.AddIndicator(bands, false, true, false, true));
                Assert.True(WaitFor(() => bands.BarCount >= bars.Count), "the bands did not run");
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true));
                AdvancedChartBaseIndicatorRenderer plate = chart.MainWindow2.SeriesGroup.Indicators.Last();
                int drawn = 0;
                // Painted again while the chart settles after the switch to the log scale.
                Assert.True(WaitFor(() =>
                {
                    plate.Visible = true;
                    Dictionary<int, int> shown = Tests.Chart017.ChartTests.Paint(chart);
                    plate.Visible = false;
                    Dictionary<int, int> hidden = Tests.Chart017.ChartTests.Paint(chart);
                    drawn = shown.Where(colour => !hidden.ContainsKey(colour.Key)).Sum(colour => colour.Value);
                    return drawn > 1000;
                }), "the bands drew " + drawn + " pixels");
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// EMA cross on the EUR/USD chart of price-range bars of 11 points (as the time-frame editor makes them)
        /// or of line breaks follows the quotes that the connection's quote cache hands to the chart: after a quote
        /// 40 points higher (which completes the forming range bar) it has a value for every bar, and a quote 5 points lower, which only moves the forming
        /// bar, changes its last value. Meanwhile the locks hold off the stand-in's own quotes.
        /// </summary>
        [Theory]
        [InlineData("range")]
        [InlineData("lineBreak")]
        public void StudyFollowsTheNewAndFormingBarsOfRangeAndLineBreak(string type)
        {
            Connect(server);
            Form form = null;
            try
            {
                AdvancedChartControl chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                ChartHost timeBars = chart.CurrentSeries.CashItem;
                var frame = type == "range" ? new Parties.TimeFrame(2011, -1, new RangeSettings("") { RangeSize = 11 }, null, false) : new Parties.TimeFrame(1, -1, new ThreeLineBreakSettings(""), null, false);
                chart.CommandProcessor.ExecuteCommand(new ChartCommand(ChartCommandType.RequestResetTimeFrame), frame);
                Assert.True(WaitFor(() => !chart.IsLoading && chart.CurrentSeries.CashItem != timeBars && chart.CurrentSeries.Count > 10), "no " + type + " bars reached the chart");
                ChartHost bars = chart.CurrentSeries.CashItem;
                ScriptIndicator indicator = ScriptIndicator.FromScript((ICSharpScript)Activator.CreateInstance(scripts.Assemblies["005_Valnolor/src/EmaCross.cs"].GetType("Valnolor.EMACross")));
                Assert.True(chart.AddIndicator(indicator, false, true, false, true));
                Assert.True(WaitFor(() => indicator.BarCount > 0 && indicator.BarCount >= bars.Count), "the script did not run over the chart's bars");

                var instrument = chart.ChartModel.Instrument;
                double point = instrument.PointSize, size = instrument.Level1.getBidSize(false), price = bars[bars.Count - 1, com.TalnoNor.Trading.cash.PriceType.Close] + 40 * point;
                Action<double> quote = bid => bars.Quotes.ProcessQuote(new com.TalnoNor.Trading.message.Quote1Message { TradableId = instrument.TradableId, QuoteRouteId = instrument.QuoteRouteId, Bid = bid, Ask = bid, BidSize = size, AskSize = size, cTime = DateTime.UtcNow });
                // A new range bar's or line's study is computed once the bars' lock is released: the study's lock is taken first there.
                lock (((IVectorCollection)indicator).AccessSync)
                lock (typeof(ChartHost).GetField("syncRoot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bars))
                {
                    quote(price);
                    Assert.True(indicator.BarCount == bars.Count, "the study has " + indicator.BarCount + " of " + bars.Count + " bars");
                    int count = bars.Count;
                    double last = indicator[0][count - 1];
                    quote(price - 5 * point);
                    Assert.Equal(count, bars.Count);
                    Assert.NotEqual(last, indicator[0][count - 1]);
                }
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An oscillator (022 OBV, a script for a window of its own) registered from its library by the
        /// session's script store and taken from it as the chart's script picker does: added to the
        /// EUR/USD chart it opens a pane below the prices, whose own scale holds its line and is dragged
        /// apart from the prices' scale; the Remove of its plate's menu closes the pane again.
        /// </summary>
        [Fact]
        public void OscillatorGetsAPaneBelowThePricesThatItsPlateMenuCloses()
        {
            Connect(server);
            Form form = null;
            try
            {
                AdvancedChartControl chart = Tests.Chart017.ChartTests.OpenChart(out form);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                // The library's script as the session's script store registers it (ProjectRegistry.LoadFile,
                // under "folder/Class.class") and hands it to the chart's script picker.
                Assembly library = scripts.Assemblies["022_Volume/src/OBV.cs"];
                ConstructorInfo constructor = library.GetType("Volume.OBV").GetConstructor(Type.EmptyTypes);
                ProjectModel.ProjectEntry entry = new ProjectModel.ProjectEntry("On Balance Volume", Path.Combine(Path.GetDirectoryName(library.Location), "OBV.class"),
                    constructor, ScriptHosting.ScriptHost.ParseGenInfo(ScriptHosting.ScriptHost.CreateScript(constructor)), library.Location);
                ScriptIndicator obv = TradeApplication.Instance.TradeManager.ModuleStore.LoadIndicator(entry);
                Assert.True(chart.AddIndicator(obv, false, true, true, true), "the chart did not take the script");
                Assert.True(WaitFor(() => obv.BarCount > 0 && obv.BarCount >= chart.CurrentCashItem.Count), "the script did not run over the chart's bars");

                Assert.Equal(2, chart.WindowsContainer.Windows2.Count);
                ChartWindow pane = chart.WindowsContainer.Windows2[1];
                Assert.True(pane.ClientRectangle.Top >= chart.WindowsContainer.Windows2[0].ClientRectangle.Bottom);
                AdvancedChartBaseIndicatorRenderer plate = pane.SeriesGroup.Indicators.Single();
                Tests.Chart017.ChartTests.Paint(chart);
                double last = obv[0][obv.BarCount - 1];
                Assert.InRange(pane.Converter.PriceToValue(last), pane.ClientRectangle.Top, pane.ClientRectangle.Bottom);

                // Dragged on its scale (the pointer comes over it, presses, moves down), the pane's range
                // stretches on its own: its scale turns manual, the prices' stays automatic.
                var scale = pane.PriceScale.Rectangle;
                int x = scale.X + scale.Width / 2, y = scale.Y + scale.Height / 3;
                for (int step = 0; step <= 4; step++)
                    Tests.Chart017.ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, x, y - 10 + step * 2);
                Tests.Chart017.ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, x, y);
                for (int step = 1; step <= 4; step++)
                    Tests.Chart017.ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, y + step * 10);
                Tests.Chart017.ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, x, y + 40);
                Assert.False(pane.Auto, "the pane's scale did not take the drag");
                Assert.True(chart.WindowsContainer.Windows2[0].Auto);

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.IndicatorRemove, plate, true), false);
                Assert.Single(chart.WindowsContainer.Windows2);
            }
            finally
            {
                form?.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// An overlay study keeps the price pane after OK in its settings window: ATR Bands (drawn over the
        /// prices) beside OBV (a pane of its own) on the EUR/USD chart panel; the bands' settings confirmed,
        /// then OBV removed (the chart lays its panes out again), the bands stay in the price window.
        /// </summary>
        [Fact]
        public void OverlayStudyKeepsThePricePaneAfterItsSettings()
        {
            Connect(server);
            Form form;
            Tests.Chart017.ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            App.Panels.AdvancedChartPanel2 panel = null;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            bool confirmed = false;
            timer.Tick += (s, e) =>
            {
                App.Binding.PropertiesForm editor = Application.OpenForms.OfType<App.Binding.PropertiesForm>().FirstOrDefault();
                if (editor == null)
                    return;
                timer.Stop();
                typeof(App.Binding.PropertiesForm).GetMethod("OnOkApplyClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { null, EventArgs.Empty });
                confirmed = true;
            };
            try
            {
                panel = new App.Panels.AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                AdvancedChartControl chart = panel.Chart;
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");

                ScriptIndicator bands = ScriptIndicator.FromScript((ICSharpScript)Activator.CreateInstance(scripts.Assemblies["001_ATRBands/src/ATRBands.cs"].GetType("ATRBands.ATRBands")));
                Assert.True(chart.AddIndicator(bands, false, true, false, true));
                Assembly library = scripts.Assemblies["022_Volume/src/OBV.cs"];
                ConstructorInfo constructor = library.GetType("Volume.OBV").GetConstructor(Type.EmptyTypes);
                ProjectModel.ProjectEntry entry = new ProjectModel.ProjectEntry("On Balance Volume", Path.Combine(Path.GetDirectoryName(library.Location), "OBV.class"),
                    constructor, ScriptHosting.ScriptHost.ParseGenInfo(ScriptHosting.ScriptHost.CreateScript(constructor)), library.Location);
                ScriptIndicator obv = TradeApplication.Instance.TradeManager.ModuleStore.LoadIndicator(entry);
                Assert.True(chart.AddIndicator(obv, false, true, true, true));
                Assert.True(WaitFor(() => bands.BarCount > 0 && obv.BarCount > 0), "the studies did not run");
                Assert.Equal(2, chart.WindowsContainer.Windows2.Count);
                AdvancedChartBaseIndicatorRenderer bandsPlate = chart.WindowsContainer.Windows2[0].SeriesGroup.Indicators.Last();
                AdvancedChartBaseIndicatorRenderer obvPlate = chart.WindowsContainer.Windows2[1].SeriesGroup.Indicators.Single();

                timer.Start();
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.PlateIndicatorSettings, bandsPlate, true), false);
                Assert.True(WaitFor(() => confirmed), "the settings window did not open");
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.IndicatorRemove, obvPlate, true), false);

                Assert.Single(chart.WindowsContainer.Windows2);
                Assert.Contains(bandsPlate, chart.WindowsContainer.Windows2[0].SeriesGroup.Indicators);
            }
            finally
            {
                timer.Dispose();
                if (panel != null)
                    Tests.Chart017.ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A colour scheme change gives the chart panel of a workspace its settings saved for the new scheme
        /// (Workspace.ApplyThemeToPanels), whose common part reads the chart's studies again: ATR Bands of the
        /// session's script store on the EUR/USD chart are computed over the chart's bars again, and its price pane
        /// finds their range.
        /// </summary>
        [Fact]
        public void StudyReadAgainByASchemeChangeComputesOverTheChartsBars()
        {
            Connect(server);
            TalnoNor.Workspaces.WorkspaceManager workspaces = TalnoNor.Workspaces.WorkspaceManager.Instance;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            AdvancedChartControl chart = null;
            try
            {
                workspace.HostForm.Show();
                var panel = (App.Panels.AdvancedChartPanel2)new App.Panels.AccessControl(null).OpenPanel("NAME_TERCERACHART_PANEL");
                chart = panel.Chart;
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetAccount), UserSession.Current.GetCurrentUser().Account);
                chart.CommandExecutor.ExecuteCommand(new ChartCommand(ChartCommandType.SetInstrument), TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByName("EUR/USD"));
                Assert.True(WaitFor(() => chart.CurrentSeries != null && chart.CurrentSeries.Count > 50 && !chart.IsLoading), "no bars reached the chart");
                string library = scripts.Assemblies["001_ATRBands/src/ATRBands.cs"].Location, study = Path.ChangeExtension(library, ".class");
                TradeApplication.Instance.TradeManager.ModuleStore.LoadFile(library, false);
                Assert.True(chart.AddIndicator((ScriptIndicator)UserSession.Current.GetIndicatorModule(study), false, true, false, true));

                // The workspace file as the settings' OK saves it: the study in the panel's common settings, a style of the scheme (written
                // here, as the test runner has no program folder to save the study's path against).
                File.WriteAllText(workspace.FilePath, "<settings><panels><panel name=\"NAME_TERCERACHART_PANEL\" id=\"" + panel.InternalName + "\"><common><indicators><indicator name=\"" + study +
                    "\" /></indicators></common><style theme=\"" + App.Runtime.ThemeManager.Instance.ThemeCode + "\" /></panel></panels></settings>");
                workspace.ApplyThemeToPanels();

                AdvancedChartBaseIndicatorRenderer plate = chart.IndicatorRenderers.Single();
                double min, max;
                Assert.True(WaitFor(() => ((ScriptIndicator)plate.Indicator).BarCount >= chart.CurrentCashItem.Count && plate.FindMinMax(out min, out max, chart.MainWindow2)), "the study read again has no values on the chart");
            }
            finally
            {
                chart?.RemoveAllIndicators();
                workspaces.CloseWorkspace(workspace, true);
                File.Delete(workspace.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The program's start steps that a login needs: the vendor plug-in found beside the program,
        /// the application set up, its connection list from the settings' connection node, the active
        /// one connected; waits until the session's data is loaded.
        /// </summary>
        internal static void Connect(StandInServer server)
        {
            LoadVendors();
            if (TradeApplication.Instance == null)
                new TradeApplication();
            // The replaced trade manager's folder watchers are turned off, as in PositionTests.Connect.
            TradeApplication.Instance.TradeManager?.ModuleStore.SetWatchersEnabled(false);
            TradeApplication.Instance.Initialize();
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(
                "<connectionList activeConnection=\"Local\"><connection name=\"Local\"><properties>" +
                "<property name=\"name\" group=\"hidden\" type=\"3\" value=\"Local\" />" +
                "<property name=\"hostName\" group=\"hidden\" type=\"3\" value=\"" + server.Address + "\" />" +
                "<property name=\"useSSL\" group=\"hidden\" type=\"4\" value=\"False\" />" +
                "<property name=\"user\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "<property name=\"password\" group=\"hidden\" type=\"3\" value=\"demo\" />" +
                "</properties></connection></connectionList>");
            TradeApplication.Instance.LoadConnections(settings.DocumentElement);
            TradeApplication.Instance.Connections.ReconnectActive();
            Assert.True(WaitFor(() => UserSession.Current.IsReady), "the session's data was not loaded");
        }

        /// <summary>
        /// VendorServices.LoadVendors over the tests' folder (where the build puts VeldeVo.dll, as
        /// beside the program), with the start-up hook's rule (an exported type deriving from the
        /// vendor base) applied in this domain.
        /// </summary>
        private static void LoadVendors()
        {
            if (VendorServices.VendorsNames.Contains("PFSX I"))
                return;
            var previous = VendorServices.CheckAssemblies;
            VendorServices.CheckAssemblies = (storage, baseType, files) =>
            {
                foreach (FileInfo file in files)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(file.FullName);
                        if (!assembly.GetExportedTypes().Any(t => t.BaseType == baseType))
                            continue;
                        foreach (string name in VendorServices.GetVendorNames(assembly) ?? new string[0])
                            if (!storage.ContainsKey(name))
                                storage.Add(name, assembly);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            try
            {
                VendorServices.LoadVendors(Path.GetDirectoryName(typeof(ChartScriptTests).Assembly.Location));
            }
            finally
            {
                VendorServices.CheckAssemblies = previous;
            }
        }

        /// <summary>Waits for the condition, pumping the UI thread's messages (the chart's thread) meanwhile.</summary>
        internal static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
