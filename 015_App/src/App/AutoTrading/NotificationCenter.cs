namespace App.AutoTrading
{
    /// <summary>
    /// Shows the auto-trading panel's notices: in the program's message window, captioned with the notice's action,
    /// its pieces' texts one after another (the bold style is not kept there).
    /// </summary>
    public sealed class NotificationCenter
    {
        public static readonly NotificationCenter Instance = new NotificationCenter();

        private NotificationCenter()
        {
        }

        public void Post(Notification notification)
        {
            if (notification == null)
            {
                return;
            }
            global::Screens.EventSender.ShowMessage(notification.GetCaption(), notification.GetText(), global::App.ConnectionSetup.MessageFormType.Information, false);
        }
    }
}
