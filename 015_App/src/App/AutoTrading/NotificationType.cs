namespace App.AutoTrading
{
    /// <summary>The kinds of the auto-trading panel's notices.</summary>
    public enum NotificationType
    {
        StrategyStarted,
        StrategyStopped
    }
}
