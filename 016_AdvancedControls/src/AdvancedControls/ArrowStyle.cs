namespace AdvancedControls
{
    /// <summary>
    /// Plain is 0 and is therefore the default style.
    /// </summary>
    public enum ArrowStyle
    {
        Plain,

        Raised,

        Sunken,

        Flat,

        Outlined,

        Rounded
    }
}
