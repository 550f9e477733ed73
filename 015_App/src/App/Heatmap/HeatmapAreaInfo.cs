/*
 * Draws a status message in the middle of the heatmap area, picking the waiting-data or no-data
 * text from Mode. When there is room and an icon is loaded, an info icon is drawn to the left of
 * the text. Localize loads the two texts and ThemeChanged loads the icon, so both must run before
 * Draw shows them.
 */
using System;
using System.Drawing;
using HeatMap;

namespace App.Heatmap
{
	internal partial class HeatmapAreaInfo : HeatmapElement, AppPaths.IAreaSelector, AppPaths.IAreaLayer
	{
		public InfoState Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		public HeatmapAreaInfo(HeatmapAreaControl heatmapAreaControl)
		{
			mode = InfoState.NoData;
			areaControl = heatmapAreaControl;
		}

		public override void Draw(Graphics gr, Point mousePoint)
		{
			Rectangle clientRectangle = areaControl.ClientRectangle;
			Font font = areaControl.Font;
			string text = GetInfoText();
			// Left offset that centers the text plus a 42-pixel icon-and-gap block. For example, a
			// width of 400 and a text width of 100 give (400-100-42)/2 = 129.
			int num = (clientRectangle.Width - (int)gr.MeasureString(text, font).Width - 42) / 2;
			// If the block does not fit (offset of zero or less) or no icon is loaded, only the
			// centered text is drawn.
			if (num > 0 && infoIcon != null)
			{
				gr.DrawImageUnscaled(infoIcon.GetImage(IconKind.third_16), num, clientRectangle.Height / 2 - 16);
				gr.DrawString(text, font, ThemeManager.GetCurrentTheme().ThemeBrushes.Brushes.GetTextBrush(), num + 42, clientRectangle.Height / 2 - font.Height / 2);
				return;
			}
			gr.DrawString(text, font, ThemeManager.GetCurrentTheme().ThemeBrushes.Brushes.GetTextBrush(), clientRectangle, TextFormats.Centered);
		}

		public void Localize()
		{
			noDataText = AppPaths.Localizer.GetString("panel.Heatmap.InfoText.NoData");
			waitingDataText = AppPaths.Localizer.GetString("panel.Heatmap.InfoText.WaitingData");
		}

		public void ThemeChanged()
		{
			infoIcon = new IconResource("i_messagebox.32x32_icon_info.png");
		}

		private string GetInfoText()
		{
			InfoState infoState = Mode;
			// Any other mode, including the NoData set by the constructor, shows the no-data text.
			if (infoState == InfoState.WaitingData)
			{
				return waitingDataText;
			}
			return noDataText;
		}

		public override void ApplySettings()
		{
			throw new NotSupportedException();
		}
	}
}
