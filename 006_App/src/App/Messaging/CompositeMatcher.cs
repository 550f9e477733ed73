/*
 * Combines several matchers so that a message stream completes only once every one of them has
 * matched. Under a lock on the list, each call removes the inner matchers the message satisfies
 * and returns true only on the call that empties the list, with that matcher's comment; an empty
 * list never matches.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;
    using System.Collections.Generic;

    internal class CompositeMatcher : OrderMatcher
    {
        private List<OrderMatcher> matchers;

        internal CompositeMatcher()
        {
            this.matchers = new List<OrderMatcher>();
        }

        public override bool Matches(Message message, out string comment)
        {
            lock (this.matchers)
            {
                for (int i = 0; i < this.matchers.Count; i++)
                {
                    if (this.matchers[i].Matches(message, out comment))
                    {
                        this.matchers.RemoveAt(i--);
                        if (this.matchers.Count == 0)
                        {
                            return true;
                        }
                    }
                }
                comment = "";
                return false;
            }
        }
    }
}
