/*
 * Pings on a timer and raises Disconnected when a connection that answered before stops answering.
 * Setting IsMonitoring starts or stops a System.Threading.Timer, which calls OnTimer on a pool
 * thread. OnTimer invokes PingRequested with PingPeriod and reads back a result string, an
 * endpoint and a connected flag. An empty result after an earlier non-empty one, while the flag
 * says connected, stops monitoring and then raises Disconnected with DisconnectReason.ByPing.
 */
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.util;
using System;
using System.Threading;

namespace Connections
{
    public class PingMonitor : IDisposable
    {
        public delegate string PingCallback(int pingPeriod, out string EndPoint, out bool connected);
        /// <summary>
        /// Milliseconds between ticks. It is read only when the timer is created, so a change
        /// applies at the next start and not to a running timer.
        /// </summary>
        public static int PingInterval = 10000;
        private Timer timer;
        /// <summary>
        /// Passed unchanged to each PingRequested handler as pingPeriod.
        /// </summary>
        public static int PingPeriod = 30000;
        private bool isMonitoring;

        /// <summary>
        /// Включение пингов
        /// </summary>
        public bool IsMonitoring
        {
            get { return isMonitoring; }
            set
            {
                isMonitoring = value;
                // Setting true again while running creates no second timer, because StartTimer
                // keeps an existing one.
                if (isMonitoring) { StartTimer(); }
                else { StopTimer(); }
            }
        }

        private bool isPinging;
        /// <summary>
        /// Becomes true on the first non-empty result and is never reset, so a disconnect is
        /// reported only after at least one successful ping.
        /// </summary>
        private bool wasResponsive;

        private PingCallback pingRequested;
        public event PingCallback PingRequested
        {
            add
            {
                // Compare-and-swap loop: combine with the delegate last read, and publish only if
                // the field still holds it; otherwise retry with the newer value, so concurrent
                // subscriptions are not dropped.
                PingCallback current = pingRequested;
                PingCallback previous;
                do
                {
                    previous = current;
                    PingCallback updated = (PingCallback)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref pingRequested, updated, previous);
                }
                while (current != previous); ;
            }
            remove
            {
                PingCallback current = pingRequested;
                PingCallback previous;
                do
                {
                    previous = current;
                    PingCallback updated = (PingCallback)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref pingRequested, updated, previous);
                }
                while (current != previous);
            }
        }

        private Action<DisconnectReason> disconnected;
        public event Action<DisconnectReason> Disconnected
        {
            add
            {
                Action<DisconnectReason> current = disconnected;
                Action<DisconnectReason> previous;
                do
                {
                    previous = current;
                    Action<DisconnectReason> updated = (Action<DisconnectReason>)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref disconnected, updated, previous);
                }
                while (current != previous); ;
            }
            remove
            {
                Action<DisconnectReason> current = disconnected;
                Action<DisconnectReason> previous;
                do
                {
                    previous = current;
                    Action<DisconnectReason> updated = (Action<DisconnectReason>)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref disconnected, updated, previous);
                }
                while (current != previous);
            }
        }

        private void OnTimer(object o)
        {
            // A tick that finds the previous ping still in progress returns at once.
            if (isPinging) { return; }
            if (pingRequested == null) { return; }
            isPinging = true;
            // Exceptions from handlers are swallowed, and the finally clears isPinging so the next
            // tick can ping again.
            try
            {
                // With several handlers subscribed, the return value and the out values come from
                // the last one invoked.
                var result = pingRequested(PingPeriod, out var endPoint, out var connected);
                // Example: "ok" on one tick and then "" with connected true disconnects, but "" on
                // the very first tick does not, because wasResponsive is still false.
                if (string.IsNullOrEmpty(result) && wasResponsive && connected)
                {
                    try
                    {
                        Utils.Log("Disconnect by ping at " + endPoint);
                    }
                    catch { }
                    // Stopping first disposes the timer before the Disconnected handlers run.
                    IsMonitoring = false;
                    disconnected?.Invoke(DisconnectReason.ByPing);
                    return;
                }
                if (!string.IsNullOrEmpty(result)) { wasResponsive = true; }
            }
            catch (Exception) { }
            finally { isPinging = false; }
        }

        private void StartTimer()
        {
            try
            {
                if (timer == null)
                {
                    timer = new Timer(OnTimer);
                    // A due time of 0 fires the first ping at once; with the default interval,
                    // later ticks follow at 10000 ms, 20000 ms and so on.
                    timer.Change(0, PingInterval);
                }
            }
            catch { }
        }

        private void StopTimer()
        {
            try
            {
                if (timer != null)
                {
                    // Disables further callbacks before the timer is disposed.
                    timer.Change(-1, -1);
                    timer.Dispose();
                    timer = null;
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            // Stopping through the property is what disposes the timer.
            if (IsMonitoring) { IsMonitoring = false; }
        }
    }
}
