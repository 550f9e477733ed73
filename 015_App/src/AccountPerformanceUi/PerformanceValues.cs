namespace AccountPerformanceUi
{
    /// <summary>
    /// The figures of one row of the performance table: the total, long and short values, each with
    /// an optional second value shown after it in brackets (a percentage or an amount), and how the
    /// main and the second values are written.
    /// </summary>
    public class PerformanceValues
    {
        public double MainValue { get; set; }

        public double? SecondValue { get; set; }

        public double LongValue { get; set; }

        public double? LongSecondValue { get; set; }

        public double ShortValue { get; set; }

        public double? ShortSecondValue { get; set; }

        public CurrencyType CurrentType { get; set; }

        public CurrencyType SecondType { get; set; }

        /// <summary>The format of the main values ("{0:N2}" for amounts).</summary>
        public string Format { get; set; } = "{0:N2}";

        public string SecondFormat { get; set; } = "{0:N2}";
    }
}
