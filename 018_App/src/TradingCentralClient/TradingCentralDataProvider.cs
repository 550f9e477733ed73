/*
 * Fetches Trading Central reports over HTTP and turns the XML reply into a ReportCollection. The
 * constructor builds three request objects from the shared ExternalLink settings, and the Product
 * setter passes the product to all of them. GetReportsAsync picks one request by data type,
 * downloads its URL and parses the text.
 */
using com.TalnoNor.Trading.TradingCentral;
using CommonLib.ExternalLinks;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace TradingCentralClient
{
    public class TradingCentralDataProvider
    {
        /// <summary>
        /// Read only by the constructor, so it must be assigned before a provider is created. If it
        /// is null, the requests get a null token, partner and address.
        /// </summary>
        public static TradingCentralExternalLink ExternalLink;
        public readonly TechnicalAnalysisRequest TechnicalAnalysisQuery;
        public readonly AlertsRequest AlertsQuery;
        public readonly CandlestickRequest CandlestickQuery;

        string _product;
        public string Product
        {
            get { return _product; }
            set
            {
                _product = value;
                // One chained assignment keeps all three requests on the same product.
                TechnicalAnalysisQuery.Product = AlertsQuery.Product = CandlestickQuery.Product = value;
            }
        }

        public TradingCentralDataProvider()
        {
            string token = ExternalLink?.Token;
            string partnerId = ExternalLink?.PartnerID;

            TechnicalAnalysisQuery = new TechnicalAnalysisRequest(token, partnerId, ExternalLink?.TechnicalAnalysis);
            AlertsQuery = new AlertsRequest(token, partnerId, ExternalLink?.Alerts);
            CandlestickQuery = new CandlestickRequest(token, partnerId, ExternalLink?.Candlestick);
        }

        /// <summary>
        /// Network exceptions from the download are not caught here and reach the caller. A data
        /// type with no matching request returns null.
        /// </summary>
        public async Task<ReportCollection> GetReportsAsync(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.TechnicalAnalysis:
                    return GetClass(await GetDataFromRequest(TechnicalAnalysisQuery));
                case DataType.Alert:
                    return GetClass(await GetDataFromRequest(AlertsQuery));
                case DataType.Candlestick:
                    return GetClass(await GetDataFromRequest(CandlestickQuery));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null for empty text. If XML parsing fails, it logs the text inside an
        /// error_message tag when the reply has one, otherwise the exception, and then returns
        /// null.
        /// </summary>
        private ReportCollection GetClass(string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    using (StringReader responseStream = new StringReader(response))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ReportCollection));

                        return serializer.Deserialize(responseStream) as ReportCollection;
                    }
                }
                catch (Exception e)
                {
                    string message;
                    if (ErrorMessage(response, out message))
                    {
                        com.TalnoNor.Trading.util.Utils.Log(message, OrderTypes.QuoteField2.Mistake);
                    }
                    else
                    {
                        com.TalnoNor.Trading.util.Utils.LogException(e, "TradingCentralDataProvider::GetDataFromRequest");
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the text between the first opening tag and the first closing tag, e.g.
        /// "&lt;error_message&gt;Bad token&lt;/error_message&gt;" gives "Bad token". Returns false
        /// when either tag is missing or the text between them is empty.
        /// </summary>
        private bool ErrorMessage(string response, out string errorMessage)
        {
            const string firstTag = "<error_message>";
            const string lastTag = "</error_message>";

            if (response.Contains(firstTag) && response.Contains(lastTag))
            {
                int start = response.IndexOf(firstTag) + firstTag.Length;
                int length = response.IndexOf(lastTag) - start;

                errorMessage = response.Substring(start, length);
            }
            else
            {
                errorMessage = null;
            }

            return !string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// The URL comes from the request's ToString. Only an OK status reads the body; any other
        /// status that returns normally yields null.
        /// </summary>
        private async Task<string> GetDataFromRequest(TradingCentralRequest tradingCentralRequest)
        {
            WebRequest request = WebRequest.Create(tradingCentralRequest.ToString());
            using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var stream = response.GetResponseStream())
                    using (var streamReader = new StreamReader(stream))
                    {
                        return await streamReader.ReadToEndAsync();
                    }
                }
            }

            return null;
        }
    }
}
