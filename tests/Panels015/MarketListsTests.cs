using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTableControls;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    /// <summary>
    /// The market panels over the stand-in's simulated market: the lists of its market algorithms (high/low,
    /// gainers/losers), the heatmap of its stocks, the aggressor balance of its trades' brokers and the dividends
    /// calendar.
    /// </summary>
    public class MarketListsTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public MarketListsTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
            com.TalnoNor.Trading.util.Utils.PrepareCulture();
        }

        /// <summary>
        /// The high/low list, with XYZ picked in its symbol lookup (which offers the instruments the server's
        /// high/low algorithm runs on), subscribes to the algorithm and lists XYZ's high of the day and its low,
        /// each at its price.
        /// </summary>
        [Fact]
        public void HighLowListShowsTheDaysHighAndLow()
        {
            App.Panels.HighLowListPanel panel = null;
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                panel = new App.Panels.HighLowListPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.populate();
                var lookup = (AccountLookup.AdvancedSymbolLookup)typeof(App.Panels.HighLowListPanel).GetField("symbolLookup", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                Trading.Orders.IInstrument xyz = Assert.Single(lookup.DataProvider.AllInstruments, x => x.ShortName == "XYZ");
                lookup.DataProvider.SelectedInstruments = new System.Collections.Generic.List<Trading.Orders.IInstrument> { xyz };
                panel.populate();
                QuickTable high = Find<QuickTable>(panel, "highTable"), low = Find<QuickTable>(panel, "lowTable");
                Assert.True(Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return high.Rows.Count > 0 && low.Rows.Count > 0; }), "no high or low row came");
                Assert.Equal("XYZ", high.Rows[0].Cells[0, true].Text);
                Assert.Equal("XYZ", low.Rows[0].Cells[0, true].Text);
                Assert.True(double.Parse(high.Rows[0].Cells[3, true].Text) > double.Parse(low.Rows[0].Cells[3, true].Text));
            }
            finally
            {
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The high/low and gainers/losers lists, each in a tab behind another when the workspace is saved, save their
        /// toolbar as shown (the high/low list's symbol lookup, the gainers/losers list's exchange bar), so that the list
        /// restored from those settings shows it.
        /// </summary>
        [Fact]
        public void ListsInABackgroundTabKeepTheirToolbar()
        {
            Form host = new Form { Width = 900, Height = 500 };
            Panel backTab = new Panel { Dock = DockStyle.Fill, Visible = false };
            host.Controls.Add(backTab);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = host;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                host.Show();
                foreach (var (create, toolbar) in new (Func<App.Panels.ApplicationPanelBase>, string)[]
                {
                    (() => new App.Panels.HighLowListPanel(Charting.AppContext.Instance), "toolbarPanel"),
                    (() => new App.Panels.GainersLosersListPanel(Charting.AppContext.Instance), "panelMain")
                })
                {
                    using (App.Panels.ApplicationPanelBase hidden = create(), restored = create())
                    {
                        hidden.Dock = restored.Dock = DockStyle.Fill;
                        backTab.Controls.Add(hidden);
                        hidden.Show();
                        restored.callBack(hidden.Properties);
                        host.Controls.Add(restored);
                        restored.Show();
                        Assert.True(((Control)Field(restored, toolbar)).Visible, restored.GetType().Name + " came back without its toolbar");
                    }
                }
            }
            finally
            {
                host.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The gainers/losers list subscribes to the server's gainers/losers algorithm and lists the instruments the
        /// user's market data product covers (the live data of the server's exchange): those that rose since the
        /// previous close as gainers, those that fell as losers, each with its change.
        /// </summary>
        [Fact]
        public void GainersLosersListTakesTheDaysChanges()
        {
            App.Panels.GainersLosersListPanel panel = null;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                panel = new App.Panels.GainersLosersListPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.populate();
                QuickTable gainers = Find<QuickTable>(panel, "gainersTable"), losers = Find<QuickTable>(panel, "losersTable");
                Assert.True(Core018.PositionTests.WaitFor(() => { Application.DoEvents(); panel.RecalculateTotal(); return gainers.Rows.Count + losers.Rows.Count > 0; }), "no gainer or loser row came");
                Assert.All(gainers.Rows, row => Assert.True(double.Parse(row.Cells[1, true].Text) > 0));
                Assert.All(losers.Rows, row => Assert.True(double.Parse(row.Cells[1, true].Text) < 0));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The heatmap opens on the server's stocks' list, which its heatmap algorithm runs on, and lays out a tile
        /// for XYZ sized by the market capitalization the server sends with it.
        /// </summary>
        [Fact]
        public void HeatmapLaysOutTheStocksList()
        {
            App.Panels.HeatmapPanel panel = null;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                panel = new App.Panels.HeatmapPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.populate();
                GradationScale.HeatmapAreaControl area = Find<GradationScale.HeatmapAreaControl>(panel, "HeatmapAreaControl");
                Heatmap2.StockTile tile = null;
                Assert.True(Core018.PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    tile = area.MapContainer?.Sectors.SelectMany(sector => sector.Items).SelectMany(industry => industry.Items).FirstOrDefault();
                    return tile != null;
                }), "no tile was laid out");
                Assert.Equal("XYZ", tile.HeatmapData.Symbol);
                Assert.True(tile.Scale > 0 && tile.Area.Width * tile.Area.Height > 0);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The aggressor balance of XYZ counts its trades by the brokers they name: the buyers' table lists a row
        /// for each buying broker, by the route's broker name.
        /// </summary>
        [Fact]
        public void AggressorBalanceListsTheTradesBrokers()
        {
            Positions.AggressorBalancePanel panel = null;
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                panel = new Positions.AggressorBalancePanel(Charting.AppContext.Instance, false);
                panel.Show();
                panel.populate();
                var lookup = (AccountLookup.AdvancedSymbolLookup)Field(panel, "kew");
                lookup.DataProvider.SelectedInstrument = UserSession.Current.GetInstrumentCache().GetInstrumentsByTradableId("1004").First();
                QuickTable buyers = (QuickTable)Field(panel, "keg");
                Assert.True(Core018.PositionTests.WaitFor(() => { Application.DoEvents(); panel.RecalculateTotal(); return buyers.Rows.Count > 0; }), "no buyer row came");
                Assert.Contains(Core018.PositionTests.RowsOf(buyers)[0].Cells[1, true].Text, new[] { "ALPHA", "BRAVO", "CHARLIE", "DELTA", "ECHO" });
            }
            finally
            {
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The dividends calendar, on the week of XYZ's next ex-dividend or payment date picked in its calendar,
        /// lists XYZ's dividend of 0.25 USD as the server answers it.
        /// </summary>
        [Fact]
        public void DividendsCalendarListsTheWeeksDividend()
        {
            App.Panels.DividendsCalendarPanel panel = null;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                panel = new App.Panels.DividendsCalendarPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.populate();
                DateTime today = DateTime.UtcNow.Date, ex = new DateTime(today.Year, 3, 15);
                while (ex.AddDays(15) < today)
                    ex = ex.AddMonths(3);
                Find<IpoCalendar.IpoMonthCalendarView>(panel, "monthCalendar").SelectedDate = ex >= today ? ex : ex.AddDays(15);
                QuickTable dividends = Find<QuickTable>(panel, "dividendsQuickTable");
                Assert.True(Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return dividends.Rows.Count > 0; }), "no dividend row came");
                TableRow dividend = Core018.PositionTests.RowsOf(dividends)[0];
                Assert.Equal("XYZ", dividend.Cells[0, true].Text);
                Assert.Equal("0.25 USD", dividend.Cells[8, true].Text);
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The IPO calendar, its date changed twice before the first load's rows came, lists the offering of the
        /// later date alone.
        /// </summary>
        [Fact]
        public void IpoCalendarListsOnlyTheLaterDatesOffering()
        {
            App.Panels.IpoCalendarPanel panel = null;
            try
            {
                Scripts014.ChartScriptTests.Connect(server);
                panel = new App.Panels.IpoCalendarPanel(Charting.AppContext.Instance);
                panel.Show();
                panel.populate();
                object control = Field(panel, "instrumentsTable");
                var offerings = (System.Collections.Generic.List<Exchange2.IpoInfoItem>)Field(Field(control, "_ipoManagement"), "items");
                DateTime first = DateTime.Today.AddDays(10), second = DateTime.Today.AddDays(40);
                offerings.Add(new Exchange2.IpoInfoItem("FIRST", "First", "NYSE", "USD", first, 10, 9, 0, 0, 0, 0, null, 0));
                offerings.Add(new Exchange2.IpoInfoItem("SECOND", "Second", "NYSE", "USD", second, 10, 9, 0, 0, 0, 0, null, 0));
                var calendar = (IpoCalendar.IpoMonthCalendarView)Field(control, "_monthCalendar");
                calendar.SelectedDate = first;
                calendar.SelectedDate = second;
                QuickTable upcoming = (QuickTable)Field(control, "_ipoUpcomingQuickTable");
                Assert.True(Core018.PositionTests.WaitFor(() => { Application.DoEvents(); return upcoming.Rows.Count > 0; }), "no offering row came");
                for (int i = 0; i < 10; i++, System.Threading.Thread.Sleep(100))
                    Application.DoEvents();
                Assert.Equal(new[] { "SECOND" }, Core018.PositionTests.RowsOf(upcoming).Select(r => ((Exchange2.IpoInfoItem)Field(r.Item, "ipoInfo")).GetSymbol()));
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T != null && child.Name == name ? (T)child : Find<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
