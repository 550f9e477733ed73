namespace Charting
{
    /// <summary>
    /// The trades marked on the chart as the back tester's trades list reaches them: the trade it
    /// selected (by id), kept for the chart; SelectionChanged tells listeners.
    /// </summary>
    public class ChartTradeMarkers
    {
        public string SelectedItemId { get; private set; }

        public event System.Action<string> SelectionChanged;

        public void SelectItem(string itemId)
        {
            SelectedItemId = itemId;
            SelectionChanged?.Invoke(itemId);
        }
    }
}
