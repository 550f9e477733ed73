/*
 * Draws a profit-and-loss chart with two line renderers, P&L and intrinsic value, in one zoomable
 * window that shares a vertical scale. SetSeries needs at least three series. It builds a linear
 * scale from the whole list, plots entries 1 and 2, and points both renderers at that scale, so
 * entry 0 only feeds the scale. Zoom, pan, layout and reset calls are forwarded to the window.
 * Line styles come from the theme or from property callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ChartStyles;

namespace Charting
{
    public class OptionPnLChart : ChildTool, IPropertiesOwner
    {
        private readonly ZoomableChartWindow window;
        private readonly VerticalScaleRenderer _yScale;
        private readonly App.CumulativeCharts.LineSeriesRenderer _pnlSerie;
        private readonly App.CumulativeCharts.LineSeriesRenderer _intrinsicSerie;

        public OptionPnLChart(VerticalScaleRenderer yScale)
        {
            _yScale = yScale;
            window = new ZoomableChartWindow(null, null);
            window.dateComparer = new WindowDateComparer(window);
            // The scale is tied to this window so it measures the same area the lines are drawn
            // in.
            _yScale.OwnerWindow = window;

            _pnlSerie = new App.CumulativeCharts.LineSeriesRenderer(new g.HistoryTable());
            _pnlSerie.ColorStyleWidth = new LineStyle(Color.Blue, 0, 1);

            _intrinsicSerie = new App.CumulativeCharts.LineSeriesRenderer(new g.HistoryTable());
            _intrinsicSerie.ColorStyleWidth = new LineStyle(Color.Red, 0, 2);

            window.InnerWindows.Add(_pnlSerie);
            window.InnerWindows.Add(_intrinsicSerie);
        }

        public void SetSeries(List<ChartSeries> series)
        {
            // With fewer than three series, the previous series and scale stay in place.
            if (series == null || series.Count < 3)
            {
                return;
            }

            _yScale.Owner = new LinearYScale(series);

            _pnlSerie.Series = series[1];
            _pnlSerie.Owner = _yScale.Owner;
            _intrinsicSerie.Series = series[2];
            _intrinsicSerie.Owner = _yScale.Owner;
        }

        public void RefreshPanel()
        {
            window.Autoscale();
        }

        public void SetPanelRect(Rectangle rect)
        {
            window.Rectangle = rect;
            // Layout is recomputed straight after the rectangle changes, with no event arguments.
            window.OnLayout(null);
        }

        public void ResetPanelScales()
        {
            // Resets against the current shared scale, or null when no scale is set.
            window.ResetScales(_yScale != null ? _yScale.Owner : null);
        }

        public void ZoomInChart()
        {
            window.ZoomIn();
        }

        public void ZoomOutChart()
        {
            window.ZoomOut();
        }

        public void ZoomAtCursor(double delta, Point cursor)
        {
            window.ZoomToCursor(delta, cursor);
        }

        public void ZoomToRect(Rectangle rect)
        {
            window.ZoomToRectangle(rect);
        }

        public void PanBy(double dx, double dy)
        {
            // Pans both axes in one call, passing dx and dy unchanged.
            window.MoveX(dx);
            window.MoveY(dy);
        }

        public ArrayList Properties
        {
            get
            {
                // A new empty list on each read, so no items are offered, though callBack still
                // accepts the two line-style keys.
                return new ArrayList();
            }
        }

        public void callBack(ArrayList properties)
        {
            // Only LineStyle values are applied; a missing key or another type leaves the style as
            // it is. property.TimeLine styles the P&L line.
            PropertyItem p = PropertyItem.GetElement(properties, "property.Intrinsic");
            if (p != null && p.GetValue() is LineStyle)
            {
                _intrinsicSerie.ColorStyleWidth = p.GetValue() as LineStyle;
            }

            p = PropertyItem.GetElement(properties, "property.TimeLine");
            if (p != null && p.GetValue() is LineStyle)
            {
                _pnlSerie.ColorStyleWidth = p.GetValue() as LineStyle;
            }
        }

        public void ThemeChanged()
        {
            if (_pnlSerie != null)
            {
                // Theme colours replace any style set through callBack, keeping width 1 for P&L
                // and 2 for intrinsic.
                _pnlSerie.ColorStyleWidth = new LineStyle(AppHost.AppContext2.GetCurrent().AppTheme.Colors.OptionMasterAnalyzerPnLColor, 0, 1);
            }
            if (_intrinsicSerie != null)
            {
                _intrinsicSerie.ColorStyleWidth = new LineStyle(AppHost.AppContext2.GetCurrent().AppTheme.Colors.OptionMasterAnalyzerIntrinsicPnLColor, 0, 2);
            }
        }

        #region Fields

        public ChartWindow PnLWindow { get; set; }

        #endregion
    }
}
