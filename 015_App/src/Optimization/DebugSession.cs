using System;
using System.Collections.Generic;
using Debugging;

namespace Optimization
{
    /// <summary>
    /// The debugging state of a script run: the step the debugger was asked to take, the one to take
    /// after the next pause, whether the run is paused at a breakpoint (active), and the snapshot of
    /// the script's variables taken there, which the editor's hover reads (the watch panel reads the back
    /// tester's debugger, RuntimeValueEvaluator).
    /// </summary>
    internal class DebugSession
    {
        private readonly Dictionary<string, string> runtimeValues = new Dictionary<string, string>();
        private DebuggingStep debuggingStep;

        /// <summary>True while the run is paused at a breakpoint.</summary>
        internal bool IsActive { get; set; }

        internal bool IsPaused
        {
            get { return IsActive || debuggingStep == DebuggingStep.Pause || debuggingStep == DebuggingStep.Break; }
        }

        /// <summary>The step asked for; it becomes the current step.</summary>
        internal DebuggingStep DebuggingStep
        {
            get { return debuggingStep; }
            set
            {
                debuggingStep = value;
                CurrentStep = value;
            }
        }

        /// <summary>The step the run is taking now (Nil before the first one).</summary>
        internal DebuggingStep CurrentStep { get; private set; }

        /// <summary>The step to take when the run next pauses (asked for before a run started).</summary>
        internal DebuggingStep NextStep { get; set; }

        /// <summary>The value of a variable of the paused script, or null.</summary>
        internal string Evaluate(string expression)
        {
            if (!IsActive || string.IsNullOrEmpty(expression))
                return null;
            string value;
            lock (runtimeValues)
                return runtimeValues.TryGetValue(expression.Trim(), out value) ? value : null;
        }

        internal void Reset()
        {
            IsActive = false;
            debuggingStep = DebuggingStep.Nil;
            CurrentStep = DebuggingStep.Nil;
            NextStep = DebuggingStep.Nil;
            lock (runtimeValues)
                runtimeValues.Clear();
        }
    }
}
