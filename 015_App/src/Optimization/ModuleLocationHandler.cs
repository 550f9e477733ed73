namespace Optimization
{
    /// <summary>The script runner's current line moved to the location.</summary>
    internal delegate void ModuleLocationHandler(ScriptRunner sender, ModuleLocation location);
}
