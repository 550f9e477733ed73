namespace App.Panels
{
    /// <summary>The chart's model as the panel keeps it for the views outside the chart (its settings: instrument, account, time frame).</summary>
    internal class ChartViewModel
    {
        public ChartViewModel(global::Charting.ChartSettings model)
        {
            Model = model;
        }

        public global::Charting.ChartSettings Model { get; }
    }
}
