namespace com.TalnoNor.Trading.util
{
    public partial class StatisticReport
    {
        /// <summary>Set while the back-tester finishes a run (the strategy is completed and the run's positions settled).</summary>
        public bool FinalizingStrategy { get; set; }
    }
}
