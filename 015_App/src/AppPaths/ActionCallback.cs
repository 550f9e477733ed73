namespace AppPaths
{
    /// <summary>
    /// A call with no arguments and no result (the level 2 panel
    /// shows or hides its scroll bar through it on the UI thread; the strategy runner's refresh and history
    /// callbacks set a flag through it).
    /// </summary>
    public delegate void ActionCallback();
}
