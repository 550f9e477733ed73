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
        public int Diameter { get; set; } = 120;

        public int InnerPadding { get; set; } = 10;

        public bool LegendVisible { get; set; } = true;

        public bool LabelsVisible { get; set; } = true;

        public bool TooltipsVisible { get; set; } = true;

        public string Description { get; private set; } = string.Empty;

        public Color DescriptionColor { get; set; } = Color.Empty;

        public void SetDescription(string description)
        {
            Description = description ?? string.Empty;
        }
    }
}
