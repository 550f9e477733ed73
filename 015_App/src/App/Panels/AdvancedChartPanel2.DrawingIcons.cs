using System.Drawing;

namespace App.Panels
{
    partial class AdvancedChartPanel2
    {
        // The drawings list's icons (GetDrawingIcon): the chart's 16x16 icons of the current theme, as the tool bar
        // buttons take theirs ("h_chart.16x16_icon_<name>.png", "_hovered" for the hover state).
        private static Bitmap DrawingIcon(string name, bool hover)
        {
            return AppContext2.Instance.ThemeColors.GetBitmap("h_chart.16x16_icon_" + name + (hover ? "_hovered" : string.Empty) + ".png", false);
        }

    }
}
