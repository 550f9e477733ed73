namespace Screens
{
    /// <summary>
    /// One line of a warning the main window shows: a localization key, translated when shown, or a
    /// text shown as given (e.g. the server's reason of a refusal).
    /// </summary>
    public class LocalizedMessage
    {
        private readonly string text;
        private readonly MessageTranslation translation;
        private readonly MessageFormat format;

        public LocalizedMessage(string key)
            : this(key, MessageTranslation.Localized, MessageFormat.Text)
        {
        }

        public LocalizedMessage(string text, MessageTranslation translation, MessageFormat format)
        {
            this.text = text;
            this.translation = translation;
            this.format = format;
        }

        /// <summary>The line as shown: the key's translation, or the text itself.</summary>
        public string GetText()
        {
            if (translation == MessageTranslation.Localized)
            {
                return Charting.Localization2.Translate(text);
            }
            return text ?? string.Empty;
        }

        public override string ToString()
        {
            return GetText();
        }
    }
}
