using System;

namespace Core2
{
    /// <summary>
    /// The notice that the session's trading data changed (the order entry re-checks whether trading
    /// is allowed and redraws when it gets one); it carries nothing beyond the event itself.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
    }
}
