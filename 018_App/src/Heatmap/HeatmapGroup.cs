/*
 * Holds a list of heatmap items under one title, together with a layout mode fixed at
 * construction; the item list and title can be replaced later.
 */
using System.Collections.Generic;

namespace Heatmap
{
    internal class HeatmapGroup
    {
        private readonly Layout2.LayoutModeC kind;
        private List<HeatmapItem> items;
        private string title;
        public Layout2.LayoutModeC Kind
        {
            get
            {
                return kind;
            }
        }
        public List<HeatmapItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        public HeatmapGroup(Layout2.LayoutModeC type, List<HeatmapItem> data)
        {
            kind = type;
            Items = data;
        }
        /// <summary>
        /// Returns null until Title is assigned, since the constructor leaves it unset.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
