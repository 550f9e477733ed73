namespace Optimization
{
    internal partial class ScriptRunner
    {
        /// <summary>
        /// A module of the run reached a breakpoint (its BreakPointRaised): under the debugger the session turns active at
        /// that line and the panels hear of it (Paused with the module's name and line; the module's thread is not held
        /// here); a run that was stopped meanwhile is aborted.
        /// </summary>
        internal void OnModuleBreak(ProjectModel.ErrorReporter sender, ProjectModel.CodeLocation breakPoint, ProjectModel.MethodLookupHandler snapshot, out ProjectModel.RetryPolicy result)
        {
            result = ProjectModel.RetryPolicy.None;
            if (!IsDebugging || breakPoint == null)
                return;
            session.IsActive = true;
            session.DebuggingStep = Debugging.DebuggingStep.Break;
            Paused?.Invoke(this, new ModuleLocation(sender != null ? sender.Title : null, breakPoint.Line, null));
            OnDebugStateChanged();
            OnStateChanged();
            if (!isRunning)
                result = ProjectModel.RetryPolicy.Abort;
        }

        /// <summary>A module of the run reported a message or an error (its OnError): the panels get its text.</summary>
        internal void OnModuleMessage(object sender, System.Exception message)
        {
            if (message != null)
                MessageReceived?.Invoke(message.Message);
        }
    }
}
