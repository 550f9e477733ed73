/*
 * Draws a sector's header in the heatmap: the upper-cased name and a ">" arrow laid out in the
 * sector's label area. The fill uses the settings colour, or the theme's selected colour while the
 * mouse is over the label. DrawHoverBorder outlines the sector area on hover. ApplySettings,
 * called from the constructor, supplies the font and the brushes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrokerModels;
using com.TalnoNor.Trading.util;
using Theming;
using LorbeVik;
using System.Drawing.Drawing2D;
using System.Linq;

namespace App.Heatmap
{
    internal partial class SectorLabel : HeatmapLabelBase
    {
        private Brush fillBrush;

        public SectorLabel(HeatmapMaps.SectorMap sectorMap, HeatmapSetup.HeatmapSettings settings) : base()
        {
            sectorItem = sectorMap;
            // A null or empty sector name shows as "Undefined".
            base.labelText = !string.IsNullOrEmpty(sectorMap.GetName()) ? sectorMap.GetName().ToUpper() : "Undefined";
            this.settings = settings;
            ApplySettings();
        }

        public override void Draw(Graphics gr, Point mousePoint)
        {
            base.LayoutRects(sectorItem.GetLabelArea());
            // The fill covers GetArea, the whole sector area, while hover is tested against the
            // label area only.
            gr.FillRectangle(ContainsMouse(mousePoint) ? AppPaths.BrushCache.GetBrush(Theming.ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.HeatmapPanelBorderSelectedColor) : this.fillBrush, sectorItem.GetArea());
            TextDrawing.DrawText(gr, labelText.ToUpper(), labelFont, textBrush, textRect, textFormat);
            TextDrawing.DrawText(gr, ">", labelFont, textBrush, arrowRect);
        }

        public void DrawHoverBorder(Graphics gr, Point mousePoint)
        {
            if (ContainsMouse(mousePoint))
            {
                using (Pen borderPen = new Pen(Theming.ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.HeatmapPanelBorderSelectedColor))
                {
                    RectangleF borderRect = sectorItem.GetArea();
                    // The pen width is taken off width and height so the right and bottom lines
                    // stay inside the area.
                    gr.DrawRectangle(borderPen, borderRect.X, borderRect.Y, borderRect.Width - borderPen.Width, borderRect.Height - borderPen.Width);
                }
            }
        }

        public bool ContainsMouse(Point mousePoint)
        {
            // Point.Empty means no mouse position, so a pointer at (0,0) never counts as hover.
            return (mousePoint != Point.Empty &&
                        sectorItem.GetLabelArea().Contains(mousePoint));
        }

        public override void ApplySettings()
        {
            this.labelFont = ThemeManager.GetCurrentTheme().GetFonts().GetSectorFont();
            // Both brushes are created together, so a null fillBrush means this is the first call
            // and there is nothing to dispose yet.
            if (this.fillBrush != null)
            {
                textBrush?.Dispose();
                this.fillBrush.Dispose();
            }
            textBrush = new SolidBrush(settings.SectorLevelFontColor);
            // New brushes are made on every call; the ones made by an earlier call are disposed first.
            this.fillBrush = new SolidBrush(settings.SectorLevelBackgroundColor);
        }
    }
}
