namespace Layout2
{
    /// <summary>
    /// Mode0 is the default, 0.
    /// </summary>
    internal enum LayoutModeC : int
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2
    }
}
