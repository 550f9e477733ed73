namespace Screens
{
    /// <summary>
    /// The name entry dialog (App.ConnectionSetup.RenameDialog: the old name, the characters a name
    /// may not hold, the check of the typed name) under the name the basket lists call it by.
    /// </summary>
    public static class NameInputDialog
    {
    }
}
