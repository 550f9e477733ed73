namespace Indicators
{
    /// <summary>
    /// The indicator as a running script instance: the chart panel finds the indicators of a rebuilt module by its name.
    /// </summary>
    public partial class ScriptIndicator : App.Scripting.IScriptInstance
    {
        public string GetModuleName() => !string.IsNullOrEmpty(ModuleName) ? ModuleName : System.IO.Path.GetFileNameWithoutExtension(FilePath);
    }
}
