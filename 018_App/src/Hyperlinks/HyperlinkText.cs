namespace Hyperlinks
{
    /// <summary>
    /// Текст со ссылкой.
    /// </summary>
    public class HyperlinkText
    {
        /// <summary>
        /// Полный текст.
        /// </summary>
        public readonly string FullText;

        /// <summary>
        /// Отображаемый текст ссылки.
        /// </summary>
        public readonly string LinkText;

        /// <summary>
        /// Адрес ссылки.
        /// </summary>
        public readonly string Url;

        public HyperlinkText(string url, string linkDisplayedText, string fullText)
        {
            LinkText = linkDisplayedText;
            Url = url;
            FullText = fullText;
        }

        /// <summary>
        /// Положение и длина ссылки в полном тексте.
        /// </summary>
        public (int, int) GetLinkRange()
        {
            // A missing or empty full text, or a link not found in it, gives the range from 0; a
            // null LinkText throws.
            if (string.IsNullOrEmpty(FullText) || !FullText.Contains(LinkText))
                return (0, LinkText.Length);
            // Only the first occurrence is returned: for "a b a" with link "a", the range is (0,
            // 1).
            return (FullText.IndexOf(LinkText), LinkText.Length);
        }
    }
}
