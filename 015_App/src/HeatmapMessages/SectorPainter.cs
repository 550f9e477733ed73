using System.Drawing;
using GradationScale;

namespace HeatmapMessages
{
    /// <summary>
    /// Paints a sector of the heatmap's map (Heatmap2.SectorMap): its area in the settings' sector colours under the
    /// tiles (Draw), its name in its header and, under the mouse, its outline over them (adas).
    /// </summary>
    internal class SectorPainter : HeatmapPainterBase
    {
        private static readonly Font TitleFont = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
        private readonly Heatmap2.SectorMap sector;
        private readonly Heatmap2.HeatmapSettings settings;
        private Color backColor;
        private Color fontColor;

        public SectorPainter(Heatmap2.SectorMap sector, Heatmap2.HeatmapSettings settings)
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
            using (var brush = new SolidBrush(backColor))
                gr.FillRectangle(brush, sector.Area);
        }

        public void adas(Graphics gr, Point mousePoint)
        {
            AreaPainting.DrawTitle(gr, sector.HeaderBounds, sector.SectorName, TitleFont, fontColor);
            if (sector.Area.Contains(mousePoint))
                AreaPainting.DrawOutline(gr, sector.Area, fontColor, 2f);
        }
    }
}
