/*
 * Tracks message streams by cluster node. Each stream gets a ClusterNode record holding its node
 * id and a closed flag. The record is filed in the primary or the secondary map, depending on the
 * stream's connection mode, and also in a combined map. The registry's methods lock each map on
 * the map itself.
 */
using System;
using System.Collections.Generic;
using LorbeVik.Connection;
using Messages3;

namespace ClusterConnection
{
    /// <summary>
    /// Starts open with an empty member list; the node id is fixed by the constructor, since its
    /// setter is private.
    /// </summary>
    internal class ClusterNode
    {
        private int nodeId;
        internal bool IsClosed;

        internal List<int> Members;

        internal string Host;

        public int NodeId
        {
            get
            {
                return this.nodeId;
            }
            private set
            {
                this.nodeId = value;
            }
        }

        internal ClusterNode(int clusterNodeId)
        {
            NodeId = clusterNodeId;
            this.Members = new List<int>();
        }
    }

    internal partial class StreamRegistry
    {
        internal Action Changed;

        internal StreamRegistry()
        {
            primaryStreams = new Dictionary<MessageStream, ClusterNode>();
            secondaryStreams = new Dictionary<MessageStream, ClusterNode>();
            allStreams = new Dictionary<MessageStream, ClusterNode>();
        }

        internal Dictionary<MessageStream, ClusterNode> PrimaryStreams
        {
            get { return primaryStreams; }
        }

        internal Dictionary<MessageStream, ClusterNode> SecondaryStreams
        {
            get { return secondaryStreams; }
        }

        internal Dictionary<MessageStream, ClusterNode> AllStreams
        {
            get { return allStreams; }
        }


        /// <summary>
        /// Looks only in the combined map, and a null or unknown stream yields null instead of
        /// throwing. IndexerName makes the indexer appear as Node rather than Item to reflection
        /// and other languages.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Node")]
        internal ClusterNode this[MessageStream stream]
        {
            get
            {
                ClusterNode tp = null;
                if (stream != null)
                {
                    lock (allStreams)
                    {
                        allStreams.TryGetValue(stream, out tp);
                    }
                }
                return tp;
            }
        }

        /// <summary>
        /// The stream must be a VendorSession, or the cast throws before anything is stored. Secure
        /// mode goes to the secondary map and every other mode to the primary map. Adding a stream
        /// a second time replaces its record with a fresh, open one.
        /// </summary>
        internal void AddStream(MessageStream stream, int clusterNodeId)
        {
            ClusterNode parameter = new ClusterNode(clusterNodeId);
            if (((VendorSession)stream).Mode == ServerConnectionMode.Secure)
            {
                lock (secondaryStreams)
                {
                    secondaryStreams[stream] = parameter;
                }
            }
            else
            {
                lock (primaryStreams)
                {
                    primaryStreams[stream] = parameter;
                }
            }

            lock (allStreams)
            {
                allStreams[stream] = parameter;
            }
        }

        /// <summary>
        /// Picks the map with the same mode test as AddStream; removing an unknown stream changes
        /// nothing.
        /// </summary>
        internal void RemoveStream(MessageStream stream)
        {
            if (((VendorSession)stream).Mode == ServerConnectionMode.Secure)
            {
                lock (secondaryStreams)
                {
                    secondaryStreams.Remove(stream);
                }
            }
            else
            {
                lock (primaryStreams)
                {
                    primaryStreams.Remove(stream);
                }
            }

            lock (allStreams)
            {
                allStreams.Remove(stream);
            }
        }

        /// <summary>
        /// Each map is cleared under its own lock, as AddStream and RemoveStream lock each map on
        /// its own object.
        /// </summary>
        internal void ClearStreams()
        {
            // The locks nest as combined, then primary, then secondary; AddStream and RemoveStream
            // never hold two of these at once, so this nesting cannot deadlock with them.
            lock (allStreams)
            {
                lock (primaryStreams)
                {
                    primaryStreams.Clear();
                }
                lock (secondaryStreams)
                {
                    secondaryStreams.Clear();
                }
                allStreams.Clear();
            }
        }

        internal void MarkSenderDone(MessageStream sender)
        {
            // Marks the record only through the combined map, but that same object sits in the
            // primary or secondary map, so AreAllClosed sees the change; an unknown sender is
            // ignored.
            MarkClosed(sender, allStreams);
        }

        private void MarkClosed(MessageStream sender, Dictionary<MessageStream, ClusterNode> streams)
        {
            lock (streams)
            {
                ClusterNode parameter;
                if (streams.TryGetValue(sender, out parameter))
                {
                    parameter.IsClosed = true;
                }
            }
        }

        internal bool AreAllClosed()
        {
            // True when every record in both maps is closed, and also when both maps are empty;
            // each map is checked under its own lock, so the two checks are not one atomic view.
            return (AllClosed(SecondaryStreams) && AllClosed(PrimaryStreams));
        }

        private bool AllClosed(Dictionary<MessageStream, ClusterNode> streams)
        {
            lock (streams)
            {
                foreach (var key in streams.Keys)
                {
                    if (!streams[key].IsClosed) return false;
                }
            }
            return true;
        }
    }
}
