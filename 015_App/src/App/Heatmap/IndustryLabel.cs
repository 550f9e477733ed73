/*
 * Draws an industry's header strip in the heatmap. Each Draw lays out the name and arrow inside
 * the industry's label area and fills that area with the settings colour, or with the theme's
 * selected colour while the mouse is over it. It then draws the name and the arrow.
 * DrawHoverBorder outlines the whole industry area when the label is hovered. ApplySettings
 * supplies the font and brushes Draw uses, and the constructor runs it first.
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
	internal partial class IndustryLabel : HeatmapLabelBase
	{
		private Brush fillBrush;

		public IndustryLabel(HeatmapMaps.IndustryMap industryMap, HeatmapSetup.HeatmapSettings settings) : base()
		{
			this.industryItem = industryMap;
			this.labelText = industryMap.GetName();
			this.settings = settings;
			this.ApplySettings();
		}

        public override void Draw(Graphics gr, Point mousePoint)
        {
            this.LayoutRects(industryItem.GetLabelArea());
            // The hover brush comes from AppPaths.BrushCache, while fillBrush belongs to this
            // label and is replaced in ApplySettings.
            var backgroundBrush = ContainsMouse(mousePoint)
                ? AppPaths.BrushCache.GetBrush(Theming.ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.HeatmapPanelBorderSelectedColor)
                : fillBrush;
            var industryArea = industryItem.GetLabelArea();
            // When hovered, the fill grows by 2 left and right and 1 top and bottom, then shifts 1
            // up and left, so (10,20,100,16) becomes (7,18,104,18).
            if (ContainsMouse(mousePoint))
            {
                industryArea.Inflate(2,1);
                industryArea.Offset(-1,-1);
            }
            gr.FillRectangle(backgroundBrush, industryArea);

            TextDrawing.DrawText(gr, this.labelText, this.labelFont, textBrush, this.textRect, this.textFormat);
            TextDrawing.DrawText(gr, ">", this.labelFont, textBrush, this.arrowRect);
        }

        public void DrawHoverBorder(Graphics gr, Point mousePoint)
        {
            if (ContainsMouse(mousePoint))
            {
                using (Pen borderPen = new Pen(Theming.ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.HeatmapPanelBorderSelectedColor))
                {
                    RectangleF borderRect = industryItem.GetArea();
                    // Width and height shrink by the pen width so the right and bottom lines land
                    // inside the area rather than past it.
                    gr.DrawRectangle(borderPen, borderRect.X, borderRect.Y, borderRect.Width - borderPen.Width,
                        borderRect.Height - borderPen.Width);
                }

            }
        }

        public bool ContainsMouse(Point mousePoint)
        {
            // Point.Empty stands for no mouse position, so a pointer exactly at (0,0) never counts
            // as hover.
            return (mousePoint != Point.Empty &&
                    industryItem.GetLabelArea().Contains(mousePoint));
        }

        public override void ApplySettings()
        {
            labelFont = ThemeManager.GetCurrentTheme().GetFonts().GetIndustryFont();
            // New brushes are made on every call; the ones made by an earlier call are disposed first.
            fillBrush?.Dispose();
            textBrush?.Dispose();
            fillBrush = new SolidBrush(settings.IndustryLevelBackgroundColor);
            textBrush = new SolidBrush(settings.IndustryLevelFontColor);
        }
    }
}
