/*
 * Stores a delay for quote levels 1, 2 and 4, and reports either the delay for a single level or
 * the largest delay over a set of subscriptions. Clone makes a memberwise copy of the three
 * integers.
 */
using ap;
using System;

namespace ft
{
	public class QuoteDelaySettings : ICloneable
	{
		private int level1Delay;

		private int level2Delay;

		private int level4Delay;

		/// <summary>
		/// Quote levels other than 1, 2 and 4 are ignored.
		/// </summary>
		public void kwAB(int delay, int quoteLevel)
		{
			switch (quoteLevel)
			{
			case 1:
				level1Delay = delay;
				break;
			case 2:
				level2Delay = delay;
				break;
			case 4:
				level4Delay = delay;
				break;
			}
		}

		/// <summary>
		/// Starts at 0 and keeps the largest delay among the subscriptions bdg.vzi returns, so the
		/// result is 0 when none match. For example, delays of 5 and 20 for the first two
		/// subscriptions give 20.
		/// </summary>
		public int lAAB(bdd subscriptions = bdd.WEB_CLI_CLI_CLIENT_QUOTE_2060)
		{
			int num = 0;
			foreach (bdd subscription in bdg.vzi(subscriptions))
			{
				switch (subscription)
				{
				case bdd.WEB_CLI_CLI_CLIENT_QUOTE_2060:
					num = Math.Max(level1Delay, num);
					break;
				case bdd.WEB_CLI_CLI_CLIENT_QUOTE_25_2060:
					num = Math.Max(level2Delay, num);
					break;
				case bdd.WEB_CLI_CLI_CLIENT_QUOTE_4_2060:
					num = Math.Max(level4Delay, num);
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Any level other than 2 or 4 returns the level-1 delay.
		/// </summary>
		public int lAAB(int quoteLevel)
		{
			switch (quoteLevel)
			{
			case 2:
				return level2Delay;
			case 4:
				return level4Delay;
			default:
				return level1Delay;
			}
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
