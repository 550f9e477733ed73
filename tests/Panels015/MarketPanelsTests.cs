using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Accounts;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using Positions;
using QuickTableControls;
using TableAlerts;
using TradeHistory;
using Xunit;
using Alert = OrderTypes.Alert;

namespace Tests.Panels015
{
    /// <summary>
    /// The market-data panels as a user keeps them: opened, filtered and brought back from a saved workspace.
    /// </summary>
    public class MarketPanelsTests
    {
        private static void Initialize()
        {
            SetUpThemes();
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
                app.Initialize();
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
        }

        /// <summary>The images, cursors and texts the panels' controls take from the theme, as the program sets them.</summary>
        internal static void SetUpThemes()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
        }

        /// <summary>
        /// The RSS panel takes the feeds its loader read (the callback the loader calls when it is done, on its own
        /// thread in the program), its busy state included.
        /// </summary>
        [Fact]
        public void RssPanelTakesTheLoadedFeeds()
        {
            Initialize();
            using (App.Panels.RssPanel panel = new App.Panels.RssPanel())
            {
                var loaded = (App.Panels.RssFeedLoader.FeedsLoadedCallback)System.Delegate.CreateDelegate(typeof(App.Panels.RssFeedLoader.FeedsLoadedCallback), panel, "OnFeedsLoaded");
                loaded(new List<KeyValuePair<string, List<System.ServiceModel.Syndication.SyndicationItem>>>());
            }
        }

        /// <summary>
        /// A feed's item that names no source feed of its own (most feeds' items) is listed, its source column empty.
        /// </summary>
        [Fact]
        public void RssPanelListsAnItemWithoutASourceFeed()
        {
            Initialize();
            using (App.Panels.RssPanel panel = new App.Panels.RssPanel())
            {
                var loaded = (App.Panels.RssFeedLoader.FeedsLoadedCallback)System.Delegate.CreateDelegate(typeof(App.Panels.RssFeedLoader.FeedsLoadedCallback), panel, "OnFeedsLoaded");
                var item = new System.ServiceModel.Syndication.SyndicationItem("Rates unchanged", "The bank keeps its rate.", null) { Id = "n1" };
                loaded(new List<KeyValuePair<string, List<System.ServiceModel.Syndication.SyndicationItem>>> { new KeyValuePair<string, List<System.ServiceModel.Syndication.SyndicationItem>>("News", new List<System.ServiceModel.Syndication.SyndicationItem> { item }) });
                Assert.Equal(1, panel.PositionStore.Rows.Count);
                Assert.Equal("", panel.PositionStore.Rows[0].Cells[2, true].Text);
            }
        }

