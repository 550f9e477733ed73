namespace HistoryData
{
    /// <summary>
    /// What a pushed history message describes (the history of one request).
    /// </summary>
    internal class HistoryDescription
    {
    }
}
