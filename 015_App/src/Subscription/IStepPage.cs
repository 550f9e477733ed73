namespace Subscription
{
    /// <summary>
    /// A step of the strategy subscription wizard (SubscribeTradingStrategyScreen) that may hold the user back: the
    /// wizard enables its Next button only while the current step allows it. A step without it never blocks.
    /// </summary>
    public interface IStepPage
    {
        bool IsNextStepAllowed { get; }
    }
}
