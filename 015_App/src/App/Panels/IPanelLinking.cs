namespace App.Panels
{
    /// <summary>
    /// A panel that takes part in panel linking with its chart settings (the chart panel): the panel settings
    /// screen shows the chart's setting categories for it.
    /// </summary>
    internal interface IPanelLinking
    {
    }
}
