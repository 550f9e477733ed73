namespace QuickTableControls
{
    /// <summary>A themed control that repaints itself often (the table).</summary>
    public interface IMultipleThemeControlVeryFast
    {
    }
}
