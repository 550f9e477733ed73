namespace Instruments2
{
    /// <summary>
    /// The orders' ready-made texts and kinds: the localized order event names (read again in the current language)
    /// and whether an order type is a limit type.
    /// </summary>
    public static class OrderExecutionHelper
    {
    }
}
