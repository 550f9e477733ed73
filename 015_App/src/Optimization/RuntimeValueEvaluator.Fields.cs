using ScriptDataModule = App.Scripting.ProjectModule;
using ScriptProcess = ProjectModel.ErrorReporter;

namespace Optimization
{
    internal partial class RuntimeValueEvaluator
    {
        /// <summary>The step the debugger is in (DebuggingStep).</summary>
        private StepMode stepMode;

        /// <summary>A step asked for while the process runs, taken when it next stops (PendingStep).</summary>
        private StepMode pendingStep;

        /// <summary>The module and process stopped at the current breakpoint (TryEnterBreakpoint sets them, Dispose clears them).</summary>
        private ScriptDataModule currentModule;

        private ScriptProcess currentProcess;
    }
}
