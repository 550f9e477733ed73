namespace AccountPerformanceUi
{
    /// <summary>The value shown in a cell of the performance summary strip.</summary>
    public class PerformanceCellData
    {
        public string Text { get; set; }
    }
}
