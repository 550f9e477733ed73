using System;

namespace App.Portfolio
{
    /// <summary>
    /// Kind0 is the default, 0.
    /// </summary>
    public enum NotificationKind : int
    {
        Kind0 = 0,
        Kind1 = 1
    }

    /// <summary>
    /// Connect and disconnect events carry a PortfolioSnapshot. Message and status events carry an
    /// int code with a text.
    /// </summary>
    public interface INotificationSource
    {
        event Action<PortfolioSnapshot> ConnectedEvent;

        event Action<PortfolioSnapshot> DisconnectedEvent;

        event Action<int, string> MessageEvent;

        event Action<int, string> StatusEvent;

        event Action RefreshEvent;
    }
}
