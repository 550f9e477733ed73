using System.Drawing;
using GradationScale;

namespace HeatmapMessages
{
    /// <summary>
    /// Paints a sector of the heatmap (named by its hashed name, as the area control calls it): its title band in the
    /// settings' sector colours under the tiles (Draw), its name and, under the mouse, its outline over them (adas).
    /// </summary>
    internal class awn : HeatmapPainterBase
    {
        private static readonly Font TitleFont = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
        private readonly __nb55de7d91e5a9861e34f6897.__ne3bd1f3aae50c271ec092a03 sector;
        private readonly Heatmap2.HeatmapSettings settings;
        private Color backColor;
        private Color fontColor;

        public awn(__nb55de7d91e5a9861e34f6897.__ne3bd1f3aae50c271ec092a03 sector, Heatmap2.HeatmapSettings settings)
        {
            this.sector = sector;
            this.settings = settings;
            ApplySettings();
        }

        public override void ApplySettings()
        {
            backColor = settings != null ? settings.SectorLevelBackgroundColor : Color.DimGray;
            fontColor = settings != null ? settings.SectorLevelFontColor : Color.White;
        }

        public override void Draw(Graphics gr, Point mousePoint)
        {
            Rectangle bounds = sector.Bounds;
            using (var brush = new SolidBrush(backColor))
                gr.FillRectangle(brush, bounds);
        }

        public void adas(Graphics gr, Point mousePoint)
        {
            AreaPainting.DrawTitle(gr, sector.Bounds, sector.Name, TitleFont, fontColor);
            if (sector.Bounds.Contains(mousePoint))
                AreaPainting.DrawOutline(gr, sector.Bounds, fontColor, 2f);
        }
    }
}
