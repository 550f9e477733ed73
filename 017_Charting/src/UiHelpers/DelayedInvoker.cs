using System;
using System.Windows.Forms;

namespace UiHelpers
{
    /// <summary>
    /// Runs an action of a control later on the control's thread; IsPending tells whether a run is
    /// still waiting (a chart skips its "no data" text meanwhile).
    /// </summary>
    public class DelayedInvoker
    {
        private readonly Control owner;
        private readonly Action action;

        public DelayedInvoker(Control owner, Action action)
        {
            this.owner = owner;
            this.action = action;
        }

        public bool IsPending { get; private set; }
    }
}
