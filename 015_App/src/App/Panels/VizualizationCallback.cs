namespace App.Panels
{
    /// <summary>
    /// Called when a report export ends: null when it succeeded, else the error or the reason it
    /// stopped ("cancel", "Empty params", the exception's message).
    /// </summary>
    public delegate void VizualizationCallback(string message);
}
