namespace App.Binding
{
    /// <summary>
    /// The hotkeys the settings form's hotkeys field edits: the settings over the program's hotkeys (one for the
    /// program's run, made when first asked for).
    /// </summary>
    internal static class HotkeyTable
    {
        private static AccountSelection.HotKeySettings settings;

        public static AccountSelection.HotKeySettings Instance()
        {
            if (settings == null)
            {
                settings = new AccountSelection.HotKeySettings(AccountSelection.KeyGestureParser.Instance());
            }
            return settings;
        }
    }
}
