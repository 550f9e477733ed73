namespace ChartStyles
{
    /// <summary>
    /// A text key's translation, written after the key ("property.chart.rayStyle".Localize()).
    /// </summary>
    public static class LocalizeExtensions
    {
        public static string Localize(this string key)
        {
            return Charting.Localization2.Translate(key);
        }
    }
}
