/*
 * Starts Notepad, titles its window and writes the given text into its edit control through window
 * messages; null or empty text, a failed start or any exception each show a short message box
 * instead.
 */
using System;
using System.Diagnostics;
using App.Trading.Ui;

namespace ControlLayout
{
    internal static class NotepadViewer
    {
        /// <summary>
        /// 12 is the Win32 WM_SETTEXT message id.
        /// </summary>
        private const int WmSetText = 12;

        internal static void ShowTextInNotepad(string text)
        {
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    Process proc = Process.Start(new ProcessStartInfo("notepad.exe"));

                    if (proc != null)
                    {
                        // Waits until Notepad is idle for input so its main window and edit child
                        // exist before they are messaged.
                        proc.WaitForInputIdle();

                        NativeMethods.SetWindowText(proc.MainWindowHandle, "text info");
                        NativeMethods.SendMessage(NativeMethods.FindWindowEx(proc.MainWindowHandle, IntPtr.Zero, "Edit", null), WmSetText, 0u, text);
                    }
                    else
                    {
                        OrderEntry2.AdvancedMessageBox.ShowWithFocus("Can't open notepad", null);
                    }
                }
                else
                {
                    OrderEntry2.AdvancedMessageBox.ShowWithFocus("Can't open text", null);
                }
            }
            catch
            {
                OrderEntry2.AdvancedMessageBox.ShowWithFocus("Can't view text", null);
            }
        }
    }
}
