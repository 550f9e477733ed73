namespace AccountPerformanceUi
{
    partial class AccountPerformanceRow
    {
        /// <summary>The row's figures, from the statistics of the shown report (null: none yet).</summary>
        public PerformanceValues Values2 { get; set; }

        /// <summary>The row is a ratio or count derived from the trades (every row but net P/L).</summary>
        public bool IsProbabilityDataType { get; set; } = true;
    }
}
