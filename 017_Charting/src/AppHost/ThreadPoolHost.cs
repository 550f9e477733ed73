using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AppHost
{
    /// <summary>
    /// Background work of the chart (history loads, indicator and volume calculations) on the
    /// thread pool; each call gives the task so the caller can wait for it or see it running.
    /// </summary>
    public static class ThreadPoolHost
    {
        public static Task Run(WaitCallback work, object state = null)
        {
            return Task.Factory.StartNew(() => work(state), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        public static Task Start(WaitCallback work, object state = null) { return Run(work, state); }
        public static Task AddWorkItem(WaitCallback work, object state = null) { return Run(work, state); }
        public static Task PoolTask(WaitCallback work, object state = null) { return Run(work, state); }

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
