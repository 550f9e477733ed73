namespace App.Panels
{
    /// <summary>A panel that shows the details of its selected row.</summary>
    public interface IDetailsPanelProvider
    {
    }
}
