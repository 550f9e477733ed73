/*
 * Reads the funding operations visible through TradeApiClient as XML and turns them into a map
 * from id to name, and passes account operation items to the same client for import.
 * AccountOperationItem is a plain record of text fields that numbers each instance as it is
 * created.
 */
using System;
using System.Collections.Generic;
using TradeHistory;
using Charting2;
using System.Linq;
using Charting;
using System.Xml;

namespace App.Operations 
{
    public class OperationCatalog : IOperationCatalog
    {
        /// <summary>
        /// One client is created per catalog, bound to TradeApplication.Instance, and both methods
        /// use it.
        /// </summary>
        readonly TradeApiClient _ApiClient = new TradeApiClient(TradeApplication.Instance);
        
        public string FormatOperation(AccountOperationItem accountOperationItemData)
        {
            return _ApiClient.ImportAccountOperation(accountOperationItemData);
        }

        public Dictionary<int, string> LoadOperations()
        {

            var operationIdAndName = new Dictionary<int, string>();
            try
            {

                var operationsXml = _ApiClient.GetVisibleFundingOperations();

                var doc = new XmlDocument();
                // With no resolver, external resources that the document refers to are not fetched
                // while it loads.
                doc.XmlResolver = null;
                doc.LoadXml(operationsXml);
                var operationNodeList = doc.GetElementsByTagName("operation");
                for (var i = 0; i < operationNodeList.Count; i++)
                {
                    // An id that does not parse stays 0, so such an entry is stored under key 0.
                    // An element with no id attribute is skipped, and for a repeated id the first
                    // name is kept.
                    int operationId = 0;
                    int.TryParse(operationNodeList[i].Attributes["id"]?.Value, out operationId);
                    if (operationNodeList[i].Attributes["id"] != null && !operationIdAndName.ContainsKey(operationId))
                    {
                        // The element's inner XML is passed through translation to give the
                        // display name.
                        string operationName = Localization2.TranslateProperty(operationNodeList[i].InnerXml);
                        operationIdAndName.Add(operationId, operationName);
                    }
                }

                // Rebuilds the map from its entries sorted by ascending id.
                operationIdAndName = operationIdAndName.OrderBy(key => key.Key).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
            }
            catch (Exception)
            {
                throw;
            }

            return operationIdAndName;
        }
    }

    public class AccountOperationItem
    {
        private static int _nextNumber;
        /// <summary>
        /// Each new item takes the current counter value and then advances it, so the first item
        /// gets 0 and the next gets 1.
        /// </summary>
        public int InstanceId { get; private set; } = _nextNumber++;

        public string Title { get; set; } 
        public string Subtitle { get; set; }
        public string Category { get; set; }
        public string Comment { get; set; }
        public string Note { get; set; }
        public string Reference { get; set; }
        public string Owner { get; set; }
        public string Status { get; set; }
        public string Source { get; set; }
        public string Target { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Remark { get; set; }
    }
}
