using System.Collections.Generic;

namespace __nb55de7d91e5a9861e34f6897
{
    /// <summary>
    /// A sector of the heatmap (named by its hashed name, as the area control calls it): its name, the filter of its
    /// stocks (a click on it narrows the map to the sector) and its industries (__n9fa38136a7a5e1a5795909be).
    /// </summary>
    internal class __ne3bd1f3aae50c271ec092a03 : __nbd344a21d3dfc49231e159de.MapHitResult
    {
        private readonly List<__n356b793c37cd75b8ae88cbe0> industries = new List<__n356b793c37cd75b8ae88cbe0>();

        internal __ne3bd1f3aae50c271ec092a03(string name, GradationScale.FilterContainer filter)
        {
            Name = name;
            Filter = filter;
        }

        internal string Name { get; private set; }

        internal GradationScale.FilterContainer Filter { get; private set; }

        internal double Weight { get; set; }

        public List<__n356b793c37cd75b8ae88cbe0> __n9fa38136a7a5e1a5795909be()
        {
            return industries;
        }
    }
}
