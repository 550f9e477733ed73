using System.Drawing;
using GradationScale;

namespace HeatmapMessages
{
    /// <summary>
    /// Paints an industry of the heatmap's map (Heatmap2.IndustryMap): its area in the settings' industry colours
    /// (Draw), its name in its header and, under the mouse, its outline over the tiles (adae).
    /// </summary>
    internal class IndustryPainter : HeatmapPainterBase
    {
        private static readonly Font TitleFont = new Font(FontFamily.GenericSansSerif, 7.5f);
        private readonly Heatmap2.IndustryMap industry;
        private readonly Heatmap2.HeatmapSettings settings;
        private Color backColor;
        private Color fontColor;

        public IndustryPainter(Heatmap2.IndustryMap industry, Heatmap2.HeatmapSettings settings)
        {
            this.industry = industry;
            this.settings = settings;
            ApplySettings();
        }

        public override void ApplySettings()
        {
            backColor = settings != null ? settings.IndustryLevelBackgroundColor : Color.Gray;
            fontColor = settings != null ? settings.IndustryLevelFontColor : Color.White;
        }

        public override void Draw(Graphics gr, Point mousePoint)
        {
            using (var brush = new SolidBrush(backColor))
                gr.FillRectangle(brush, industry.Area);
        }

        public void adae(Graphics gr, Point mousePoint)
        {
            AreaPainting.DrawTitle(gr, industry.HeaderBounds, industry.IndustryName, TitleFont, fontColor);
            if (industry.Area.Contains(mousePoint))
                AreaPainting.DrawOutline(gr, industry.Area, fontColor, 1.5f);
        }
    }
}
