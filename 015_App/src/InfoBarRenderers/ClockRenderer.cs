/*
 * Shows a time zone name and its local time as HH:mm; UpdateSize measures the two strings into
 * itemWidths[0] and [1], and Draw places the time after the name using those widths, so UpdateSize
 * must run first.
 */
using System.Drawing;
using Calendar;
using InfoBarToggle = Trading.Orders.ClockInfoBarItem;

namespace InfoBarRenderers
{
    public class ClockRenderer : InfoRenderer<InfoBarToggle>
    {
        public ClockRenderer(InfoBarToggle data)
            : base(data)
        {
        }

        public override void Draw(Graphics gr)
        {
            if ((object)data == null || !Visible)
            {
                return;
            }

            var gR = Bounds.X;
            gR += 5;
            gr.DrawString(data.TimeZoneName, regularFont11, labelBrush, gR, 12f, stringFormat);
            gR += itemWidths[0];
            gR += 10;
            // The time is drawn at y 11 with the bold font, one pixel above the label at y 12.
            gr.DrawString(data.LocalTime.ToString("HH:mm"), boldFont12, valueBrush, gR, 11f, stringFormat);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            labelBrush = ThemeManager.Current2().ThemePalette.ClockTownLabelBrush;
            valueBrush = ThemeManager.Current2().ThemePalette.ClockTimeLabelBrush;
            negativeBrush = ThemeManager.Current2().ThemePalette.ClockUTCLabelBrush;
        }

        public override void UpdateSize(Graphics gr)
        {
            base.UpdateSize(gr);
            itemWidths.Add((int)gr.MeasureString(data.TimeZoneName, regularFont11, maxSize, stringFormat).Width);
            itemWidths.Add((int)gr.MeasureString(data.LocalTime.ToString("HH:mm"), boldFont12, maxSize, stringFormat)
                .Width);
            // Width is 5 + name + 10 + time + 5; a 50-pixel name and a 35-pixel time give 105.
            var num = 5 + itemWidths[0] + 10 + itemWidths[1] + 5;
            Bounds = new Rectangle(Bounds.X, Bounds.Y, num, Bounds.Height);
        }
    }
}
