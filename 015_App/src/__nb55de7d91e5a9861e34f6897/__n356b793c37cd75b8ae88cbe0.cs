using System.Collections.Generic;

namespace __nb55de7d91e5a9861e34f6897
{
    /// <summary>
    /// An industry of a heatmap sector (named by its hashed name, as the area control calls it): its name, the filter of
    /// its stocks and the stocks' tiles (__n9fa38136a7a5e1a5795909be).
    /// </summary>
    internal class __n356b793c37cd75b8ae88cbe0 : __nbd344a21d3dfc49231e159de.MapHitResult
    {
        private readonly List<GradationScale.SymbolMapItem> tiles = new List<GradationScale.SymbolMapItem>();

        internal __n356b793c37cd75b8ae88cbe0(string name, GradationScale.FilterContainer filter)
        {
            Name = name;
            Filter = filter;
        }

        internal string Name { get; private set; }

        internal GradationScale.FilterContainer Filter { get; private set; }

        internal double Weight { get; set; }

        public List<GradationScale.SymbolMapItem> __n9fa38136a7a5e1a5795909be()
        {
            return tiles;
        }
    }
}
