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
    /// The model events carry a PortfolioSnapshot; the error and reject events carry an int code
    /// with a text. PortfolioCache and MultiCacheRelay raise them under these names.
    /// </summary>
    public interface INotificationSource
    {
        event Action<PortfolioSnapshot> ModelUpdated;

        event Action<PortfolioSnapshot> ModelSnapshot;

        event Action<int, string> ErrorReceived;

        event Action<int, string> RejectReceived;

        event Action AccountsChanged;
    }
}
