using Dialogs;

namespace ChartTools
{
    /// <summary>
    /// The drawings show the program's message box under the name ShowWindowForm, with the icon
    /// before the buttons.
    /// </summary>
    internal static class MessageBoxesNames
    {
        extension(MessageBoxes)
        {
            public static PromptResult ShowWindowForm(string message, string caption, PromptIcon icon, PromptButtons buttons, bool playSound, object parentForm, string additionalErrorStrings, bool allowCloseButton)
            {
                return MessageBoxes.ShowMessage(message, caption, buttons, icon, playSound, parentForm, additionalErrorStrings, allowCloseButton);
            }
        }
    }
}
