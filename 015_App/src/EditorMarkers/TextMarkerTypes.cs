using System;

namespace EditorMarkers
{
    /// <summary>How a text marker shows: an underline under its text, a mark on the scroll bar, or only its colours.</summary>
    [Flags]
    public enum TextMarkerTypes
    {
        None = 0,
        SquigglyUnderline = 1,
        ScrollBarRightTriangle = 0x400
    }
}
