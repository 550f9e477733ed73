using System;
using System.Threading;

namespace TradeCluster
{
    /// <summary>
    /// Starts work on a thread of its own that a caller can join.
    /// </summary>
    internal static class ThreadHelper
    {
        /// <summary>
        /// A background thread running the callback with the state; null when it could not be
        /// started.
        /// </summary>
        public static Thread StartThread(WaitCallback callback, object state)
        {
            try
            {
                Thread thread = new Thread(() => callback(state)) { IsBackground = true };
                thread.Start();
                return thread;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
