/*
 * Holds a private list of ContentItem documents that grows only through AddDocument.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using EntitlementSubscriptions;

namespace App.Alerts
{
	public class DocumentsMessage : Message
	{
		private readonly List<ContentItem> documents = new List<ContentItem>();

        public DocumentsMessage()
        {
            Code = 127;
        }

        public List<ContentItem> GetDocuments()
        {
            // Returns a new list on each call, so callers can change it freely, but the
            // ContentItem objects inside are shared with the message.
            return new List<ContentItem>(documents);
        }

        public void AddDocument(ContentItem document)
        {
            documents.Add(document);
        }
	}
}
