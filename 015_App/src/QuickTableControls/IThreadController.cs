namespace QuickTableControls
{
    /// <summary>A control that hands its work to the UI thread itself.</summary>
    public interface IThreadController
    {
    }
}
