using System.Linq;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class EconomicCalendarTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public EconomicCalendarTests(StandInServer server)
        {
            this.server = server;
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.CursorSource = new CursorLoader(App.Rendering.CursorResources.LoadCursorResource);
            ThemeManager.Buttons = new IconLoader(Localization2.GetIcon);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            ThemeManager.Grids = new CultureProvider(Localization2.GetCulture);
            AdvancedForm.myDesignMode = false;
        }

        /// <summary>
        /// The economic calendar panel lists an economic event of the vendor's messages as one calendar row (its
        /// country, period and event in their columns), and the panel's update (as the main window's timer runs it) shows a
        /// later message of the same event.
        /// </summary>
        [Fact]
        public void CalendarListsAnEventAndFollowsItsChanges()
        {
            Panels.EconomicCalendar panel = null;
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                cache.HandleOrderMessage(Event("ACTUAL=1.5"));
                panel = new Panels.EconomicCalendar(Charting.AppContext.Instance);
                panel.Show();
                panel.SetPanelMode(FormActivation.PanelState.Normal);
                panel.populate();
                QuickTableControls.QuickTable table = Find<QuickTableControls.QuickTable>(panel);
                Assert.Single(table.Rows);
                Assert.Equal("US", table.Rows[0].Cells[2, true].Text);
                Assert.Equal("Q3", table.Rows[0].Cells[3, true].Text);
                Assert.Equal("GDP", table.Rows[0].Cells[4, true].Text);
                Assert.Equal("1.5", table.Rows[0].Cells[6, true].Text);

                cache.HandleOrderMessage(Event("ACTUAL=2.1"));
                Assert.True(PositionTests.WaitFor(() => { Application.DoEvents(); panel.UpdateItems(); return table.Rows.Count == 1 && table.Rows[0].Cells[6, true].Text == "2.1"; }), "the row kept the old actual value");
            }
            finally
            {
                panel?.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private static App.Alerts.ParameterSetMessage Event(string actual)
        {
            return new App.Alerts.ParameterSetMessage { width = 7, tag = "GDP-US", label = "DATE=2026-12-01 14:30;COUNTRY=US;PERIOD=Q3;EVENTNAME=GDP;IMPORTANCE=High;" + actual };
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
