using System;
using System.Threading;

namespace Core2
{
    /// <summary>
    /// Runs the panels' background work on the thread pool (every name here queues the callback
    /// with its state). StartThread/CreateBackgroundThread/Start give the work a thread of its own
    /// (a background thread), for long jobs. WaitUntil waits,
    /// checking a condition at an interval, at most a number of tries.
    /// </summary>
    public static class ThreadPool2
    {
        public static bool QueueUserWorkItem(WaitCallback callback, object state = null)
        {
            return ThreadPool.QueueUserWorkItem(callback, state);
        }

        public static bool QueueWorkItem(WaitCallback callback, object state = null)
        {
            return QueueUserWorkItem(callback, state);
        }

        public static bool QueueWork(WaitCallback callback, object state = null)
        {
            return QueueUserWorkItem(callback, state);
        }

        /// <summary>
        /// A load its caller may have to stop: the work runs on a thread of its own, which is returned (the
        /// all-prices panel keeps it and aborts it before the next load), as Start/CallMethodInBackground.
        /// </summary>
        public static Thread QueueTask(WaitCallback callback, object state = null)
        {
            return StartThread(callback, state);
        }

        public static bool Enqueue(WaitCallback callback, object state = null)
        {
            return QueueUserWorkItem(callback, state);
        }

        public static bool EnqueueItem(WaitCallback callback, object state = null)
        {
            return QueueUserWorkItem(callback, state);
        }

        /// <summary>Runs the work on a thread of its own and returns it (the callers name and keep the thread).</summary>
        public static Thread Start(WaitCallback callback, object state = null)
        {
            return StartThread(callback, state);
        }

        /// <summary>Runs the work on a background thread of its own and returns the thread (the transfer form keeps it).</summary>
        public static Thread CallMethodInBackground(WaitCallback callback, object state = null)
        {
            return StartThread(callback, state);
        }

        /// <summary>Queues the work on the thread pool (the margin control's rebuild of its values).</summary>
        public static bool Run(WaitCallback callback, object state = null)
        {
            return QueueUserWorkItem(callback, state);
        }

        public static bool PerforExecuteWorkItem(WaitCallback callback, object state = null)
        {
            return QueueUserWorkItem(callback, state);
        }

        /// <summary>Runs the work on a background thread of its own and returns it (the callers keep it to name or abort it).</summary>
        public static Thread __n4743aa14774120655797f80f(WaitCallback callback, object state = null)
        {
            return StartThread(callback, state);
        }

        /// <summary>Runs the work on a background thread of its own.</summary>
        public static Thread StartThread(WaitCallback callback, object state = null)
        {
            Thread thread = new Thread(() => callback(state));
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        public static Thread CreateBackgroundThread(WaitCallback callback, object state = null)
        {
            return StartThread(callback, state);
        }

        /// <summary>A load its caller keeps and may abort: the work on a thread of its own (the account performance panel's reload).</summary>
        public static Thread StartNew(WaitCallback callback, object state = null)
        {
            return StartThread(callback, state);
        }

        /// <summary>
        /// WaitUntil under the hashed name the strategy runner waits by (at most tries checks, interval milliseconds
        /// apart); with processMessages the window messages are handled between the checks (the runner passes false).
        /// </summary>
        public static bool __n4f1e5ba3df22d5bd943b58ca(int tries, int interval, bool processMessages, Func<bool> condition)
        {
            if (!processMessages)
            {
                return WaitUntil(tries, interval, condition);
            }
            for (int i = 0; i < tries; i++)
            {
                if (condition())
                    return true;
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(interval);
            }
            return condition();
        }

        /// <summary>Checks the condition every interval milliseconds, at most tries times; true once it holds.</summary>
        public static bool WaitUntil(int tries, int interval, Func<bool> condition)
        {
            for (int i = 0; i < tries; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(interval);
            }
            return condition();
        }

        /// <summary>WaitUntil under the name the withdrawal form calls it by (its condition as a CheckInterupt).</summary>
        public static bool WhileSleepIsLastWithCondition(int tries, int interval, CheckInterupt condition)
        {
            return WaitUntil(tries, interval, () => condition());
        }
    }
}
