namespace App.StrategyParams
{
    /// <summary>
    /// A window that takes the theme's colours (the strategy parameters screen's class list names it; nothing calls
    /// through it, the screen repaints itself in ThemeChanged).
    /// </summary>
    public interface IColorsEntity
    {
    }
}
