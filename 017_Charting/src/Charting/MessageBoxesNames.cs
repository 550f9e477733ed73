using Dialogs;

namespace Charting
{
    /// <summary>
    /// The chart shows its error messages through the program's dialogs (Dialogs.MessageBoxes).
    /// </summary>
    internal static class MessageBoxesNames
    {
        extension(MessageBoxes)
        {
            /// <summary>An error message with an OK button.</summary>
            public static PromptResult ShowError(string message, string caption)
            {
                return MessageBoxes.ShowMessage(message, caption, PromptButtons.OK, PromptIcon.Error);
            }
        }
    }
}
