namespace Resources
{
    /// <summary>A control that takes the colours of the current theme again when the theme changes.</summary>
    public interface IThemeable
    {
        void ThemeChanged();
    }
}
