using ScriptDataModule = App.Scripting.ProjectModule;
using BreakpointInfo = ProjectModel.CodeLocation;
using SnapshotProvider = ProjectModel.MethodLookupHandler;
using Backtester = Optimization.BackTester;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using Runtime.Shared.Interfaces;
using ScriptProcess = ProjectModel.ErrorReporter;
using ScriptModule = App.Scripting.ScriptModule;

namespace Optimization
{
    internal partial class RuntimeValueEvaluator : IDisposable
    {
        /// <summary>
        /// Backing delegate of StateChanged. The Active setter raises it, and only when the value
        /// really changes.
        /// </summary>
        private WorkerAction DebuggingChanged;
        /// <summary>Backtester to which it is related</summary>
        protected Backtester Tester;
        /// <summary>Backing value of <see cref="Active"/></summary>
        internal bool IsActive;
        /// <summary>Keys of the breakpoints passed on the way to the current one</summary>
        private System.Collections.ArrayList breakpointKeys;
        /// <summary>Number of breakpoint keys when stepping over or out was requested</summary>
        private int breakpointKeysCount;
        /// <summary>Breakpoint index, in the line of code, where the process is now</summary>
        protected int BreakpointIndex;
        protected int StepIndex;
        /// <summary>Current snap-shot of runtime data</summary>
        private Hashtable snapshot;
        /// <summary>Error value, that the debugger returns if it fails to evaluate an expression</summary>
        protected static string AccessErrorFormat = "Access to the {0} threw an exception {1}";
        /// <summary>True while the process is paused at a breakpoint</summary>
        internal bool Active
        {
            get { return this.IsActive; }
            set
            {
                // Handlers run only on a real transition, so setting the same value twice fires
                // nothing.
                if (this.IsActive != value)
                {
                    this.IsActive = value;
                    if (this.DebuggingChanged != null)
                        this.DebuggingChanged();
                }
            }
        }
        /// <summary>Fired when <see cref="Active"/> was changed</summary>
        public event WorkerAction StateChanged
        {
            add
            {
                // Lock-free subscribe: build a new combined delegate and retry until no other
                // thread replaced the field between the read and the CompareExchange.
                // Delegate.Combine returns a new instance, so readers never see a half-built list.
                WorkerAction evol = this.DebuggingChanged;
                WorkerAction evol2;
                do
                {
                    evol2 = evol;
                    WorkerAction evol3 = (WorkerAction)Delegate.Combine(evol2, value);
                    evol = System.Threading.Interlocked.CompareExchange(ref this.DebuggingChanged, evol3, evol2);
                } while (evol != evol2);
            }
            remove
            {
                WorkerAction evol = this.DebuggingChanged;
                WorkerAction evol2;
                do
                {
                    evol2 = evol;
                    WorkerAction evol3 = (WorkerAction)Delegate.Remove(evol2, value);
                    evol = System.Threading.Interlocked.CompareExchange(ref this.DebuggingChanged, evol3, evol2);
                } while (evol != evol2);
            }
        }//StateChanged
        /// <summary>Current step mode of debugging</summary>
        internal virtual StepMode DebuggingStep
        {
            get { return this.stepMode; }
            set
            {
                this.stepMode = value;
                // Records the depth of the breakpoint key stack when the step is requested;
                // TryEnterBreakpoint compares later depths to it. With depth 2, StepOver stops
                // again at depth 2 or less, and StepOut only below 2.
                if (this.stepMode == StepMode.StepOver || this.stepMode == StepMode.StepOut)
                    this.breakpointKeysCount = this.breakpointKeys.Count;
                // Any real step request resumes execution, which clears Active and fires
                // StateChanged.
                if (this.stepMode != StepMode.None)
                    this.Active = false;
            }
        }
        internal StepMode PendingStep
        {
            get { return this.pendingStep; }
            set { this.pendingStep = value; }
        }
        private bool isStopped;
        internal bool IsStopped
        {
            set
            {
                // Setting true forces Stop directly on the field, bypassing DebuggingStep, so
                // Active is left as it is. Setting false does not restore the previous mode.
                if (this.isStopped != value)
                {
                    this.isStopped = value;
                    if (this.isStopped)
                        this.stepMode = StepMode.Stop;
                }
            }
            get { return this.isStopped; }
        }
        internal RuntimeValueEvaluator(Backtester tester)
        {
            this.Tester = tester;
            Reset();
        }
        /// <summary>Resets the member fields to its initial state</summary>
        internal void Reset()
        {
            this.breakpointKeys = new ArrayList();
            this.BreakpointIndex = -1;
            this.StepIndex = -1;
            this.breakpointKeysCount = 0;
            this.stepMode = StepMode.Run;
            this.isStopped = false;
            // A pending step survives the reset. It is applied through DebuggingStep so Active is
            // cleared. For StepOver the depth is forced to 1, because the fresh list would record
            // 0, so the first top-level breakpoint stops.
            if (this.PendingStep != this.stepMode && this.PendingStep != StepMode.None)
            {
                this.DebuggingStep = this.PendingStep;
                if (this.PendingStep == StepMode.StepOver)
                    this.breakpointKeysCount = 1;
                this.PendingStep = StepMode.None;
            }
        }//Reset()
        /// <summary>Adds current breakpoint key to the list of breakpoint keys</summary>
        /// <param name="key">Key of current breakpoint</param>
        private void AddBreakpointKey(string key)
        {
            // The list works as a call stack of breakpoint keys; its Count is the depth used for
            // stepping.
            if (this.breakpointKeys.Count == 0)
            {
                this.breakpointKeys.Add(key);
                return;
            }
            if (this.breakpointKeys.Count == 1)
            {
                string current = (string)this.breakpointKeys[0];
                if (key != current)
                {
                    // Init and OnQuote are sibling entry points. Moving from one to the other
                    // replaces the single root instead of nesting, e.g. ["this.Init"] then
                    // "this.OnQuote" gives ["this.OnQuote"].
                    if (key == "this.Init" || key == "this.OnQuote")
                    {
                        if (current == "this.Init" || current == "this.OnQuote")
                        {
                            this.breakpointKeys.RemoveAt(0);
                            this.breakpointKeys.Add(key);
                            return;
                        }
                    }
                    this.breakpointKeys.Add(key);
                    return;
                }
            }
            else
            {
                // Hitting a key already on the stack unwinds everything above its last occurrence,
                // e.g. [A, B, C] then B gives [A, B]. A new key is pushed.
                int keyIndex = this.breakpointKeys.LastIndexOf(key);
                if (keyIndex == -1)
                {
                    this.breakpointKeys.Add(key);
                    return;
                }
                while (this.breakpointKeys.Count > keyIndex + 1)
                    this.breakpointKeys.RemoveAt(keyIndex + 1);
            }
        }//AddBreakpointKey(..)
        /// <summary>Called from particular breakpoints</summary>
        /// <param name="bpInfo">Current breakpoint information</param>
        /// <param name="proc">Current algorithm module</param>
        /// <param name="module">Current data module</param>
        /// <param name="getDataSnapShot">Delegate to getting snap-shot of runtime data</param>
        internal bool TryEnterBreakpoint(BreakpointInfo bpInfo, ScriptProcess proc, ScriptDataModule module, SnapshotProvider getDataSnapShot)
        {
            // Without a code document it returns before the position and key stack are updated.
            var document = (module as App.Scripting.ScriptModule2)?.TextSource;
            if (document == null)
                return false;
            // Position and stack are updated before the mode checks, so depth stays accurate even
            // for breakpoints that do not stop.
            this.BreakpointIndex = bpInfo.Line;
            AddBreakpointKey(bpInfo.FunctionName);
            if (this.stepMode == StepMode.Stop)
            {
                if (proc != null)
                    proc.RuntimeMode = ProjectModel.WatchKind.Stopped;
                return false;
            }
            if (this.stepMode == StepMode.Run)
            {
                // In Run mode it stops only at a set breakpoint or on a break request. The request
                // is consumed so it stops once.
                if (!document.IsBreakPointed(bpInfo.Line + 1) &&
                    !proc.BreakRequested)
                    return false;
                if (proc.BreakRequested)
                    proc.BreakRequested = false;
            }
            else if (this.stepMode == StepMode.StepOver)
            {
                // An explicit breakpoint always stops. Otherwise StepOver stops only when not
                // deeper than the recorded depth.
                if (!document.IsBreakPointed(bpInfo.Line + 1) &&
                    this.breakpointKeys.Count > this.breakpointKeysCount)
                    return false;//step over
            }
            else if (this.stepMode == StepMode.StepOut)
            {
                // StepOut needs a strictly shallower depth than the recorded one, unless the line
                // has a breakpoint.
                if (!document.IsBreakPointed(bpInfo.Line + 1) &&
                    this.breakpointKeys.Count >= this.breakpointKeysCount)
                    return false;//step out
            }
            // Module and process are stored before the snapshot because AddLowerCaseKeys does
            // nothing while currentModule is null.
            this.currentModule = module;
            this.currentProcess = proc;
            Hashtable runtimeData = getDataSnapShot(bpInfo.FunctionName);
            this.snapshot = AddLowerCaseKeys(runtimeData, bpInfo.FunctionName);
            // Set last, so StateChanged handlers see the complete snapshot.
            this.Active = true;
            return true;
        }//TryEnterBreakpoint(..)
        /// <summary>The process's break request (RuntimeValueEvaluator.Values.cs), which rests on parts not in this build.</summary>
        /// <summary>Adds lower-case duplicates of the keys</summary>
        /// <param name="runtimeData">Snap-shot of runtime data</param>
        /// <param name="key">Key of current breakpoint</param>
        /// <returns>Snap-shot of runtime data</returns>
        private Hashtable AddLowerCaseKeys(Hashtable runtimeData, string key)
        {
            if (runtimeData != null && this.currentModule != null)
            {
                // Keys are copied first because adding entries while enumerating Hashtable.Keys
                // would throw. Originals are kept, e.g. "this.Price" is also stored as
                // "this.price".
                object[] keys = new object[runtimeData.Keys.Count];
                runtimeData.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    string m = keys[i].ToString();
                    string l = m.ToLower();
                    if (l != m)
                        runtimeData[l] = runtimeData[m];
                }
            }
            return runtimeData;
        }//AddLowerCaseKeys(..)
        /// <summary>Disposes resources</summary>
        public virtual void Dispose()
        {
            // Drops references and all subscribers; the snapshot is cleared, not just released.
            this.Tester = null;
            this.DebuggingChanged = null;
            this.currentModule = null;
            this.currentProcess = null;
            if (this.snapshot != null)
            {
                this.snapshot.Clear();
                this.snapshot = null;
            }
        }//Dispose()
    }//RuntimeValueEvaluator
}//namespace
