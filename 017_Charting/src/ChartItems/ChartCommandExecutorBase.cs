using System;

namespace ChartItems
{
    /// <summary>
    /// Runs commands on a chart while it is enabled (the chart's command executor base).
    /// </summary>
    public abstract class ChartCommandExecutorBase<T> : IDisposable
    {
        public bool Enabled { get; set; }

        public void ExecuteCommand(ChartCommand<T> command, object value)
        {
            if (!Enabled || command == null)
                return;
            ExecuteCommandInner(command, value);
        }

        protected abstract void ExecuteCommandInner(ChartCommand<T> command, object value);

        public virtual void Dispose()
        {
            Enabled = false;
        }
    }
}
