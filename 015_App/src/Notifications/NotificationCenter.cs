namespace Notifications
{
    /// <summary>The program's notices (one object): its settings, which the main window saves with the workspace.</summary>
    public class NotificationCenter
    {
        private static readonly NotificationCenter current = new NotificationCenter();

        public static NotificationCenter Current()
        {
            return current;
        }

        public NotificationCenterSettings Settings { get; } = new NotificationCenterSettings();
    }
}
