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

        Rounded,

        // InfoPopupForm's arrow positions; defaultloc lets the form choose.
        defaultloc = Plain,
        right,
        bottom_left,
        bottom_right,
        bottom_center,
        None
    }
}
