namespace Screens
{
    /// <summary>
    /// The window the update service reports its download progress to (UpdaterForm).
    /// </summary>
    public interface IUpdaterView
    {
        void OnProgressChanged(object sender, RssManagement.ProgressEventArgs progress);
    }
}
