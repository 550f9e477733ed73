using System;

namespace Charting
{
    /// <summary>
    /// The zoom actions of the chart's zoom buttons.
    /// </summary>
        [Flags]
    public enum AlertFlags
    {
        ZoomIn = 0,
        ZoomOut = 1,
        FitToRectangle = 2,
        ZoomByRect = 3,
    }
}
