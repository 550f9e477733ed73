using System.Threading;

namespace App.AutoTrading
{
    /// <summary>Runs the auto-trading panel's background work (a strategy's start) on the thread pool, off the UI thread.</summary>
    internal static class WorkQueue
    {
        public static void Enqueue(WaitCallback work, object state)
        {
            ThreadPool.QueueUserWorkItem(work, state);
        }
    }
}
