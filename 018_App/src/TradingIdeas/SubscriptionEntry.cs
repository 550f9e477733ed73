/*
 * Models one subscription to a trading strategy, filled from a status message. The message's
 * account id becomes SignalId, and its status is cast to the subscription status enum. Apply sets
 * only those two fields, so Account and Profitability keep whatever was assigned elsewhere.
 * Entries sort by SignalId, then Status, then Profitability.
 */
using com.TalnoNor.Trading.cache;
using System;
using ap;
using static com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus;
using chj = App.Alerts.AccountStatusMessage;

namespace TradingIdeas
{
    public class SubscriptionEntry : IComparable<SubscriptionEntry>
    {
        public long SignalId;
        public Account Account;
        public com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus Status;
        public double Profitability;

        public SubscriptionEntry(chj msg)
        {
            Apply(msg);
        }

        public void Apply(chj msg)
        {
            SignalId = msg.AccountId;
            Status = (com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus)msg.Status;
        }

        /// <summary>
        /// True only for the Subscribed status.
        /// </summary>
        public bool IsSubscribed => Status == com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus.Subscribed;

        public override string ToString()
        {
            return string.Format("{0}: {1}", Account.AccountLogin, Status);
        }

        public int CompareTo(SubscriptionEntry other)
        {
            if (ReferenceEquals(this, other)) return 0;
            // A null other sorts before this entry.
            if (other == null) return 1;

            var res = SignalId.CompareTo(other.SignalId);
            if (res != 0) return res;

            res = Status.CompareTo(other.Status);
            if (res != 0) return res;

            return Profitability.CompareTo(other.Profitability);
        }
    }
}
