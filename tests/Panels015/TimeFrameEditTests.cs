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

        /// <summary>
        /// A click on a row of the time-frame editor's favourites (the chart's time-frame selector opens
        /// it) picks that row's time frame and closes the editor.
        /// </summary>
        [Fact]
        public void ClickOnAFavouriteTimeFramePicksIt()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            Form owner = new Form { ShowInTaskbar = false };
            FieldInfo instance = typeof(App.ConnectionSetup.TimeFrameEditForm).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Tests.Core018.PositionTests.Connect(server.Address);
                owner.Show();
                Charting3.TimeFrameInfo picked = null;
                var frames = new System.Collections.Generic.List<Charting3.TimeFrameInfo>
                {
                    new Charting3.TimeFrameInfo(1, -1, com.TalnoNor.Trading.cash.ChartDataType.Default, string.Empty),
                    new Charting3.TimeFrameInfo(5, -1, com.TalnoNor.Trading.cash.ChartDataType.Default, string.Empty),
                };
                App.ConnectionSetup.TimeFrameEditForm.ShowAtLocation(true, null, null, frame => picked = frame, frames, new Point(100, 100), owner);
                Form editor = (Form)instance.GetValue(null);
                QuickTableControls.QuickTable table = (QuickTableControls.QuickTable)editor.GetType().GetField("favoritesTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                Application.DoEvents();

                Rectangle row = table.Rows[1].Bounds;
                Point point = new Point(row.Left + 10, row.Top + row.Height / 2);
                Cursor.Position = table.PointToScreen(point);
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, new object[] { System.EventArgs.Empty });

                Assert.NotNull(picked);
                Assert.Equal(5, picked.Period);
                Assert.Null(instance.GetValue(null));
            }
            finally
            {
                ((Form)instance.GetValue(null))?.Close();
                owner.Close();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
