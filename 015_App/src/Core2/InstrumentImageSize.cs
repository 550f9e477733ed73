namespace Core2
{
    /// <summary>The size of an instrument's flag in the compact symbol list: Small = 16 px wide.</summary>
    public enum InstrumentImageSize
    {
        Small
    }
}
