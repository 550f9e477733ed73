namespace App.Charting
{
    /// <summary>
    /// The progress of a history export: what it is doing (Status), the series it writes (Item),
    /// whether that is tick data, and how many rows it has written of how many (Current, Total).
    /// </summary>
    public class ExportProcessInfo
    {
        public string Status { get; set; }

        public object Item { get; set; }

        public bool IsTickData { get; set; }

        public int Total { get; set; }

        public int Current { get; set; }
    }
}
