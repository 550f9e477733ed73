/*
 * Places items in a rectangle as a squarified treemap, giving each item whose Scale rounds to a
 * nonzero value an Area proportional to its share of the total scale. Layout sorts items by
 * descending scale and stores the total area and scale, then Squarify greedily grows a row while
 * its worst aspect ratio improves, and LayoutRow cuts that row off the remaining area as a strip.
 * remainingArea, totalArea and totalScale are shared by all these steps, so Layout must run first,
 * and layouts of two lists on one instance must not interleave.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Geometry
{
    internal class TreeMapLayout
    {
        private RectangleF remainingArea;
        private decimal totalArea;
        private decimal totalScale;
        public void Layout<T>(List<T> list, RectangleF areaRect) where T : IBounds
        {
            // Null items and items whose Scale rounds to zero, such as 0.4, are dropped and their
            // Area is left untouched.
            var filtered = list.Where(x => this.IsLayoutItem(x)).Cast<IBounds>().ToList();
            remainingArea = areaRect;
            // The greedy row building expects the largest items first.
            filtered.Sort((x, y) => y.Scale.CompareTo(x.Scale));
            totalArea = (decimal)remainingArea.Width * (decimal)remainingArea.Height;
            // If every item was dropped, totalScale is zero, but Squarify returns at once on the
            // empty list, so GetItemArea never divides by it.
            totalScale = filtered.Sum(x => x.Scale);
            Squarify(filtered, new List<IBounds>(), GetShortestSide());
        }
        private bool HasScale(IBounds item)
        {
            return item != null && Math.Round(item.Scale, 0) != decimal.Zero;
        }
        /// <summary>
        /// Recursive step, one level per item or row, so depth grows with the item count. The next
        /// item joins the row when the row is empty or the worst ratio strictly improves; otherwise
        /// the row is laid out and the same item starts a new row against the new shorter side.
        /// When items run out, the final row takes all of the remaining area.
        /// </summary>
        private void Squarify(List<IBounds> items, List<IBounds> row, decimal sideLength)
        {
            if (items.Count == 0)
            {
                if (row.Count == 0)
                {
                    return;
                }
                // A single leftover item gets remainingArea whole, absorbing rounding from earlier
                // rows.
                if (row.Count == 1)
                {
                    row[0].Area = remainingArea;
                    return;
                }
                LayoutRow(row, true);
                return;
            }
            IBounds next = items[0];
            List<IBounds> extendedRow = new List<IBounds>(row);
            extendedRow.Add(next);
            List<IBounds> rest = new List<IBounds>(items);
            rest.RemoveAt(0);
            // GetWorstRatio gives 0 for an empty row, so the empty-row case is tested on its own
            // rather than through the comparison.
            decimal currentRatio = GetWorstRatio(row, sideLength);
            decimal extendedRatio = GetWorstRatio(extendedRow, sideLength);
            if (row.Count == 0 || currentRatio > extendedRatio)
            {
                Squarify(rest, extendedRow, sideLength);
                return;
            }
            LayoutRow(row, false);
            Squarify(items, new List<IBounds>(), GetShortestSide());
        }
        /// <summary>
        /// When the remaining area is wider than tall, the strip spans its full height with width
        /// rowArea / height; otherwise it spans the full width with height rowArea / width.
        /// Example: remaining 100x50 and row area 1000 give a 20x50 strip at the left and leave
        /// 80x50 starting 20 further right. A last row simply takes the whole remaining area and
        /// leaves it empty.
        /// </summary>
        protected void LayoutRow(List<IBounds> items, bool isLastRow)
        {
            Orientation orientation = GetOrientation();
            decimal rowArea = default(decimal);
            foreach (IBounds item in items)
            {
                rowArea += GetItemArea(item);
            }
            RectangleF rowRect;
            if (isLastRow)
            {
                rowRect = new RectangleF(remainingArea.X, remainingArea.Y, remainingArea.Width, remainingArea.Height);
                remainingArea = RectangleF.Empty;
            }
            else if (orientation == Orientation.Vertical)
            {
                // A zero height gives a zero-width strip instead of a division by zero, and the
                // remaining width is clamped at zero.
                decimal rowWidth = ((remainingArea.Height != 0f) ? (rowArea / (decimal)remainingArea.Height) : 0m);
                rowRect = new RectangleF(remainingArea.X, remainingArea.Y, (float)rowWidth, remainingArea.Height);
                decimal newX = (decimal)remainingArea.X + (decimal)rowRect.Width;
                decimal newWidth = (decimal)remainingArea.Width - (decimal)rowRect.Width;
                remainingArea = new RectangleF((float)newX, remainingArea.Y, (float)Math.Max(0m, newWidth), remainingArea.Height);
            }
            else
            {
                decimal rowHeight = ((remainingArea.Width != 0f) ? (rowArea / (decimal)remainingArea.Width) : 0m);
                rowRect = new RectangleF(remainingArea.X, remainingArea.Y, remainingArea.Width, (float)rowHeight);
                decimal newY = (decimal)remainingArea.Y + (decimal)rowRect.Height;
                decimal newHeight = (decimal)remainingArea.Height - (decimal)rowRect.Height;
                remainingArea = new RectangleF(remainingArea.X, (float)newY, remainingArea.Width, (float)Math.Max(0m, newHeight));
            }
            decimal x = (decimal)rowRect.X;
            decimal y = (decimal)rowRect.Y;
            int count = items.Count;
            // Items are stacked top to bottom in a vertical strip and left to right in a
            // horizontal one, each sized by its area against the strip's fixed side.
            for (int i = 0; i < count; i++)
            {
                IBounds current = items[i];
                current.Area = GetItemRect(orientation, current, x, y, (decimal)rowRect.Width, (decimal)rowRect.Height);
                if (orientation == Orientation.Vertical)
                {
                    y += (decimal)current.Area.Height;
                }
                else
                {
                    x += (decimal)current.Area.Width;
                }
                // The last item is stretched so its right and bottom edges meet the strip exactly,
                // absorbing float rounding left by the items before it.
                if (i == count - 1)
                {
                    RectangleF area = current.Area;
                    decimal rowRight = (decimal)rowRect.X + (decimal)rowRect.Width;
                    decimal rowBottom = (decimal)rowRect.Y + (decimal)rowRect.Height;
                    decimal itemRight = (decimal)area.X + (decimal)area.Width;
                    decimal itemBottom = (decimal)area.Y + (decimal)area.Height;
                    if (rowRight != itemRight)
                    {
                        decimal width = rowRight - itemRight;
                        current.Area = new RectangleF(area.X, area.Y, (float)((decimal)area.Width + width), area.Height);
                    }
                    if (rowBottom != itemBottom)
                    {
                        decimal height = rowBottom - itemBottom;
                        // This keeps the width set above, so if both edges were adjusted,
                        // both corrections survive.
                        current.Area = new RectangleF(area.X, area.Y, current.Area.Width, (float)((decimal)area.Height + height));
                    }
                }
            }
        }
        private decimal GetShortestSide()
        {
            return Math.Min((decimal)remainingArea.Width, (decimal)remainingArea.Height);
        }
        /// <summary>
        /// A tie, including a square, counts as Horizontal, so a square area is cut by a full-width
        /// strip across the top.
        /// </summary>
        protected Orientation GetOrientation()
        {
            if (!(remainingArea.Width > remainingArea.Height))
            {
                return Orientation.Horizontal;
            }
            return Orientation.Vertical;
        }
        /// <summary>
        /// Worst aspect ratio of a row laid along sideLength: the larger of side²·maxArea/rowArea²
        /// and rowArea²/(side²·minArea). Example: side 10 and areas 40 and 10 give rowArea 50,
        /// 100·40/2500 = 1.6 and 2500/1000 = 2.5, so 2.5. Returns 0 when the row, its total area,
        /// the side or the smallest area is zero.
        /// </summary>
        private decimal GetWorstRatio(List<IBounds> row, decimal sideLength)
        {
            if (row.Count == 0)
            {
                return 0m;
            }
            decimal maxArea = default(decimal);
            // Starts at the largest decimal value so the first item's area replaces it.
            decimal minArea = new decimal(-1, -1, -1, isNegative: false, 0);
            decimal rowArea = default(decimal);
            foreach (IBounds item in row)
            {
                maxArea = Math.Max(maxArea, GetItemArea(item));
                minArea = Math.Min(minArea, GetItemArea(item));
                rowArea += GetItemArea(item);
            }
            if (minArea == new decimal(-1, -1, -1, isNegative: false, 0))
            {
                minArea = default(decimal);
            }
            if (rowArea == 0m)
            {
                return 0m;
            }
            if (sideLength == 0m || minArea == 0m)
            {
                return 0m;
            }
            decimal maxRatio = sideLength * sideLength * maxArea / (rowArea * rowArea);
            decimal minRatio = rowArea * rowArea / (sideLength * sideLength * minArea);
            return Math.Max(maxRatio, minRatio);
        }
        /// <summary>
        /// The item's extent along the strip is its area divided by the strip's fixed side; a zero
        /// side gives a zero extent.
        /// </summary>
        protected RectangleF GetItemRect(Orientation orientation, IBounds item, decimal x, decimal y, decimal width, decimal height)
        {
            if (orientation == Orientation.Vertical)
            {
                return new RectangleF((float)x, (float)y, (float)width, (width != 0m) ? ((float)(GetItemArea(item) / width)) : 0f);
            }
            return new RectangleF((float)x, (float)y, (height != 0m) ? ((float)(GetItemArea(item) / height)) : 0f, (float)height);
        }
        /// <summary>
        /// Share of the whole rectangle: a 200x100 area with scale 30 out of a total of 120 gives
        /// 20000·30/120 = 5000.
        /// </summary>
        private decimal GetItemArea(IBounds item)
        {
            return totalArea * item.Scale / totalScale;
        }

        private bool IsLayoutItem<T>(T x) where T : IBounds
        {
            return HasScale(x);
        }
        protected enum Orientation
        {
            Vertical = 0,
            Horizontal = 1
        }
    }
}
