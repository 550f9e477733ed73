namespace BuilderPanels;

/// <summary>Where a result stands in its run: the walk-forward step, and the chart data it was produced on.</summary>
public partial class BacktestResult
{
    /// <summary>The walk-forward step the result is of (0: the first step of a run, where the optimizer panel starts a new colour band).</summary>
    internal int StepIndex { get; set; }

    /// <summary>The result is the optimized (in-sample) pass of a walk-forward step: it is kept as a walk-forward result.</summary>
    internal bool IsOptimized
    {
        get { return this.filePerformanceType == FilePerformanceType.WalkForward; }
        set { this.filePerformanceType = value ? FilePerformanceType.WalkForward : FilePerformanceType.GridSearch; }
    }

    /// <summary>The chart data settings of the test the result was produced by (the settings' DataSource); null: not known.</summary>
    internal Charting.ChartSettings DataSource { get; set; }
}
