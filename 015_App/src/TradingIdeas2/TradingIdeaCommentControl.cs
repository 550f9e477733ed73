/*
 * Shows a trading idea's description in a CommentPanel that fills the control, and keeps the
 * control's height in step with the panel. When the panel reports a mode change, the new height
 * goes to both the panel and this control. Outside the NeedsMinus state it is capped at 100
 * pixels, and HeightChanged is raised afterwards. UpdateLayout passes size changes on to the panel
 * under a reentrancy flag.
 */
using System;
using System.Windows.Forms;
using TradingIdeaInfo = global::TradingIdeas.TradingSignal;

namespace TradingIdeas2
{
    [Controls2.ScreenName("TradingIdeaCommentControl")]
    internal partial class TradingIdeaCommentControl : Control, IDisposable, Resources.IThemeable, ILocalizable, CellBase
    {
        public String Guid
        {
            get { return this.guid; }
        }

        public TradingIdeaInfo Signal
        {
            get { return this.signal; }
            set
            {
                this.signal = value;
                // A null signal is stored but leaves the shown text as it was.
                if (this.signal != null)
                {
                    this.commentPanel.Text = this.signal.Description;
                }
            }
        }

        public TradingIdeaCommentControl(TradingIdeaInfo signal)
        {
            this.guid = GuidFactory.NewGuid();
            // The constructor reads signal.Description directly, so unlike the Signal setter it
            // needs a non-null signal.
            this.signal = signal;

            this.commentPanel = new CommentPanel(
                signal.Description) { Dock = DockStyle.Fill };

            this.commentPanel.CommentModeChanged += new Action<CommentPanel.ToggleState, int>(this.CommentPanel_HeightChanged);
            this.Controls.Add(this.commentPanel);
        }

        private void CommentPanel_HeightChanged(CommentPanel.ToggleState panelState, int height)
        {
            // Example: in NeedsMinus a report of 180 gives 180. In the other state 180 is capped
            // to 100, while 60 stays 60.
            if (panelState == CommentPanel.ToggleState.NeedsMinus)
            {
                this.Height = this.commentPanel.Height = height;
            }
            else
            {
                // max height for this panel on the chart when not expanded
                if (height >= 100)
                {
                    this.Height = this.commentPanel.Height = 100;
                }
                else
                {
                    this.Height = this.commentPanel.Height = height;
                }
            }

            // Raised after both heights are set, on every report, whether the height changed or
            // not.
            if (this.HeightChanged != null)
            {
                this.HeightChanged();
            }
        }

        public void ThemeChanged()
        {
            if (this.commentPanel != null)
            {
                this.commentPanel.ThemeChanged();
            }
        }

        public void Localize()
        {
        }

        public void UpdateLayout()
        {
            if (this.isUpdating)
            {
                // don't refresh if already in this loop because something will trigger
                // a recursive loop that will create an infinite loop
                return;
            }

            try
            {
                this.isUpdating = true;

                if (this.commentPanel != null)
                {
                    this.commentPanel.HandleSizeChanged();
                }
            }
            catch
            {

            }
            finally
            {
                // The flag is cleared in finally, so an exception swallowed by the empty catch
                // does not block later calls.
                this.isUpdating = false;
            }
        }
    }
}
