using com.TalnoNor.Trading.xmlmessage;

namespace App.Messages2
{
    /// <summary>
    /// One broker message of the history answer.
    /// </summary>
    public class TextMessageEntry
    {
        public readonly TextMessage Message;

        public TextMessageEntry(TextMessage message)
        {
            Message = message;
        }
    }
}
