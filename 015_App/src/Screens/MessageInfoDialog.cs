using App.ConnectionSetup;

namespace Screens
{
    /// <summary>
    /// A notification message of the user that the server marks as a pop-up (OrderTypes.IpoEntry, IsPopup): shown at
    /// once as a notification window with its title and text.
    /// </summary>
    internal static class MessageInfoDialog
    {
        public static void Show(OrderTypes.IpoEntry messageInfo)
        {
            if (messageInfo == null)
            {
                return;
            }
            EventSender.ShowMessage(messageInfo.Title ?? string.Empty, messageInfo.Body ?? string.Empty, MessageFormType.Notification, false);
        }
    }
}
