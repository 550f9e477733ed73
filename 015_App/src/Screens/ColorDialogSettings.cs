namespace Screens
{
    /// <summary>
    /// The colour dialog's own colours as the workspace keeps them ("ColorDialog_UserColors": ARGB numbers, each
    /// followed by ';'): loaded into the colour picker's recent colours (AdvancedControls.PickerHost), the row of
    /// colours the picker offers again.
    /// </summary>
    internal class ColorDialogSettings
    {
        private static readonly ColorDialogSettings instance = new ColorDialogSettings();

        public static ColorDialogSettings Instance()
        {
            return instance;
        }

        public void LoadUserColors(string colors)
        {
            if (!string.IsNullOrEmpty(colors))
            {
                AdvancedControls.PickerHost.Instance.LoadRecentColors(colors);
            }
        }
    }
}
