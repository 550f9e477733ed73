/*
 * Keeps a window's full x range (cMinFloatX..cMaxFloatX) and the visible part of it
 * (gcMinFloatX..gcMaxFloatX), and zooms and pans inside those bounds. X changes move the visible
 * range, pull it back into the full range with CorrectBounds, then refresh the pixel scale with
 * CalcXScale. Y changes go through SetMinMaxScale, which refuses unforced ranges far narrower than
 * the total Y range. updatingOnlyY decides whether X zooms also change Y.
 */
using System;
using System.Drawing;
using System.Linq;

namespace Charting
{
    /// <summary>
    /// Scaler for general charts
    /// </summary>
    public class ZoomableChartWindow : ChartWindow
    {
        public ZoomableChartWindow(PriceScaleRenderer2 PriceScaleRenderer, ChartToolManager ToolsRenderer)
            : base(PriceScaleRenderer, ToolsRenderer, null)
        {
        }

        public override void CalcScales()
        {
            CalcXScale();
            base.CalcScales();
        }

        /// <summary>
        /// Shows the full x range, switches to X-only zooming, and, when a scaler is given, takes
        /// the Y range from it as both the current and the total range before autoscaling.
        /// </summary>
        public override void ResetScales(Scaler scaler)
        {
            SetXRange(cMinFloatX, cMaxFloatX, false);
            updatingOnlyY = true;
            if (scaler != null)
            {
                scaler.FindMinMax(out cMinFloatY, out cMaxFloatY, this);
                totalMinFloatY = cMinFloatY;
                totalMaxFloatY = cMaxFloatY;
            }
            Autoscale();
            CalcScales();
        }

        /// <summary>
        /// Stores the client width divided by the visible x range; for a width of 600 and a range
        /// of 100..400, this gives 2. Equal bounds store 1 instead of dividing by zero.
        /// </summary>
        protected virtual void CalcXScale()
        {
            if (gcMaxFloatX == gcMinFloatX)
            {
                cUnitPerPixelX = 1;
                return;
            }
            cUnitPerPixelX = (double)ClientRectangle.Width / (gcMaxFloatX - gcMinFloatX);
        }

        private void GetXToZoom(out double newMinFloatX, out double newMaxFloatX)
        {
            // Removes a quarter from each side, halving the range: 100..500 becomes 200..400. Y is
            // halved the same way unless only X is being zoomed.
            double len = (gcMaxFloatX - gcMinFloatX) / 4;
            newMinFloatX = gcMinFloatX + len;
            newMaxFloatX = gcMaxFloatX - len;

            if (!updatingOnlyY)
            {
                double len2 = (cMaxFloatY - cMinFloatY) / 4;
                SetMinMaxScale(cMaxFloatY - len2, cMinFloatY + len2);
            }
        }

        private void GetXToZoomOut(out double newMinFloatX, out double newMaxFloatX)
        {
            // Adds half the width on each side, doubling the range: 200..400 becomes 100..500,
            // before it is clamped to the full range.
            double len = (gcMaxFloatX - gcMinFloatX) / 2;
            newMinFloatX = gcMinFloatX - len;
            newMaxFloatX = gcMaxFloatX + len;

            CorrectBounds(ref newMinFloatX, ref newMaxFloatX);

            if (!updatingOnlyY)
            {
                double len2 = (cMaxFloatY - cMinFloatY) / 2;
                SetMinMaxScale(cMaxFloatY + len2, cMinFloatY - len2);
            }
        }

        public override void ZoomIn()
        {
            if (!CanZoomIn) return;
            GetXToZoom(out gcMinFloatX, out gcMaxFloatX);
            CalcXScale();

        }

        public override void ZoomOut()
        {
            if (!CanZoomOut) return;

            GetXToZoomOut(out gcMinFloatX, out gcMaxFloatX);
            CalcXScale();
        }

        public override void ZoomX(double delta)
        {
            if (delta < 0 && !CanZoomIn || delta > 0 && !CanZoomOut)
                return;

            // zoom
            double correct = delta * (gcMaxFloatX - gcMinFloatX) / 2;
            gcMaxFloatX = gcMaxFloatX + correct;
            gcMinFloatX = gcMinFloatX - correct;

            CorrectBounds(ref gcMinFloatX, ref gcMaxFloatX);

            CalcXScale();
        }

