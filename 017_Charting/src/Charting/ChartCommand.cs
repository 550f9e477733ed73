namespace Charting
{
    /// <summary>A request of the chart panel to its chart's command processor.</summary>
    public class ChartCommand : Commanding.ICommand<ChartCommandType>
    {
        public ChartCommand(ChartCommandType type)
        {
            Type = type;
        }

        public ChartCommandType Type { get; }
    }
}
