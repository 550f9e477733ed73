/*
 * Keeps vendor connections in two collections that are kept in step, an insertion-ordered list and
 * a name lookup, plus a separate active list whose first entry is treated as the primary
 * connection. Connections come in through AddConnection, LoadConnections or the ConnectionsNode
 * setter. Each gets this list as its listener and has its arrival, transfer, rules, connect and
 * disconnect events relayed as this class's own events, which RemoveConnection and Clear undo.
 * SwitchActiveConnection connects one active connection on the caller's thread and, once it
 * succeeds, StartConnectedTasks connects the remaining disconnected ones on background tasks.
 * ConnectionsNode writes the list to settings XML and reads it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using System.Linq;
using System.Threading.Tasks;
using App.Alerts;
using Charting;
using LorbeVik.Cache.Routes;

namespace Connections
{
    using Rules = com.TalnoNor.Trading.cache.Rules;

    /// <summary>
    /// A list of connections
    /// </summary>
    public class ConnectionList : IEnumerable, IDisposable
    {
        /// <summary>
        /// Name-keyed lookup kept alongside Connections; the two must change together, which
        /// AddConnection, the ConnectionsNode setter, RemoveConnection and Clear each do.
        /// </summary>
        private readonly Hashtable connectionsByName = new Hashtable();
        /// <summary>
        /// Subset of registered connections chosen for use; index 0 is the primary one read by
        /// FirstActive, ReconnectActive, the saved activeConnection attribute and
        /// SwitchActiveConnection's fallback. The field is public, so outside code can change it
        /// directly.
        /// </summary>
        public readonly List<VendorConnection> activeConnections = new List<VendorConnection>();
        internal event ConnectionMessageHandler MessageReceived;
        public event Func<VendorConnection, Rules> RulesRequested;
        public event EventHandler StateChanged;
        public event EventHandler DataChanged;
        public event MessageArrivedHandler MessageRouted;
        public event MessageTypeHandler MessageTypeChanged;
        public event Action<VendorConnection> ConnectionSelecting;
        public event EventHandler ActiveConnectionChanging;

        public event Action<VendorConnection> ConnectionSelected;

        /// <summary>
        /// Registered connections in the order they were added; enumeration, Count, DisconnectAll
        /// and Dispose walk this list, not the active one.
        /// </summary>
        public ArrayList Connections { get; set; } = new ArrayList();

        public int Count => Connections.Count;

        /// <summary>
        /// Returns null for a name that was never added, because the Hashtable indexer does; a null
        /// name throws ArgumentNullException.
        /// </summary>
        public VendorConnection this[string name] => (VendorConnection) connectionsByName[name];

        public VendorConnection FirstActive => activeConnections.FirstOrDefault();

        /// <summary>
        /// ActiveConnections, Active and Items all return the same list instance, so a change made
        /// through one is seen through the others.
        /// </summary>
        public List<VendorConnection> ActiveConnections => activeConnections;

        /// <summary>
        /// The active connections under the name the strategies read them by.
        /// </summary>
        public List<VendorConnection> Active => activeConnections;

        /// <summary>
        /// The active connections under the name the reconnect manager reads them by.
        /// </summary>
        public List<VendorConnection> Items => activeConnections;

        public bool AllConnected
        {
            get
            {
                foreach (VendorConnection item in Connections)
                {
                    if (item.State != ConnectionState.Disconnected) return false;
                }

                return true;
            }
        }

        public XmlNode ConnectionsNode
        {
            get
            {
                // Builds a detached connectionList element in the shared settings document; the
                // caller must append it wherever it is saved.
                var result = SettingsXmlStore.XmlDocumentProvider.CreateElement("connectionList");
                result.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("activeConnection"));
                var str = "";

                // Only the first active connection is saved, with one trailing '$' dropped: an
                // active name of "Main$" is written as "Main", and an empty active list writes an
                // empty attribute.
                if (activeConnections.Count > 0) str += activeConnections[0].Name;
                if (str.Length > 0 && str[str.Length - 1] == '$') str = str.Remove(str.Length - 1);


                result.Attributes["activeConnection"].Value = str;
                var nodes = new List<XmlNode>();

                var defnode = SettingsXmlStore.XmlDocumentProvider.CreateElement("connectionDefaults");

                foreach (VendorConnection item in Connections)
                {
                    // Each connection's node is deep-imported into the settings document so it can
                    // be appended there; only non-default connections become children of the
                    // returned element.
                    if (!item.isDefaultConnection)
                        nodes.Add(SettingsXmlStore.XmlDocumentProvider.ImportNode(item.XmlConnection, true));
                    else
                        defnode.AppendChild(SettingsXmlStore.XmlDocumentProvider.ImportNode(item.XmlConnection, true));
                }

                for (var n = 0; n < nodes.Count; n++) result.AppendChild(nodes[n]);

                return result;
            }
            set
            {
                // Adds to the connections already registered instead of replacing them; only child
                // elements named connection are read.
                foreach (XmlNode node in value.ChildNodes)
                    if (node.Name == "connection")
                    {
                        try
                        {
                            // Entries named COMMUNITY_CONNECTION are skipped, and a node whose
                            // attribute lookup throws is skipped too, so one bad node does not
                            // abort the load.
                            if (node.Attributes["name"] != null &&
                                node.Attributes["name"].Value == "COMMUNITY_CONNECTION") continue;
                        }
                        catch
                        {
                            continue;
                        }


                        // The connection is wired the same way AddConnection does it, but before
                        // the duplicate check, because its name only becomes known once the XML
                        // node is assigned.
                        var conn = new VendorConnection();
                        conn.Listener = this;
                        conn.XmlConnection = node;
                        conn.MessageArrived += this.OnMessageArrived;
                        conn.MessageTransferred += this.OnMessageTransferred;
                        conn.RulesFactory += this.OnRulesRequested;
                        conn.Connected += this.OnConnected;
                        conn.Disconnected += this.OnDisconnected;

                        // On a duplicate name the first registered connection is kept and this one
                        // goes into neither collection.
                        if (!connectionsByName.ContainsKey(conn.Name))
                        {
                            connectionsByName.Add(conn.Name, conn);
                            Connections.Add(conn);
                        }
                    }

                // The active list is rebuilt from the activeConnection attribute alone; if that
                // attribute is missing or names no registered connection, the list stays empty and
                // no error reaches the caller.
                activeConnections.Clear();

                try
                {
                    var naam = value.Attributes["activeConnection"].Value;
                    var conn = this[naam];
                    if (conn != null)
                        if (!activeConnections.Contains(conn))
                            activeConnections.Add(conn);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Relays each connection's Connected event as StateChanged, with the connection as sender.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            StateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Relays each connection's Disconnected event as DataChanged, with the connection as
        /// sender.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            DataChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Answers a connection's RulesFactory request through RulesRequested; with no subscriber
        /// it returns null, and with several the last handler's result wins, as for any multicast
        /// delegate.
        /// </summary>
        private Rules OnRulesRequested(VendorConnection sender)
        {
            return RulesRequested?.Invoke(sender);
        }

        private void OnMessageTransferred(VendorConnection conn, com.TalnoNor.Trading.util.MessageFlow messageType)
        {
            MessageTypeChanged?.Invoke(conn, messageType);
        }

        private void OnMessageArrived(string name, Message msg)
        {
            MessageRouted?.Invoke(name, msg);
        }

        private void OnConnectionSelecting(VendorConnection conn)
        {
            ConnectionSelecting?.Invoke(conn);
        }

        private void OnConnectionSelected(VendorConnection conn)
        {
            ConnectionSelected?.Invoke(conn);
        }

        /// <summary>
        /// Registers a connection and relays its events. A name already present is silently
        /// ignored, leaving the existing entry and its handlers untouched. The connection is not
        /// made active.
        /// </summary>
        public void AddConnection(VendorConnection conn)
        {
            if (!connectionsByName.ContainsKey(conn.Name))
            {
                conn.Listener = this;
                conn.MessageArrived += this.OnMessageArrived;
                conn.MessageTransferred += this.OnMessageTransferred;
                conn.RulesFactory += this.OnRulesRequested;
                conn.Connected += this.OnConnected;
                conn.Disconnected += this.OnDisconnected;
                Connections.Add(conn);
                connectionsByName.Add(conn.Name, conn);
            }
        }

        public void LoadConnections(XmlNode connectionsNode)
        {
            // A null node is a no-op. Each connection child must carry name, url and isSsl
            // attributes; a missing one throws. isSsl must parse with Convert.ToBoolean ("true" or
            // "False", in any case), or a FormatException stops the load partway.
            if (connectionsNode == null) return;

            foreach (XmlNode node in connectionsNode.ChildNodes)
                if (node.Name == "connection")
                {
                    var conn = VendorConnection.Create(node.Attributes["name"].Value, null);
                    // Connections loaded this way are set not to store a password.
                    conn.SavePassword = false;
                    conn.HostName = node.Attributes["url"].Value;
                    conn.UseSsl = Convert.ToBoolean(node.Attributes["isSsl"].Value);
                    AddConnection(conn);
                }
        }

        /// <summary>
        /// An unknown name does nothing. A removed connection is unsubscribed, detached from its
        /// listener and dropped from the active list as well, but it is not disconnected or
        /// disposed.
        /// </summary>
        public void RemoveConnection(string name)
        {
            var c = (VendorConnection) connectionsByName[name];
            if (c != null)
            {
                connectionsByName.Remove(c.Name);
                c.MessageArrived -= this.OnMessageArrived;
                c.MessageTransferred -= this.OnMessageTransferred;
                c.RulesFactory -= this.OnRulesRequested;
                c.Connected -= this.OnConnected;
                c.Disconnected -= this.OnDisconnected;
                Connections.Remove(c);
                c.Listener = null;
                activeConnections.Remove(c);
            }
        }

        /// <summary>
        /// Detaches every connection and empties all three collections without disconnecting or
        /// disposing any of them.
        /// </summary>
        public void Clear()
        {
            foreach (VendorConnection conn in Connections)
            {
                conn.Listener = null;
                conn.MessageArrived -= this.OnMessageArrived;
                conn.MessageTransferred -= this.OnMessageTransferred;
                conn.RulesFactory -= this.OnRulesRequested;
                conn.Connected -= this.OnConnected;
                conn.Disconnected -= this.OnDisconnected;
            }

            Connections.Clear();
            connectionsByName.Clear();
            activeConnections.Clear();
        }

        /// <summary>
        /// Starts one thread-pool task per active connection that is Disconnected and does not wait
        /// for them. Within each task ConnectionSelecting, Connect and ConnectionSelected run in
        /// that order, so those events are raised off the caller's thread.
        /// </summary>
        public void StartConnectedTasks()
        {
            foreach (var c in activeConnections)
                if (c.State == ConnectionState.Disconnected)
                    Task.Run(() =>
                    {
                        OnConnectionSelecting(c);
                        c.Connect();
                        OnConnectionSelected(c);
                    });
        }

        /// <summary>
        /// Unlike StartConnectedTasks, this reconnects only the first active connection,
        /// synchronously on the caller's thread, and it also retries a Failed one.
        /// ActiveConnectionChanging is raised even when nothing is reconnected.
        /// </summary>
        public void ReconnectActive()
        {
            ActiveConnectionChanging?.Invoke(this, EventArgs.Empty);
            var c = activeConnections.Count > 0 ? activeConnections[0] : null;

            if (c != null)
                if (c.State == ConnectionState.Disconnected || c.State == ConnectionState.Failed)
                {
                    OnConnectionSelecting(c);
                    c.Connect();
                    OnConnectionSelected(c);
                }
        }

        /// <summary>
        /// Returns null on success, the chosen connection's name when Connect does not return
        /// "connected.ok", and "no_active" when the active list is empty.
        /// </summary>
        public string SwitchActiveConnection(string name, bool moveToNext)
        {
            ActiveConnectionChanging?.Invoke(this, EventArgs.Empty);
            VendorConnection c = null;

            if (name != null)
            {
                for (var n = 0; n < activeConnections.Count; n++)
                    if (activeConnections[n].Name == name)
                    {
                        // With active connections A, B and C and the name "C", moveToNext gives
                        // index 3, which wraps to 0 and selects A; without moveToNext, C itself is
                        // selected.
                        var m = moveToNext ? n + 1 : n;
                        if (m >= activeConnections.Count) m = 0;
                        c = activeConnections[m];
                        break;
                    }

                // A name that is not in the active list falls back to the first active connection.
                if (c == null) c = activeConnections.Count > 0 ? activeConnections[0] : null;
            }
            else
            {
                c = activeConnections.Count > 0 ? activeConnections[0] : null;
            }

            if (c != null)
            {
                OnConnectionSelecting(c);
                if (c.Connect() == "connected.ok")
                {
                    // ConnectionSelected is raised for c here; StartConnectedTasks raises it for
                    // the other connections it connects.
                    OnConnectionSelected(c);
                    // Only after the chosen connection reports "connected.ok" are the other
                    // disconnected active connections started in the background.
                    StartConnectedTasks();
                    return null;
                }

                return c.Name;
            }

            return "no_active";
        }

        /// <summary>
        /// Disconnects every registered connection, active or not.
        /// </summary>
        public void DisconnectAll()
        {
            foreach (VendorConnection item in Connections)
            {
                item.Disconnect(null);
            }
        }

        /// <summary>
        /// Disposes each registered connection and clears its listener, but leaves the collections
        /// and the event subscriptions in place.
        /// </summary>
        public void Dispose()
        {
            foreach (VendorConnection conn in Connections)
            {
                conn.Dispose();
                conn.Listener = null;
            }
        }

        /// <summary>
        /// Lets code in this assembly raise MessageReceived for a connection; with no subscriber
        /// the message goes nowhere.
        /// </summary>
        internal void RaiseMessageReceived(VendorConnection conn, Hashtable message)
        {
            MessageReceived?.Invoke(conn, message);
        }

        /// <summary>
        /// Enumerates Connections; adding or removing a connection during the loop makes the
        /// ArrayList enumerator throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return Connections.GetEnumerator();
        }

        /// <summary>
        /// Removes the connection to the 'tester' server from the connection list
        /// </summary>
        public void RemoveTesterRoute()
        {
            VendorConnection conn = null;

            // RemoveConnection already drops the registered tester from the active list; the scan
            // that follows finds an active entry named after the tester route that is not the
            // registered one, so that entry is removed as well.
            if (connectionsByName.Contains(RouteNames.TESTER.ToString()))
            {
                conn = this[RouteNames.TESTER.ToString()];
                RemoveConnection(RouteNames.TESTER.ToString());
            }

            try
            {
                for (var n = 0; n < activeConnections.Count; n++)
                    if (activeConnections[n].Name == RouteNames.TESTER.ToString())
                    {
                        conn = activeConnections[n];
                        break;
                    }
            }
            catch
            {
            }

            if (conn != null)
                if (activeConnections.Contains(conn))
                    activeConnections.Remove(conn);
        }
    }
}
