namespace App.Products
{
    /// <summary>A control that redraws itself in the current theme when told (the product cards).</summary>
    public interface IThemeChangedHandler
    {
        void ThemeChanged();
    }
}
