using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GradationScale;

namespace __nb55de7d91e5a9861e34f6897
{
    using SectorMap = __ne3bd1f3aae50c271ec092a03;
    using IndustryMap = __n356b793c37cd75b8ae88cbe0;

    /// <summary>
    /// The heatmap's map: the stocks of the current filter grouped into sectors and their industries, laid out as a
    /// treemap (each area sized by its stocks' market capitalization, sectors and industries keeping a title band), the
    /// tiles coloured by their change on the colour scale. The hashed names are the ones the area control calls:
    /// __n97a6b1d9c2544dfdc41aedcc = the sectors, __n94eb6d196da4ecda5a677e24 = lay out in a rectangle,
    /// __nb87ced2a7b8b97363fd38530 = apply a filter, __nec87966df5c4f81020105f9b = the figures changed,
    /// __n18969925962584527886ccc3 = rebuild, __n6872e2bfff7b4d4ab526fc71 = the laid-out size,
    /// __n1528cc166cfe8e9054b9eab1 = empty the map.
    /// </summary>
    internal class MapRenderer : IDisposable
    {
        private const int TitleHeight = 16;

        private readonly ColorScale colorScale;
        private readonly Heatmap2.HeatmapSettings viewSettings;
        private readonly List<SectorMap> sectors = new List<SectorMap>();
        private FilterContainer filter;
        private Rectangle bounds;

        public MapRenderer(ColorScale colorScale, Heatmap2.HeatmapSettings viewSettings)
        {
            this.colorScale = colorScale;
            this.viewSettings = viewSettings;
            if (colorScale != null)
                colorScale.IntervalsChanged += Recolor;
        }

        /// <summary>The sectors of the map.</summary>
        public List<SectorMap> __n97a6b1d9c2544dfdc41aedcc()
        {
            return sectors;
        }

        /// <summary>Lays the map out in the rectangle.</summary>
        public void __n94eb6d196da4ecda5a677e24(Rectangle area)
        {
            bounds = area;
            Layout();
        }

        /// <summary>Shows the filter's stocks.</summary>
        public void __nb87ced2a7b8b97363fd38530(FilterContainer filterContainer)
        {
            filter = filterContainer;
            Build();
            Layout();
        }

        /// <summary>Refreshes the shown stocks' figures; true when any of them changed (the map is then rebuilt).</summary>
        public bool __nec87966df5c4f81020105f9b()
        {
            bool changed = false;
            if (filter != null)
                foreach (HeatmapData data in filter.Items)
                    changed |= data.Item.Refresh();
            return changed;
        }

        /// <summary>Builds the map anew from the filter's stocks and their current figures.</summary>
        public void __n18969925962584527886ccc3()
        {
            Build();
            Layout();
        }

        /// <summary>The size the map is laid out in (width, height).</summary>
        public (int, int) __n6872e2bfff7b4d4ab526fc71()
        {
            return (bounds.Width, bounds.Height);
        }

        /// <summary>Empties the map (no stocks shown until the next filter).</summary>
        public void __n1528cc166cfe8e9054b9eab1()
        {
            filter = null;
            sectors.Clear();
        }

        /// <summary>The filters of the sector and of the industry at the point (the industry's null outside one; both null off the map).</summary>
        public (FilterContainer, FilterContainer) GetAreasAt(Point location)
        {
            SectorMap sector = sectors.FirstOrDefault(s => s.Visible && s.Bounds.Contains(location));
            if (sector == null)
                return (null, null);
            IndustryMap industry = sector.__n9fa38136a7a5e1a5795909be().FirstOrDefault(i => i.Visible && i.Bounds.Contains(location));
            return (sector.Filter, industry != null ? industry.Filter : null);
        }

        public void Dispose()
        {
            if (colorScale != null)
                colorScale.IntervalsChanged -= Recolor;
        }

        private void Build()
        {
            sectors.Clear();
            if (filter == null)
                return;
            foreach (var bySector in filter.Items.GroupBy(d => d.Item.Sector ?? string.Empty))
            {
                var sectorFilter = new FilterContainer(FilterKind.Sector, bySector.ToList());
                sectorFilter.SetName(bySector.Key);
                var sector = new SectorMap(bySector.Key, sectorFilter);
                foreach (var byIndustry in bySector.GroupBy(d => d.Item.Industry ?? string.Empty))
                {
                    var industryFilter = new FilterContainer(FilterKind.Industry, byIndustry.ToList());
                    industryFilter.SetName(byIndustry.Key);
                    var industry = new IndustryMap(byIndustry.Key, industryFilter);
                    foreach (HeatmapData data in byIndustry)
                        industry.__n9fa38136a7a5e1a5795909be().Add(new SymbolMapItem(data) { Weight = (double)data.Item.Capitalization });
                    industry.Weight = industry.__n9fa38136a7a5e1a5795909be().Sum(t => t.Weight);
                    sector.__n9fa38136a7a5e1a5795909be().Add(industry);
                }
                sector.Weight = sector.__n9fa38136a7a5e1a5795909be().Sum(i => i.Weight);
                sectors.Add(sector);
            }
            Recolor();
        }

