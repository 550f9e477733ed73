namespace __nace610bb5dc23c8bbc321a66
{
    /// <summary>
    /// The wait state of a request a caller blocks on: whether its answer has come, and whether a
    /// caller is waiting for it now.
    /// </summary>
    internal class RequestWaitState
    {
        public bool IsCompleted;

        public bool IsWaiting;

        internal void SetWaiting(bool waiting)
        {
            this.IsWaiting = waiting;
        }
    }
}
