namespace AccountPerformanceUi
{
    partial class AccountPerformanceRow
    {
        /// <summary>The row's figures, from the statistics of the shown report (null: none yet).</summary>
        public PerformanceValues Values2 { get; set; }

        /// <summary>The row is a ratio or count derived from the trades (every row but net P/L).</summary>
        public bool IsProbabilityDataType { get; set; } = true;

        /// <summary>The row has figures to show / its figures are computed (the builder's performance view switches
        /// the rows that do not apply to a strategy off); nothing of the table reads them.</summary>
        public bool HasData { get; set; } = true;
        public bool calc { get; set; } = true;
    }
}
