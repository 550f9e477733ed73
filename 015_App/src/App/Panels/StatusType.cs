namespace App.Panels
{
    /// <summary>The state of a report run: being made, done, or failed (or cancelled).</summary>
    public enum StatusType
    {
        proceeding,
        finished,
        error
    }
}
