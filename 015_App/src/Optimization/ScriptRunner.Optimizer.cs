namespace Optimization
{
    internal partial class ScriptRunner
    {
        private OptimizationPlan plan;
        private Builder.BackTestSettings planSettings;
        private int planRows, planColumns;

        /// <summary>The optimizer saves and lists the results it scores (on unless switched off).</summary>
        internal bool StoreResults { get; set; } = true;

        /// <summary>The view that lists the results (set by the panel showing them); refreshed when a kept-back result is attached.</summary>
        internal System.Windows.Forms.Control ResultView { get; set; }

        /// <summary>
        /// The plan of the optimization of the current settings: one row per individual of a generation, one column per
        /// optimized input (null without settings).
        /// </summary>
        internal OptimizationPlan Plan
        {
            get
            {
                if (Settings == null)
                    return null;
                int rows = Settings.GetPopulationSize();
                int columns = Settings.OptimizedParameters != null ? Settings.OptimizedParameters.Count : 0;
                if (plan == null || planSettings != Settings || planRows != rows || planColumns != columns)
                {
                    plan = new OptimizationPlan(rows, columns);
                    planSettings = Settings;
                    planRows = rows;
                    planColumns = columns;
                }
                return plan;
            }
        }

        /// <summary>The optimization reports how far it has got: the run's progress becomes it and the panels are told.</summary>
        internal void ReportProgress(com.TalnoNor.Trading.BackTestingProgressInfo progress)
        {
            Progress = progress;
            Updated?.Invoke();
        }
    }
}
