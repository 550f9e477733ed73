namespace ChartStyles
{
    /// <summary>
    /// Axis label formats (see NumberFormats).
    /// </summary>
    public static class FormatUtils
    {
        public static string GetFormat(int decimals, string kind) { return NumberFormats.GetFormat(decimals, kind); }
    }
}
