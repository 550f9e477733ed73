namespace Charting3
{
    /// <summary>
    /// Bars were added to a series: its count went from oldLength to newLength.
    /// </summary>
    public delegate void HistoryBackupedModified(ChartHost cashItem, int oldLength, int newLength);
}
