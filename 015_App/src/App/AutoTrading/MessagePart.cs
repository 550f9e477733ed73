namespace App.AutoTrading
{
    /// <summary>A piece of a notice's text: plain text or a key of the program's texts, and how it is set (normal or bold).</summary>
    public class MessagePart
    {
        public MessagePart(string value, MessagePartType type, MessagePartStyle style)
        {
            Value = value;
            Type = type;
            Style = style;
        }

        public string Value { get; private set; }

        public MessagePartType Type { get; private set; }

        public MessagePartStyle Style { get; private set; }

        /// <summary>The text shown: a key is looked up in the program's texts.</summary>
        public string GetText()
        {
            return Type == MessagePartType.ResourceKey ? global::Charting.Localization2.Translate(Value) : Value;
        }
    }
}
