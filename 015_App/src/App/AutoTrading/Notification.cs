using System.Collections.Generic;
using System.Text;

namespace App.AutoTrading
{
    /// <summary>A notice of the auto-trading panel: its caption pieces (the action it reports), its text pieces and its kind.</summary>
    public class Notification
    {
        public Notification(List<MessagePart> buttons, List<MessagePart> messageParts, NotificationType type)
        {
            Buttons = buttons ?? new List<MessagePart>();
            MessageParts = messageParts ?? new List<MessagePart>();
            Type = type;
        }

        public List<MessagePart> Buttons { get; private set; }

        public List<MessagePart> MessageParts { get; private set; }

        public NotificationType Type { get; private set; }

        public string GetCaption()
        {
            return Join(Buttons);
        }

        public string GetText()
        {
            return Join(MessageParts);
        }

        private static string Join(List<MessagePart> parts)
        {
            StringBuilder text = new StringBuilder();
            foreach (MessagePart part in parts)
            {
                if (part != null)
                {
                    text.Append(part.GetText());
                }
            }
            return text.ToString();
        }
    }
}
