/*
 * A message box that counts down in its text and closes itself with OK when the count runs out.
 * The constructor keeps the message as a format string with the seconds. ShowCounterDialog starts
 * a one-second timer when the count is positive and then shows the form, modal or not. Each tick
 * moves onto the UI thread, lowers the count and rewrites the label, and closing or disposing
 * releases the timer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Controls2;

namespace OrderEntry2
{
    [ScreenName("AdvancedMessageBoxWithCounter")]
    public partial class AdvancedMessageBoxWithCounter : AdvancedMessageBox
    {
        public bool DrawCaptionSeparator { get { return isDrawCaptionSeparator; } set { isDrawCaptionSeparator = value; } }
        public bool ContentVisible { get { return _informationPanel.Visible; } set { _informationPanel.Visible = value; } }

        public AdvancedMessageBoxWithCounter(string message, string caption, MessageBoxButtons buttons, int counter = -1, MessageBoxOptions focus = MessageBoxOptions.Cancel) : base(message, caption, buttons)
        {
            _focusedButton = focus;

            remainingSeconds = counter;
            messageFormat = message;

            // Only a positive counter passes the message through string.Format, so the default -1
            // shows the text as given, with any braces left as they are.
            _textLabel.Text = remainingSeconds > 0 ? string.Format(message, remainingSeconds) : message;
        }

        public DialogResult ShowCounterDialog(bool modal = false, System.Windows.Forms.Form owner = null)
        {
            if (remainingSeconds > 0)
            {
                countdownTimer = new System.Threading.Timer(OnCountdownTick);
                // The first tick fires one second after showing, then once a second.
                countdownTimer.Change(1000, 1000);
            }

            if (modal)
            {
                if (owner != null)
                {
                    ShowDialog(owner);
                }
                else
                {
                    ShowDialog();
                }
            }
            else if (owner != null)
            {
                Show(owner);
            }
            else
            {
                Show();
            }

            return DialogResult;
        }

        private void OnCountdownTick(object state)
        {
            // Timer callbacks run on a thread-pool thread, so a tick that arrives after disposal
            // does nothing.
            if (IsDisposed) { return; }

            if (InvokeRequired)
            {
                try
                {
                    // Runs this method again on the UI thread; the catches cover the form being
                    // closed or disposed while the call is being passed over.
                    Invoke(new Action(() => { OnCountdownTick(state); }));
                }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }
                return;
            }

            // With counter 3 the label starts at 3, the next ticks show 2, 1 and 0, and the fourth
            // tick closes with OK.
            if (remainingSeconds == 0)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            else { remainingSeconds--; }

            _textLabel.Text = string.Format(messageFormat, remainingSeconds);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (countdownTimer != null)
                countdownTimer.Dispose();

            base.OnClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (countdownTimer != null)
                    countdownTimer.Dispose();

                countdownTimer = null;
            }

            base.Dispose(disposing);
        }
    }
}
