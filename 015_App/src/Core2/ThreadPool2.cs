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

        /// <summary>Runs the work on a background thread of its own.</summary>
        public static Thread StartThread(WaitCallback callback, object state = null)
        {
            Thread thread = new Thread(() => callback(state));
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// WaitUntil as the strategy runner waits by it (at most tries checks, interval milliseconds
        /// apart); with processMessages the window messages are handled between the checks (the runner passes false).
        /// </summary>
        public static bool WaitUntil(int tries, int interval, bool processMessages, Func<bool> condition)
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
