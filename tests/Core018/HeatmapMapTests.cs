using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class HeatmapMapTests : IClassFixture<Connect006.StandInServer>
    {
        private readonly Connect006.StandInServer server;

        public HeatmapMapTests(Connect006.StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// The heatmap's map lays the stocks of a list out as sectors, their industries and a tile for each stock, each
        /// tile's area in proportion to its market capitalization inside the industry's content area; a click on a
        /// sector's header gives that sector's stocks at the industries' level.
        /// </summary>
        [Fact]
        public void MapLaysOutTheStocksByCapitalization()
        {
            Scripts014.ChartScriptTests.Connect(server);
            Trading.Orders.IInstrument[] instruments = new[] { "1001", "1002", "1004" }
                .Select(id => TradeApplication.Instance.TradeManager.DCache.Instruments.GetInstrumentByTradableIdRouteId(id, 1)).ToArray();
            try
            {
                for (int i = 0; i < instruments.Length; i++)
                    instruments[i].MarketCap = 100 * (i + 1);
                List<Heatmap.HeatmapItem> items = instruments.Select(x => new Heatmap.HeatmapItem(x, new HeatmapCaching.HeatmapCacheKey(1, 1))).ToList();
                var map = new Heatmap3.HeatmapController(new ColorIntervals.ColorIntervalCollection(), null);
                map.LoadFilter(new Heatmap.HeatmapGroup(Layout2.LayoutModeC.Sector, items));
                map.LayoutTiles(new Rectangle(0, 0, 400, 300));

                Assert.Equal((3, 3), map.GetCounts());
                Heatmap2.SectorMap sector = map.Sectors[0];
                Heatmap2.IndustryMap industry = sector.Items[0];
                Heatmap2.StockTile[] tiles = map.Sectors.SelectMany(s => s.Items).SelectMany(x => x.Items).OrderBy(t => t.Scale).ToArray();
                Assert.Equal(3, tiles.Length);
                float[] areas = tiles.Select(t => t.Area.Width * t.Area.Height).ToArray();
                Assert.True(areas[0] > 0 && areas[0] < areas[1] && areas[1] < areas[2]);
                Assert.All(tiles.Where(t => t.ParentIndustry == industry), t => Assert.True(RectangleF.Inflate(industry.ContentBounds, 1, 1).Contains(t.Area)));

                (Heatmap.HeatmapGroup clicked, Heatmap.HeatmapGroup inner) = map.HitTest(Point.Round(sector.HeaderBounds.Location + new SizeF(1, 1)));
                Assert.Equal(Layout2.LayoutModeC.Industries, clicked.Kind);
                Assert.Equal(sector.SectorName, clicked.Title);
                Assert.Null(inner);
            }
            finally
            {
                foreach (Trading.Orders.IInstrument instrument in instruments)
                    instrument.MarketCap = 0;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
