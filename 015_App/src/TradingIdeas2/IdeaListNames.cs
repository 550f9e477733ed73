using AdvancedControls;

namespace TradingIdeas2
{
    /// <summary>
    /// The ideas list's mark on its scroll panel: a content panel is the area the cards sit in, drawn
    /// as a plain surface without the panel's border lines (set false, the border sides show again).
    /// </summary>
    internal static class IdeaListNames
    {
        extension(AdvancedPanel panel)
        {
            internal bool IsContentPanel
            {
                get { return !panel.TopBorder.Visible && !panel.BottomBorder.Visible && !panel.LeftBorder.Visible && !panel.RightBorder.Visible; }
                set
                {
                    panel.TopBorder.Visible = !value;
                    panel.BottomBorder.Visible = !value;
                    panel.LeftBorder.Visible = !value;
                    panel.RightBorder.Visible = !value;
                    panel.Invalidate();
                }
            }
        }
    }
}
