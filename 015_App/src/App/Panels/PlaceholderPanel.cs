using System.Drawing;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// The empty state of the Trading Central panels: a panel over the content with the
    /// program's "no data" text in the middle, in the theme's colours; the panels show it while
    /// there is nothing to show.
    /// </summary>
    public class PlaceholderPanel : Panel
    {
        private readonly Label label;

        public PlaceholderPanel()
        {
            Dock = DockStyle.Fill;
            Visible = false;
            label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, AutoSize = false };
            Controls.Add(label);
            Localize();
            ThemeChanged();
        }

        public void Localize()
        {
            label.Text = global::Charting.Localization2.Translate("Chart.No data to display!");
        }

        public void ThemeChanged()
        {
            var colors = AppContext2.Instance?.ThemeColors?.Colors;
            if (colors == null)
                return;
            BackColor = colors.Window_BackgroundColor;
            label.ForeColor = colors.ContentColor;
        }
    }
}
