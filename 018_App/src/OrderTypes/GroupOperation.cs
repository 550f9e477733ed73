/*
 * Holds the per-account state of one group order: the account, its group and settings, an
 * operation code, and per-instrument dictionaries of quantities, sequences, counts and product
 * types. The properties expose these same fields under other names, so a write through either name
 * reaches the same storage.
 */
using System.Collections.Generic;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;

namespace OrderTypes
{
    public partial class GroupOperation
    {
        #region public vars

        public string account;
        public AccountGroup group;
        public MamAccountSettings accountSettings;
        public int operation;
        public Dictionary<InstrumentDescription, OrderQuantity> balances = new Dictionary<InstrumentDescription, OrderQuantity>();
        public Dictionary<InstrumentDescription, TimedSequence> sequences = new Dictionary<InstrumentDescription, TimedSequence>();
        public Dictionary<InstrumentDescription, int> counts = new Dictionary<InstrumentDescription, int>();
        public Dictionary<InstrumentDescription, com.TalnoNor.Trading.cache.ProductType> productTypes = new Dictionary<InstrumentDescription, com.TalnoNor.Trading.cache.ProductType>();
        public int lastSequence = -1;
        public bool isProcessed;

        #endregion

        // The fields under the names the order ticket reads them by.
        public string AccountName => account;

        public AccountGroup Group => group;

        public MamAccountSettings GroupItem
        {
            get { return accountSettings; }
            set { accountSettings = value; }
        }

        /// <summary>
        /// Set for an account the group order passes over.
        /// </summary>
        public bool IsSkipped
        {
            // IsSkipped reads and writes the isProcessed field.
            get { return isProcessed; }
            set { isProcessed = value; }
        }

        public Dictionary<InstrumentDescription, TimedSequence> TimeInForces => sequences;

        public Dictionary<InstrumentDescription, com.TalnoNor.Trading.cache.ProductType> ProductTypes => productTypes;

        public GroupOperation(string account, AccountGroup group, int operation)
        {
            this.account = account;
            this.group = group;
            this.operation = operation;
        }

        /// <summary>
        /// Creates the instrument's quantity entry on first use, then overwrites both values scaled
        /// by koef. For example, amount 10 and disclosed 4 with koef 0.5 store 5 and 2.
        /// </summary>
        public void SetAmounts(InstrumentDescription symbol, double amount, double disclosedQty, double koef)
        {
            if (!balances.ContainsKey(symbol))
                balances.Add(symbol, new OrderQuantity());
            balances[symbol].Quantity = amount * koef;
            balances[symbol].DisclosedQuantity = disclosedQty * koef;
        }

    }
}
