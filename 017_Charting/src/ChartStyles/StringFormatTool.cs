namespace ChartStyles
{
    /// <summary>
    /// Value formats of the analysis charts' axes and crosshair (see NumberFormats).
    /// </summary>
    public static class StringFormatTool
    {
    }
}
