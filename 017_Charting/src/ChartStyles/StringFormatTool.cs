namespace ChartStyles
{
    /// <summary>
    /// Value formats of the analysis charts' axes and crosshair (see NumberFormats).
    /// </summary>
    public static class StringFormatTool
    {
        public static string Currency(int decimals, string kind) { return NumberFormats.GetFormat(decimals, kind); }
    }
}
