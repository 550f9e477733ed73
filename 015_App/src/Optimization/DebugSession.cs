using System;
using System.Collections.Generic;
using Debugging;

namespace Optimization
{
    /// <summary>
    /// The debugging state of a script run: the step the debugger was asked to take, the one to take
    /// after the next pause, whether the run is paused at a breakpoint (active), and the snapshot of
    /// the script's variables taken there, which the watch panel and the editor's hover read and edit.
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

        /// <summary>The variables of the paused script by name, as text.</summary>
        internal Dictionary<string, string> GetRuntimeValues()
        {
            lock (runtimeValues)
                return new Dictionary<string, string>(runtimeValues);
        }

        /// <summary>
        /// The value of a variable of the paused script as text, or null when it is not known; the
        /// snapshot holds text only, so the real value is that text and nothing in it is read-only.
        /// </summary>
        internal string GetRuntimeValue(string shortName, bool extractProxy, out bool isReadOnly, bool allowEvaluate, out object realValue)
        {
            isReadOnly = false;
            string value = allowEvaluate ? Evaluate(shortName) : null;
            if (value == null && shortName != null)
                lock (runtimeValues)
                    runtimeValues.TryGetValue(shortName, out value);
            realValue = value;
            return value;
        }

        /// <summary>Changes a variable of the paused script; false when no such variable is known.</summary>
        internal bool SetRuntimeValue(string name, string value)
        {
            lock (runtimeValues)
            {
                if (!IsActive || name == null || !runtimeValues.ContainsKey(name))
                    return false;
                runtimeValues[name] = value;
                return true;
            }
        }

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
