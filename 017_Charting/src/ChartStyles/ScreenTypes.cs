namespace ChartStyles
{
    /// <summary>
    /// The screens an indicator asks the chart's screen context for, under the renderers' names:
    /// its properties dialog is the chart's properties screen (the one the chart's settings
    /// command opens with the same "Properties", "caller" and "allowResetToDefault" arguments).
    /// </summary>
    public static class ScreenTypes
    {
        public const Charting.ScreenType INDICATOR_PROPERTY_DIALOG = Charting.ScreenType.Properties;
    }
}
