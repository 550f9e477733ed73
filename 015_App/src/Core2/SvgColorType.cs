namespace Core2
{
    /// <summary>The colouring of an instrument icon: Normal = the theme's own colours.</summary>
    public enum SvgColorType
    {
        Normal
    }
}
