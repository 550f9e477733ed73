using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Charting;

namespace ChartElements
{
    /// <summary>
    /// The all-prices panel's markers on the chart: a dashed horizontal line across the plot at each price selected in
    /// the panel.
    /// </summary>
    public class PriceMarkersElement : ChartIndicatorBase
    {
        private List<double> prices = new List<double>();

        public PriceMarkersElement(object settings)
        {
            Settings = settings;
        }

        /// <summary>The side panel's settings the markers were made with.</summary>
        public object Settings { get; }

        public Color LineColor { get; set; } = Color.DarkOrange;

        /// <summary>The marked prices; a null list marks none.</summary>
        public List<double> Prices
        {
            get { return prices; }
            set { prices = value ?? new List<double>(); }
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible || window == null || prices.Count == 0)
                return;
            Rectangle plot = window.ClientRectangle;
            using (var pen = new Pen(LineColor) { DashStyle = DashStyle.Dash })
            {
                foreach (double price in prices)
                {
                    float y = (float)window.Scale.PriceToValue(price);
                    if (y >= plot.Top && y <= plot.Bottom)
                    {
                        gr.DrawLine(pen, plot.Left, y, plot.Right, y);
                    }
                }
            }
        }
    }
}
