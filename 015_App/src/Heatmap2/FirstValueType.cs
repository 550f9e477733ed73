namespace Heatmap2
{
    /// <summary>The first value a symbol's tile shows under its title (the settings' "First value" list).</summary>
    public enum FirstValueType
    {
        None = 0,
        ChangePercent = 1
    }
}
