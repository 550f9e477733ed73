namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// The wait state of a request a caller blocks on: whether its answer has come, and whether a
    /// caller is waiting for it now.
    /// </summary>
    internal class __n1df441a8c9e1a2721c9ad1b8
    {
        public bool IsCompleted;

        public bool IsWaiting;

        internal void __n42286d095f0c56e5fa54496f(bool waiting)
        {
            this.IsWaiting = waiting;
        }
    }
}
