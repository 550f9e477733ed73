namespace TradingIdeas
{
    public partial class TradingIdeaCache
    {
        /// <summary>
        /// The user agreed to the risk disclosure of a strategy shown while it has no ideas for them: the strategy is
        /// subscribed (its Subscribed status sent), which takes it out of that state.
        /// </summary>
        public bool discardStrategy(TradingIdea strategy) => SubscribeStrategy(strategy);
    }
}
