/*
 * Builds query URLs for Trading Central requests. The base class holds the credentials, base
 * address, product, days and last-only flag, and lists the common query parameters. Subclasses add
 * their own parameters by overriding QueryParameters, and Url joins them all onto the base
 * address.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TradingCentralClient
{
    public abstract class TradingCentralRequest
    {
        /// <summary>
        /// Always null, so every URL carries an empty type_product parameter.
        /// </summary>
        private string Type_Product => null;
        private string Partner { get; set; }
        private string Token { get; set; }
        private string BaseAddress { get; set; }
        public string Product { get; set; }
        /// <summary>
        /// Default look-back of 7 days; the alert and candlestick requests change it to 14.
        /// </summary>
        public int Days { get; set; } = 7;
        public bool LastOnly { get; set; }

        /// <summary>
        /// A new collection is built on each read, so overrides can Add to it without changing
        /// later URLs.
        /// </summary>
        protected virtual NameValueCollection QueryParameters =>
            new NameValueCollection()
           {
               {"culture", Charting.Localization2.CurrentLocale},
               {"type_product", Type_Product},
               {"product", Product},
               {"days", Days.ToString()},
               {"partner", Partner},
               {"token", Token}
           };

        /// <summary>
        /// Example: product EUR/USD and days 7 put "product=EUR%2FUSD&amp;days=7" among the
        /// parameters. The trailing &amp; is then removed, and the string replaces any query
        /// already in the base address.
        /// </summary>
        public string Url
        {
            get
            {
                var nvc = QueryParameters;

                string parametersUrl = String.Empty;

                foreach (string key in nvc.AllKeys)
                {
                    // Values are URL encoded before joining; a null value gives "key=" with nothing after it.
                    parametersUrl += key + "=" + Uri.EscapeDataString(nvc[key] ?? String.Empty) + "&";
                }

                if (!String.IsNullOrEmpty(parametersUrl) && parametersUrl.Length > 0)
                {
                    parametersUrl = parametersUrl.Remove(parametersUrl.Length - 1);
                }

                var address = new UriBuilder(BaseAddress);
                address.Query = parametersUrl;

                return address.ToString();
            }
        }

        public override string ToString()
        {
            return Url;
        }

        public TradingCentralRequest(string token, string partnerId, string address)
        {
            Token = token;
            Partner = partnerId;
            BaseAddress = address;
        }
    }

    /// <summary>
    /// Класс отвечает за параметры запроса алертов
    /// </summary>
    public class AlertsRequest : TradingCentralRequest
    {
        /// <summary>
        /// last_only is written with bool.ToString, so it reads True or False.
        /// </summary>
        protected override NameValueCollection QueryParameters
        {
            get
            {
                NameValueCollection result = base.QueryParameters;
                result.Add("last_only", LastOnly.ToString());

                return result;
            }
        }

        public AlertsRequest(string token, string partnerId, string address) : base(token, partnerId, address)
        {
            // Replaces the base default of 7 days.
            Days = 14;
        }
    }

    /// <summary>
    /// Класс отвечает за параметры запроса свечей
    /// </summary>
    public class CandlestickRequest : TradingCentralRequest
    {
        protected override NameValueCollection QueryParameters
        {
            get
            {
                NameValueCollection result = base.QueryParameters;
                result.Add("last_only", LastOnly.ToString());
                return result;
            }
        }

        /// <summary>
        /// Like the alerts request, defaults to 14 days and adds last_only.
        /// </summary>
        public CandlestickRequest(string token, string partnerId, string address) : base(token, partnerId, address)
        {
            Days = 14;
        }
    }
}
