using System;
using System.Threading;

namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// Waiting helpers of the connection code.
    /// </summary>
    internal static class ThreadPoolHost
    {
        /// <summary>
        /// Polls the condition every delay milliseconds, at most count times, and returns as soon
        /// as it holds.
        /// </summary>
        internal static void WaitUntil(int delay, int count, Func<object, bool> condition, object state)
        {
            for (int i = 0; i < count; i++)
            {
                if (condition(state))
                {
                    return;
                }
                Thread.Sleep(delay);
            }
        }
    }
}
