using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace App.Messages2
{
    /// <summary>
    /// The broker messages of the history answer (protocol code 508), one entry a message.
    /// </summary>
    public class UserMessage : Message
    {
        public List<TextMessageEntry> Messages = new List<TextMessageEntry>();

        public UserMessage()
        {
            Code = CODE_SELVIFEN_BM_HISTORY_RESPONSE_MESSAGE;
        }
    }
}
