namespace App.Panels
{
    /// <summary>A panel that can be docked in the main window.</summary>
    public interface IDockable
    {
    }
}
