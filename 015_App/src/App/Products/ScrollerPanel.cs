using System.Windows.Forms;

namespace App.Products
{
    /// <summary>
    /// The cards of a product category, laid out left to right and wrapped onto further rows; the
    /// panel scrolls when they do not fit. GetControlsCollection gives the cards' collection.
    /// </summary>
    public class ScrollerPanel : Panel
    {
        private readonly FlowLayoutPanel cards;

        public ScrollerPanel()
        {
            AutoScroll = true;
            cards = new FlowLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true
            };
            Controls.Add(cards);
        }

        public Control.ControlCollection GetControlsCollection()
        {
            return cards.Controls;
        }

        /// <summary>The panel takes the theme's window background; the cards theme themselves.</summary>
        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            cards.BackColor = BackColor;
        }
    }
}
