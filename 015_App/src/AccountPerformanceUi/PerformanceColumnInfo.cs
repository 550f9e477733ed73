namespace AccountPerformanceUi
{
    /// <summary>
    /// A cell of the performance summary strip: its value (Data.Text, green or red by IsPositive),
    /// its title (the text of TitleKey, else Title) and its tooltip key. Suffix follows the value
    /// when set; a cell without data (HasData false) shows its title only.
    /// </summary>
    public class PerformanceColumnInfo
    {
        public PerformanceColumnInfo(string text, string title, string suffix, string titleKey, string tooltipKey)
        {
            Data = new PerformanceCellData { Text = text };
            Title = title;
            Suffix = suffix;
            TitleKey = titleKey;
            TooltipKey = tooltipKey;
            HasData = true;
            IsPositive = true;
        }

        public PerformanceCellData Data { get; private set; }

        public string Title { get; set; }

        public string Suffix { get; set; }

        public string TitleKey { get; set; }

        public string TooltipKey { get; set; }

        public bool HasData { get; set; }

        public bool IsPositive { get; set; }
    }
}
