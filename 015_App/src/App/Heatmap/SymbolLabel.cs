/*
 * Draws one company tile. It fills the tile with the company's background colour, then asks the
 * settings for fonts and rectangles that fit the ticker and the percent change into the tile. Both
 * texts are drawn with anti-aliasing, and the caller's text hint is restored afterwards.
 * DrawHoverBorder outlines the tile under the mouse. The brushes come from ApplySettings, so it
 * must run again after the company colour or the settings change.
 */
using System;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Theming;
using BrokerModels;
using HeatmapFonts;

namespace App.Heatmap
{
	internal partial class SymbolLabel : HeatmapElement
	{
		/// <summary>
		/// The static formats are shared by every tile; only topFormat is built per instance.
		/// </summary>
		private static StringFormat centerFormat = new StringFormat
		{
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Center,
			Trimming = StringTrimming.EllipsisCharacter,
			FormatFlags = StringFormatFlags.NoWrap,
		};

		private static StringFormat bottomFormat = new StringFormat
		{
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Far,
			Trimming = StringTrimming.EllipsisCharacter,
			FormatFlags = StringFormatFlags.NoWrap,
		};

		private readonly StringFormat topFormat;

		private Brush backgroundBrush;

		private Brush textBrush;

		public SymbolLabel(HeatmapMaps.CompanyMap symbolMapItem, HeatmapSetup.HeatmapSettings settings)
		{
			topFormat = new StringFormat
			{
				Alignment = StringAlignment.Center,
				LineAlignment = StringAlignment.Near,
				Trimming = StringTrimming.EllipsisCharacter,
				FormatFlags = StringFormatFlags.NoWrap
			};
			// One request object is kept per tile and refilled on every Draw.
			fontRequest = new SymbolFontRequest();
			companyItem = symbolMapItem;
			this.settings = settings;
			ApplySettings();
		}

		public override void Draw(Graphics gr, Point mousePoint)
		{
			RectangleF b = companyItem.GetArea();
			RectangleF b2 = companyItem.GetParent().GetContentArea();
			decimal num = (decimal)b.Width;
			decimal num2 = (decimal)b.Height;
			// Width drops by 1 unless the tile's right edge meets the right edge of the parent's
			// content area, leaving a one-pixel gap between neighbours. For example, a tile at X=0
			// with width 50 inside content X=0 width 100 is filled 49 wide, while the tile at X=50
			// keeps 50. Height follows the same rule.
			if ((decimal)b.X + (decimal)b.Width != (decimal)b2.X + (decimal)b2.Width)
			{
				num -= 1m;
			}
            if ((decimal)b.Y + (decimal)b.Height != (decimal)b2.Y + (decimal)b2.Height)
            {
                num2 -= 1m;
            }
            RectangleF symbolBgArea = new RectangleF(b.X, b.Y, (float)num, (float)num2);
            gr.FillRectangle(backgroundBrush, symbolBgArea);
			string text = companyItem.GetSymbol().GetTicker();
			string text2 = GetChangeText();
			fontRequest.SetSymbolText(text);
			fontRequest.SetValueText(text2);
			// Fonts are fitted to the full tile rectangle, not to the reduced fill rectangle.
			fontRequest.SetArea(b);
			fontRequest.SetGraphics(gr);
            SymbolFontResult symbolFontResult = settings.GetSymbolFontResult(fontRequest);
            System.Drawing.RectangleF rectangleF = symbolFontResult.GetSymbolRect();
			System.Drawing.Font font = symbolFontResult.GetSymbolFont();
			System.Drawing.RectangleF rectangleF2 = symbolFontResult.GetValueRect();
			System.Drawing.Font font2 = symbolFontResult.GetValueFont();
			// The hint is switched to anti-alias for the two strings, then set back to the saved
			// value at the end.
			System.Drawing.Text.TextRenderingHint textRenderingHint = gr.TextRenderingHint;
			gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			// A null font in the result means that text is not drawn.
			if (font != null)
			{
				// In SameLine mode the ticker is aligned to the bottom of its rectangle and the
				// value to the top of its own. In the other modes both are centred.
				StringFormat format = (settings.SymbolLevelLabelMode == HeatmapLayout.SymbolLabelMode.SameLine)
					? bottomFormat
					: centerFormat;
				gr.DrawString(text, font, textBrush, rectangleF, format);
			}
			if (font2 != null)
			{
				StringFormat format2 = (settings.SymbolLevelLabelMode == HeatmapLayout.SymbolLabelMode.SameLine)
					? topFormat
					: centerFormat;
				gr.DrawString(text2, font2, textBrush, rectangleF2, format2);
			}
			gr.TextRenderingHint = textRenderingHint;
		}

		public void DrawHoverBorder(Graphics gr, Point mousePoint)
		{
            // Hover is tested against the whole tile; Point.Empty stands for no mouse position.
            if (mousePoint != Point.Empty && companyItem.GetArea().Contains(mousePoint))
            {
                using (Pen borderPen = new Pen(Theming.ThemeManager.GetCurrentTheme().ThemeBrushes.Colors.HeatmapPanelBorderSelectedColor))
                {
                    RectangleF symbolArea = companyItem.GetArea();
                    gr.DrawRectangle(borderPen, symbolArea.X, symbolArea.Y, symbolArea.Width - borderPen.Width, symbolArea.Height - borderPen.Width);
                }
            }
        }

		private string GetChangeText()
		{
			var value = companyItem.GetSymbol().GetChangePercent();
			// A NaN change shows "N/A"; otherwise the value is formatted to two decimals with "%"
			// appended.
			return Double.IsNaN(value) ? "N/A" : $"{NumberFormatter.Format(value,2)}%";
		}

		public override void ApplySettings()
		{
			// The background colour is read from the company item on each call, and the old
			// brushes are disposed before new ones are made.
			var backgroundColor = companyItem.GetBackgroundColor();
			backgroundBrush?.Dispose();
			textBrush?.Dispose();
			backgroundBrush = new SolidBrush(backgroundColor);
			textBrush = new SolidBrush(settings.SymbolLevelFontColor);
		}
    }
}
