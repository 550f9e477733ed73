using System.Drawing;

namespace Screens
{
    /// <summary>
    /// One notice waiting in or shown by the notice popup (Tooltiper): the notice, how many ticks it
    /// has been shown, and where its card and its close box were drawn (for the mouse).
    /// </summary>
    public class TooltipEntry
    {
        public TooltipEntry(Resources.ITooltip tooltip)
        {
            Tooltip = tooltip;
        }

        public Resources.ITooltip Tooltip { get; private set; }

        public int Ticks { get; set; }

        public Rectangle Bounds { get; set; }

        public Rectangle CloseBounds { get; set; }
    }
}
