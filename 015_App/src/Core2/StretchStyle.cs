namespace Core2
{
    /// <summary>The size the symbol lookups ask instrument icons and flags in: 16 px wide, height in proportion.</summary>
    public enum StretchStyle
    {
        width16
    }
}
