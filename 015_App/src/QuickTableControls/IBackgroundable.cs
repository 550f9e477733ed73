namespace QuickTableControls
{
    /// <summary>A control whose updates may come from background threads.</summary>
    public interface IBackgroundable
    {
    }
}
