using System.Windows.Forms;

namespace Controls2
{
    /// <summary>
    /// The splitter between the parts of a panel (the optimizer's lists, the option trader's tables, the chart and its
    /// side panels): a plain Splitter drawn double-buffered.
    /// </summary>
    public class AdvancedSplitter : Splitter
    {
        public AdvancedSplitter()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The panel holding the splitter took a new theme: the splitter takes the theme's splitter colour and repaints.
        /// </summary>
        public void ThemeChanged()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.SplitterDefaultColor;
            Invalidate();
        }
    }
}
