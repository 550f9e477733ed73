namespace Screens
{
    /// <summary>How a message's text is taken: as a localization key (translated when shown) or as given.</summary>
    public enum MessageTranslation
    {
        Localized,
        Raw
    }
}
