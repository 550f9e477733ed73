using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Heatmap2
{
    /// <summary>
    /// Groups items that each carry bounds and a scale, and exposes them as one bounded,
    /// serializable unit whose scale is the sum of its items.
    /// </summary>
    internal abstract class HeatmapGroup<T> : Geometry.IBounds, IMarketState where T : Geometry.IBounds, IMarketState
    {
        private string uniqueId;

        [JsonProperty("visible")]
        public abstract bool IsVisible { get; }

        [JsonIgnore]
        public abstract int ItemCount { get; }

        public abstract void ApplyHeatmapFilter(Layout2.LayoutModeC _heatmapFilterType);

        [JsonProperty("guid")]
        public string UniqueId { get {
                // The id is created on first read and then kept, so repeated serialization of the
                // same group yields the same guid.
                if (string.IsNullOrEmpty(uniqueId))
                {
                    uniqueId = System.Guid.NewGuid().ToString();
                }
                return uniqueId;
            } }

        [JsonProperty("items")]
        public List<T> Items { get {

                // Returns a fresh copy, so adding to or removing from the returned list leaves the
                // group's items unchanged; only AddItem changes membership.
                return new List<T>(items);
            } }

        [JsonProperty("capitalization")]
        public decimal Scale { get {

                // An empty group has scale zero; for items with scales 2.5 and 4, this returns
                // 6.5.
                return items.Sum(x => x.Scale);
            } }

        private RectangleF bounds;
        [JsonProperty("rectangle")]
        public RectangleF Area {
            get {
                return this.bounds;
            }
            set {
                this.bounds = value;
            }
        }

        protected readonly List<T> items = new List<T>();

        protected void AddItem(T item)
        {
            items.Add(item);
        }

        protected void ArrangeItems(RectangleF rect)
        {
            var layout = new Geometry.TreeMapLayout();
            // Only visible items are passed to the layout.
            var draw = items.Where(x => x.IsVisible).ToList();
            layout.Layout(draw, rect);
        }

        protected bool AnyVisible()
        {
            int count = 0;
            // Counts hidden items; the group has a visible item exactly when that count falls
            // short of the total.
            foreach (var item in this.Items)
            {
                if (!item.IsVisible)
                {
                    count++;
                }
            }
            // True when at least one item is visible; an empty group gives false, since both counts
            // are zero.
            return count != Items.Count;
        }

        protected int CountVisible()
        {
            return this.Items.Count(x => x.IsVisible);
        }
    }
}
