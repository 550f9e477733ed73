using Layout2;
using Heatmap;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Heatmap2
{
    /// <summary>
    /// Карта сектора, разделенная по отраслям.
    /// </summary>
    internal class SectorMap : HeatmapGroup<IndustryMap>
    {
        /// <summary>
        /// Высота имени для карты сектора
        /// </summary>
        private const int sectorMapHeight = 16;

        /// <summary>
        /// Разделение между инструментами.
        /// </summary>
        private const int instrumentSpan = 2;

        /// <summary>
        /// Тег карты.
        /// </summary>
        [JsonProperty("sectorname")]
        public string SectorName { get; private set; }

        /// <summary>
        /// Зона карты для заголовка.
        /// </summary>
        [JsonIgnore]
        public RectangleF HeaderBounds { get; private set; }

        /// <summary>
        /// Тепловая карта
        /// </summary>
        private readonly Heatmap3.HeatmapController Heatmap;

        /// <summary>
        /// Класс карты сектора.
        /// </summary>
        public SectorMap(Heatmap3.HeatmapController parentMapContainer, string sectorName, List<HeatmapItem> data)
        {
            Heatmap = parentMapContainer;
            SectorName = sectorName;
            // Items are grouped by Industry, so one child map is made for each distinct industry
            // value, in the order each first appears.
            var enumerator = data.GroupBy(x => x.Industry);
            foreach (var item in enumerator)
            {
                AddItem(new IndustryMap(this, item.Key, item.ToList()));
            }
        }

        /// <summary>
        /// Видима ли карта?
        /// </summary>
        public override bool IsVisible => AnyVisible();


        /// <summary>
        /// ItemCount is derived from the children and is left out of JSON so it is not stored
        /// twice.
        /// </summary>
        [JsonIgnore]
        public override int ItemCount => Items.Sum(x => x.ItemCount);

        /// <summary>
        /// Рассчитать положение инструментов на карте
        /// </summary>
        /// <param name="_heatmapFilterType"></param>
        public override void ApplyHeatmapFilter(LayoutModeC _heatmapFilterType)
        {
            var innerArea = Area;
            // Only the sector mode draws a sector header, and in every other mode the industries
            // fill the whole inner area.
            if (_heatmapFilterType != LayoutModeC.Sector)
            {
                ArrangeItems(innerArea);
            }
            else
            {
                // In the sector mode a 2 pixel inset and a 16 pixel title strip are taken first,
                // so 200 high leaves 196 - 16 = 180 for the industries.
                innerArea = new RectangleF(innerArea.X + instrumentSpan, innerArea.Y + instrumentSpan, innerArea.Width - instrumentSpan * 2, innerArea.Height - instrumentSpan * 2);
                var heatInstrumentArea = new RectangleF(innerArea.X, innerArea.Y + sectorMapHeight, innerArea.Width, innerArea.Height - sectorMapHeight); 
                HeaderBounds = new RectangleF(innerArea.X, innerArea.Y, innerArea.Width, sectorMapHeight);
                ArrangeItems(heatInstrumentArea);
            }
            // Only visible industries are laid out; hidden ones keep their old bounds.
            items.Where(y => y.IsVisible).ToList().ForEach(x => x.ApplyHeatmapFilter(_heatmapFilterType));
        }

        /// <summary>
        /// Получить цвета
        /// </summary>
        public Color ColorForDot(double intervalDot)
        {
            // All sectors take their colours from the one container, so the scale is shared across
            // the whole heatmap.
            return Heatmap.GetChangeColor(intervalDot);
        }
    }
}
