using System.Collections.Concurrent;

namespace Scalper2
{
    /// <summary>
    /// Empties a queue of pending scroll steps: the ladder drops them before it jumps straight to a far price, the
    /// control when the instrument changes.
    /// </summary>
    internal static class QueueHelper
    {
        public static void Clear<T>(ConcurrentQueue<T> queue)
        {
            T item;
            while (queue.TryDequeue(out item))
            {
            }
        }
    }
}
