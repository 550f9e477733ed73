using System;
using System.Collections.Generic;
using System.Drawing;

namespace Charting.Models
{
    /// <summary>
    /// The model of a tool control: the tool's points in data coordinates (time, value), their
    /// places on the screen in the window that shows them, and the chart it works on. InitControl
    /// takes the chart and calls back once the model is ready (it holds all it needs, so at
    /// once); the tool controller then builds the tool.
    /// </summary>
    public class ToolControlModel
    {
        private readonly List<double[]> points = new List<double[]>();
        private readonly List<Point> screenPoints = new List<Point>();

        /// <summary>The points (time, value) of the tool.</summary>
        public List<double[]> Points => points;

        /// <summary>The points' places in the window, as UpdateScreenPoints last computed them.</summary>
        public List<Point> ScreenPoints => screenPoints;

        public AdvancedChartControl Chart { get; private set; }

        /// <summary>Recomputes the points' screen places through the window's coordinate conversion.</summary>
        public void UpdateScreenPoints(ChartWindow window, ChartWindowManager layout)
        {
            screenPoints.Clear();
            ICoordinateMapper mapper = window?.Converter;
            if (mapper == null)
                return;
            foreach (double[] p in points)
            {
                if (p == null || p.Length < 2)
                    continue;
                screenPoints.Add(new Point((int)mapper.TimeToPixel((decimal)p[0]), (int)mapper.PriceToValue(p[1])));
            }
        }

        /// <summary>Takes the chart the tool is drawn on and reports the model loaded.</summary>
        public void InitControl(AdvancedChartControl chart, Action loaded)
        {
            Chart = chart;
            loaded?.Invoke();
        }
    }
}
