using System;

namespace AppHost
{
    /// <summary>
    /// How the chart's rounded labels are drawn: which corners are round, whether the label points
    /// up or down at its price, and where its text goes.
    /// </summary>
    [Flags]
    public enum TextAnchor
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        Left = TopLeft | BottomLeft,
        Right = TopRight | BottomRight,
        All = Left | Right,
        NoPointer = All,
        PointerTop = All | 16,
        PointerBottom = All | 32,
        TextVCenter = 64,
        TextHCenter = 128,
        BackgroundIsColor = 256,
        ApplyDrawingAngle = 512,
    }
}
