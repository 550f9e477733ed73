namespace App.ConnectionSetup
{
    /// <summary>
    /// The caller's own check of a new name in the rename dialog (after the empty and
    /// forbidden-symbol checks): false keeps the dialog open.
    /// </summary>
    public delegate bool NameCheckHandler(string newName, string oldName);
}