        public override void ZoomY(double delta)
        {
            updatingOnlyY = false;

            // zoom            
            double correct = delta * (cMaxFloatY - cMinFloatY) / 2;
            SetMinMaxScale(cMaxFloatY + correct, cMinFloatY - correct);
        }

        public override void ZoomToCursor(double delta, Point cursor)
        {
            if (delta < 0 && !CanZoomIn || delta > 0 && !CanZoomOut)
                return;

            updatingOnlyY = false;

            // The point under the cursor is kept at the same fraction of the range. With visible x
            // 0..100 and the cursor at 25, pcX is 0.25; ZoomX(-0.5) gives 25..75, where that
            // fraction falls at 37.5; shifting by -12.5 gives 12.5..62.5, with 25 again a quarter
            // of the way in.
            double xc = ScaleConverter.RelationshipPixelsUnitsX(cursor.X);
            double yc = ScaleConverter.RelationshipPixelsUnitsY(cursor.Y);

            double pcX = (xc - gcMinFloatX) / (gcMaxFloatX - gcMinFloatX);
            double pcY = (yc - cMinFloatY) / (cMaxFloatY - cMinFloatY);

            ZoomX(delta);
            ZoomY(delta);

            double xcNew = gcMinFloatX + (gcMaxFloatX - gcMinFloatX) * pcX;
            double ycNew = cMinFloatY + (cMaxFloatY - cMinFloatY) * pcY;

            double difX = xc - xcNew;
            double difY = yc - ycNew;

            gcMaxFloatX += difX;
            gcMinFloatX += difX;

            // The Y shift writes the fields directly, without going through SetMinMaxScale.
            cMaxFloatY += difY;
            cMinFloatY += difY;

            CorrectBounds(ref gcMinFloatX, ref gcMaxFloatX);
        }

        public override void ZoomToRectangle(Rectangle rect)
        {
            double minX = ScaleConverter.RelationshipPixelsUnitsX(rect.X);
            double maxX = ScaleConverter.RelationshipPixelsUnitsX(rect.Right);

            // Nothing changes when the rectangle is too narrow for SetXRange.
            if (!SetXRange(minX, maxX, false))
                return;

            updatingOnlyY = false;
            // The value at the rectangle's top edge (rect.Y) becomes the new Y maximum and the
            // value at rect.Bottom the minimum.
            double top = ScaleConverter.RelationshipPixelsUnitsY(rect.Bottom);
            double bottom = ScaleConverter.RelationshipPixelsUnitsY(rect.Y);

            SetMinMaxScale(bottom, top);
        }


        /// <summary>
        /// Shifts the range back inside the full range, keeping its width when it fits. With a full
        /// range of 0..1000, -50..150 becomes 0..200 and 900..1100 becomes 800..1000; a range wider
        /// than the full one is clamped at both ends.
        /// </summary>
        private void CorrectBounds(ref double minX, ref double maxX)
        {
            double delta = 0;
            if (minX < cMinFloatX)
            {
                delta = cMinFloatX - minX;
                minX = minX + delta;
                maxX = Math.Min(maxX + delta, cMaxFloatX);
            }

            if (maxX > cMaxFloatX)
            {
                delta = maxX - cMaxFloatX;
                maxX = maxX - delta;
                minX = Math.Max(minX - delta, cMinFloatX);
            }
        }


        public override bool CanZoomIn
        {
            get
            {
                double len = (gcMaxFloatX - gcMinFloatX) / 4;
                return CanZoomToXRange(gcMinFloatX + len, gcMaxFloatX - len);
            }
        }

        public bool CanZoomToXRange(double newMinX, double newMaxX)
        {
            if (newMinX == newMaxX) return false;

            // The number of such ranges needed to cover the full range must stay below 64. For a
            // full range of 0..6400, a width of 101 gives ceil(63.4) = 64 and is refused, while a
            // width of 102 gives 63 and is allowed. A zero width is refused before this division.
            int count = (int)Math.Ceiling((cMaxFloatX - cMinFloatX) / (newMaxX - newMinX));
            return count < 64;
        }

