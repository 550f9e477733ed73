/*
 * Wraps one ChartWindow, a price axis and two line series, and passes layout, zoom and pan calls
 * through to that window. The constructor links the axis to the window and adds both series to it.
 * SetSeries then gives the series their data and one scaler that they share with the axis. A
 * line's style comes from the constructor default, from callBack by property name, or from
 * ThemeChanged, and whichever runs last wins.
 */
#region
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.util;
using App.Charting;
using ad;
#endregion

namespace Charting
{
    public partial class ChartZoomHost : Localization.IChartItem, Localization.IThemedComponent
    {
        public ChartZoomHost(AxisBase yScale)
        {
            // The axis is linked to this window before any series exist, so axis calls made later
            // reach this plot.
            priceScale = yScale;
            plot = new ChartWindow(null, null);
            plot.fee = new PointsConverterImpl((ChartWindow) plot);
            priceScale.cll = plot;
            // Both lines start on EmptySeries so the window can draw before SetSeries supplies
            // data. The blue and red styles stay only until ThemeChanged or callBack replaces
            // them.
            timeLineSeries = new LineSeries(new EmptySeries());
			timeLineSeries.ColorStyleWidth = new Localization.LineStyle(Color.Blue, 0, 1);
            intrinsicSeries = new LineSeries(new EmptySeries());
            intrinsicSeries.ColorStyleWidth = new Localization.LineStyle(Color.Red, 0, 2);
            plot.fdv.Add(timeLineSeries);
            plot.fdv.Add(intrinsicSeries);
        }

        /// <summary>
        /// Needs at least three series. The scaler is built from the whole list and shared by the
        /// axis and both lines, but only the second and third entries are drawn. A null or shorter
        /// list returns and keeps the current data.
        /// </summary>
        public void SetSeries(List<PriceSeries> series)
        {
            if(series == null || series.Count < 3)
            {
                return;
            }

            priceScale.gxu = new SeriesScaler(series);
            timeLineSeries.cyh = series[1];
            timeLineSeries.gxu = priceScale.gxu;
            intrinsicSeries.cyh = series[2];
            intrinsicSeries.gxu = priceScale.gxu;
        }

        public void RecalculateLayout()
        {
            plot.UpdateAutoScale();
        }

        public void SetBounds(Rectangle rect)
        {
            // The rectangle is stored before OnLayout runs, so the layout pass uses the new
            // bounds.
            plot.fds = rect;
            plot.OnLayout(null);
        }

        public void ResetScales()
        {
            plot.ResetScales(priceScale != null ? priceScale.gxu : null);
        }

        public void ZoomInChart()
        {
            plot.ZoomIn();
        }

        public void ZoomOutChart()
        {
            plot.ZoomOut();
        }

        public void ZoomAtCursor(double delta, Point cursor)
        {
            plot.ZoomToCursor(delta, cursor);
        }

        public void ZoomToArea(Rectangle rect)
        {
            plot.ZoomToRectangle(rect);
        }

        public void PanBy(double dx, double dy)
        {
            plot.MoveX(dx);
            plot.MoveY(dy);
        }

        /// <summary>
        /// A new empty list is returned on every read, so this host exposes no editable properties.
        /// </summary>
        public ArrayList Properties => new ArrayList();

		public void callBack(ArrayList properties)
        {
            // Each style is applied only when its property exists and holds a LineStyle. A missing
            // or wrong timeline entry returns early, after the intrinsic one has already been
            // handled.
            var propertyByName = DynProperty.FindProperty(properties, "property.Intrinsic");
            if(propertyByName != null && propertyByName.Value is Localization.LineStyle styleWidth)
            {
                intrinsicSeries.ColorStyleWidth = styleWidth;
            }

            propertyByName = DynProperty.FindProperty(properties, "property.TimeLine");
            if(propertyByName == null || !(propertyByName.Value is Localization.LineStyle styleWidth2))
            {
                return;
            }

            timeLineSeries.ColorStyleWidth = styleWidth2;
        }

        /// <summary>
        /// Replaces both styles with theme colours and keeps the widths 1 and 2 set in the
        /// constructor.
        /// </summary>
        public void ThemeChanged()
        {
            if(timeLineSeries != null)
            {
                timeLineSeries.ColorStyleWidth = new Localization.LineStyle(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.OptionMasterAnalyzerPnLColor, 0, 1);
            }

            if(intrinsicSeries != null)
            {
                intrinsicSeries.ColorStyleWidth = new Localization.LineStyle(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.OptionMasterAnalyzerIntrinsicPnLColor, 0, 2);
            }
        }
    }
}
