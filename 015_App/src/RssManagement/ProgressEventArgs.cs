using System;

namespace RssManagement
{
    /// <summary>
    /// The update service's download progress as its window shows it: the percentage done (0 to 100).
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
