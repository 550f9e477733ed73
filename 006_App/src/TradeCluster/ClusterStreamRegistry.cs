using System.Collections.Generic;
using App.Trading.Gateway;
using LorbeVik.Connection;

namespace TradeCluster
{
    /// <summary>
    /// The streams of a cluster connection, each with its node's mapping: all streams, the streams
    /// requests are routed to by their key, and the quote streams with the quote routes each
    /// serves.
    /// </summary>
    internal class ClusterStreamRegistry
    {
        internal readonly Dictionary<IVendorObject, StreamMapping> m_vendorStreamsList = new Dictionary<IVendorObject, StreamMapping>();

        internal readonly Dictionary<IVendorObject, StreamMapping> m_vendorKeyStreamDictionary = new Dictionary<IVendorObject, StreamMapping>();

        internal readonly Dictionary<IVendorObject, StreamMapping> m_messagesProcessorAndVendorStreamsList = new Dictionary<IVendorObject, StreamMapping>();

        /// <summary>
        /// How many streams the login connects. Each stream is added on its own connect thread, so
        /// one may end its transfer before another is added.
        /// </summary>
        internal int ExpectedStreams;

        /// <summary>
        /// The mapping of a stream, or null for a stream not added.
        /// </summary>
        internal StreamMapping this[IVendorObject stream]
        {
            get
            {
                lock (this.m_vendorStreamsList)
                {
                    StreamMapping mapping;
                    return stream != null && this.m_vendorStreamsList.TryGetValue(stream, out mapping) ? mapping : null;
                }
            }
        }

        /// <summary>
        /// Adds the stream of the node with the given id; a stream that serves quotes also takes
        /// part in the quote routing.
        /// </summary>
        internal void AddStream(IVendorObject stream, int nodeId)
        {
            StreamMapping mapping = new StreamMapping(nodeId);
            lock (this.m_vendorStreamsList)
            {
                this.m_vendorStreamsList[stream] = mapping;
            }
            lock (this.m_vendorKeyStreamDictionary)
            {
                this.m_vendorKeyStreamDictionary[stream] = mapping;
            }
            if ((stream.Mode & ServerConnectionMode.Quote) == ServerConnectionMode.Quote)
            {
                lock (this.m_messagesProcessorAndVendorStreamsList)
                {
                    this.m_messagesProcessorAndVendorStreamsList[stream] = mapping;
                }
            }
        }

        internal void Clear()
        {
            lock (this.m_vendorStreamsList)
            {
                this.m_vendorStreamsList.Clear();
            }
            lock (this.m_vendorKeyStreamDictionary)
            {
                this.m_vendorKeyStreamDictionary.Clear();
            }
            lock (this.m_messagesProcessorAndVendorStreamsList)
            {
                this.m_messagesProcessorAndVendorStreamsList.Clear();
            }
        }

        /// <summary>
        /// The stream has ended its initial transfer.
        /// </summary>
        internal void MarkTransferFinished(IVendorObject stream)
        {
            StreamMapping mapping = this[stream];
            if (mapping != null)
            {
                mapping.m_bTransferFinished = true;
            }
        }

        /// <summary>
        /// Whether every stream of the login has ended its initial transfer.
        /// </summary>
        internal bool IsTransferFinished()
        {
            lock (this.m_vendorStreamsList)
            {
                if (this.m_vendorStreamsList.Count < this.ExpectedStreams)
                {
                    return false;
                }
                foreach (StreamMapping mapping in this.m_vendorStreamsList.Values)
                {
                    if (!mapping.m_bTransferFinished)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
