using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Accounts;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Positions;
using QuickTableControls;
using TradeHistory;
using Xunit;
using InstrumentDescription = LorbeVik.Cache.Instruments.InstrumentDescription;

namespace Tests.Panels015
{
    public class FindTests
    {
        /// <summary>
        /// The watchlist's row menu point Find shows the panel's find box where it can be seen (inside the
        /// watchlist's list bar, beside the bar's own row), and text typed in the box selects the matching row
        /// and leaves it alone in the table.
        /// </summary>
        [Fact]
        public void WatchlistFindShowsTheBoxAndTypingSelectsTheRow()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
                app.Initialize();
            // The session's data cache, as the connection's after logon (the watchlist listens to its instruments).
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
            // The control the panels send their UI work to (the main window, in the program): one of this thread.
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
                foreach (string symbol in new[] { "EUR/USD", "USD/JPY", "GBP/USD" })
                    table.GetOrCreateRow(new WatchlistItem(InstrumentDescription.CreateInstrumentDescription(default, symbol, symbol, symbol, 1), null));
                Application.DoEvents();

                panel.preparePopup();
                ToolStripMenuItem find = panel.GetMenuCommandById("panel.menu.filter.Find");
                Assert.True(find.Available, "the row menu has no Find");
                find.PerformClick();
                Application.DoEvents();

                var box = (Control)typeof(App.Panels.ApplicationPanelBase).GetField("findTarget", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                Assert.True(box.Visible, "Find did not show the find box");
                Assert.True(box.Parent.ClientRectangle.Contains(box.Bounds), "the find box lies outside its bar: " + box.Bounds);

                box.Controls.OfType<TextBox>().Single().Text = "usd/j";
                Application.DoEvents();
                Assert.Equal(new[] { "USD/JPY" }, table.SelectedTableRows.Select(r => ((WatchlistItem)r.Item).Description.InstrumentName));
                // The next paint draws the matching row alone.
                table.Refresh();
                Assert.Equal(new[] { "USD/JPY" }, table.Rows.Where(r => r.IsShown).Select(r => ((WatchlistItem)r.Item).Description.InstrumentName));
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
        /// After the find box is bound to the table again (SetUpSearchControl with a table), Enter in the box
        /// still moves the selection to the next match.
        /// </summary>
        [Fact]
        public void FindBoxBoundAgainStillMovesToTheNextMatch()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            AdvancedForm.myDesignMode = false;
            TradeApplication app = TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
                app.Initialize();
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<Connections.VendorConnection> { new Connections.VendorConnection { Name = "Local" } });
            }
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
                foreach (string symbol in new[] { "EUR/USD", "USD/JPY", "GBP/USD" })
                    table.GetOrCreateRow(new WatchlistItem(InstrumentDescription.CreateInstrumentDescription(default, symbol, symbol, symbol, 1), null));
                Application.DoEvents();
                panel.preparePopup();
                panel.GetMenuCommandById("panel.menu.filter.Find").PerformClick();
                Application.DoEvents();
                var box = (App.Panels.SearchControl)typeof(App.Panels.ApplicationPanelBase).GetField("findTarget", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                box.Controls.OfType<TextBox>().Single().Text = "usd";
                Application.DoEvents();
                string first = ((WatchlistItem)table.SelectedTableRows.Single().Item).Description.InstrumentName;

                panel.SetUpSearchControl(table, null, true);
                // Enter in the box: the next match.
                typeof(App.Panels.SearchControl).GetMethod("Navigate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { true });
                Application.DoEvents();
                Assert.NotEqual(first, ((WatchlistItem)table.SelectedTableRows.Single().Item).Description.InstrumentName);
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
    }
}
