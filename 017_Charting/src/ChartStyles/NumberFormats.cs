namespace ChartStyles
{
    /// <summary>
    /// .NET numeric format strings for a number of decimals: the format letter ("F" fixed-point
    /// when none is given, "P" percent, "N" grouped) followed by the decimals.
    /// </summary>
    public static class NumberFormats
    {
        public static string GetFormat(int decimals, string kind)
        {
            if (decimals < 0)
                decimals = 0;
            return (string.IsNullOrEmpty(kind) ? "F" : kind) + decimals;
        }
    }
}
