namespace Globals
{
    /// <summary>A control or painter that takes the new theme's colours and pictures when the theme changes.</summary>
    public interface IThemeLocalizable
    {
        void ThemeChanged();
    }

    /// <summary>A screen or control that takes its texts again when the language changes.</summary>
    public interface ILocalizableScreen
    {
        void Localize();
    }
}
