namespace Charting
{
    /// <summary>The requests the chart panel hands its chart's command processor.</summary>
    public enum ChartCommandType
    {
        /// <summary>Run the indicator picked in the panel's indicator combo on the chart (value: the IndicatorInfo).</summary>
        RequestRunIndicator,
        /// <summary>Show the history up to the given date (value: the DateTime, in data time).</summary>
        RequestResetCalendarRange,
        /// <summary>Show the instrument (value: the instrument); the chart loads its history.</summary>
        SetInstrument,
        /// <summary>Show the account's view of the instrument (value: the account); the chart loads its history.</summary>
        SetAccount,
        /// <summary>Show the chosen time frame (value: the time frame with its chart type and settings); the chart loads its bars.</summary>
        RequestResetTimeFrame,
        /// <summary>Draw the bars in the chosen style (value: the AdvancedChartDrawingType).</summary>
        RequestDrawingType,
    }
}
