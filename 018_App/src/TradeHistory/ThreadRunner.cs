/*
 * Runs a callback on a newly created thread and offers blocking loops that wait for a condition.
 * StartBackground builds a runner, starts its thread while holding the runner's lock and returns
 * that Thread. The thread runs the callback, logs ordinary exceptions and then clears the runner's
 * references. PollWithTimeout runs PollUntil on such a thread and waits at most interval ×
 * maxCount milliseconds.
 */
namespace TradeHistory
{
    using com.TalnoNor.Trading.util;
    using Core.Platform;
    using System;
    using System.Threading;

    public class ThreadRunner : IDisposable
    {
        private WaitCallback callback;
        private object state;
        private Thread thread;

        /// <summary>
        /// Constructors are private, so StartBackground creates every instance.
        /// </summary>
        private ThreadRunner()
        {
        }

        private ThreadRunner(WaitCallback callBack, object state)
        {
            this.state = state;
            this.callback = callBack;
        }

        private void Run()
        {
            try
            {
                if (this.callback != null)
                {
                    this.callback(this.state);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
            }
            finally
            {
                // StartBackground holds this lock until it has read runner.thread; without it a
                // callback that finishes quickly could clear the field first and StartBackground
                // would return null.
                lock (this)
                {
                    this.Dispose();
                }
            }
        }

        private void Start(ApartmentState apartmentState, ThreadPriority priority, bool isBackground)
        {
            this.thread = new Thread(new ThreadStart(this.Run)) {
                IsBackground = isBackground
            };
            // Apartment state is applied only on Windows; elsewhere the requested value has no
            // effect.
            if (PlatformInfo.IsWindows)
            {
                this.thread.SetApartmentState(apartmentState);
            }
            this.thread.Priority = priority;
            this.thread.Start();
        }

        public static Thread StartBackground(WaitCallback callBack) => 
            StartBackground(callBack, null);

        public static Thread StartBackground(WaitCallback callBack, object state) => 
            StartBackground(callBack, state, ApartmentState.MTA);

        /// <summary>
        /// With ApartmentState values STA=0, MTA=1 and Unknown=2, MTA and Unknown give a background
        /// thread, while STA gives a foreground thread that keeps the process alive until it ends.
        /// </summary>
        public static Thread StartBackground(WaitCallback callBack, object state, ApartmentState apartmentState) => 
            StartBackground(callBack, state, apartmentState, ThreadPriority.Normal, apartmentState > ApartmentState.STA);

        public static Thread StartBackground(WaitCallback callBack, object state, ApartmentState apartmentState, ThreadPriority priority, bool isBackground)
        {
            ThreadRunner runner = new ThreadRunner(callBack, state);
            lock (runner)
            {
                runner.Start(apartmentState, priority, isBackground);
                return runner.thread;
            }
        }

        public static bool PollUntil(int interval, int maxCount, ConditionCheck canExit) => 
            PollUntil(interval, maxCount, false, canExit);

        /// <summary>
        /// Checks before each sleep, up to maxCount times, and returns true only if the condition
        /// held within that count. With interval 100 and maxCount 5, a condition first true on the
        /// third check returns true after about 200 ms, and one that never holds returns false
        /// after about 500 ms. A null condition runs the full count.
        /// </summary>
        public static bool PollUntil(int interval, int maxCount, bool doEvents, ConditionCheck canExit)
        {
            int attempt;
            for (attempt = 0; attempt < maxCount; attempt++)
            {
                if ((canExit != null) && canExit())
                {
                    break;
                }
                Thread.Sleep(interval);
                if (doEvents && (Utils.OnCompleted != null))
                {
                    Utils.OnCompleted();
                }
            }
            return (attempt != maxCount);
        }

        public static bool PollUntil(int interval, int maxCount, StateMatcher canExit, object state) => 
            PollUntil(interval, maxCount, false, canExit, state);

        /// <summary>
        /// Same loop as above, with state handed to the matcher on each check.
        /// </summary>
        public static bool PollUntil(int interval, int maxCount, bool doEvents, StateMatcher canExit, object state)
        {
            int attempt;
            for (attempt = 0; attempt < maxCount; attempt++)
            {
                if ((canExit != null) && canExit(state))
                {
                    break;
                }
                Thread.Sleep(interval);
                if (doEvents && (Utils.OnCompleted != null))
                {
                    Utils.OnCompleted();
                }
            }
            return (attempt != maxCount);
        }

        /// <summary>
        /// state must be an object array of interval, maxCount and condition, in that order; other
        /// types make the casts throw.
        /// </summary>
        private static void PollAndAbort(object state)
        {
            object[] args = (object[]) state;
            int interval = (int) args[0];
            int maxCount = (int) args[1];
            ConditionCheck canExit = (ConditionCheck) args[2];
            PollUntil(interval, maxCount, canExit);
            // Ends this thread after polling; Run's ThreadAbortException handler keeps the abort
            // out of the log.
            Thread.CurrentThread.Abort();
        }

        public static void PollWithTimeout(int interval, int maxCount, ConditionCheck canExit)
        {
            Thread thread = StartBackground(new WaitCallback(ThreadRunner.PollAndAbort), new object[] { interval, maxCount, canExit });
            if (thread != null)
            {
                // Blocks the caller at most interval × maxCount milliseconds, e.g. 50 × 20 = 1000,
                // and does not report whether the condition was met.
                thread.Join(interval * maxCount);
            }
        }

        /// <summary>
        /// Run calls this on every exit path, so the runner holds no callback or state after the
        /// callback ends.
        /// </summary>
        public void Dispose()
        {
            this.callback = null;
            this.state = null;
            this.thread = null;
        }
    }
}
