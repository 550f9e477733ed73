namespace ProjectModel
{
    /// <summary>
    /// Result of loading a script project (ErrorReporter.LoadProject, LoadScript): loaded, failed
    /// while loading, or no script to load.
    /// </summary>
    public enum ConnectionMode
    {
        Success,
        Error,
        InvalidSource
    }
}
