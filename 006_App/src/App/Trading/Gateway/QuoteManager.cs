using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using MessageDecoder = App.Decoders.ClientContext;
using SubscriptionItem = TalnoNor.Messages.TradableRequestFields;
using QuoteReloadRequest = TalnoNor.Messages.ContractTypeRequest;
using SubscriptionAction = Connections.SubscriptionAction;
using Switch = TalnoNor.Messages.Switch;

namespace App.Trading.Gateway
{
    /// <summary>
    /// The per-server processor's side of the quote subscriptions: what a subscription answer
    /// turns into, and the table by which the level 1 decoder derives depth quotes (no message of
    /// the protocol fills it, so it stays empty and the decoder derives none).
    /// </summary>
    internal class QuoteManager
    {
        private readonly ZaltalixGateway gateway;

        private readonly Dictionary<string, Dictionary<int, int>> advancedTable = new Dictionary<string, Dictionary<int, int>>();

        public QuoteManager(ZaltalixGateway gateway)
        {
            this.gateway = gateway;
        }

        public Dictionary<string, Dictionary<int, int>> AdvancedTable
        {
            get { return this.advancedTable; }
        }

        /// <summary>
        /// A refused subscription closes the instrument's book: the depth quote it returns says so
        /// (error code in the source), for the route and tradable id the request named.
        /// </summary>
        public Quote2Message CreateErrorQuote(MessageDecoder decoder, SubscriptionItem item, short errorCode)
        {
            if (item == null || item.Instrument == null)
            {
                return null;
            }

            Quote2Message quote = new Quote2Message();
            quote.Type = QuoteMessage.QUOTE_LEVEL2;
            quote.TradableId = item.GetTradableIdText();
            quote.QuoteRouteId = item.GetQuoteRouteId();
            quote.Closed = true;
            quote.Source = errorCode.ToString();
            return quote;
        }

        /// <summary>
        /// Asks the server to send the instrument's depth again (the reload request for one
        /// instrument).
        /// </summary>
        public void RefreshQuote(SubscriptionItem item)
        {
            QuoteReloadRequest request = new QuoteReloadRequest();
            request.SetContractType((Switch)(byte)SubscriptionAction.Subscribe);
            SubscriptionItem group = new SubscriptionItem();
            group.SetTradableId(item.GetTradableIdText());
            group.SetQuoteRouteId(item.GetQuoteRouteId());
            group.SetRequestType(item.GetRequestType());
            request.Fields.AddGroup(group);
            this.gateway.SendRequest(request);
        }
    }
}
