/*
 * Keeps the plan fields of the latest balance interest message and the latest rate for each asset
 * it has carried. Apply copies PlanId, Version, PlanName and Description into the tracker's
 * properties, then for each asset entry either updates the stored AssetInterest in place or adds a
 * new one. GetInterest reads a stored rate back. Rates persist across messages, so an asset left
 * out of a later message keeps its earlier rate.
 */
using System.Collections.Concurrent;
using System;
using System.Runtime;
using App.Alerts;

namespace OrderTypes
{
    public class InterestTracker
    {
        private long identifier = 0;
        private int kind = 0;
        private string title = null;
        private string code = null;


        public long Identifier
        {
            get
            {
                return identifier;
            }
            private set
            {
                identifier = value;
            }
        }

        public int Kind
        {
            get
            {
                return kind;
            }
            private set
            {
                kind = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            private set
            {
                title = value;
            }
        }

        public string getName()
        {
            return Title;
        }

        public string Code
        {
            get
            {
                return code;
            }
            private set
            {
                code = value;
            }
        }

        /// <summary>
        /// Keyed by asset id. Apply only adds or updates entries and never removes them, so the map
        /// only grows.
        /// </summary>
        private readonly ConcurrentDictionary<int, AssetInterest> interestLastPrices = new ConcurrentDictionary<int, AssetInterest>();

        public void Apply(InterestsOnBalanceMessage interestMessage)
        {
            // The plan fields are overwritten on every call, even when the message has no assets,
            // so they describe the last message applied.
            Identifier = interestMessage.PlanId;
            Kind = interestMessage.Version;
            Title = interestMessage.PlanName;
            Code = interestMessage.Description;

            for (int i = 0; i < interestMessage.Assets.Count; i++)
            {
                int assetId = interestMessage.Assets[i].AssetId;

                double interestValue = interestMessage.Assets[i].Rate;

                AssetInterest value;
                // An existing entry is changed rather than replaced, so anyone holding that
                // AssetInterest sees the new rate. If one message lists the same asset id twice,
                // the first adds the entry and the later one overwrites it.
                if (interestLastPrices.TryGetValue(assetId, out value))
                {
                    value.Update(interestValue);
                }
                else
                {
                    interestLastPrices[assetId] = new AssetInterest(assetId, interestValue);
                }
            }
        }

        /// <summary>
        /// Returns the last rate applied for the asset, or 0 if no message has carried it, so an
        /// unknown asset reads the same as a zero rate.
        /// </summary>
        public double GetInterest(int assetId)
        {
            AssetInterest value;
            if (interestLastPrices.TryGetValue(assetId, out value))
            {
                return value.Value;
            }
            return 0;
        }
    }

    /// <summary>
    /// Mutable rate holder: AssetId is set only by the constructor, and Value changes only through
    /// Update.
    /// </summary>
    public class AssetInterest
    {
        int interestId = 0;
        double interestPrice = 0;

        public int AssetId
        {
            get
            {
                return interestId;
            }
            private set
            {
                interestId = value;
            }
        }

        public double Value
        {
            get
            {
                return interestPrice;
            }
            private set
            {
                interestPrice = value;
            }
        }

        public AssetInterest(int assetId, double interestValue)
        {
            AssetId = assetId;
            Update(interestValue);
        }

        public void Update(double interestValue)
        {
            Value = interestValue;
        }
    }
}
