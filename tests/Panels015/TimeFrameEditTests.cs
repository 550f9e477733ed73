using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Runtime;
using Charting;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class TimeFrameEditTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public TimeFrameEditTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// In the chart's time-frame editor (logged in at the stand-in) a click on the chart-type list (the
        /// aggregation combo) reaches the list, also where its label's text runs on over it.
        /// </summary>
        [Fact]
        public void ClickOnChartTypeListReachesTheList()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            try
            {
                Tests.Core018.PositionTests.Connect(server.Address);
                using (Screens.TimeFramePropertiesPanel panel = new Screens.TimeFramePropertiesPanel())
                {
                    panel.LocalizeControls();
                    AdvancedComboBox combo = (AdvancedComboBox)typeof(Screens.TimeFramePropertiesPanel)
                        .GetField("aggregationStyleComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                    Point center = new Point(combo.Left + combo.Width / 2, combo.Top + combo.Height / 2);

                    Assert.Same(combo, combo.Parent.GetChildAtPoint(center));
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
