using Heatmap;
using Geometry;
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace Heatmap2
{
    internal class StockTile : IBounds, IMarketState
    {
        /// <summary>
        /// Родительская карта инструментов
        /// </summary>
        [JsonIgnore]
        public IndustryMap ParentIndustry => _ParentMap;

        /// <summary>
        /// UID карты.
        /// </summary>
        [JsonProperty("mapguid")]
        public string MapGuid
        {
            get
            {
                // The id is created lazily on first read and then kept, so it stays stable for the
                // life of the tile.
                if (string.IsNullOrEmpty(mapGuid))
                {
                    mapGuid = Guid.NewGuid().ToString();
                }
                return mapGuid;
            }
        }

        /// <summary>
        /// Тепловая данные
        /// </summary>
        private readonly HeatmapItem heatmapData;

        /// <summary>
        /// Родительская карта инструментов.
        /// </summary>
        private readonly IndustryMap _ParentMap;

        /// <summary>
        /// UID карты.
        /// </summary>
        private string mapGuid;

        /// <summary>
        /// Зона инструмента на карте.
        /// </summary>
        private RectangleF rectangle;

        /// <summary>
        /// Тепловая карта данные.
        /// </summary>
        [JsonProperty("heatmapdata")]
        public HeatmapItem HeatmapData => heatmapData;

        /// <summary>
        /// Видимость инструмента
        /// </summary>
        [JsonProperty("visible")]
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Сущность производной суб карты 
        /// </summary>
        public StockTile(IndustryMap parentIndustryMap, HeatmapItem data)
        {
            _ParentMap = parentIndustryMap;
            heatmapData = data;
        }

        /// <summary>
        /// Цвет
        /// </summary>
        public Color GetColor()
        {
            // The rounded change percent picks the colour, so tiles whose values round the same
            // way get the same colour.
            return _ParentMap.ColorForDot(heatmapData.RoundedChangePercent);
        }

		[JsonProperty("capitalization")]
		public decimal Scale => HeatmapData.Capitalization;

		[JsonProperty("rectangle")]
		public RectangleF Area { get => rectangle; set => rectangle = value; }
	}
}
