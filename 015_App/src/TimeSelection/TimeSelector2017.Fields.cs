using System;
using System.Drawing;
using System.Windows.Forms;

namespace TimeSelection
{
    /// <summary>
    /// The time selector's state: its layout sizes (set in the constructor), the range and its limits, the markers'
    /// and labels' (billets') rectangles, what is dragged or under the mouse, the tooltips, and the theme's brushes,
    /// pens, font and cursors (set in ThemeChanged).
    /// </summary>
    partial class TimeSelector
    {
        /// <summary>What the mouse is dragging.</summary>
        private enum DragState
        {
            None,
            StartMarker,
            EndMarker,
            StartBillet,
            EndBillet
        }

        /// <summary>What the mouse is over.</summary>
        private enum HoverState
        {
            None,
            StartMarker,
            EndMarker,
            StartBillet,
            EndBillet
        }

        /// <summary>One of the two markers: the range's start or its end.</summary>
        protected enum MarkerKind
        {
            Start,
            End
        }

        // Layout, in pixels.
        private int controlHeight;
        private int scaleHeight;
        private int scaleTop;
        private int cutLength;
        private int cutMargin;
        private int markerHeight;
        private int markerWidth;
        private int thinMarkerWidth;
        private int billetHeight;
        private int billetWidth;
        private int billetTop;

        // The range, its limits and the step it snaps to.
        private TimeSpan startTime;
        private TimeSpan endTime;
        private TimeSpan minTime;
        private TimeSpan maxTime;
        private int stepMinutes;
        private decimal ticksPerPixel;
        private bool isReadOnly;
        private bool singleMarker;

        private Rectangle scaleRect;
        private Rectangle startMarkerRect;
        private Rectangle endMarkerRect;
        private Rectangle startBilletRect;
        private Rectangle endBilletRect;

        // The mouse.
        private DragState dragState;
        private HoverState hoverState;
        private MarkerKind activeMarker;
        private int dragOffset;
        private Point mouseLocation;

        private string startToolTipKey;
        private string endToolTipKey;
        private string startToolTip;
        private string endToolTip;

        // The theme.
        private SolidBrush backgroundBrush;
        private SolidBrush scaleBrush;
        private SolidBrush regionBrush;
        private SolidBrush regionDisabledBrush;
        private SolidBrush regionHoverBrush;
        private SolidBrush billetBackBrush;
        private SolidBrush billetHoverBackBrush;
        private SolidBrush fontBrush;
        private SolidBrush fontDisabledBrush;
        private Pen cutPen;
        private Pen billetPen;
        private Pen billetDisabledPen;
        private Pen billetHoverPen;
        private Font billetFont;
        private Cursor hoverCursor;
        private Cursor grabCursor;
    }
}
