using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Positions
{
    /// <summary>
    /// Shows the "loading" layer over a table while a panel waits for its data (the statement panel while
    /// its statements load): Start shows it, Stop takes it away. Both may be called from the loading
    /// thread; the layer is changed on the table's thread.
    /// </summary>
    public partial class WaitingController : Component
    {
        private readonly Control target;
        private ProgressOverlay overlay;
        private bool waiting;

        public WaitingController(Control target)
        {
            this.target = target;
            overlay = new ProgressOverlay(target);
        }

        public void Start()
        {
            waiting = true;
            RunOnTarget(() => overlay?.Show(null));
        }

        public void Stop()
        {
            waiting = false;
            RunOnTarget(() => overlay?.Hide());
        }

        /// <summary>The layer takes the table's colours again (it copies them each time it is shown).</summary>
        public void ThemeChanged()
        {
            if (waiting)
                RunOnTarget(() => overlay?.Show(null));
        }

        private void RunOnTarget(Action action)
        {
            if (target.IsHandleCreated && target.InvokeRequired)
                target.BeginInvoke(action);
            else
                action();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && overlay != null)
            {
                overlay.Dispose();
                overlay = null;
            }
            base.Dispose(disposing);
        }
    }
}
