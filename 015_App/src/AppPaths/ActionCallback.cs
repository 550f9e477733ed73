namespace AppPaths
{
    /// <summary>
    /// A call with no arguments and no result, under the hashed name the callers give it (the level 2 panel
    /// shows or hides its scroll bar through it on the UI thread; the strategy runner's refresh and history
    /// callbacks set a flag through it).
    /// </summary>
    public delegate void __nfb710eb974600bebb7124f48();
}