        /// <summary>
        /// The watchlist's column filter, edited as the settings screen's filter page edits it (its enable box ticked,
        /// Instrument = xyz) and applied, leaves the XYZ row alone, also after the table's settings were saved and read
        /// back as a workspace keeps them.
        /// </summary>
        [Fact]
        public void WatchlistColumnFilterLeavesTheMatchingRow()
        {
            Initialize();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var form = new Form { ShowInTaskbar = false, Size = new Size(500, 400) };
            var panel = new WatchlistPanel(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
            var editor = new AlertActions.ConditionBaseManager();
            try
            {
                form.Controls.Add(panel);
                form.Show();
                panel.Show();
                QuickTable table = panel.PositionStore;
                foreach (string symbol in new[] { "EUR/USD", "XYZ", "GBP/USD" })
                    table.GetOrCreateRow(new WatchlistItem(InstrumentDescription.CreateInstrumentDescription(default, symbol, symbol, symbol, 1), null));
                table.LoadXml(table.BuildXml(true));
                Application.DoEvents();

                Alert filter = (Alert)table.AlertSettings.Alerts.First(a => a.FilterAlert).Clone();
                Alert search = table.AlertSettings.Alerts.FirstOrDefault(a => a.IsFlagged);
                Assert.NotNull(search);
                editor.LoadAlert(filter, panel);
                Descendants(editor).OfType<CheckBox>().First().Checked = true;
                var group = new OrderTypes.ConditionGroup();
                var condition = (ColumnCondition)filter.CreateConditionInstance();
                condition.ColumnIndex = 0;
                condition.Operator = OrderTypes.ComparisonOperator.Equal;
                condition.GetValue().Text = "xyz";
                condition.GetValue().Parse();
                group.Conditions.Add(condition);
                filter.ConditionGroups.Add(group);
                panel.ApplyAlerts(new List<Alert> { filter, (Alert)search.Clone() });
                table.Refresh();

                Assert.Equal(new[] { "XYZ" }, table.Rows.Where(r => r.IsShown).Select(r => ((WatchlistItem)r.Item).Description.InstrumentName));
            }
            finally
            {
                editor.Dispose();
                panel.destroy();
                form.Close();
                form.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
            }
        }

        /// <summary>
        /// The watchlist menu's clear all removes the rows a load, a paste or an add put in (made, as LookupInstruments
        /// makes them, not user-editable).
        /// </summary>
        [Fact]
        public void WatchlistClearAllRemovesTheLoadedRows()
        {
            Initialize();
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            var form = new Form { ShowInTaskbar = false, Size = new Size(500, 400) };
            var panel = new WatchlistPanel(Charting.AppContext.Instance, false) { TopLevel = false, Dock = DockStyle.Fill };
            try
            {
                form.Controls.Add(panel);
                form.Show();
                panel.Show();
                QuickTable table = panel.PositionStore;
                foreach (string symbol in new[] { "EUR/USD", "XYZ" })
                    table.GetOrCreateRow(new WatchlistItem(InstrumentDescription.CreateInstrumentDescription(default, symbol, symbol, symbol, 1), null) { IsUserEditable = false });

                typeof(WatchlistPanel).GetMethod("clearAll_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, System.EventArgs.Empty });

                Assert.Empty(table.Rows);
            }
            finally
            {
                panel.destroy();
                form.Close();
                form.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                uiThread.Dispose();
            }
        }

        /// <summary>
        /// The watchlists' symbols are kept in the favourite lists, saved with the program's settings as JSON: read back,
        /// a list holds the same instruments.
        /// </summary>
        [Fact]
        public void FavouriteListKeepsItsInstrumentsThroughItsSavedText()
        {
            FavoritesList lists = new FavoritesList();
            lists.AddList("Default", new List<InstrumentItem> { new InstrumentItem(InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.EQUITIES, "4", "XYZ", "1004", 1)) });

            FavoritesList read = FavoritesList.Deserialize(lists.Serialize());

            InstrumentDescription description = read["Default"].Instruments.Single().InstrumentDescription;
            Assert.Equal("XYZ", description.InstrumentName);
            Assert.Equal("1004", description.TradableId);
            Assert.Equal(1, description.RouteId);
        }

        /// <summary>
        /// Favourite lists saved while one of them held no instruments (null in the saved text) are read back with
        /// every list: the others keep their instruments and that one comes back empty.
        /// </summary>
        [Fact]
        public void FavouriteListsComeBackWhenOneWasSavedWithoutInstruments()
        {
            FavoritesList lists = new FavoritesList();
            lists.AddList("Default", new List<InstrumentItem> { new InstrumentItem(InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.EQUITIES, "4", "XYZ", "1004", 1)) });
            lists.AddList("Empty", null);

            FavoritesList read = FavoritesList.Deserialize(lists.Serialize());

            Assert.Equal(2, read.Count);
            Assert.Equal("1004", read["Default"].Instruments.Single().InstrumentDescription.TradableId);
            Assert.Empty(read["Empty"].Instruments);
        }

        /// <summary>
        /// Time &amp; sales saved with a workspace and read back keeps its settings after its lots rounding (a checked
        /// amount, type 186), so the rest of them (its symbol) is read too.
        /// </summary>
        [Fact]
        public void TimeSalesSettingsComeBackFromTheWorkspace()
        {
            Initialize();
            using (var panel = new TimeSalesPanel(Charting.AppContext.Instance, false, false, false))
            using (var restored = new TimeSalesPanel(Charting.AppContext.Instance, false, false, false))
            {
                panel.RoundedLotsPrecision = 3;
                restored.SetXmlSettings(panel.GetXmlSettings(true, true, false));
                Assert.Equal(3, restored.RoundedLotsPrecision);
            }
        }

