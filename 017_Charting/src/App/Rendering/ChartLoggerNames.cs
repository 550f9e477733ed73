namespace App.Rendering
{
    using System;
    using System.Collections.Generic;
    using ChartServices;

    /// <summary>
    /// The render surfaces hand the chart log its writer, its on/off switch and its lines under the
    /// name RegisterProvider (the logger's Initialize).
    /// </summary>
    public static class ChartLoggerNames
    {
        extension(ChartLogger)
        {
        }
    }
}
