namespace App.Panels
{
    /// <summary>Something that shows as a panel of the workspace.</summary>
    public interface IPanelProvider
    {
    }
}
