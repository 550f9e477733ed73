using System.Drawing;
using GradationScale;

namespace HeatmapMessages
{
    /// <summary>
    /// Paints an industry of the heatmap (named by its hashed name, as the area control calls it): its title band in the
    /// settings' industry colours (Draw), its name and, under the mouse, its outline over the tiles (adae).
    /// </summary>
    internal class awl : HeatmapPainterBase
    {
        private static readonly Font TitleFont = new Font(FontFamily.GenericSansSerif, 7.5f);
        private readonly __nb55de7d91e5a9861e34f6897.__n356b793c37cd75b8ae88cbe0 industry;
        private readonly Heatmap2.HeatmapSettings settings;
        private Color backColor;
        private Color fontColor;

        public awl(__nb55de7d91e5a9861e34f6897.__n356b793c37cd75b8ae88cbe0 industry, Heatmap2.HeatmapSettings settings)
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
                gr.FillRectangle(brush, industry.Bounds);
        }

        public void adae(Graphics gr, Point mousePoint)
        {
            AreaPainting.DrawTitle(gr, industry.Bounds, industry.Name, TitleFont, fontColor);
            if (industry.Bounds.Contains(mousePoint))
                AreaPainting.DrawOutline(gr, industry.Bounds, fontColor, 1.5f);
        }
    }
}
