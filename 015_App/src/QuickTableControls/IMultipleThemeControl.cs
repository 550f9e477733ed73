namespace QuickTableControls
{
    /// <summary>A control drawn in the colours of the current theme.</summary>
    public interface IMultipleThemeControl
    {
    }
}
