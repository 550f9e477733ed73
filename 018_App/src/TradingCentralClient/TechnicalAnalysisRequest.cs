/*
 * Builds a technical-analysis request whose query parameters are the base request's parameters
 * plus a term and a last-only flag.
 */
using com.TalnoNor.Trading.TradingCentral;

namespace TradingCentralClient
{
    public class TechnicalAnalysisRequest : TradingCentralRequest
    {
        private Term term;
        public Term Term {
            get => term;
            set => term = value;
        }

        protected override System.Collections.Specialized.NameValueCollection QueryParameters {
            get {
                // Starting from the base collection keeps the inherited parameters ahead of the
                // two added here.
                var collection = base.QueryParameters;

                // The term is sent as the text the description helper returns for it.
                collection.Add("term", Charting3.EnumDescriptionHelper.GetDescription(term));
                collection.Add("last_ta", LastOnly.ToString());

                return collection;
            }
        }

        public TechnicalAnalysisRequest(string token, string partnerId, string address)
        : base(token, partnerId, address)
        {
        }
    }
}
