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
    /// The aggressor balance over the stand-in's trades of XYZ: a panel restored from the saved workspace in a
    /// background tab, the header of its evolution block and the trades of its history load.
    /// </summary>
    public class AggressorBalanceRestoreTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        /// <summary>The history load last read from a panel (its kfm).</summary>
        private System.Threading.Thread load;

        public AggressorBalanceRestoreTests(StandInServer server)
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
        /// A panel saved with XYZ, a ticked broker and its blocks' heights, restored (its saved properties, populated)
        /// and loaded before it is first shown, as a background tab can be, shows the blocks again at their saved
        /// heights once it is shown at the saved panel's size.
        /// </summary>
        [Fact]
        public void RestoredPanelShownAfterItsLoadShowsTheBlocksAtTheirSavedHeights()
        {
            Positions.AggressorBalancePanel saved = null, restored = null;
            Form form = null;
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                saved = Open();
                QuickTable buyers = (QuickTable)Field(saved, "keg");
                Invoke(saved, "OnAfterEditItem", buyers, Core018.PositionTests.RowsOf(buyers)[0].Item, 0, true, 0);
                // The heights of the blocks as a panel of the docked size saves them.
                System.Collections.ArrayList properties = saved.Properties;
                ChartStyles.PropertyItem.Find(properties, "LastSplitter1Distance").Value = 300;
                ChartStyles.PropertyItem.Find(properties, "LastSplitter2Distance").Value = 120;
                restored = new Positions.AggressorBalancePanel(Charting.AppContext.Instance, false);
                restored.callBack(properties);
                restored.populate();
                // The workspace's timer runs the restored panel before its tab is first shown (the panel has no window
                // and not its size yet).
                Assert.True(Core018.PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    return RecalculateTotal(restored) && (bool)Field(restored, "kfy") && ((QuickTable)Field(restored, "keg")).Rows.Count > 0;
                }), "the restored panel loaded no history");
                var blocks = (SplitContainer)Field(restored, "kfe");
                var charts = (SplitContainer)Field(restored, "kff");
                Assert.False(blocks.Panel2Collapsed, "the load left the blocks hidden");
                form = Dock(restored);
                Core018.PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    return RecalculateTotal(restored) && !blocks.Panel2Collapsed && blocks.SplitterDistance == 300 && charts.SplitterDistance == 120;
                });
                Assert.False(blocks.Panel2Collapsed, "the blocks were hidden when the panel was first shown");
                Assert.Equal("300/120", blocks.SplitterDistance + "/" + charts.SplitterDistance);
            }
            finally
            {
                restored?.Dispose();
                saved?.Dispose();
                form?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The workspace's timer runs a restored panel before its window exists: the bar layout of every second call
        /// waits for the window instead of throwing.
        /// </summary>
        [Fact]
        public void RecalculateTotalBeforeThePanelHasAWindowThrowsNothing()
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
                panel.RecalculateTotal();
                panel.RecalculateTotal();
            }
            finally
            {
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// With a broker ticked, the evolution block's header names the date of the session the trading calendar
        /// of the server gives XYZ (its UTC day), not an unset date.
        /// </summary>
        [Fact]
        public void EvolutionHeaderNamesTheSessionsDate()
        {
            Positions.AggressorBalancePanel panel = null;
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                panel = Open();
                QuickTable buyers = (QuickTable)Field(panel, "keg");
                Invoke(panel, "OnAfterEditItem", buyers, Core018.PositionTests.RowsOf(buyers)[0].Item, 0, true, 0);
                string header = ((OrderEntry2.CollapsiblePanel)Field(panel, "kfj")).ahnt;
                string date = header.Substring(header.LastIndexOf('(') + 1).TrimEnd(')');
                DateTime shown = DateTime.Parse(date);
                Assert.True(Math.Abs((shown - DateTime.UtcNow.Date).TotalDays) <= 1, "the header reads " + header);
            }
            finally
            {
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The panel's history load counts the trades of XYZ's session so far by their brokers: at its first rows
        /// the buyers' quantity is that of many more trades than the live stream brings in the seconds of the test
        /// (a trade every fourth step of 100 ms).
        /// </summary>
        [Fact]
        public void HistoryTradesCountByTheirBrokers()
        {
            Positions.AggressorBalancePanel panel = null;
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                panel = Open();
                var statistics = (OrderTypes.InstrumentStatistics)Field(panel, "kfq");
                double bought = statistics.GetBuyerStatistics().Sum(x => x.Quantity);
                Assert.True(bought >= 100 * 100000, "the buyers hold " + bought);
            }
            finally
            {
                panel?.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>The panel shown with XYZ picked in its symbol lookup, once its history load is done and a buyer's row came.</summary>
        private Positions.AggressorBalancePanel Open()
        {
            Scripts014.ChartScriptTests.Connect(server);
            var panel = new Positions.AggressorBalancePanel(Charting.AppContext.Instance, false);
            panel.Show();
            panel.populate();
            var lookup = (AccountLookup.AdvancedSymbolLookup)Field(panel, "kew");
            lookup.DataProvider.SelectedInstrument = UserSession.Current.GetInstrumentCache().GetInstrumentsByTradableId("1004").First();
            QuickTable buyers = (QuickTable)Field(panel, "keg");
            Assert.True(Core018.PositionTests.WaitFor(() =>
            {
                Application.DoEvents();
                return RecalculateTotal(panel) && (bool)Field(panel, "kfy") && buyers.Rows.Count > 0;
            }), "no buyer row came");
            return panel;
        }

        /// <summary>
        /// The workspace timer's call on the panel, and whether the history load the panel keeps (kfm, read right after
        /// the call that may start it) has ended: the load's finally block shows the blocks by Invoke on this thread, and
        /// a load left waiting there after its test keeps the test run from ending (no abort ends a finally block).
        /// </summary>
        private bool RecalculateTotal(Positions.AggressorBalancePanel panel)
        {
            panel.RecalculateTotal();
            this.load = (System.Threading.Thread)Field(panel, "kfm") ?? this.load;
            return this.load != null && !this.load.IsAlive;
        }

        /// <summary>The panel docked in a window of its own at a fixed size, as the workspace docks a panel.</summary>
        private static Form Dock(Positions.AggressorBalancePanel panel)
        {
            var form = new Form { ClientSize = new System.Drawing.Size(1000, 600) };
            panel.TopLevel = false;
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            form.Show();
            panel.Show();
            Application.DoEvents();
            return form;
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Invoke(object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
        }
    }
}