        /// <summary>
        /// The option analyzer's probability settings (combo values, type 185) written as the workspace writes them are
        /// read back as the numbers they were, so the option trader is not dropped from the workspace.
        /// </summary>
        [Fact]
        public void OptionAnalyzerSettingsReadBackFromTheWorkspace()
        {
            var analyzer = new OrderEntry2.ProbabilityAnalyzer();
            XmlDocument document = new XmlDocument();
            XmlElement saved = document.CreateElement("properties");
            foreach (DynProperty property in analyzer.Properties)
                saved.AppendChild(document.ImportNode(property.ToXmlNode(), true));

            ArrayList read = Screens.MainFormBase.ParseProperties(saved);
            Assert.IsType<int>(DynProperty.FindProperty(read, "Options.Probability.SimulationModel").Value);
            new OrderEntry2.ProbabilityAnalyzer().callBack(read);
        }

        /// <summary>
        /// The market depth's top bar shows the detail quote with the panels' default entries (last, open, high,
        /// low, change, volume) and its Customize command, the layout a workspace keeps.
        /// </summary>
        [Fact]
        public void MarketDepthTopBarShowsTheDefaultDetailQuote()
        {
            Initialize();
            _ = Screens.MainForm.Instance.Handle;
            var topPanel = new OrderEntry2.TopPanel(false, -1, -1);
            try
            {
                OrderEntry2.DetailQuoteDesign quote = Descendants(topPanel).OfType<OrderEntry2.DetailQuoteDesign>().Single();
                Assert.Equal("panel.detail.Customize", quote.ContextMenuStrip.Items[0].Text);
                Assert.Equal(new[] { "panel.detail.last", "panel.detail.high", "panel.detail.low", "panel.detail.open", "panel.detail.changePr", "panel.detail.volume" },
                    topPanel.XmlSettings.ChildNodes.Cast<XmlElement>().Where(e => e.GetAttribute("visible") == "True").Select(e => e.GetAttribute("name")));
            }
            finally
            {
                topPanel.ReleaseResources();
                topPanel.Dispose();
            }
        }

        /// <summary>
        /// The market depth's quote bar, customized in its layout editor (open moved to the free slot at the end of
        /// the second row, high taken out, Apply): the bar shows the new layout, the row the removed cell leaves
        /// closes up, and a bar given the saved settings shows the same layout.
        /// </summary>
        [Fact]
        public void MarketDepthQuoteLayoutEditedInItsEditorIsKept()
        {
            Initialize();
            _ = Screens.MainForm.Instance.Handle;
            var topPanel = new OrderEntry2.TopPanel(false, -1, -1);
            var restored = new OrderEntry2.TopPanel(false, -1, -1);
            var timer = new Timer { Interval = 100 };
            try
            {
                timer.Tick += (sender, e) =>
                {
                    App.ConnectionSetup.DetailQuoteEditForm editor = Application.OpenForms.OfType<App.ConnectionSetup.DetailQuoteEditForm>().FirstOrDefault();
                    if (editor == null)
                        return;
                    timer.Stop();
                    MatrixControls.MatrixBase matrix = editor.Controls.OfType<Rendering.MatrixCellControl>().Single().Matrix;
                    matrix[1, 3] = matrix[0, 0];
                    matrix[0, 0] = matrix.CreateEmptyCell();
                    matrix[0, 1] = matrix.CreateEmptyCell();
                    matrix.UpdateCells();
                    editor.DialogResult = DialogResult.Yes;
                };
                timer.Start();
                Descendants(topPanel).OfType<OrderEntry2.DetailQuoteDesign>().Single().ContextMenuStrip.Items[0].PerformClick();

                string[] Layout(OrderEntry2.TopPanel panel) => panel.XmlSettings.ChildNodes.Cast<XmlElement>().Where(e => e.GetAttribute("visible") == "True")
                    .Select(e => e.GetAttribute("name") + " " + e.GetAttribute("row") + "," + e.GetAttribute("column")).OrderBy(x => x).ToArray();
                string[] expected = { "panel.detail.changePr 1,1", "panel.detail.last 1,0", "panel.detail.low 0,0", "panel.detail.open 1,3", "panel.detail.volume 1,2" };
                Assert.Equal(expected, Layout(topPanel));
                restored.XmlSettings = topPanel.XmlSettings;
                Assert.Equal(expected, Layout(restored));
            }
            finally
            {
                timer.Dispose();
                topPanel.ReleaseResources();
                topPanel.Dispose();
                restored.ReleaseResources();
                restored.Dispose();
            }
        }

