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
        /// A panel saved with XYZ and a ticked broker, restored (its saved properties, populated) and first shown
        /// only after its history load has shown the diagrams and evolution blocks, as a background tab is, keeps
        /// the blocks shown.
        /// </summary>
        [Fact]
        public void RestoredPanelShownAfterItsLoadKeepsTheBlocks()
        {
            Positions.AggressorBalancePanel saved = null, restored = null;
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Control uiThread = new Control();
            uiThread.CreateControl();
            Bindings2.ComboBoxHelper.UiThreadControl = uiThread;
            try
            {
                saved = Open();
                QuickTable buyers = (QuickTable)Field(saved, "keg");
                Invoke(saved, "OnAfterEditItem", buyers, buyers.Rows[0].Item, 0, true, 0);
                restored = new Positions.AggressorBalancePanel(Charting.AppContext.Instance, false);
                restored.callBack(saved.Properties);
                restored.populate();
                // The workspace's timer runs the restored panel before its tab is first shown (the panel has no
                // window yet, and the timer logs what that throws).
                Assert.True(Core018.PositionTests.WaitFor(() =>
                {
                    Application.DoEvents();
                    try { restored.RecalculateTotal(); } catch (InvalidOperationException) { }
                    return (bool)Field(restored, "kfy") && ((QuickTable)Field(restored, "keg")).Rows.Count > 0;
                }), "the restored panel loaded no history");
                var blocks = (SplitContainer)Field(restored, "kfe");
                Assert.False(blocks.Panel2Collapsed, "the load left the blocks hidden");
                restored.Show();
                Application.DoEvents();
                Assert.False(blocks.Panel2Collapsed, "the blocks were hidden when the panel was first shown");
            }
            finally
            {
                restored?.Dispose();
                saved?.Dispose();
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
                Invoke(panel, "OnAfterEditItem", buyers, buyers.Rows[0].Item, 0, true, 0);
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
                panel.RecalculateTotal();
                return (bool)Field(panel, "kfy") && buyers.Rows.Count > 0;
            }), "no buyer row came");
            return panel;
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
