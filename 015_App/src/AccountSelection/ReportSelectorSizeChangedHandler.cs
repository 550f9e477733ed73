namespace AccountSelection
{
    /// <summary>
    /// Raised by the report selector when its parameter area changed size (width, and the bottom of
    /// its buttons), so the hosting panel lays out the report view below it.
    /// </summary>
    public delegate void ReportSelectorSizeChangedHandler(int width, int height);
}