        public override bool CanZoomOut
        {
            // Zooming out is possible only while the visible range is narrower than the full
            // range.
            get { return (gcMaxFloatX - gcMinFloatX) < (cMaxFloatX - cMinFloatX); }
        }

        /// <summary>
        /// Sets the specified minimum and maximum value
        /// </summary>
        /// <param name="newFmaxFloatY">New Y maximum value</param>
        /// <param name="newFminFloatY">New Y minimum value</param>
        /// <param name="converter">Value converter</param>
        /// <param name="forceSet">If true, forces setting the specified values
        /// Если false, то выполняются проверки</param>
        public override void SetMinMaxScale(double newFmaxFloatY, double newFminFloatY, ValueConverter converter = null, bool forceSet = false)
        {

            // check
            if (!forceSet && (int)Math.Ceiling((totalMaxFloatY - totalMinFloatY) / (newFmaxFloatY - newFminFloatY)) > 70)
                return;

            // Reached only when forced, or when the total Y range divided by the new range,
            // rounded up, is at most 70; a total of 0..700 with a new range of 5 gives 140 and is
            // refused.
            base.SetMinMaxScale(newFmaxFloatY, newFminFloatY, converter, forceSet);
        }

        /// <summary>
        /// Sets the specified minimum and maximum value
        /// </summary>
        /// <param name="newFminFloatX">New X minimum value</param>
        /// <param name="newFmaxFloatX">New X maximum value</param>
        /// <param name="forceSet">If true, forces setting the specified values
        /// Если false, то выполняются проверки</param>
        public bool SetXRange(double newFminFloatX, double newFmaxFloatX, bool forceSet = false)
        {
            if (!forceSet && !CanZoomToXRange(newFminFloatX, newFmaxFloatX))
                return false;

            // Even a forced range is clamped to the full x range.
            gcMinFloatX = Math.Max(newFminFloatX, cMinFloatX);
            gcMaxFloatX = Math.Min(newFmaxFloatX, cMaxFloatX);

            return true;
        }
        public override bool MoveX(double delta)
        {
            // The delta arrives in pixels and is turned into x units: at 2 pixels per unit, 30 px
            // becomes 15 units. A move that would leave the full range is refused as a whole.
            delta /= cUnitPerPixelX; // back to scale position

            // check
            if (gcMinFloatX + delta < cMinFloatX || gcMaxFloatX + delta > cMaxFloatX)
                return false;

            SetXRange(gcMinFloatX + delta, gcMaxFloatX + delta, true);

            return true;
        }

        public override bool MoveY(double delta)
        {
            // Y moves are forced, so they skip the zoom limit in SetMinMaxScale, and they switch X
            // zooms back to also changing Y.
            delta /= cUnitPerPixelY; // back to scale position
            updatingOnlyY = false;

            SetMinMaxScale(cMaxFloatY + delta, cMinFloatY + delta, null, true);

            return true;
        }

        #region === IObject ===

        public override bool IsContainX(ChartSeries serie, int i)
        {
            // Column 0 of the series is taken as the x value and compared against the visible
            // range, both ends included.
            double doubleV = serie.GetValue(i, 0);
            return gcMinFloatX <= doubleV && doubleV <= gcMaxFloatX;
        }
        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Full x range of the data; the visible range is kept inside it.
        /// </summary>
        protected internal double cMaxFloatX;
        protected internal double cMinFloatX;
        protected internal double cUnitPerPixelX;
        protected internal double cUnitPerPixelY;
        /// <summary>
        /// Visible x range currently shown.
        /// </summary>
        protected internal double gcMaxFloatX;
        protected internal double gcMinFloatX;
        /// <summary>The visible part of the x range (what SetXRange sets), as the sub charts read it to follow this window.</summary>
        public double minX => gcMinFloatX;
        public double maxX => gcMaxFloatX;
        /// <summary>
        /// True after ResetScales; while set, ZoomIn and ZoomOut leave Y alone. Y zooms, Y moves,
        /// cursor zooms and rectangle zooms clear it.
        /// </summary>
        protected internal bool updatingOnlyY;
        /// <summary>The Y range of all the data (ResetScales), which bounds how far Y can be zoomed in.</summary>
        protected internal double totalMaxFloatY;
        protected internal double totalMinFloatY;

        #endregion
    }

}
