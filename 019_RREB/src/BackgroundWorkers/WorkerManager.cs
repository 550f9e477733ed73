using com.TalnoNor.Trading.util;

namespace BackgroundWorkers
{
    /// <summary>
    /// Starts the program's worker threads: the table queues that Utils.EnqueueQuickTable and
    /// Utils.EnqueueSlowTable fill.
    /// </summary>
    public static class WorkerManager
    {
        public static void Start()
        {
            Utils.StartQuickTableProcessor();
            Utils.StartSlowTableProcessor();
        }
    }
}
