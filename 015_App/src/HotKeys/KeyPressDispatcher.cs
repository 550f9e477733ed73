namespace Hotkeys
{
    /// <summary>
    /// The program-wide handling of typed characters: a panel in a window of its own forwards each character it
    /// gets to the main window's check of the last keys typed (MainFormBase.ProcessKeyPress).
    /// </summary>
    public static class KeyPressDispatcher
    {
        public static void ProcessKeyPress(char keyChar)
        {
            if (Screens.MainForm.HasInstance)
            {
                Screens.MainForm.Instance.ProcessKeyPress(keyChar);
            }
        }
    }
}
