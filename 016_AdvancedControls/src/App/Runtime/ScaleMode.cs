namespace App.Runtime
{
    /// <summary>
    /// Normal is 0 and is therefore the default for uninitialised fields.
    /// </summary>
    public enum ScaleMode
    {
        Normal,
        Scaled,

        // The names callers use for the calling thread: the UI thread (0) draws with the theme's
        // own bitmaps, pens and brushes; Control asks for the copies made for other threads.
        MainThread = Normal,
        UI = Normal,
        Default = Normal,
        None = Normal,
        // The grid editors' and account details' names of the plain (100 %) images.
        Standard = Normal,
        DPI100 = Normal,
        Control = Scaled
    }
}
