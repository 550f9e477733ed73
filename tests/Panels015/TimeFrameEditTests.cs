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
        /// A table cell with a button (GridCellEditors.ButtonPainter, the favourites' remove button) that does not
        /// start at the table's left edge draws its text up to its button only, none under the button.
        /// </summary>
        [Fact]
        public void ButtonCellTextStopsAtItsButton()
        {
            ThemeManager.Colors = new BitmapLoader(Localization2.GetBitmap);
            ThemeManager.Lookup = new StringLoader(Localization2.Translate);
            GridCellEditors.ButtonPainter painter = new GridCellEditors.ButtonPainter(null, null) { isPersistent = true };
            using (QuickTableControls.QuickTable table = new QuickTableControls.QuickTable())
            using (Bitmap bitmap = new Bitmap(300, 40))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (SolidBrush brush = new SolidBrush(Color.Black))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                graphics.Clear(Color.White);
                QuickTableControls.QuickTableCell cell = new QuickTableControls.QuickTableCell { Text = new string('W', 40), Bounds = new Rectangle(100, 10, 80, 20) };
                painter.ProcessMouseEnter();
                painter.ProcessMouseMove(null, new Point(110, 20));

                painter.DrawCell(graphics, new QuickTableControls.CellPaintEventArgs(table, null, 0, cell, SystemFonts.DefaultFont, format, brush, cell.Bounds));

                // The button is the cell's last 16 pixels, from 164.
                System.Func<int, int, bool> inked = (from, to) =>
                {
                    for (int x = from; x < to; x++)
                        for (int y = 10; y < 30; y++)
                            if (bitmap.GetPixel(x, y).R < 128)
                                return true;
                    return false;
                };
                Assert.True(inked(100, 164), "no text is drawn");
                Assert.False(inked(164, 300), "text is drawn under the button");
            }
            painter.Dispose();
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

        /// <summary>
        /// The time range selector's marker tooltips are the translations of their keys, looked up once.
        /// </summary>
        [Fact]
        public void TimeRangeMarkerTooltipsAreTheirKeysTranslations()
        {
            Localization2.KeyMarkersEnabled = true;
            try
            {
                using (var selector = new TimeSelection.TimeSelector())
                {
                    Assert.Equal(Localization2.Translate("timeSelector.startMarker.toolTip"), typeof(TimeSelection.TimeSelector).GetField("startToolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(selector));
                    Assert.Equal(Localization2.Translate("timeSelector.endMarker.toolTip"), typeof(TimeSelection.TimeSelector).GetField("endToolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(selector));
                }
            }
            finally
            {
                Localization2.KeyMarkersEnabled = false;
            }
        }
    }
}
