/*
 * Per-control tooltip settings that ToolTipForm stores in its table and reads in ShowNow and
 * PlaceTooltip.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
    public class ToolTipProperties
    {
        public string Text;
        public string ButtonText;
        public string AltText;
        public int Duration;
        public int MaxWidth;

        public TooltipPlacement Direction;
        public Rectangle Area;
        public bool ForceShow;

        /// <summary>
        /// ButtonText and AltText stay null until SetButtonCaption or SetAltCaption. Duration is in
        /// milliseconds, and Width becomes MaxWidth, the measuring wrap width. With a non-default
        /// direction, an empty area means the control's bounds.
        /// </summary>
        public ToolTipProperties(string localizedText, int MilisecondsToShow, int Width = 200, bool forceShow = false,
                  TooltipPlacement TooltipDirection = TooltipPlacement.defaultloc, Rectangle TooltipArea = default(Rectangle))
        {
            Text = localizedText;
            Duration = MilisecondsToShow;
            MaxWidth = Width;
            ForceShow = forceShow;

            Direction = TooltipDirection;
            Area = TooltipArea;
        }
    }
}
