namespace Screens
{
    /// <summary>The main window's command registry when the language changes.</summary>
    internal static class MainFormActionNames
    {
        extension(AccountLookup.ActionRegistry registry)
        {
            /// <summary>
            /// The actions are registered anew (as after a reconnect: ResetActions), so none keeps a text of the
            /// language before; nothing while the registry is not made yet.
            /// </summary>
            public void RelocalizeActions()
            {
                registry?.ResetActions();
            }
        }
    }
}
