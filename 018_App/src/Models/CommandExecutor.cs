/*
 * Runs one command at a time through the overridable ExecuteCommandInner, which does nothing by
 * default.
 */
using System;

namespace Models
{
    public class CommandExecutor<T> : CommandHandlerBase<T>, IDisposable
    {
        protected ModelCommand<T> currentCommand;
        public void ExecuteCommand(ModelCommand<T> command, object value)
        {
            // A call that arrives while a command is running is dropped silently, and a null
            // command never sets the guard. The finally clears the guard even when the inner step
            // throws.
            if (currentCommand != null) { return; }
            try
            {
                currentCommand = command;
                ExecuteCommandInner(command, value);
            }
            finally { currentCommand = null; }
        }
        protected virtual void ExecuteCommandInner(ModelCommand<T> command, object value) { }
        public virtual void Dispose() { }
    }
}
