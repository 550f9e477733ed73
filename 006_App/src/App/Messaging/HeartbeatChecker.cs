using __nace610bb5dc23c8bbc321a66;
using com.TalnoNor.Trading.commons.connection;
using System;
using System.Diagnostics;
using TalnoNor.Messages;

namespace App.Messaging
{
    internal partial class HeartbeatChecker : IDisposable
    {       
        private global::Connections.PingMonitor _pingDispatcher;
        private App.Trading.Gateway.ZaltalixGateway _parent;
        private MessageCaches _wrapperManager;
        private bool _isCreatorWorking;
        private double _roundTripDelay;

        public bool KeepAlive
        {
            get { return _pingDispatcher.IsMonitoring; }
            set { _pingDispatcher.IsMonitoring = value; }
        }

        public HeartbeatChecker(App.Trading.Gateway.ZaltalixGateway parent, MessageCaches wrapperManager)
        {
            _pingDispatcher = new global::Connections.PingMonitor();
            _pingDispatcher.PingRequested += Ping;
            _pingDispatcher.Disconnected += OnDisconnect;
            _parent = parent;
            _wrapperManager = wrapperManager;
        }

        /// <summary>
        /// Disposes pinger.
        /// </summary>
        public void Dispose()
        {
            _pingDispatcher.PingRequested -= Ping;
            _pingDispatcher.Disconnected -= OnDisconnect;
            _pingDispatcher.Dispose();
        }

        /// <summary>
        /// Returns "ok" while alive and null when all three pings fail with no other sign of life.
        /// The endpoint and connection state are always filled in.
        /// </summary>
        public string Ping(int pingPeriod, out string endPoint, out bool connected)
        {
            endPoint = _parent.Session?.StreamManager?.ConnectedTo ?? string.Empty;
            connected = _parent.Connected;

            // Active pinging happens only when the parent's ezf is set or the static check is
            // true; otherwise the link is reported as alive without sending anything.
            if (!_parent.ezf &&
                !ConnectionSwitches.ShouldPingAllStreams())
            {
                return "ok";
            }

            // Cleared before pinging; MarkResponded can set it during the tries, so traffic seen
            // meanwhile still counts as alive.
            _isCreatorWorking = false;

            // Up to three attempts, each waiting a full ping period, so a dead link takes about
            // three periods to detect.
            for (int i = 0; i < 3; i++)
            {
                PingMessage pingRequest = new PingMessage();
                OrderMatcher wrapper = new OrderMatcher();
                wrapper.ReferenceId = pingRequest.ReadRequestId();
                _parent.HandlePendingResponse(pingRequest, wrapper);
                _wrapperManager.WaitForResponse(wrapper, pingPeriod);
                Stopwatch stopwatch = wrapper.Timer;
                stopwatch.Stop();

                // Latency is recorded on every try, so a timed-out try stores roughly the full
                // wait as the delay.
                RecordLatency(stopwatch);

                if (wrapper.ResultMessage != null)
                {
                    return "ok";
                }
            }
            
            // The state as the tries end: a stream closed meanwhile (its socket lost, or released by a
            // reconnect) is not reported lost by ping a second time.
            connected = _parent.Connected;
            if (!_isCreatorWorking) { return null; }

            return "ok";
        }

        internal void ApplyLatency(global::Connections.PingRequest message)
        {
            message.SetPing(_roundTripDelay);
        }

        protected void RecordLatency(Stopwatch stopwatch)
        {
            // Stores whole milliseconds only; the stopwatch is reset so the matcher's timer starts
            // from zero on its next use.
            _roundTripDelay = stopwatch.ElapsedMilliseconds;
            stopwatch.Reset();
        }

        public void OnDisconnect(DisconnectReason reason)
        {
            _parent.DisconnectWithReason(reason);
        }

        public void MarkResponded()
        {
            _isCreatorWorking = true;
        }
    }
}
