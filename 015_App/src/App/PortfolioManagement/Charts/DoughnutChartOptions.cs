using System.Drawing;

namespace App.PortfolioManagement.Charts
{
    /// <summary>
    /// How a doughnut chart draws: the ring's outer diameter and its distance from the chart's top-left
    /// corner, whether the legend (slice names and shares beside the ring), the labels on the ring and the
    /// slice tooltips show, and the description written beside the ring in its own colour.
    /// </summary>
    public class DoughnutChartOptions
    {
        public int Diameter { get; private set; } = 120;

        public int InnerPadding { get; private set; } = 10;

        public bool LegendVisible { get; private set; } = true;

        public bool LabelsVisible { get; private set; } = true;

        public bool TooltipsVisible { get; private set; } = true;

        public string Description { get; private set; } = string.Empty;

        public Color DescriptionColor { get; private set; } = Color.Empty;

        public void SetDiameter(int diameter)
        {
            Diameter = diameter;
        }

        public void SetInnerPadding(int padding)
        {
            InnerPadding = padding;
        }

        public void SetLegendVisible(bool visible)
        {
            LegendVisible = visible;
        }

        public void SetLabelsVisible(bool visible)
        {
            LabelsVisible = visible;
        }

        public void SetTooltipsVisible(bool visible)
        {
            TooltipsVisible = visible;
        }

        public void SetDescription(string description)
        {
            Description = description ?? string.Empty;
        }

        public void SetDescriptionColor(Color color)
        {
            DescriptionColor = color;
        }
    }
}
