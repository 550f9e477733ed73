/*
 * Groups information contents under a request kind that is fixed at construction. It turns each
 * content into a JSON string through that content's own Serialize, keeping the list order.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.commons.messages;

namespace App.Messages
{
    public class InformationMessage
    {
        private List<InformationMessageContent> contents = new List<InformationMessageContent>();

        private ContentRequestKind messageType;

        public InformationMessage(ContentRequestKind type)
        {
            MessageType = type;
        }

        public List<InformationMessageContent> Contents
        {
            get { return contents; }
            set { contents = value; }
        }

        public ContentRequestKind MessageType
        {
            get { return messageType; }
            private set { messageType = value; }
        }

        /// <summary>
        /// Throws if Contents was set to null or holds a null element; an empty list yields an
        /// empty result.
        /// </summary>
        public List<string> SerializeContents()
        {
            return contents.Select(x => x.Serialize()).ToList();
        }
    }
}
