using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TradeHistory;
using Xunit;

namespace Tests.Panels015
{
    public class HeatmapMapTests : IClassFixture<Connect006.StandInServer>
    {
        private readonly Connect006.StandInServer server;

        public HeatmapMapTests(Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The heatmap panel's map, given the stocks of a list as the panel gives them, lays them out as a sector, its
        /// industry and a tile for each stock, each tile's area in proportion to its market capitalization; the mouse
        /// selects the tile under it (the one the info strip shows), and a click on the sector's header narrows the map
        /// to that sector.
        /// </summary>
        [Fact]
        public void MapLaysOutTheStocksByCapitalization()
        {
            Scripts014.ChartScriptTests.Connect(server);
            Trading.Orders.IInstrument[] instruments = new[] { "1001", "1002", "1004" }
                .Select(id => TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByTradableRoute(id, 1)).ToArray();
            try
            {
                for (int i = 0; i < instruments.Length; i++)
                    instruments[i].MarketCap = 100 * (i + 1);
                List<Heatmap.HeatmapItem> items = instruments.Select(x => new Heatmap.HeatmapItem(x, new HeatmapCaching.HeatmapCacheKey(1, 1))).ToList();
                using (var map = new GradationScale.HeatMapControl(new Heatmap2.HeatmapSettingsHolder()) { Size = new Size(400, 400) })
                {
                    map.SetFilter(new Heatmap.HeatmapGroup(Layout2.LayoutModeC.Sector, items) { Title = "All" });
                    var area = (GradationScale.HeatmapAreaControl)map.Controls.Find("HeatmapAreaControl", false).Single();

                    Heatmap2.SectorMap sector = Assert.Single(area.MapContainer.Sectors);
                    Heatmap2.StockTile[] tiles = Assert.Single(sector.Items).Items.OrderBy(t => t.Scale).ToArray();
                    float[] areas = tiles.Select(t => t.Area.Width * t.Area.Height).ToArray();
                    Assert.True(areas[0] > 0 && areas[0] < areas[1] && areas[1] < areas[2]);
                    Point inTile = Point.Round(tiles[2].Area.Location + new SizeF(3, 3));
                    Raise(area, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, inTile.X, inTile.Y, 0));
                    Assert.Same(tiles[2], map.GetSelectedItem());

                    List<Heatmap.HeatmapGroup> clicked = null;
                    map.AreaClicked += groups => clicked = groups;
                    Point header = Point.Round(sector.HeaderBounds.Location + new SizeF(3, 3));
                    Raise(area, "OnClick", new MouseEventArgs(MouseButtons.Left, 1, header.X, header.Y, 0));
                    Heatmap.HeatmapGroup narrowed = Assert.Single(clicked);
                    Assert.Equal(Layout2.LayoutModeC.Industries, narrowed.Kind);
                    Assert.Equal(3, narrowed.Items.Count);
                }
            }
            finally
            {
                foreach (Trading.Orders.IInstrument instrument in instruments)
                    instrument.MarketCap = 0;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The heatmap panel in a tab behind another (laid out at its small default size, where the bottom strip stacks
        /// its colour scale over its info strip), once its tab is shown, has the bottom strip under the map.
        /// </summary>
        [Fact]
        public void PanelShownFromABackgroundTabHasItsBottomStrip()
        {
            Form host = new Form { Width = 1000, Height = 500 };
            Panel backTab = new Panel { Dock = DockStyle.Fill, Visible = false };
            host.Controls.Add(backTab);
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = host;
            try
            {
                _ = host.Handle;
                Scripts014.ChartScriptTests.Connect(server);
                var panel = new App.Panels.HeatmapPanel(Charting.AppContext.Instance) { TopLevel = false, Dock = DockStyle.Fill };
                backTab.Controls.Add(panel);
                host.Show();
                panel.Show();
                Settle();
                backTab.Visible = true;
                Settle();
                Control map = panel.Controls.Find("HeatMapControl", true).Single(), strip = map.Controls.Find("HeatMapBottomControl", false).Single();
                Assert.Equal(map.Height - strip.Height, strip.Top);
            }
            finally
            {
                host.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The heatmap panel laid out at its size before it has a window (as a tab behind another is at a start), once
        /// shown, has its colour scale's cells drawn (in the scale's back buffer, which its window shows).
        /// </summary>
        [Fact]
        public void PanelLaidOutBeforeItsWindowDrawsItsScale()
        {
            Form host = new Form { Width = 1000, Height = 500 };
            Control previous = Bindings2.ComboBoxHelper.UiThreadControl;
            Bindings2.ComboBoxHelper.UiThreadControl = host;
            try
            {
                _ = host.Handle;
                Scripts014.ChartScriptTests.Connect(server);
                var panel = new App.Panels.HeatmapPanel(Charting.AppContext.Instance) { TopLevel = false, Size = host.ClientSize };
                panel.PerformLayout();
                host.Controls.Add(panel);
                host.Show();
                panel.Show();
                Settle();
                Control scale = panel.Controls.Find("GradationScaleControl", true).Single();
                Assert.Equal(255, ((Bitmap)Field(Field(scale, "buffer"), "buffer")).GetPixel(1, 1).A);
            }
            finally
            {
                host.Dispose();
                Bindings2.ComboBoxHelper.UiThreadControl = previous;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The info strip shows the hovered tile's stock; when the map loads its stocks anew (as a reconnect loads them),
        /// it shows the figures of the tile then under the mouse, here the stock's new market capitalization.
        /// </summary>
        [Fact]
        public void InfoStripFollowsTheHoveredTileAtAReload()
        {
            Scripts014.ChartScriptTests.Connect(server);
            Trading.Orders.IInstrument xyz = TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByTradableRoute("1004", 1);
            try
            {
                xyz.MarketCap = 100;
                using (var map = new GradationScale.HeatMapControl(new Heatmap2.HeatmapSettingsHolder()) { Size = new Size(400, 400) })
                {
                    map.SetFilter(new Heatmap.HeatmapGroup(Layout2.LayoutModeC.Sector, new List<Heatmap.HeatmapItem> { new Heatmap.HeatmapItem(xyz, new HeatmapCaching.HeatmapCacheKey(1, 1)) }));
                    var area = (GradationScale.HeatmapAreaControl)map.Controls.Find("HeatmapAreaControl", false).Single();
                    Heatmap2.StockTile tile = area.MapContainer.Sectors.Single().Items.Single().Items.Single();
                    Point inTile = Point.Round(tile.Area.Location + new SizeF(3, 3));
                    Raise(area, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, inTile.X, inTile.Y, 0));

                    xyz.MarketCap = 5000000;
                    map.SetFilter(new Heatmap.HeatmapGroup(Layout2.LayoutModeC.Sector, new List<Heatmap.HeatmapItem> { new Heatmap.HeatmapItem(xyz, new HeatmapCaching.HeatmapCacheKey(1, 1)) }));
                    Assert.Equal(com.TalnoNor.Trading.util.Utils.AbbreviateVolume(5000000d, 2).Item2, map.Controls.Find("marketCapValueLabel", true).Single().Text);
                }
            }
            finally
            {
                xyz.MarketCap = 0;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// The heatmap panel's strip of list tabs, with more than five lists, leaves its right end to the button that
        /// lists the others: the tabs end where the button starts.
        /// </summary>
        [Fact]
        public void ListTabsLeaveTheMenuButtonItsPlace()
        {
            Scripts014.ChartScriptTests.Connect(server);
            try
            {
                using (var strip = new GradationScale.HeatmapAutoHideTabStrip { Size = new Size(400, 41) })
                {
                    for (int i = 0; i < 6; i++)
                        strip.AddTabItem(new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabItem("List " + i));
                    strip.PerformLayout();
                    Assert.True(((Control)Field(strip, "tabStrip")).Right <= ((Control)Field(strip, "menuButton")).Left);
                }
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>Handles the window's messages for a while (the window system's answers to the layout come later).</summary>
        private static void Settle()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Raise(Control control, string handler, MouseEventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { handler == "OnClick" ? typeof(System.EventArgs) : typeof(MouseEventArgs) }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
