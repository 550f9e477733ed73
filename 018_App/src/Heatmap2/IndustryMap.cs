using Layout2;
using Geometry;
using Heatmap;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;

namespace Heatmap2
{
    /// <summary>
    /// Карта внутри сектора, разделенная по подотраслям.
    /// </summary>
    internal class IndustryMap : HeatmapGroup<StockTile>
    {
        /// <summary>
        /// Высота карты.
        /// </summary>
        private const int sectorMapHeight = 12;

        /// <summary>
        /// Разделение между инструментами.
        /// </summary>
        private const int instrumentSpan = 2;

        /// <summary>
        /// Тег карты.
        /// </summary>
        [JsonProperty("industryname")]
        public string IndustryName { get; }

        /// <summary>
        /// Зона карты для заголовка.
        /// </summary>
        [JsonIgnore]
        public RectangleF HeaderBounds { get; private set; }

        /// <summary>
        /// Зона карты для инструментов.
        /// </summary>
        [JsonIgnore]
        public RectangleF ContentBounds { get; private set; }

        /// <summary>
        /// Родительская карта сектора.
        /// </summary>
        [JsonIgnore]
        public SectorMap ParentSector { get; }

        /// <summary>
        /// Видима ли карта?
        /// </summary>
        public override bool IsVisible => AnyVisible();

        /// <summary>
        /// Количество инструментов на карте?
        /// </summary>
        public override int ItemCount => CountVisible();

        /// <summary>
        /// Класс карты отрасли.
        /// </summary>
        public IndustryMap(SectorMap parenSectorMap, string industryName, List<HeatmapItem> data)
        {
            // The parent sector is stored first so that the tiles created below can already reach
            // it for colour lookup.
            ParentSector = parenSectorMap;
            IndustryName = industryName;

            // Each item becomes one tile owned by this map; an empty list gives a map with no
            // tiles.
            data.ForEach(x => AddItem(new StockTile(this, x)));
        }

        /// <summary>
        /// Получить цвет
        /// </summary>
        public Color ColorForDot(double intervalDot)
        {
            // Colours always come from the parent sector, so every industry in one sector shares a
            // single scale.
            return ParentSector.ColorForDot(intervalDot);
        }


        /// <summary>
        /// Рассчитать положение инструментов на карте
        /// </summary>
        /// <param name="_heatmapFilterType"></param>
        public override void ApplyHeatmapFilter(LayoutModeC _heatmapFilterType)
        {
            var innerArea = Area;
            if (_heatmapFilterType != LayoutModeC.Instrument)
            {
                // Outside the instrument mode the area shrinks by 2 pixels on each side, for
                // example 100 wide becomes 96, and a 12 pixel header strip is cut from the top.
                innerArea = new RectangleF(innerArea.X + instrumentSpan, innerArea.Y + instrumentSpan, innerArea.Width - instrumentSpan * 2, innerArea.Height - instrumentSpan * 2);
                ContentBounds = new RectangleF(innerArea.X, innerArea.Y + sectorMapHeight, innerArea.Width, innerArea.Height - sectorMapHeight);
                HeaderBounds = new RectangleF(innerArea.X, innerArea.Y, innerArea.Width, sectorMapHeight);
            }
            else
            {
                // In the instrument mode there is no header, so the tiles fill the whole inner
                // area and HeaderBounds keeps its last value.
                ContentBounds = innerArea;
            }
            // The tiles are placed only inside ContentBounds, so the header strip is never
            // covered.
            ArrangeItems(ContentBounds);
        }
    }
}
