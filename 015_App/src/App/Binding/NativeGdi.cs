using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Binding
{
    /// <summary>
    /// Draws an item of the settings form's line style list (field type 11): the item is a style's number (its index in
    /// ControlLayout.UiHelper.ChartStyleSettings), drawn as a line in that dash style across the item, in the content
    /// colour (the disabled colour while the list is disabled), as the line width list draws its widths.
    /// </summary>
    internal static class NativeGdi
    {
        public static void DrawStyleItem(object sender, DrawItemEventArgs e)
        {
            AdvancedComboBox comboBox = sender as AdvancedComboBox;
            if (e.Index == -1 || comboBox == null)
            {
                return;
            }
            comboBox.DrawSelectItemBackground(e);
            Color color = comboBox.Enabled
                ? ThemeManager.GetCurrent().ActiveTheme.Colors.ContentColor
                : ThemeManager.GetCurrent().ActiveTheme.Colors.AdvancedCombobox_ForegroundDisabledColor;
            using (Pen pen = new Pen(color, 1f))
            {
                DashStyle dashStyle = FindDashStyle(comboBox.Items[e.Index]);
                if (dashStyle == DashStyle.Custom)
                {
                    // The chart's dotted line: single dots with a gap.
                    pen.DashPattern = new float[] { 1f, 2f };
                }
                else
                {
                    pen.DashStyle = dashStyle;
                }
                Rectangle bounds = e.Bounds;
                e.Graphics.DrawLine(pen, bounds.X + 5, bounds.Y + bounds.Height / 2, bounds.Right - 5, bounds.Y + bounds.Height / 2);
            }
        }

        private static DashStyle FindDashStyle(object item)
        {
            ControlLayout.LineStyleSet styles = ControlLayout.UiHelper.ChartStyleSettings;
            if (styles != null && styles.Indices != null && styles.DashStyles != null && item is int)
            {
                int index = System.Array.IndexOf(styles.Indices, (int)item);
                if (index >= 0 && index < styles.DashStyles.Length)
                {
                    return styles.DashStyles[index];
                }
            }
            return DashStyle.Solid;
        }
    }
}
