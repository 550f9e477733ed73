namespace Heatmap2
{
    /// <summary>A part of the heatmap that takes the theme's colours and images again when the theme changes.</summary>
    public interface IThemeCapability
    {
        void ThemeChanged();
    }
}
