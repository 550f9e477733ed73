namespace App.Messages
{
    /// <summary>
    /// Parameters a report request carries beside its own param xml; the report panel drops them (sets none)
    /// before it exports a report that does not ask for them.
    /// </summary>
    public class AdditionalParams
    {
    }
}
