namespace App.Panels
{
    /// <summary>A script of the user's script folders changed or was removed: its kind, file and module name.</summary>
    public delegate void ScriptChangedHandler(Resources.ScriptLookupMode mode, string fileName, string moduleName);
}
