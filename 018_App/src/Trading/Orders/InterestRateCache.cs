/*
 * Keeps the most recent interest values per asset id, built up from InterestMessage updates. Apply
 * copies the message's header fields and then upserts each item. Existing AssetInterest objects
 * are updated in place, new ids get a new entry, and ids absent from the message keep their
 * earlier values. The getters read a single value and fall back to 0 for unknown ids.
 */
using System.Collections.Concurrent;
using ap;

namespace Trading.Orders
{
    public class InterestRateCache
    {
        #region Properties

        private long messageId;
        private int sourceId;
        private string currency;
        private string exchange;

        public long MessageId
        {
            get { return this.messageId; }
            private set { this.messageId = value; }
        }

        public int SourceId
        {
            get { return this.sourceId; }
            private set { this.sourceId = value; }
        }

        public string Currency
        {
            get { return this.currency; }
            private set { this.currency = value; }
        }

        public string Exchange
        {
            get { return this.exchange; }
            private set { this.exchange = value; }
        }
        #endregion Properties

        #region Fields
        /// <summary>
        /// Keyed by asset id. Entries are created by Apply and never removed by this class.
        /// </summary>
        private readonly ConcurrentDictionary<int, AssetInterest> interests = new ConcurrentDictionary<int, AssetInterest>();
        #endregion Fields

        #region Methods
        public void Apply(InterestMessage interestMessage)
        {
            this.MessageId = interestMessage.MessageId;
            this.SourceId = interestMessage.SourceId;
            this.Currency = interestMessage.Currency;
            this.Exchange = interestMessage.Exchange;

            // Items are applied in list order, so if one asset id appears twice, the later item's
            // values remain.
            for (int i = 0; i < interestMessage.Items.Count; ++i)
            {
                int assetId = interestMessage.Items[i].AssetId;
                double value = interestMessage.Items[i].Value;
                double negativeInsterestValue = interestMessage.Items[i].NegativeValue;

                AssetInterest currency;
                if (this.interests.TryGetValue(assetId, out currency))
                {
                    currency.Update(value, negativeInsterestValue);
                }
                else { this.interests[assetId] = new AssetInterest(assetId, value, negativeInsterestValue); }
            }
        }

        public double GetInterest(int assetId)
        {
            AssetInterest currency;
            if (this.interests.TryGetValue(assetId, out currency))
            {
                return currency.InterestValue;
            }
            // An unknown id and an id stored with interest 0 both return 0, so callers cannot tell
            // them apart here.
            return 0;
        }

        public double GetNegativeInterest(int assetId)
        {
            AssetInterest currency;
            if (this.interests.TryGetValue(assetId, out currency))
            {
                return currency.NegativeInterestValue;
            }
            return 0;
        }
        #endregion Methods
    }
}
