using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using App.Panels;
using Charting;
using com.TalnoNor.Trading.cache.Tools;
using Xunit;

namespace Tests.Chart017
{
    /// <summary>
    /// The chart's commands as the chart panel, its context menu and its object manager send them,
    /// and the chart's drawings kept over a restart.
    /// </summary>
    public class ChartCommandTests : IClassFixture<Tests.Connect006.StandInServer>
    {
        private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly Tests.Connect006.StandInServer server;

        public ChartCommandTests(Tests.Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The context menu's Tools > Volume studies run the chart's own studies: the volume profile
        /// and the VWAP are shown, and the same entries hide them again.
        /// </summary>
        [Fact]
        public void ContextMenusVolumeStudiesShowTheChartsOwnStudies()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                ChartAction Study(DataCacheToolToolType study) => ChartAction.Create(ChartActionType.Tools, study, true);
                chart.ActionProcessor.ProcessAdvancedChartAction(Study(DataCacheToolToolType.VolumeProfile), false);
                chart.ActionProcessor.ProcessAdvancedChartAction(Study(DataCacheToolToolType.Vwap), false);
                Assert.True(chart.VolumeProfileActive);
                Assert.True(chart.CrosshairRenderer.Visible);
                chart.ActionProcessor.ProcessAdvancedChartAction(Study(DataCacheToolToolType.VolumeProfile), false);
                Assert.False(chart.VolumeProfileActive);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A Fibonacci retracement dragged on the chart draws its levels between the two prices; the
        /// object manager's remove of its row takes it off the chart, and its remove-all every drawing.
        /// </summary>
        [Fact]
        public void FibonacciDrawsItsLevelsAndTheObjectManagerRemovesDrawings()
        {
            ControlLayout.UiHelper.Noop();
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                Draw(chart, DataCacheToolToolType.FibonacciRetracement, 100, 300, 400, 100);
                ChartDrawing fibonacci = chart.MainWindow2.Tools.Tools.Single();
                ChartTests.Paint(chart);
                var levels = ((ChartTools2.FibonacciRetracementTool2)fibonacci.Tool).Levels;
                Assert.True(levels.Length > 3);
                // Each level drawn in the window is a line at its own row between the two clicks' rows.
                List<int> rows = levels.Where(level => level.ExtraValues != null).Select(level => level.ExtraValues[1]).Distinct().ToList();
                Assert.True(rows.Count(row => row > 100 && row < 300) >= 3, "levels at rows " + string.Join(",", rows));

                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveObject, fibonacci, true), false);
                Assert.Empty(chart.MainWindow2.Tools.Tools);
                Draw(chart, DataCacheToolToolType.Line, 100, 300, 400, 100);
                Draw(chart, DataCacheToolToolType.Line, 100, 100, 400, 300);
                Assert.Equal(2, chart.MainWindow2.Tools.Tools.Count);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveAllObjects, null, true), false);
                Assert.Empty(chart.MainWindow2.Tools.Tools);
            }
            finally
            {
                foreach (ChartDrawing drawing in new List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// A Gann fan's steep rays rise two, three and four times as fast as its 1/1 ray, as their
        /// labels say: a click on the end of the 3/1 ray, one width right of and three heights below
        /// the first point, picks the fan.
        /// </summary>
        [Fact]
        public void GannFanSteepRaysFollowTheirLabels()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                Draw(chart, DataCacheToolToolType.GannFan, 100, 80, 340, 120);
                ChartDrawing fan = chart.MainWindow2.Tools.Tools.Single();
                ChartTests.Paint(chart);
                int[][] points = fan.ScreenPoints;
                int width = points[1][0] - points[0][0], height = points[1][1] - points[0][1];
                Assert.True(width > 200 && height > 30, "the fan spans " + width + " by " + height);
                Assert.True(fan.IsSelectCheck(points[0][0] + width, points[0][1] + 3 * height, chart.MainWindow2.ClientRectangle), "the 3/1 ray misses its end");
            }
            finally
            {
                foreach (ChartDrawing drawing in new List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// A Fibonacci phi channel whose base line is drawn straight up draws each level parallel
        /// to that base line: every level line spans the same rows as the base line does.
        /// </summary>
        [Fact]
        public void PhiChannelOnAVerticalBaseLineDrawsItsLevelsAlongIt()
        {
            ControlLayout.UiHelper.Noop();
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                // The base line runs straight up from (200, 300) to (200, 150); the third point sets the
                // channel's width to the right.
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, DataCacheToolToolType.FibonacciPhiChannel, true), false);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 200, 300);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, 200, 300);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, 200, 150);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, 200, 150);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 350, 250);
                ChartTests.Click(chart, 350, 250);
                ChartDrawing channel = chart.MainWindow2.Tools.Tools.Single();
                ChartTests.Paint(chart);
                int rise = channel.ScreenPoints[1][1] - channel.ScreenPoints[0][1];
                Assert.NotEqual(0, rise);
                foreach (var level in ((ChartTools2.FibonacciPhiChannelTool)channel.Tool).Levels)
                    Assert.InRange(level.ExtraValues[3] - level.ExtraValues[1], rise - 1, rise + 1);
            }
            finally
            {
                foreach (ChartDrawing drawing in new List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// The drawings saved at exit (the tool manager's settings in program.ini) come back at the
        /// next start: read from that XML, the trend line stands again at its two points.
        /// </summary>
        [Fact]
        public void SavedDrawingComesBackAtTheNextStart()
        {
            ChartTools.ToolManager tools = ChartTools.ToolManager.Instance;
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            ChartTools.DrawingTool restored = null;
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                Draw(chart, DataCacheToolToolType.Line, 100, 300, 400, 100);
                ChartTools.DrawingTool line = chart.MainWindow2.Tools.Tools.Single().Tool;
                XmlDocument saved = new XmlDocument();
                saved.AppendChild(saved.ImportNode(tools.ToolsXml, true));
                tools.RemoveTool(line);

                IList list = (IList)typeof(ChartTools.ToolManager).GetField("tools", Hidden).GetValue(tools);
                int count = list.Count;
                tools.ToolsXml = saved.DocumentElement;
                Assert.Equal(count + 1, list.Count);
                restored = (ChartTools.DrawingTool)list[count];
                Assert.Equal(DataCacheToolToolType.Line, restored.ToolType);
                double[] before = line.Points.SelectMany(point => point).ToArray(), after = restored.Points.SelectMany(point => point).ToArray();
                Assert.Equal(before.Length, after.Length);
                for (int i = 0; i < before.Length; i++)
                    Assert.Equal(before[i], after[i], 6);
            }
            finally
            {
                if (restored != null)
                    tools.RemoveTool(restored);
                foreach (ChartDrawing drawing in new List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    tools.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// A trend line drawn on a chart restored from its saved settings (as the workspace restores it at the next start,
        /// the chart taking its saved id back) is drawn: the chart's drawing tools show the drawings of the chart's id.
        /// </summary>
        [Fact]
        public void LineDrawnOnARestoredChartIsDrawn()
        {
            AdvancedChartControl saved = ChartTests.OpenChart(out Form savedForm);
            long id = saved.ChartID;
            // The chart's id as its saved settings carry it.
            ChartStyles.PropertyItem savedId = ChartStyles.PropertyItem.Find(saved.Properties, "ID");
            saved.DisposeChart();
            savedForm.Close();
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.callBack(new ArrayList { savedId });
                Assert.Equal(id, chart.ChartID);
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(chart);
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 500, 350);
                System.Drawing.Color[] before = ChartTests.Segment(chart, new System.Drawing.Point(100, 300), new System.Drawing.Point(400, 100));

                Draw(chart, DataCacheToolToolType.Line, 100, 300, 400, 100);
                System.Drawing.Color[] after = ChartTests.Segment(chart, new System.Drawing.Point(100, 300), new System.Drawing.Point(400, 100));
                int changed = Enumerable.Range(0, after.Length).Count(i => after[i] != before[i]);
                Assert.True(changed > after.Length * 3 / 4, "changed " + changed + " of " + after.Length);
            }
            finally
            {
                foreach (ChartDrawing drawing in new List<ChartDrawing>(chart.MainWindow2.Tools.Tools))
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                form.Close();
            }
        }

        /// <summary>
        /// The chart dragged to the right with the mouse shows older bars: its last bar moves back by
        /// the bars the drag covers.
        /// </summary>
        [Fact]
        public void DraggingTheChartShowsOlderBars()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(600, 0.1));
                chart.ScrollToEnd();
                ChartTests.Paint(chart);
                int last = chart.MainWindow2.LastBar;
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, 200, 200);
                ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, 200, 200);
                for (int x = 220; x <= 400; x += 20)
                    ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x, 200);
                ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, 400, 200);
                ChartTests.Paint(chart);
                int bars = (int)Math.Round(200 / chart.MainWindow2.BarWidth);
                Assert.InRange(chart.MainWindow2.LastBar, last - bars - 2, last - bars + 2);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// On the logarithmic price scale the data box still shows the prices of the bar under the
        /// cursor: the close of a bar as the plain scale shows it.
        /// </summary>
        [Fact]
        public void DataBoxShowsThePricesOnTheLogScale()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                ChartTests.Paint(chart);
                DataBoxWindow box = chart.ChartSession;
                box.Instrument = ChartTests.EurUsd();
                string Close()
                {
                    typeof(DataBoxWindow).GetMethod("UpdateItemsValue", Hidden).Invoke(box, new object[] { 30, chart.CurrentSeries });
                    IDictionary items = (IDictionary)typeof(DataBoxWindow).GetField("drawItems", Hidden).GetValue(box);
                    object close = items[Enum.Parse(typeof(DataBoxWindow).Assembly.GetType("Charting.InfoWindowItemType"), "Close")];
                    return (string)close.GetType().GetProperty("Value").GetValue(close);
                }
                string plain = Close();
                Assert.Equal(ChartTests.EurUsd().formatPrice(115.5, true), plain);
                chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true), false);
                Assert.Equal(plain, Close());
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// The order-entry button of the chart panel's tool strip (in a session with trading rights)
        /// shows the chart's order entry beside the chart and stands checked while it shows; a second
        /// click hides it.
        /// </summary>
        [Fact]
        public void OrderEntryButtonShowsTheChartsOrderEntry()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                Tests.Core018.PositionTests.Connect(server.Address);
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Application.DoEvents();
                var button = (com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton)typeof(AdvancedChartPanel2).GetField("oeButton", Hidden).GetValue(panel);
                Control orderEntry = (Control)typeof(AdvancedChartPanel2).GetField("_orderEntry", Hidden).GetValue(panel);
                void Click()
                {
                    typeof(Control).GetMethod("OnClick", Hidden).Invoke(button, new object[] { EventArgs.Empty });
                    Application.DoEvents();
                }

                Click();
                Assert.True(orderEntry.Visible);
                Assert.True(button.Checked);
                Click();
                Assert.False(orderEntry.Visible);
                Assert.False(button.Checked);
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The mouse trading button of the chart panel's tool strip switches the chart's mouse trading on: the
        /// button stands checked and the quick-trade bar shows over the chart's bars; the price scale keeps its
        /// mode (a log scale stays). A second click switches it off and hides the bar.
        /// </summary>
        [Fact]
        public void MouseTradingButtonShowsTheQuickTradeBarAndKeepsTheScale()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                Tests.Core018.PositionTests.Connect(server.Address);
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Chart.ApplyCashItem(new ChartTests.InstrumentBars(ChartTests.Bars(60, 0.5), ChartTests.EurUsd()));
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.YAxisScale, DataMode.Logarithmic, true), false);
                Application.DoEvents();
                var button = (com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton)typeof(AdvancedChartPanel2).GetField("mouseTradeButton", Hidden).GetValue(panel);
                var bar = (OrderEntry2.ChartQuantityBarControl)typeof(AdvancedChartPanel2).GetField("_quantityBar", Hidden).GetValue(panel);
                void Click()
                {
                    typeof(Control).GetMethod("OnClick", Hidden).Invoke(button, new object[] { EventArgs.Empty });
                    Application.DoEvents();
                }

                Click();
                Assert.True(button.Checked);
                Assert.True(bar.ControlVisible && bar.Visible);
                Assert.Equal(DataMode.Logarithmic, panel.Chart.ScaleSettings.ScaleType);
                Click();
                Assert.False(button.Checked);
                Assert.False(bar.Visible);
                Assert.Equal(DataMode.Logarithmic, panel.Chart.ScaleSettings.ScaleType);
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A drawing's Settings in the object manager opens the settings editor with the drawing's properties.
        /// </summary>
        [Fact]
        public void ObjectManagersSettingsOpensTheDrawingsSettings()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            var timer = new Timer { Interval = 200 };
            Form editor = null;
            timer.Tick += (s, e) => { editor = Application.OpenForms.OfType<App.Binding.PropertiesForm>().FirstOrDefault(); editor?.Close(); };
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                panel.Chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(panel.Chart);
                Draw(panel.Chart, DataCacheToolToolType.Line, 100, 200, 300, 100);
                timer.Start();
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ShowDrawObjectPropertiesWindow, panel.Chart.MainWindow2.Tools.Tools.Single(), true), false);
                Assert.NotNull(editor);
            }
            finally
            {
                timer.Dispose();
                foreach (ChartDrawing drawing in new List<ChartDrawing>(panel.Chart.MainWindow2.Tools.Tools))
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The chart's side order entry trades the chart's symbol in the chart's account: filled by the panel's
        /// refresh, its buy market button places the order, which the server fills into a position.
        /// </summary>
        [Fact]
        public void SideOrderEntryBuysTheChartsSymbol()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            bool confirm = com.TalnoNor.Trading.util.Utils.SilentConfirmation;
            try
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = false;
                TradeHistory.DataCache2 cache = Tests.Core018.PositionTests.Connect(server.Address);
                var positions = (TradeHistory.PositionOrderCache)cache.OpenOrdersCache;
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Instrument = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                panel.populate();
                panel.ShowOrderEntry = true;
                Application.DoEvents();
                var entry = (OrderEntry.NewStyleOrderEntryPanel)typeof(AdvancedChartPanel2).GetField("_orderEntry", Hidden).GetValue(panel);
                Assert.Equal("EUR/USD", entry.SelectedSymbol?.ShortName);
                Assert.Same(panel.Account, entry.SelectedAccount);
                int before = positions.Positions2.Count;
                Control buy = entry.Controls.Find("AdvancedCharOE.buyMarketButton", false).Single();
                Assert.True(buy.Visible && buy.Enabled);
                typeof(Control).GetMethod("OnClick", Hidden).Invoke(buy, new object[] { EventArgs.Empty });
                Assert.True(Tests.Core018.PositionTests.WaitFor(() => positions.Positions2.Count > before), "the buy made no position");
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.SilentConfirmation = confirm;
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                Tests.OrderEntry015.WorkingOrderTests.DisposeReplacedMarginBlocks();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A template saved from a candle chart and picked from the template menu after the chart was switched to a
        /// line and, in the toolbar's time-frame box, to 15 minutes brings the candles back, and the box reads the
        /// template's time frame.
        /// </summary>
        [Fact]
        public void TemplateAppliedBringsItsChartStyleBack()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            string name = "ChartCommandTests " + Guid.NewGuid().ToString("N");
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Chart.ApplyCashItem(new ChartTests.InstrumentBars(ChartTests.Bars(60, 0.5), ChartTests.EurUsd()));
                panel.Chart.ViewSettings.Instrument = ChartTests.EurUsd();
                Application.DoEvents();
                Accounts.TemplateStore.Instance.SaveTemplate(name, panel.GetXmlSettings(true, true, true), panel.GetXmlSettings(false, true, true));
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.ChartStyle, new ChartStyleOption(ChartStyleKind.Line), true), false);
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, panel.Chart.MainPriceRenderer.dhv);
                var box = (OrderEntry2.TimeFrameSelector)typeof(AdvancedChartPanel2).GetField("styleControl", Hidden).GetValue(panel);
                int saved = panel.Chart.CurrentTimeFrame.Period;
                typeof(OrderEntry2.TimeFrameSelector).GetMethod("OnTimeFrameSelected", Hidden).Invoke(box, new object[] { new Parties.TimeFrame(15, 1) });
                Assert.Equal(15, panel.Chart.CurrentTimeFrame.Period);

                // Picked from the template menu: under Mono the drop-down closes before the entry's click is raised.
                ChartTemplates.ChartTemplateMenu.ShowMenu(panel, panel, null);
                var menu = (ToolStripDropDown)typeof(ChartTemplates.ChartTemplateMenu).GetField("templateMenu", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                ToolStripItem entry = menu.Items.Cast<ToolStripItem>().Single(item => item.Text == name);
                menu.Close();
                entry.PerformClick();
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Candle, panel.Chart.MainPriceRenderer.dhv);
                Assert.Equal(saved, box.SelectedTimeFrame.Period);
            }
            finally
            {
                Accounts.TemplateStore.Instance.RemoveTemplate(name);
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The settings screen's set as default on a line chart, then candles, then its reset to default brings the line back.
        /// </summary>
        [Fact]
        public void SettingsScreensResetToDefaultBringsBackWhatSetAsDefaultSaved()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            Form settings = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                if (Builder.BuilderManager.Instance == null)
                    Builder.BuilderManager.Startup();
                ChartAction Style(ChartStyleKind kind) => ChartAction.Create(ChartActionType.ChartStyle, new ChartStyleOption(kind), true);
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(Style(ChartStyleKind.Line), false);
                panel.ShowScreen(ScreenType.ShowSettings, null);
                Application.DoEvents();
                settings = Application.OpenForms.OfType<Screens.PanelSettingsScreen>().Single();
                void Click(string handler) => typeof(Screens.PanelSettingsScreen).GetMethod(handler, Hidden).Invoke(settings, new object[] { null, EventArgs.Empty });
                Click("OnSetAsDefaultClick");
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(Style(ChartStyleKind.Candles), false);
                Click("OnResetToDefaultClick");
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, panel.Chart.MainPriceRenderer.dhv);
            }
            finally
            {
                Accounts.TemplateStore.Instance.RemoveTemplate(panel?.ToString());
                settings?.Close();
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// A template saved from a docked chart and picked from the template menu of the chart after it was detached
        /// sets the template's line and leaves the chart detached.
        /// </summary>
        [Fact]
        public void TemplateFromADockedChartLeavesADetachedChartDetached()
        {
            Tests.Core018.PositionTests.Connect(server.Address);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            TalnoNor.Workspaces.WorkspaceManager workspaces = Screens.MainForm.Instance.Docking;
            Charting.AppConfig.EnsureDirectory(Charting.AppConfig.CurrentWorkspaceFolder);
            workspaces.AddNewWorkspace();
            TalnoNor.Workspaces.Workspace workspace = workspaces.ActiveWorkspace;
            string name = "ChartCommandTests " + Guid.NewGuid().ToString("N");
            try
            {
                var panel = (AdvancedChartPanel2)new App.Panels.AccessControl(null).OpenPanel("NAME_TERCERACHART_PANEL");
                ChartAction Style(ChartStyleKind kind) => ChartAction.Create(ChartActionType.ChartStyle, new ChartStyleOption(kind), true);
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(Style(ChartStyleKind.Line), false);
                Accounts.TemplateStore.Instance.SaveTemplate(name, panel.GetXmlSettings(true, true, true), panel.GetXmlSettings(false, true, true));
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(Style(ChartStyleKind.Candles), false);
                panel.IsDetached = true;

                ChartTemplates.ChartTemplateMenu.ShowMenu(panel, panel, null);
                var menu = (ToolStripDropDown)typeof(ChartTemplates.ChartTemplateMenu).GetField("templateMenu", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                ToolStripItem entry = menu.Items.Cast<ToolStripItem>().Single(item => item.Text == name);
                menu.Close();
                entry.PerformClick();
                Assert.Equal(com.TalnoNor.Trading.AdvancedChartNamespace.AdvancedChartDrawingType.Line, panel.Chart.MainPriceRenderer.dhv);
                Assert.True(panel.IsDetached);
            }
            finally
            {
                Accounts.TemplateStore.Instance.RemoveTemplate(name);
                workspaces.CloseWorkspace(workspace, true);
                System.IO.File.Delete(workspace.FilePath);
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
                TradeHistory.TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A click on the second template entry's remove button, handed on as Mono's drop-down does (its own mouse
        /// event, the place in the whole drop-down), removes that template after the Yes, keeps the first, and
        /// clears the menu for its next opening.
        /// </summary>
        [Fact]
        public void TemplateMenusRemoveButtonOnTheSecondEntryRemovesThatTemplate()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            string prefix = "ChartCommandTests " + Guid.NewGuid().ToString("N");
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (OrderEntry2.AdvancedMessageBox box in Application.OpenForms.OfType<OrderEntry2.AdvancedMessageBox>().ToList())
                    box.DialogResult = DialogResult.Yes;
            };
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Application.DoEvents();
                foreach (string name in new[] { prefix + " 1", prefix + " 2" })
                    Accounts.TemplateStore.Instance.SaveTemplate(name, panel.GetXmlSettings(true, true, true), panel.GetXmlSettings(false, true, true));

                ChartTemplates.ChartTemplateMenu.ShowMenu(panel, panel, null);
                var menu = (ToolStripDropDown)typeof(ChartTemplates.ChartTemplateMenu).GetField("templateMenu", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Application.DoEvents();
                List<ToolStripItem> entries = menu.Items.Cast<ToolStripItem>().Where(item => item.Text.StartsWith(prefix)).ToList();
                ToolStripItem kept = entries[0], removed = entries[1];
                Assert.True(menu.Items.IndexOf(removed) >= 1);
                System.Drawing.Rectangle button = (System.Drawing.Rectangle)typeof(ChartActionMenuItem).GetMethod("ButtonBounds", Hidden).Invoke(removed, new object[] { 0 });
                System.Drawing.Point place = new System.Drawing.Point(removed.Bounds.Left + button.Left + button.Width / 2, removed.Bounds.Top + button.Top + button.Height / 2);
                Cursor.Position = menu.PointToScreen(place);
                MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, place.X, place.Y, 0);
                answer.Start();
                typeof(ToolStrip).GetMethod("OnMouseMove", Hidden).Invoke(menu, new object[] { mouse });
                typeof(ToolStrip).GetMethod("OnMouseDown", Hidden).Invoke(menu, new object[] { mouse });
                typeof(ToolStrip).GetMethod("OnMouseUp", Hidden).Invoke(menu, new object[] { mouse });
                Application.DoEvents();

                List<string> names = Accounts.TemplateStore.Instance.Templates.Select(template => template.name).ToList();
                Assert.DoesNotContain(removed.Text, names);
                Assert.Contains(kept.Text, names);
                Assert.DoesNotContain(menu.Items.Cast<ToolStripItem>(), item => item.Tag is ChartTemplates.TemplateDescription);
            }
            finally
            {
                answer.Dispose();
                foreach (ChartTemplates.TemplateDescription template in Accounts.TemplateStore.Instance.Templates.Where(template => template.name.StartsWith(prefix)).ToList())
                    Accounts.TemplateStore.Instance.RemoveTemplate(template.name);
                ChartTemplates.ChartTemplateMenu.ClearMenu();
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// A press on the link-colour button of a chart panel's header (where its painter puts the menu button)
        /// is the press its mouse-down handler opens the link-colour menu for; the colour picked stays over a restart.
        /// </summary>
        [Fact]
        public void HeaderLinkButtonIsTheLinkMenusButton()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Type panelBase = typeof(ApplicationPanelBase);
                panelBase.GetField("lockZone", Hidden).SetValue(panel, new System.Drawing.Rectangle(200, 2, 25, 25));
                object zone = panelBase.GetMethod("HitTestBorder2", Hidden).Invoke(panel, new object[] { new System.Drawing.Point(212, 14) });
                Assert.Equal(HeaderButton.Menu, zone);
                // The colour picked in that menu is saved with the panel and read back at the next start.
                panel.SetLinkColor(ApplicationPanelBase.ButtonState.Red);
                var saved = new ChartStyles.PropertyItem(ChartStyles.PropertyItem.Find(panel.Properties, "SymbolLinkColor").ToXmlNode());
                panel.SetLinkColor(ApplicationPanelBase.ButtonState.None);
                panel.callBack(new System.Collections.ArrayList { saved });
                Assert.Equal(ApplicationPanelBase.ButtonState.Red, panel.m_linking);
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The object manager opened from the chart panel's button lists a trend line drawn on the chart and, on the
        /// main window's tick, repaints its drawings tab with the count; removing the line takes its row and count away.
        /// </summary>
        [Fact]
        public void ObjectManagerListsAndCountsTheChartsDrawings()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            Screens.ChartObjectManagerForm manager = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                panel.Chart.ApplyCashItem(ChartTests.Bars(60, 0.5));
                panel.Chart.ViewSettings.Instrument = ChartTests.EurUsd();
                ChartTests.Paint(panel.Chart);
                Control button = (Control)typeof(AdvancedChartPanel2).GetField("objectManagerButton", Hidden).GetValue(panel);
                typeof(Control).GetMethod("OnClick", Hidden).Invoke(button, new object[] { EventArgs.Empty });
                manager = Application.OpenForms.OfType<Screens.ChartObjectManagerForm>().Single();
                manager.SelectTabByType(Screens.ObjectManagerType.DrawObjects);
                Type type = typeof(Screens.ChartObjectManagerForm);
                var table = (QuickTableControls.QuickTable)type.GetField("objectTable", Hidden).GetValue(manager);
                var tab = (com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem)type.GetField("toolsTab", Hidden).GetValue(manager);
                int paints = 0;
                ((Control)type.GetField("tabStrip", Hidden).GetValue(manager)).Paint += (sender, e) => paints++;
                void Tick()
                {
                    Application.DoEvents();
                    paints = 0;
                    Screens.MainForm.Instance.RaiseGuiTick1();
                    Application.DoEvents();
                }

                Draw(panel.Chart, DataCacheToolToolType.Line, 100, 200, 300, 100);
                Tick();
                Assert.Equal(1, table.Rows.Count);
                Assert.EndsWith("(1)", tab.Text);
                Assert.True(paints > 0, "the tab strip was not repainted");
                panel.Chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.RemoveObject, panel.Chart.MainWindow2.Tools.Tools.Single(), true), false);
                Tick();
                Assert.Equal(0, table.Rows.Count);
                Assert.EndsWith("(0)", tab.Text);
                Assert.True(paints > 0, "the tab strip was not repainted");
            }
            finally
            {
                manager?.Close();
                foreach (ChartDrawing drawing in new List<ChartDrawing>(panel.Chart.MainWindow2.Tools.Tools))
                    ChartTools.ToolManager.Instance.RemoveTool(drawing.Tool);
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// A key the object manager's window has no use for (Space on its Close button) is left to the focused control:
        /// the window does not report it handled before the control gets it.
        /// </summary>
        [Fact]
        public void ObjectManagerLeavesKeysToItsControls()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            Screens.ChartObjectManagerForm manager = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                form.Controls.Add(panel);
                panel.Show();
                Control button = (Control)typeof(AdvancedChartPanel2).GetField("objectManagerButton", Hidden).GetValue(panel);
                typeof(Control).GetMethod("OnClick", Hidden).Invoke(button, new object[] { EventArgs.Empty });
                manager = Application.OpenForms.OfType<Screens.ChartObjectManagerForm>().Single();
                Control closeButton = (Control)typeof(Screens.ChartObjectManagerForm).GetField("closeButton", Hidden).GetValue(manager);
                // The window hands each key to the main window's hotkeys, which ask the builder about the panel.
                if (Builder.BuilderManager.Instance == null)
                    Builder.BuilderManager.Startup();
                Message space = Message.Create(closeButton.Handle, 0x100, (IntPtr)Keys.Space, IntPtr.Zero);
                Assert.False(closeButton.PreProcessMessage(ref space), "the window took the key from its Close button");
            }
            finally
            {
                manager?.Close();
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>
        /// The mouse over the empty scroll track under the time scale (as when a dialog's OK button closes over it)
        /// shows the timeline preview at the bar under the cursor and leaves the chart's view where it was.
        /// </summary>
        [Fact]
        public void HoverOnTheScrollTrackMovesOnlyThePreview()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(600, 0.1));
                chart.ScrollToEnd();
                ChartTests.Paint(chart);
                int last = chart.MainWindow2.LastBar;
                System.Drawing.Rectangle track = chart.Navigator.Bounds;
                ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, track.Left + 40, track.Top + track.Height / 2);
                Assert.True(chart.InfoRenderer.Visible);
                Assert.Equal(last, chart.MainWindow2.LastBar);
                Assert.True(chart.InfoRenderer.PreviewWindow.LastBar < last / 2, "preview at " + chart.InfoRenderer.PreviewWindow.LastBar);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A short backward turn of the wheel over the scroll track (a delta under one notch, as
        /// touch pads send) scrolls the chart one bar back, not forward.
        /// </summary>
        [Fact]
        public void ShortBackwardWheelTurnScrollsOneBarBack()
        {
            AdvancedChartControl chart = ChartTests.OpenChart(out Form form);
            try
            {
                chart.ApplyCashItem(ChartTests.Bars(600, 0.1));
                chart.ScrollToEnd();
                ChartTests.Paint(chart);
                int last = chart.MainWindow2.LastBar;
                MethodInfo wheel = typeof(ChartScrollBar).GetMethod("calcShiftByWheel", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.Equal(last - 1, (double)wheel.Invoke(chart.Navigator, new object[] { -5 }));
                Assert.Equal(last + 1, (double)wheel.Invoke(chart.Navigator, new object[] { 5 }));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// A chart panel saved while it lies in a tab behind another (hidden) keeps its tool bar: read back at the next
        /// start, its settings show the tool bar again.
        /// </summary>
        [Fact]
        public void ChartSavedInAHiddenTabKeepsItsToolBar()
        {
            Form form;
            ChartTests.OpenChart(out form).Dispose();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = form;
            AdvancedChartPanel2 panel = null;
            try
            {
                panel = new AdvancedChartPanel2(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
                // The panel lies in a tab that another tab covers.
                Panel tab = new Panel { Dock = DockStyle.Fill };
                form.Controls.Add(tab);
                tab.Controls.Add(panel);
                panel.Show();
                Application.DoEvents();
                tab.Hide();
                // As the workspace writes the panel to its file and reads it back at the next start.
                XmlElement common = panel.GetXmlSettings(true, true, false), style = panel.GetXmlSettings(false, true, false);
                panel.SetXmlSettings(common);
                panel.SetXmlSettings(style);
                // The tab picked again shows its panel.
                tab.Show();
                panel.Show();
                Application.DoEvents();
                Control toolBar = (Control)typeof(AdvancedChartPanel2).GetField("toolBar", Hidden).GetValue(panel);
                Assert.True(toolBar.Visible && toolBar.Height > 0, "the tool bar is hidden");
            }
            finally
            {
                ChartMenuTests.ClosePanel(panel);
                form.Close();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
            }
        }

        /// <summary>A drawing tool picked as the drawing tools do, pressed at one point and released at another.</summary>
        private static void Draw(AdvancedChartControl chart, DataCacheToolToolType type, int x1, int y1, int x2, int y2)
        {
            chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionType.DrawingTool, type, true), false);
            ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.None, x1, y1);
            ChartTests.Mouse(chart, "OnMouseDown", MouseButtons.Left, x1, y1);
            ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, (x1 + x2) / 2, (y1 + y2) / 2);
            ChartTests.Mouse(chart, "OnMouseMove", MouseButtons.Left, x2, y2);
            ChartTests.Mouse(chart, "OnMouseUp", MouseButtons.Left, x2, y2);
            ChartTests.Click(chart, x2, y2);
        }
    }
}
