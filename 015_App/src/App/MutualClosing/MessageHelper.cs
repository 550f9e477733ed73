using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.element;

namespace App.MutualClosing
{
    /// <summary>
    /// Information boxes about a file the program has just written: the text, then the file's path on a line of
    /// its own, under the given caption.
    /// </summary>
    internal static class MessageHelper
    {
        internal static DialogResult ShowInformationMessageBox(string filePath, string caption, string text)
        {
            string message = string.IsNullOrEmpty(filePath) ? text : text + Environment.NewLine + filePath;
            return OrderEntry2.AdvancedMessageBox.ShowWithFocus(message, caption, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
        }
    }
}
