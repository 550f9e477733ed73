namespace ProjectModel
{
    /// <summary>
    /// A running script project (ErrorReporter) as the program hands it around.
    /// </summary>
    public interface IScriptContext
    {
    }
}
