using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.message;
using App.Alerts;

namespace ExternalLinking
{
    /// <summary>
    /// External Link Manager
    /// </summary>
    public class ExternalLinkCache
    {
        private const int ExternalLinkCreateCode = 492;
        private const int ExternalLinkRemoveCode = 493;

        /// <summary>
        /// Keyed by link id; a concurrent dictionary lets messages be applied while another thread
        /// lists the links.
        /// </summary>
        private readonly ConcurrentDictionary<long, ExternalLinkBase> _links = new ConcurrentDictionary<long, ExternalLinkBase>();

        /// <summary>
        /// Get the sorted list of External Link
        /// </summary>
        public List<ExternalLinkBase> GetSortedLinks()
        {
            // The copy is a snapshot, so callers may sort and hold it while the cache changes.
            var listExternalLink = new List<ExternalLinkBase>(_links.Values);
            listExternalLink.Sort((x, y) => x.Id.CompareTo(y.Id));
            return listExternalLink;
        }

        /// <summary>
        /// Trigger when the external link is updated.
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// Add or remove the external link by the message.
        /// </summary>
        public void ApplyMessage(Message msg)
        {
            if (msg.Code == ExternalLinkCreateCode)
            {
                var c = (ExternalLinkMessage) msg;
                // A create for an id already held replaces the old link.
                _links[c.LinkId] = ExternalLinkBase.CreateFromMessage(c);
            }
            else if (msg.Code == ExternalLinkRemoveCode)
            {
                ExternalLinkBase link;
                // Removing an unknown id is ignored.
                _links.TryRemove(((ExternalLinkRemoveMessage)msg).RemovedLinkId,out link);
            }
            // Changed fires for every message, even ones with other codes or that changed nothing.
            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// Clear all the added external links.
        /// </summary>
        public void ClearLinks()
        {
            // Clearing does not raise Changed, so listeners keep showing old links until the next
            // message.
            _links.Clear();
        }
    }
}
