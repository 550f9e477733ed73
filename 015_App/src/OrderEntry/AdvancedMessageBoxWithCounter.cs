/*
 * Shows a message box that can count down and close itself with OK. The constructor fills the
 * message with the starting count, and ShowWithCountdown starts a one-second timer only when that
 * count is positive, then shows the form modal or modeless. Each tick moves onto the UI thread,
 * lowers the count, refills the label from the stored original text, and at zero sets OK and
 * closes. Closing disposes the timer, and OnShown focuses the button chosen at construction.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace OrderEntry
{
    [ControlName("AdvancedMessageBoxWithCounter")]
    public class AdvancedMessageBoxWithCounter : AdvancedMessageBox
    {
        private int counter;
        private System.Threading.Timer t; // Define a timer to count down.
        /// <summary>
        /// Kept unformatted so each tick can fill its {0} again; "Closing in {0}s" with counter 3
        /// first shows "Closing in 3s".
        /// </summary>
        private string msg; // Original message.
        private Focus focus;

        public bool DrawCaptionSeparator { get { return this.isDrawCaptionSeparator; } set { this.isDrawCaptionSeparator = value; } }
        public bool ContentVisible { get { return this.mb_CaptionLabel.Visible; } set { this.mb_CaptionLabel.Visible = value; } }
        

        public AdvancedMessageBoxWithCounter(string message
                                           , string caption
                                           , MessageBoxButtons buttons
                                           , int counter = -1
                                           , Focus focus = Focus.None) : base(message
                                                                            , caption
                                                                            , buttons)
        {
            this.focus = focus;
            this.counter = counter;
            this.msg = message;
            // With the default counter of -1 the text is shown as given, so braces in it are never
            // treated as format items.
            this.mb_MessageLabel.Text = this.counter > 0 ? string.Format(message, this.counter) : message;
        }


        public DialogResult ShowWithCountdown(bool modal = false, Form owner = null)
        {
            if (this.counter > 0)
            {
                this.t = new System.Threading.Timer(new System.Threading.TimerCallback(Timer_Tick));
                // The timer is created without a due time, so it fires only after this call, first
                // after one second and then every second.
                this.t.Change(1000, 1000);
            }

            if (modal)
            {
                if (owner != null)
                    base.ShowDialog(owner);
                else
                    base.ShowDialog();
            }
            else
            {
                if (owner != null)
                    base.Show(owner);
                else
                    base.Show();
            }

            // After a modeless Show this returns at once, before the user or the countdown has set
            // a result.
            return this.DialogResult;
        }

        private void Timer_Tick(object state)
        {
            // Ticks that arrive after the form is gone are dropped.
            if (this.IsDisposed || this.Disposing || !this.IsHandleCreated)
                return;

            if (this.InvokeRequired)
            {
                try
                {
                    // Runs this method again on the UI thread; the form can still be disposed
                    // between the check and Invoke, so those exceptions are ignored.
                    this.Invoke(new Action(() => this.Timer_Tick(state)));
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }

            // With counter 2 the label shows 1, then 0, and the third tick closes, so the box
            // stays open for counter + 1 seconds.
            if (this.counter == 0)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
                this.counter--;

            // Display the new time left in the message label.
            this.mb_MessageLabel.Text = string.Format(this.msg, this.counter);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.t != null)
                this.t.Dispose();

            base.OnClosing(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            switch (this.focus)
            {
                case Focus.OK:
                    this.mb_OkButton.Focus();
                    break;

                case Focus.Cancel:
                    this.mb_CancelButton.Focus();
                    break;

                case Focus.Delete:
                    this.mb_DeleteButton.Focus();
                    break;

                default:
                    break;
            }
        }
    }
}
