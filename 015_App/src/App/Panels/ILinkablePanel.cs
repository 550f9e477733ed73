namespace App.Panels
{
    /// <summary>A panel that takes part in symbol and account linking (the chart panel); a marker, no member is asked of it.</summary>
    internal interface ILinkablePanel
    {
    }
}
