/*
 * Draws a clock item: the time zone name, then the local time in 24-hour "HH:mm" form, 10 pixels
 * apart with 5-pixel margins. UpdateSize measures both strings into itemDataSizes. Draw reads
 * entry 0 to place the time, so it needs an earlier UpdateSize call.
 */
using System.Drawing;
using Core2;
using Instruments2;
using InfoBarOption = Trading.Orders.ClockInfoBarItem;

namespace BlotterRenderers
{
	public class TimedTextRenderer : DataRenderer<InfoBarOption>
	{
		public TimedTextRenderer(InfoBarOption data)
		: base(data)
		{
		}

		public override void Draw(Graphics gr)
		{
			if (itemData is null || !Visible)
			{
				return;
			}
			int num = Bounds.X;
			num += 5;
			gr.DrawString(itemData.TimeZoneName, labelFont, labelBrush, (float)num, 12f, format);
			// The time starts after the measured name width plus a 10-pixel gap.
			num += itemDataSizes[0];
			num += 10;
			gr.DrawString(itemData.LocalTime.ToString("HH:mm"), valueFont, valueBrush, (float)num, 11f, format);
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			labelBrush = AppContext2.Instance.ThemeColors.Brushes.ClockTownLabelBrush;
			valueBrush = AppContext2.Instance.ThemeColors.Brushes.ClockTimeLabelBrush;
			highlightBrush = AppContext2.Instance.ThemeColors.Brushes.ClockUtcLabelBrush;
		}

		public override void UpdateSize(Graphics gr)
		{
			base.UpdateSize(gr);
			itemDataSizes.Add((int)gr.MeasureString(itemData.TimeZoneName, labelFont, fSize, format).Width);
			itemDataSizes.Add((int)gr.MeasureString(itemData.LocalTime.ToString("HH:mm"), valueFont, fSize, format).Width);
			// For example, a name width of 50 and a time width of 30 give 5 + 50 + 10 + 30 + 5 =
			// 100.
			int num = 5 + itemDataSizes[0] + 10 + itemDataSizes[1] + 5;
			Bounds = new Rectangle(Bounds.X, Bounds.Y, num, Bounds.Height);
		}
	}
}
