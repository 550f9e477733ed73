using System.Collections.Generic;

namespace GradationScale
{
    /// <summary>
    /// A filter of the heatmap: a named set of its stocks (the whole list, a sector, an industry), which the navigation
    /// bar shows by name and the map shows the stocks of.
    /// </summary>
    internal class FilterContainer
    {
        private string name;

        internal FilterContainer(FilterKind kind, List<HeatmapData> items)
        {
            Kind = kind;
            Items = items ?? new List<HeatmapData>();
        }

        public FilterKind Kind { get; private set; }

        /// <summary>The stocks the filter holds.</summary>
        public List<HeatmapData> Items { get; private set; }

        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Which level of areas the map shows under the filter (the area control's FilterMode, by its hashed name): the
        /// whole list shows its sectors, a sector its industries, an industry only its stocks.
        /// </summary>
        public AreaFilterMode __n26e91b97e71700f55ce47aee()
        {
            switch (Kind)
            {
                case FilterKind.Sector:
                    return AreaFilterMode.Industries;
                case FilterKind.Industry:
                    return AreaFilterMode.SubAreasOnly;
                default:
                    return AreaFilterMode.Sectors;
            }
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }
    }
}
