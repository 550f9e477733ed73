/*
 * Holds one trading idea built from a report message, together with the accounts subscribed to it.
 * Update copies the message's id, title and four other fields into the read-only properties,
 * decoding the chart image from a byte field. Name, Description, the counts and Status are plain
 * fields that Update never touches. Subscriptions maps each account to its entry, and
 * HasActiveSubscription, HasAccount and Accounts all read from that dictionary.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ap;
using static com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus;
using chm = App.Alerts.ReportMessage;

namespace TradingIdeas
{
    public class TradingIdea
    {
        public long Id;
        public string Title { get; private set; }

        public string Summary { get; private set; }

        public string Symbol { get; private set; }

        public Image Chart { get; private set; }

        public string Note { get; private set; }

        /// <summary>
        /// A new idea starts as Subscribed, whatever its entries say.
        /// </summary>
        public com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus SubscriptionState = com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategySubscriptionStatus.Subscribed;

        public string Name;
        public string Description;
        public int SubscriberCount;
        public int SignalCount;
        public bool IsPublic;
        public com.TalnoNor.Trading.cache.TradingIdeas.TradingStrategyStatus Status;

        public readonly Dictionary<Account, SubscriptionEntry> Subscriptions = new Dictionary<Account, SubscriptionEntry>();

        public TradingIdea() { }

        public TradingIdea(chm msg) : this()
        {
            Update(msg);
        }

        public void Update(chm msg)
        {
            Id = msg.session;
            Title = msg.Title;
            Summary = msg.domain;
            Symbol = msg.name;
            Chart = ToImage(msg.last_cert_md5);
            Note = msg.alt_name;
        }

        /// <summary>
        /// False for an idea with no subscriptions.
        /// </summary>
        public bool HasActiveSubscription => Subscriptions.Any(s => s.Value.IsSubscribed);

        /// <summary>
        /// Compares each entry's own Account field, not the dictionary key.
        /// </summary>
        public bool HasAccount(Account acc) => Subscriptions.Any(s => s.Value.Account == acc);

        /// <summary>
        /// This is the dictionary's live key view, so it reflects later changes.
        /// </summary>
        public IEnumerable<Account> Accounts => Subscriptions.Keys;

        /// <summary>The idea card's names: the analyst (Summary holds the wire's Name), his company (Symbol holds
        /// TradingSystemCompanyName) and his logo (Chart, decoded from the message's raw bytes).</summary>
        public string GetAuthorName() { return Summary; }

        /// <summary>
        /// Update fills Symbol from the message's name field.
        /// </summary>
        public string GetCompanyName() { return Symbol; }

        public Image GetLogo() { return Chart; }

        public override string ToString()
        {
            return string.Format("{0}, Subs: {1}, Signals: {2}", Name, SubscriberCount, SignalCount);
        }

        private Image ToImage(byte[] byteArrayIn)
        {
            Image ingotImage = null;

            // A missing or empty byte array yields no image rather than an exception.
            if (byteArrayIn == null || byteArrayIn.Length == 0)
            {
                return ingotImage;
            }

            // The stream stays open for the lifetime of the decoded image, which reads from it.
            MemoryStream ms = new MemoryStream(byteArrayIn);
            {
                // Bytes that cannot be decoded as an image are swallowed, and the chart stays
                // null.
                try
                {
                    ingotImage = Image.FromStream(ms);
                }
                catch { }
            }

            return ingotImage;
        }
    }
}
