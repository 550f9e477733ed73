using System;
using System.Threading;
using System.Windows.Forms;

namespace AppHost
{
    /// <summary>
    /// Background work of the chart (history loads, indicator and volume calculations): each call
    /// runs the work on a background thread of its own and gives the thread, so the caller can
    /// name it or abort it when newer work replaces it.
    /// </summary>
    public static class ThreadPoolHost
    {
        public static Thread Run(WaitCallback work, object state = null)
        {
            var thread = new Thread(() => work(state)) { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Waits until the condition holds, checking every interval ms for at most timeout ms;
        /// with doEvents the UI keeps handling its messages meanwhile. False when it timed out.
        /// </summary>
        public static bool WaitUntil(int interval, int timeout, bool doEvents, Condition condition)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
            while (!condition())
            {
                if (DateTime.UtcNow >= end)
                    return false;
                if (doEvents)
                    Application.DoEvents();
                Thread.Sleep(interval);
            }
            return true;
        }
    }
}
