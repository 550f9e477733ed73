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

        private static void Raise(Control control, string handler, MouseEventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { handler == "OnClick" ? typeof(System.EventArgs) : typeof(MouseEventArgs) }, null)
                .Invoke(control, new object[] { args });
        }
    }
}
