using System.Drawing;

namespace ExchangeControls
{
    /// <summary>
    /// What a product button of the notifications list shows: the product's id (0 for the general
    /// messages), its name and the colour its unread messages are marked with.
    /// </summary>
    internal class ProductInfo
    {
        public readonly int tagStoryId;
        public readonly string tagStoryText;
        public readonly Color tagStoryUnread;

        public ProductInfo(int id, string text, Color unreadColor)
        {
            tagStoryId = id;
            tagStoryText = text;
            tagStoryUnread = unreadColor;
        }
    }
}
