using System;

namespace Indicators
{
    public partial class ScriptIndicator
    {
        /// <summary>The indicator has computed a step (its update on the current bar ran); the back tester resumes
        /// its paused debugger on it.</summary>
        public event EventHandler Updated;

        protected void RaiseUpdated() => Updated?.Invoke(this, EventArgs.Empty);
    }
}
