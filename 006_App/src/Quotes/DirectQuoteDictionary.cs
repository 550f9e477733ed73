/*
 * Keeps a table keyed by tradable id text, then by quote route id, with entries set to 2, and uses
 * it to turn Quote1Message values into Quote2Message output. BuildQuote2 adds entries,
 * RemoveDenied deletes them and ConvertQuote reads them, so all three depend on the one shared
 * dictionary. EmulatorBase separately holds an IPortfolio for subclasses that implement
 * ApplyPosition.
 */
using System;
using System.Collections.Generic;
using App.Decoders;
using CashPricing;
using Gateway;
using TalnoNor.Messages;
using com.TalnoNor.Trading.message;

namespace Quotes
{
    #region Class QuoteDenyTable
    internal class QuoteDenyTable
    {
        private Dictionary<string, Dictionary<int, int>> denyTable = new Dictionary<string, Dictionary<int, int>>();

        public Dictionary<string, Dictionary<int, int>> DenyTable
        {
            get { return denyTable; }
        }

        /// <summary>
        /// Acts only when bit value 2 of Counter is set: it records the route as 2 for the tradable
        /// and then converts the matching cached quote. It returns null when the bit is clear, when
        /// the decoder is not a ClientContext, or when no cached quote exists for that route and
        /// tradable.
        /// </summary>
        public Quote2Message BuildQuote2(IRouteDirectory FMsgDecoder, TradableRequestFields group, short ErrorCode)
        {
            if ((group.Counter & 2) == 2)
            {
                string tradableId = group.GetTradableIdText();
                int quoteRouteId = group.GetQuoteRouteId();
                if (!denyTable.TryGetValue(tradableId, out var value))
                {
                    denyTable[tradableId] = value = new Dictionary<int, int>();
                }

                value[quoteRouteId] = 2;
                // The cache is keyed by route id, then by tradable id. The cached message itself
                // is given the ids and passed on, so the change stays in the cache.
                if (FMsgDecoder is ClientContext context && ((Quote1Decoder)(object)context.GetFallbackDecoder(1)).quoteCache.TryGetValue(quoteRouteId, out var value2) && value2.ContainsKey(tradableId))
                {
                    Quote1Message quote1Message = value2[tradableId];
                    quote1Message.TradableId = tradableId;
                    quote1Message.QuoteRouteId = quoteRouteId;
                    if (denyTable.Count <= 0)
                    {
                        return null;
                    }

                    return Quote2Message.GetQute2MessagesFromQuote1ByDenyTable(quote1Message, denyTable);
                }
            }

            return null;
        }

        public void RemoveDenied(TradableRequestFields group)
        {
            // Only an entry equal to 2 is removed. The tradable's inner dictionary is kept even
            // when it becomes empty, so DenyTable.Count does not drop.
            if (denyTable.TryGetValue(group.GetTradableIdText(), out var value) && value.TryGetValue(group.GetQuoteRouteId(), out var value2) && value2 == 2)
            {
                value.Remove(group.GetQuoteRouteId());
            }
        }

        public Quote2Message ConvertQuote(QuoteMessage qm)
        {
            // Only code 1 messages are converted, by casting them to Quote1Message; others, or an
            // empty table, give null.
            if (qm.Code == 1 && DenyTable.Count > 0)
            {
                return Quote2Message.GetQute2MessagesFromQuote1ByDenyTable((Quote1Message)(object)qm, DenyTable);
            }

            return null;
        }
    } // end class
    #endregion
}

namespace Emulation
{
    /// <summary>
    /// Stores the portfolio for subclasses, which define how ApplyPosition changes it.
    /// </summary>
    internal abstract class EmulatorBase
    {
        protected CashPricing.IPortfolio emulator;

        public EmulatorBase(CashPricing.IPortfolio emulator)
        {
            this.emulator = emulator;
        }

        public abstract void ApplyPosition(ExecutionParams posParams);
    } // end class
}
