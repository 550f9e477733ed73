using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using Trading.Orders;

namespace com.TalnoNor.Trading.xmlmessage
{
    /// <summary>
    /// A text message from the broker (protocol code 301): its number, time, sender pins, title
    /// and text, how it is shown, and the rows of answer buttons it offers. The data cache keeps
    /// the messages by Id (= Num).
    /// </summary>
    public class TextMessage : Message
    {
        public string GroupID;
        public string Num;
        public string Pin;
        public string TargetPin;
        public string Text;
        public string TitleText;
        public DateTime Time;
        public TextMessageType MessageType;
        public MessageDisplayMethod TextDisplayMethod;
        public bool IsCommunityMessage;
        public bool ShowPopup;
        public bool IsUnread;
        public int? ProductID;
        public List<string> ResponceCase;
        public List<LocalizedText> BrokerMessageCustomButtonsData = new List<LocalizedText>();

        public TextMessage()
        {
            Code = CODE_XML_MESSAGE;
        }
    }
}
