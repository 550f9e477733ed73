using System;

namespace Trading.Orders
{
	/// <summary>
	/// Holds the quote delay for each quote level.
	/// </summary>
	public class QuoteDelaySettings : ICloneable
	{
		private int level1Delay;
		private int level2Delay;
		private int depthQuoteDelay;

		public void SetDelay(int delay, int quoteLevel)
		{
			// Levels other than these three are ignored, and their delays stay as they were.
			switch (quoteLevel)
			{
				case (int) TradeHistory.SubscriptionFlags.VtspHtspFull:
					level1Delay = delay;
					break;

				case (int) TradeHistory.SubscriptionFlags.Level2:
					level2Delay = delay;
					break;

				case (int) TradeHistory.SubscriptionFlags.VtspHtspLevel2DepthQuote:
					depthQuoteDelay = delay;
					break;
			}
		}

		public int GetMaxDelay(TradeHistory.SubscriptionFlags subscriptions = TradeHistory.SubscriptionFlags.BshServiceAggregated)
		{
			int maxDelay = 0;

			// Takes the largest delay among the aggregated kinds in the mask (TypeMappings.IterateFlags).
			// Example: level 1 at 500 and level 2 at 1500 with both kinds present gives 1500. If
			// no kind matches, the result is 0.
			foreach (TradeHistory.SubscriptionFlags s in TradeHistory.TypeMappings.IterateFlags(subscriptions))
			{
				switch (s)
				{
					case TradeHistory.SubscriptionFlags.BshServiceAggregated:
						maxDelay = Math.Max(level1Delay, maxDelay);
						break;

					case TradeHistory.SubscriptionFlags.Level2Aggregated:
						maxDelay = Math.Max(level2Delay, maxDelay);
						break;

					case TradeHistory.SubscriptionFlags.DepthQuoteAggregated:
						maxDelay = Math.Max(depthQuoteDelay, maxDelay);
						break;
				}
			}

			return maxDelay;
		}

		// The delay of the quotes the subscription mask takes (the largest of its levels).
		// The snapshot reads the same delay as GetBits(kind) > 0: the quotes of that kind are delayed.

		public int GetDelayForLevel(int quoteLevel)
		{
			// Any level other than Level2 or depth quote, including unknown ones, gets the level 1
			// delay.
			switch(quoteLevel)
			{
				case (int)TradeHistory.SubscriptionFlags.Level2:
					return level2Delay;
				case (int)TradeHistory.SubscriptionFlags.VtspHtspLevel2DepthQuote:
					return depthQuoteDelay;
				default:
					return level1Delay;
			}
		}

		public object Clone()
		{
			// A shallow copy is enough because every field is an int.
			return MemberwiseClone();
		}
	}
}