        private void Layout()
        {
            List<Rectangle> sectorRects = Squarify(sectors.Select(s => s.Weight).ToList(), bounds);
            for (int i = 0; i < sectors.Count; i++)
            {
                SectorMap sector = sectors[i];
                sector.Bounds = sectorRects[i];
                List<IndustryMap> industries = sector.__n9fa38136a7a5e1a5795909be();
                List<Rectangle> industryRects = Squarify(industries.Select(x => x.Weight).ToList(), BelowTitle(sector.Bounds));
                for (int j = 0; j < industries.Count; j++)
                {
                    IndustryMap industry = industries[j];
                    industry.Bounds = industryRects[j];
                    List<SymbolMapItem> tiles = industry.__n9fa38136a7a5e1a5795909be();
                    List<Rectangle> tileRects = Squarify(tiles.Select(t => t.Weight).ToList(), BelowTitle(industry.Bounds));
                    for (int k = 0; k < tiles.Count; k++)
                        tiles[k].Bounds = tileRects[k];
                }
            }
            // Laid out again after the settings changed too (the scale's colours among them).
            Recolor();
        }

        /// <summary>The tiles take the colour of their change's cell; a tile whose cell is switched off is greyed.</summary>
        private void Recolor()
        {
            foreach (SectorMap sector in sectors)
                foreach (IndustryMap industry in sector.__n9fa38136a7a5e1a5795909be())
                    foreach (SymbolMapItem tile in industry.__n9fa38136a7a5e1a5795909be())
                    {
                        double change = tile.GetHeatmapData().Item.ChangePercentValue;
                        ColorScaleInterval cell = colorScale != null && !double.IsNaN(change) ? colorScale.Find(change) : null;
                        tile.Color = cell != null ? cell.Color : (viewSettings != null ? viewSettings.MidColor : Color.Gray);
                        tile.Dimmed = cell != null && !cell.IsOn();
                    }
        }

        /// <summary>An area without its title band (the whole area when it is too low to keep one).</summary>
        private static Rectangle BelowTitle(Rectangle area)
        {
            if (area.Height <= TitleHeight * 2)
                return area;
            return new Rectangle(area.X, area.Y + TitleHeight, area.Width, area.Height - TitleHeight);
        }

        /// <summary>
        /// Squarified treemap: the rectangle split into one rectangle per weight, each with an area in proportion to its
        /// weight and sides as near to a square as the row allows (largest weights first; a non-positive weight gets an
        /// empty rectangle).
        /// </summary>
        private static List<Rectangle> Squarify(List<double> weights, Rectangle area)
        {
            var result = Enumerable.Repeat(Rectangle.Empty, weights.Count).ToList();
            double total = weights.Where(w => w > 0).Sum();
            if (total <= 0 || area.Width <= 0 || area.Height <= 0)
                return result;
            double scale = (double)area.Width * area.Height / total;
            List<int> order = Enumerable.Range(0, weights.Count).Where(i => weights[i] > 0).OrderByDescending(i => weights[i]).ToList();
            double x = area.X, y = area.Y, width = area.Width, height = area.Height;
            int start = 0;
            while (start < order.Count)
            {
                double side = Math.Min(width, height);
                double rowSum = 0, worst = double.MaxValue;
                int end = start;
                while (end < order.Count)
                {
                    double sum = rowSum + weights[order[end]] * scale;
                    double newWorst = Worst(weights, order, start, end, sum, side, scale);
                    if (end > start && newWorst > worst)
                        break;
                    rowSum = sum;
                    worst = newWorst;
                    end++;
                }
                if (width >= height)
                {
                    double rowWidth = height > 0 ? rowSum / height : 0;
                    double top = y;
                    for (int k = start; k < end; k++)
                    {
                        double h = rowWidth > 0 ? weights[order[k]] * scale / rowWidth : 0;
                        result[order[k]] = Rectangle.Round(new RectangleF((float)x, (float)top, (float)rowWidth, (float)h));
                        top += h;
                    }
                    x += rowWidth;
                    width -= rowWidth;
                }
                else
                {
                    double rowHeight = width > 0 ? rowSum / width : 0;
                    double left = x;
                    for (int k = start; k < end; k++)
                    {
                        double w = rowHeight > 0 ? weights[order[k]] * scale / rowHeight : 0;
                        result[order[k]] = Rectangle.Round(new RectangleF((float)left, (float)y, (float)w, (float)rowHeight));
                        left += w;
                    }
                    y += rowHeight;
                    height -= rowHeight;
                }
                start = end;
            }
            return result;
        }

        /// <summary>The worst aspect ratio of a row of areas laid along a side.</summary>
        private static double Worst(List<double> weights, List<int> order, int start, int end, double sum, double side, double scale)
        {
            double worst = 0;
            double side2 = side * side, sum2 = sum * sum;
            for (int k = start; k <= end; k++)
            {
                double a = weights[order[k]] * scale;
                if (a <= 0 || sum2 <= 0)
                    continue;
                worst = Math.Max(worst, Math.Max(side2 * a / sum2, sum2 / (side2 * a)));
            }
            return worst;
        }
    }
}
