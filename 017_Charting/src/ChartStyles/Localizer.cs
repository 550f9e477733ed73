namespace ChartStyles
{
    /// <summary>
    /// The chart's name of the program's text lookup (Localization.Localizer).
    /// </summary>
    public class Localizer : Localization.Localizer
    {
        protected Localizer()
        {
        }
    }
}
