namespace App.Panels
{
    /// <summary>
    /// A panel whose content is a chart of its own (the chart panel): a marker the panel carries; no member is asked of it.
    /// </summary>
    internal interface IPanelContent
    {
    }
}