        /// <summary>
        /// In the quote bar's layout editor a click on the free ("+") cell at the end of the second row opens the quote
        /// pop-up; the last entry it lists, picked and applied, then Apply in the editor: the bar shows it in that cell.
        /// </summary>
        [Fact]
        public void MarketDepthQuoteEntryPickedInThePopupJoinsTheBar()
        {
            Initialize();
            _ = Screens.MainForm.Instance.Handle;
            var topPanel = new OrderEntry2.TopPanel(false, -1, -1);
            var timer = new Timer { Interval = 100 };
            var popupTimer = new Timer { Interval = 100 };
            string picked = null;
            try
            {
                popupTimer.Tick += (sender, e) =>
                {
                    Screens.DetailQuotePopupScreen popup = Application.OpenForms.OfType<Screens.DetailQuotePopupScreen>().FirstOrDefault();
                    if (popup == null)
                        return;
                    popupTimer.Stop();
                    QuickTable table = popup.Controls.OfType<QuickTable>().Single();
                    table.ClearSelectedItems();
                    table.SelectItem(table.Rows.Last());
                    picked = (string)table.Rows.Last().Item.getValue(0);
                    popup.Controls.OfType<AdvancedButton>().Single(b => b.Name == "advancedButton1").PerformClick();
                };
                timer.Tick += (sender, e) =>
                {
                    App.ConnectionSetup.DetailQuoteEditForm editor = Application.OpenForms.OfType<App.ConnectionSetup.DetailQuoteEditForm>().FirstOrDefault();
                    if (editor == null)
                        return;
                    timer.Stop();
                    popupTimer.Start();
                    Rendering.MatrixCellControl matrix = editor.Controls.OfType<Rendering.MatrixCellControl>().Single();
                    Rectangle cell = matrix.Matrix.GetCellBounds(1, 3);
                    var click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
                    foreach (string handler in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                        typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(matrix, new object[] { click });
                    editor.DialogResult = DialogResult.Yes;
                };
                timer.Start();
                Descendants(topPanel).OfType<OrderEntry2.DetailQuoteDesign>().Single().ContextMenuStrip.Items[0].PerformClick();

                Assert.NotNull(picked);
                XmlElement entry = topPanel.XmlSettings.ChildNodes.Cast<XmlElement>().Single(e => e.GetAttribute("name") == picked);
                Assert.Equal("True 1,3", entry.GetAttribute("visible") + " " + entry.GetAttribute("row") + "," + entry.GetAttribute("column"));
            }
            finally
            {
                timer.Dispose();
                popupTimer.Dispose();
                topPanel.ReleaseResources();
                topPanel.Dispose();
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

        /// <summary>
        /// The heatmap panel (as the panel factory makes it) paints its map and its colour scale: each copies its back
        /// buffer onto the paint's graphics and gives the graphics' device context back, so the graphics can be let go
        /// (a context kept would leave them busy, and their release would fail, which ends the program).
        /// </summary>
        [Fact]
        public void HeatmapPanelPaintsItsMapAndScale()
        {
            Initialize();
            using (App.Panels.ApplicationPanelBase heatmap = new App.Panels.AccessControl(Charting.AppContext.Instance).CreatePanel("NAME_HEATMAP_PANEL"))
            using (Bitmap bitmap = new Bitmap(200, 100))
            {
                Control[] painted = new Control[]
                {
                    heatmap.Controls.Find("HeatmapAreaControl", true).Single(),
                    heatmap.Controls.Find("GradationScaleControl", true).Single()
                };
                MethodInfo onPaint = typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (Control control in painted)
                {
                    Graphics graphics = Graphics.FromImage(bitmap);
                    onPaint.Invoke(control, new object[] { new PaintEventArgs(graphics, new Rectangle(0, 0, 200, 100)) });
                    graphics.Dispose();
                }
            }
        }

        /// <summary>
        /// A table alert's place order action without an account (Run takes none then) writes its settings.
        /// </summary>
        [Fact]
        public void PlaceOrderActionWithoutAnAccountWritesItsSettings()
        {
            Initialize();
            var parameters = new Instruments2.OrderParameters();
            parameters.SetInstrument(InstrumentDescription.CreateInstrumentDescription(default, "EUR/USD", "EUR/USD", "EUR/USD", 1));
            parameters.SetSide(1);
            parameters.SetOrderType(1);
            var action = new PlaceOrderAlert(new Alert());
            action.callBack(new ArrayList { new ChartStyles.PropertyItem("orderProps", parameters, 172, "property.appearance") });

            Assert.Equal("", action.XmlSettings.GetAttribute("Account"));
        }
    }

    public class MarketPanelReconnectTests : IClassFixture<Connect006.StandInServer>
    {
        private readonly Connect006.StandInServer server;

        public MarketPanelReconnectTests(Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Time &amp; sales on GBP/USD lists the stand-in's trades; after the session is connected again (new instrument
        /// objects, the quote listeners dropped) and the panel populated and reinitialized as the main window does at a
        /// session restart, it lists them again.
        /// </summary>
        [Fact]
        public void TimeSalesListsTradesAgainAfterTheSessionRestarts()
        {
            Scripts014.ChartScriptTests.Connect(server);
            MarketPanelsTests.SetUpThemes();
            _ = Screens.MainForm.Instance.Handle;
            var panel = new TimeSalesPanel(Charting.AppContext.Instance, false, false, false);
            try
            {
                panel.SetPanelMode();
                panel.populate();
                panel.SymbolLinking_In(UserSession.Current.GetInstrumentCache().GetInstrumentByName("GBP/USD", false).InstrumentDescription);
                Assert.True(Scripts014.ChartScriptTests.WaitFor(() => panel.PositionStore.Rows.Count > 0), "no trade listed");

                TradeApplication.Instance.Connections.DisconnectAll();
                Scripts014.ChartScriptTests.Connect(server);
                panel.SetPanelMode();
                panel.populate();
                panel.ReInitialize();

                Assert.True(Scripts014.ChartScriptTests.WaitFor(() => panel.PositionStore.Rows.Count > 0), "no trade listed after the session restarted");
            }
            finally
            {
                panel.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }

    public class MarketPanelRightsTests : IClassFixture<Connect006.StandInServer>
    {
        private readonly Connect006.StandInServer server;

        public MarketPanelRightsTests(Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Logged in to the stand-in, the demo user may open the aggressor balance, the trading ideas, the portfolio
        /// instruments, the algorithm lists, the heatmap and the dividends calendar (the panel rights the server sends).
        /// </summary>
        [Fact]
        public void MarketPanelsAreAllowedForTheDemoUser()
        {
            Scripts014.ChartScriptTests.Connect(server);
            try
            {
                foreach (string panel in new[] { "NAME_AGGRESSOR_BALANCE_PANEL_NEW", "TRADING_IDEAS_PANEL_V2", "PORTFOLIOINSTRUMENTPANEL", "NAME_ALGORITHM_HIGH_LOW_LIST_PANEL", "NAME_ALGORITHM_GAINERS_LOSERS_LIST_PANEL", "NAME_HEATMAP_PANEL", "NAME_DIVIDENDS_CALENDAR_PANEL" })
                    Assert.Equal(App.PanelAccess.PanelMode.Allowed, App.PanelAccess.PanelDescriptor.ResolvePanelAccess(panel, null));
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The dividends calendar's source asks the server for a week's dividends (message 497) and gets the
        /// server's answer back (498): the stand-in's equity XYZ goes ex-dividend on 15 June.
        /// </summary>
        [Fact]
        public void DividendsCalendarSourceGetsTheWeeksDividends()
        {
            Scripts014.ChartScriptTests.Connect(server);
            try
            {
                App.Requests.DividendsResult result = UserSession.Current.DCache.NotificationCache
                    .GetDividends(new System.DateTime(2026, 6, 14), new System.DateTime(2026, 6, 20), null);
                App.Calendar.DividendCalendarEntry dividend = Assert.Single(result.Records);
                Assert.Equal("XYZ", dividend.Symbol);
                Assert.Equal(0.25, dividend.Amount);
                Assert.Equal(15, dividend.ExDate.ToUniversalTime().Day);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
