/*
 * Tracks debugger stepping state for a running script and answers watch queries while the script
 * is paused. TryEnterBreakpoint is called at each breakpoint site. It records the function name in
 * a call-path list and decides whether to pause from the step mode, the document's breakpoint
 * marks and any pending break request. When it pauses, it captures a snapshot of runtime data and
 * sets Active. The value getters and the setter work on that snapshot while paused. They resolve
 * names through local and this prefixes, base properties, globals, indexes and referenced modules,
 * and fall back to the script host's evaluator for expressions. Reset must run before each new run
 * to clear the path list and apply a queued step mode.
 */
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
using ValueUtils = Bytecode.ScriptUtilities;
using ScriptHost = ScriptHosting.ScriptHost;

namespace Optimization
{
    internal partial class RuntimeValueEvaluator : IDisposable
    {
        /// <summary>
        /// Backing delegate of StateChanged. The Active setter invokes it only when the value
        /// actually changes, and Dispose drops all subscribers by clearing it.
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
                // The guard keeps repeated assignments of the same value from firing StateChanged.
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
            // Same compare-and-swap subscription loop as the epoch event of the optimization
            // runner, so concurrent adds and removes are not lost.
            add
            {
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
                // Stepping over or out records the current length of the breakpoint key list.
                // TryEnterBreakpoint later compares the list length with this count to decide
                // whether execution has come back to that depth or above it.
                if (this.stepMode == StepMode.StepOver || this.stepMode == StepMode.StepOut)
                    this.breakpointKeysCount = this.breakpointKeys.Count;
                // Any mode other than None resumes the process by clearing Active, which fires
                // StateChanged.
                if (this.stepMode != StepMode.None)
                    this.Active = false;
            }
        }
        /// <summary>
        /// A step mode queued for the next run; Reset applies it through DebuggingStep and then
        /// sets it back to None.
        /// </summary>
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
                // Only a change to stopped alters the mode, and it writes the field directly, so
                // Active and StateChanged are not touched. Clearing the flag leaves the mode at
                // Stop until Reset.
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
            // Reset must run here because it creates breakpointKeys, which the DebuggingStep
            // setter reads.
            Reset();
        }
        /// <summary>Resets the member fields to its initial state</summary>
        internal void Reset()
        {
            this.breakpointKeys = new ArrayList();
            this.BreakpointIndex = -1;
            this.StepIndex = -1;
            this.breakpointKeysCount = 0;
            // The mode is forced to Run before any pending step is considered.
            this.stepMode = StepMode.Run;
            this.isStopped = false;
            // A pending mode other than Run and None is applied through DebuggingStep, so its side
            // effects run. For StepOver or StepOut, the length of the new, empty key list (0) is
            // recorded, and Active becomes false. For StepOver the count is then raised to 1, so
            // the first function entered counts as the level being stepped over; StepOut keeps 0.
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
            // The list models a call path of function names. An empty list simply takes the first
            // key.
            if (this.breakpointKeys.Count == 0)
            {
                this.breakpointKeys.Add(key);
                return;
            }
            // With one entry, a repeated key leaves the list unchanged. A switch between
            // "this.Init" and "this.OnQuote" replaces the entry instead of deepening the path, and
            // any other new key is appended.
            if (this.breakpointKeys.Count == 1)
            {
                string current = (string)this.breakpointKeys[0];
                if (key != current)
                {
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
                // With two or more entries, a key not yet in the list is appended as a deeper
                // call. A key already present means execution returned to that function, so
                // everything after its last occurrence is dropped. Example: [A, B, C] with key B
                // becomes [A, B]; with key D it becomes [A, B, C, D].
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
            // Only ScriptModule2 modules supply a text source with breakpoint marks. For any other
            // module the method returns false before the line index or key list is updated.
            var document = (module as App.Scripting.ScriptModule2)?.TextSource;
            if (document == null)
                return false;
            // The index and key list are updated before the mode checks, so the call path stays
            // current even at sites that do not pause.
            this.BreakpointIndex = bpInfo.Line;
            AddBreakpointKey(bpInfo.FunctionName);
            // In Stop mode every site switches the process to stopped mode and refuses to pause.
            if (this.stepMode == StepMode.Stop)
            {
                if (proc != null)
                    proc.RuntimeMode = ProjectModel.WatchKind.Stopped;
                return false;
            }
            if (this.stepMode == StepMode.Run)
            {
                // The document is asked about Line + 1. In Run mode the process pauses only on a
                // marked line or on a pending break request, and the request is cleared here so it
                // causes a single pause.
                if (!document.IsBreakPointed(bpInfo.Line + 1) &&
                    !proc.BreakRequested)
                    return false;
                if (proc.BreakRequested)
                    proc.BreakRequested = false;
            }
            else if (this.stepMode == StepMode.StepOver)
            {
                // StepOver passes unmarked sites while the path is deeper than the recorded count.
                // With a recorded 2, path [A, B, C] is skipped and path [A, B] pauses.
                if (!document.IsBreakPointed(bpInfo.Line + 1) &&
                    this.breakpointKeys.Count > this.breakpointKeysCount)
                    return false;//step over
            }
            else if (this.stepMode == StepMode.StepOut)
            {
                // StepOut uses >=, so an unmarked site pauses only once the path is shorter than
                // at the request. With a recorded 2, path [A, B] is still skipped and [A] pauses.
                // Modes not tested here pause at every site.
                if (!document.IsBreakPointed(bpInfo.Line + 1) &&
                    this.breakpointKeys.Count >= this.breakpointKeysCount)
                    return false;//step out
            }
            // The module and process are stored only for a site that pauses. The getters use them
            // for the case rule, referenced modules, property reads and the evaluator.
            this.currentModule = module;
            this.currentProcess = proc;
            // The snapshot is fetched for the current function name and given lower-case duplicate
            // keys. Active is set last, after the data it guards is in place.
            Hashtable runtimeData = getDataSnapShot(bpInfo.FunctionName);
            this.snapshot = AddLowerCaseKeys(runtimeData, bpInfo.FunctionName);
            this.Active = true;
            return true;
        }//TryEnterBreakpoint(..)
        /// <summary>Adds lower-case duplicates of the keys</summary>
        /// <param name="runtimeData">Snap-shot of runtime data</param>
        /// <param name="key">Key of current breakpoint</param>
        /// <returns>Snap-shot of runtime data</returns>
        private Hashtable AddLowerCaseKeys(Hashtable runtimeData, string key)
        {
            // Keys are copied to an array first because a Hashtable cannot be changed while its
            // key collection is enumerated. A lower-case copy is added only when it differs and is
            // not already present, so an existing key with that spelling keeps its own value. For
            // example, "this.Count" also becomes reachable as "this.count".
            if (runtimeData != null && this.currentModule != null)
            {
                object[] keys = new object[runtimeData.Keys.Count];
                runtimeData.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    string m = keys[i].ToString();
                    string l = m.ToLower();
                    if (l != m && !runtimeData.ContainsKey(l))
                        runtimeData[l] = runtimeData[m];
                }
            }
            return runtimeData;
        }//AddLowerCaseKeys(..)
        /// <summary>Gets runtime value of given variable/property</summary>
        /// <param name="shortName">Name of variable/property, it may not contain module name</param>
        /// <param name="args">Regular arguments</param>
        /// <param name="extractProxy">true to allow extract simple type values from inner container values</param>
        /// <param name="isReadOnly">out false if update of variable/property is supported</param>
        /// <returns>object</returns>
        private object GetVariableValue(string shortName, object[] args, bool extractProxy, out bool isReadOnly)
        {
            object realValue = null;
            // isReadOnly becomes false only when a non-null value comes from the snapshot; base
            // properties and globals always stay read-only.
            isReadOnly = true;
            // For a dotted name only the first two segments matter. Names starting with local. or
            // this. are looked up exactly as written. Names starting with base. read a system
            // property from the current process and return at once, skipping proxy and index
            // extraction.
            if (shortName.Contains("."))
            {
                string moduleName = shortName.Split('.')[0];
                string varName = shortName.Split('.')[1];
                if (moduleName == "local" || moduleName == "this")
                {
                    realValue = this.snapshot[shortName];
                    if (realValue != null)
                        isReadOnly = false;
                }
                else if (moduleName == "base")
                {
                    if (this.currentProcess != null)
                        return this.currentProcess.GetProperty(this.currentProcess, "system." + varName);
                    else
                        return null;
                }
            }
            // Otherwise any [] markers added by GetRuntimeValue are stripped, and the bare name is
            // tried with local. first, then this., then the script context's globals. A local
            // therefore hides a member with the same name.
            if (realValue == null)
            {
                if (shortName.Contains("[]"))
                    shortName = shortName.Replace("[]", "");
                if (this.snapshot.ContainsKey("local." + shortName))
                {
                    realValue = this.snapshot["local." + shortName];
                    if (realValue != null)
                        isReadOnly = false;
                }
                else if (this.snapshot.ContainsKey("this." + shortName))
                {
                    realValue = this.snapshot["this." + shortName];
                    if (realValue != null)
                        isReadOnly = false;
                }
                else
                    realValue = ScriptEngine.ScriptContext.GlobalValues.Find(g => g.Name == shortName)?.Value;
            }
            // With extractProxy, a proxy is unwrapped to its value. If that value supports array
            // references and indexes were given, the element at those indexes is returned instead;
            // each argument must be a boxed int, or the cast throws.
            if (extractProxy)
            {
                ValueProxy realValSC = realValue as ValueProxy;
                if (realValSC != null)
                    realValue = realValSC.GetValue();
                IArrayReferenced arrayRef = realValue as IArrayReferenced;
                if (realValue != null && args.Length != 0 && arrayRef != null)
                {
                    int[] indexes = new int[args.Length];
                    for (int i = 0; i < args.Length; i++)
                        indexes[i] = (int)args[i];
                    realValue = arrayRef.GetValue(indexes, true);
                }
            }
            return realValue;
        }//GetVariableValue(..)
        /// <summary>Gets runtime value of given variable/property</summary>
        /// <param name="shortName">Name of variable/property, it may not contain module name</param>
        /// <param name="extractProxy">true to allow extract simple type values from inner container values</param>
        /// <param name="isReadOnly">out false if update of variable/property is supported</param>
        /// <param name="allowEvaluate">true to allow evaluate the expression instead of searching its variable value</param>
        /// <param name="realValue">out object</param>
        /// <returns>string</returns>
        internal virtual string GetRuntimeValue(string shortName, bool extractProxy, out bool isReadOnly, bool allowEvaluate, out object realValue)
        {
            isReadOnly = true;
            realValue = null;
            // Nothing is looked up unless the process is paused and a snapshot exists; an empty
            // name also yields null.
            if (shortName == "" || this.snapshot == null || !this.IsActive)
                return null;
            // Any exception below becomes the access error text instead of propagating to the
            // caller.
            try
            {
                //names of a language that is not case-sensitive are looked up in lower case
                if (!((App.Scripting.ScriptModule2)this.currentModule).LanguageInfo.CaseSensitive)
                    shortName = shortName.ToLower();
                string originName = shortName;
                // Splitting on brackets and commas turns "arr[2,3]" into arr, 2 and 3, while "x"
                // stays a single part.
                string[] names = shortName.Split("[],".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                object[] args = null;
                if (names.Length > 1)
                {
                    // When evaluation is allowed, a bracketed name that does not end with its
                    // closing bracket, such as "a[1]+b", goes straight to the evaluator.
                    if (allowEvaluate)
                        if (!shortName.Contains("]") || shortName.LastIndexOf(']') != shortName.Length - 1)
                            return EvaluateExpression(originName);
                    // Each index part adds one [] marker, so "arr[2,3]" becomes "arr[][]" with
                    // args {2, 3}. A part that is not an integer is sent to the evaluator when
                    // allowed; otherwise it is kept as 0, the value TryParse leaves on failure.
                    args = new object[names.Length - 1];
                    shortName = names[0];
                    for (int i = 1; i < names.Length; i++)
                    {
                        int arg = 0;
                        if (!int.TryParse(names[i], out arg))
                            if (allowEvaluate)
                                return EvaluateExpression(originName);
                        args[i - 1] = arg;
                        shortName += "[]";
                    }
                }
                else
                    args = new object[0];
                // For an indexed name that the snapshot does not resolve, each referenced module
                // is asked through an external call with the bare name and the index arguments,
                // and the first non-null result is shown.
                if (shortName.EndsWith("[]"))
                {
                    object rv = GetVariableValue(shortName, args, extractProxy, out isReadOnly);
                    if (rv == null)
                    {
                        string leftName = shortName.Replace("[]", "");
                        foreach (App.Scripting.ProjectModule fData in ((App.Scripting.ScriptModule2)this.currentModule).ReferencedModules)
                        {
                            rv = this.currentProcess.CallExternal(fData.Name, leftName, args);
                            if (rv != null)
                            {
                                realValue = rv;
                                return GetValueInString(rv);
                            }
                        }
                    }
                    else
                    {
                        // An array whose rank equals the number of indexes is read directly;
                        // otherwise DigIntoList walks it one index at a time. Any indexing failure
                        // gives null, which is shown as the null text.
                        Array rvArray = rv as Array;
                        if (rvArray != null && args.Length != 0)
                        {
                            System.Collections.Generic.List<int> indexes = new System.Collections.Generic.List<int>(args.Length);
                            for (int i = 0; i < args.Length; i++)
                                indexes.Add((int)args[i]);
                            try
                            {
                                if (rvArray.Rank == indexes.Count)
                                    rv = rvArray.GetValue(indexes.ToArray());
                                else if (rv is IList)
                                    rv = DigIntoList((IList)rv, indexes);
                            }
                            catch { rv = null; }
                        }
                        realValue = rv;
                        return GetValueInString(rv);
                    }
                }
                else
                {
                    // A plain name is tried as written and then with one to four [] markers
                    // appended, five lookups in all, returning the first non-null value.
                    for (int j = 0; j <= 4; j++)
                    {
                        object rv = GetVariableValue(shortName, args, extractProxy, out isReadOnly);
                        if (rv != null)
                        {
                            realValue = rv;
                            return GetValueInString(rv);
                        }
                        shortName += "[]";
                    }
                }
                // If nothing was found and evaluation is allowed, any text that is not a single
                // run of word characters goes to the evaluator; an unknown simple name returns
                // null.
                if (allowEvaluate)
                    if (!Regex.IsMatch(originName, @"^[\w\d]+$"))//if it is not variable, may be it expression
                        return EvaluateExpression(originName);
                return null;
            }
            catch (Exception ex)
            {
                // shortName in the message may already be lower-cased or carry [] markers.
                return String.Format(AccessErrorFormat, shortName, ex.Message);
            }
        }//GetRuntimeValue(..)
        /// <summary>Returns array item by indexes</summary>
        /// <param name="array">Array</param>
        /// <param name="indexes">Value indexes</param>
        private object DigIntoList(IList array, System.Collections.Generic.List<int> indexes)
        {
            object rv = null;
            try
            {
                // Only one-dimensional arrays are walked. The first index picks an element; while
                // that element is itself a list and indexes remain, the first index is removed and
                // the walk recurses. For a jagged int[][] with indexes {1, 2} the result is
                // a[1][2]. The caller's index list is changed in the process, and a failure at any
                // level gives null.
                if (indexes.Count > 0 && array is Array && ((Array)array).Rank == 1)
                {
                    rv = array[indexes[0]];
                    if (rv is IList && indexes.Count > 1)
                    {
                        indexes.RemoveAt(0);
                        return DigIntoList((IList)rv, indexes);
                    }
                }
            }
            catch { rv = null; }
            return rv;
        }//DigIntoList(..)
        /// <summary>Extracts value of expression by using the script engine</summary>
        /// <param name="originName">Full denominator of expression</param>
        private string EvaluateExpression(string originName)
        {
            object rv = null;
            // The script host evaluates the text against the current snapshot and process. A
            // failed evaluation and a null result both return null here, not the null text that
            // GetValueInString would produce.
            if (this.Tester.ServerHost.Evaluate(originName, this.snapshot, this.currentProcess, out rv))
            {
                if (rv == null)
                    return null;
                return GetValueInString(rv);
            }
            return null;
        }//EvaluateExpression(..)
        /// <summary>Same as <see cref="GetRuntimeValue"/> but out realValue is ignored</summary>
        internal string GetRuntimeValueText(string shortName, bool extractProxy, out bool isReadOnly, bool allowEvaluate)
        {
            object realValue;
            return GetRuntimeValue(shortName, extractProxy, out isReadOnly, allowEvaluate, out realValue);
        }//GetRuntimeValueText(..)
        /// <summary>Same as <see cref="GetRuntimeValueText(string, bool, out bool, bool)"/> but allowEvaluate parameter is false</summary>
        /// <param name="extractProxy">true to allow extract simple type values from inner container values</param>
        /// <param name="isReadOnly">out false if update of variable/property is supported</param>
        internal string GetRuntimeValueText(string shortName, bool extractProxy, out bool isReadOnly)
        {
            return GetRuntimeValueText(shortName, extractProxy, out isReadOnly, false);
        }//GetRuntimeValueText(..)
        /// <summary>Same as <see cref="GetRuntimeValueText(string, bool, out bool)"/> but all parameters are default</summary>
        internal string GetRuntimeValueText(string shortName)
        {
            bool isReadOnly;
            // The defaults unwrap proxies and never fall back to expression evaluation.
            return GetRuntimeValueText(shortName, true, out isReadOnly);
        }//GetRuntimeValueText(..)
        /// <summary>Gets current snap-shot of runtime data</summary>
        internal virtual Dictionary<string, string> GetRuntimeValues()
        {
            // Every snapshot key is listed, including the lower-case duplicates. The snapshot is
            // read without checking Active, so this must only be called after a breakpoint has
            // produced a snapshot.
            Dictionary<string, string> listing = new Dictionary<string, string>(this.snapshot.Count);
            foreach (string fullName in this.snapshot.Keys)
            {
                object realValue = this.snapshot[fullName];
                listing[fullName] = GetValueInString(realValue);
            }
            return listing;
        }//GetRuntimeValues()
        /// <summary>Sets new value to given runtime variable/property</summary>
        /// <param name="shortName">Name of variable/property, it may not contain module name</param>
        /// <param name="value">New value</param>
        internal virtual bool SetRuntimeValue(string shortName, string value)
        {
            // Only the part before the first bracket is looked up, with proxies kept and no
            // evaluation, so that the writable proxy itself is returned. The remaining parts are
            // indexes: "arr[2][3]" gives arr, 2 and 3.
            string[] names = shortName.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
            bool isReadOnly;
            object realValue;
            GetRuntimeValue(names[0], false, out isReadOnly, false, out realValue);
            ValueProxy obj = realValue != null ? realValue as ValueProxy : null;
            // A write goes ahead only when the snapshot produced a non-null proxy, so base
            // properties, globals and external results are refused.
            if (!isReadOnly && obj != null)
            {
                object ownerValue = obj.GetValue();
                IArrayReferenced rss = ownerValue as IArrayReferenced;
                Array array = ownerValue as Array;
                // An ArrayList is wrapped as an array reference through the current process's C#
                // script, so it follows the same indexed and whole-array paths.
                if (rss == null)
                {
                    ArrayList list = ownerValue as ArrayList;
                    if (list != null)
                        rss = ((Runtime.Script.CSharpScript)((ScriptHost)this.currentProcess).IScript).GetArray(list);
                }
                try
                {
                    // Text equal to the localized null marker parses to null and is refused; any
                    // other text is unquoted first.
                    object viewObj = ParseView(value);
                    if (viewObj == null)
                        return false;
                    if (ownerValue != null)
                    {
                        Type ownerType = ownerValue.GetType();
                        // A string target accepts only text wrapped in double quotes. For int or
                        // double targets the text is parsed as a double, which is converted to the
                        // target's type later.
                        if (ownerType == typeof(string))
                        {
                            if (value == null || !value.StartsWith("\"") || !value.EndsWith("\""))
                                return false;
                        }
                        else if (ownerType == typeof(int) || ownerType == typeof(double))
                            viewObj = ValueUtils.ParseDouble(value, false);
                    }
                    // With indexes and an array reference, only that element is set, after
                    // converting the value to the type named by the reference's DataType.
                    if (names.Length > 1 && rss != null)
                    {
                        int[] indexes = new int[names.Length - 1];
                        for (int i = 0; i < indexes.Length; i++)
                            indexes[i] = int.Parse(names[i + 1]);
                        Type contType = ValueUtils.ParseTypeName(rss.DataType.ToString());
                        object convObj = Convert.ChangeType(viewObj, contType);
                        rss.SetValue(indexes, convObj, false);
                        return true;
                    }
                    // Without indexes, the whole array reference is overwritten. The text must
                    // yield exactly as many values as there are elements, and each flat position i
                    // is turned into per-dimension indexes by ComputeIndices using the dimension
                    // counts.
                    if (rss != null)
                    {
                        string[] values = ParseArrayValues(value);
                        int[] count = rss.GetCount();
                        int length = rss.Length;
                        if (values.Length != length)
                            return false;
                        Type contType = ValueUtils.ParseTypeName(rss.DataType.ToString());
                        for (int i = 0; i < length; i++)
                        {
                            object convObj = Convert.ChangeType(values[i], contType);
                            int[] indexes = ValueUtils.ComputeIndices(i, count);
                            rss.SetValue(indexes, convObj, false);
                        }
                        return true;
                    }
                    // A plain array follows the same rule, except that an empty array is refused
                    // and the element type is taken from the runtime type of its first element.
                    if (array != null)
                    {
                        string[] values = ParseArrayValues(value);
                        int[] count = new int[array.Rank];
                        for (int i = 0; i < count.Length; i++)
                            count[i] = array.GetLength(i);
                        int length = array.Length;
                        if (values.Length != length || length == 0)
                            return false;
                        Type contType = array.GetValue(ValueUtils.ComputeIndices(0, count)).GetType();
                        for (int i = 0; i < length; i++)
                        {
                            object convObj = Convert.ChangeType(values[i], contType);
                            int[] indexes = ValueUtils.ComputeIndices(i, count);
                            array.SetValue(convObj, indexes);
                        }
                        return true;
                    }
                    // A scalar with a current value keeps its type. Unquoted text that stays a
                    // string is refused for non-string targets, and anything else is converted to
                    // the owner's type before the proxy is set. When the current value is null,
                    // the parsed object is stored as it is.
                    if (ownerValue != null)
                    {
                        Type ownerType = ownerValue.GetType();
                        if (viewObj is string && ownerType != typeof(string))
                            return false;
                        object convObj = Convert.ChangeType(viewObj, ownerType);
                        return obj.SetValue(convObj);
                    }
                    return obj.SetValue(viewObj);
                }
                catch (Exception)
                {
                    // Parse and conversion failures all report false instead of throwing.
                    return false;
                }
            }
            else
                return false;
        }//SetRuntimeValue(..)
        /// <summary>Extracts the values from the given view</summary>
        /// <param name="value">View</param>
        private static string[] ParseArrayValues(string value)
        {
            // Labels of the form "Array[n]:" are removed from last to first, so earlier match
            // positions stay valid. The rest is split on braces, brackets, commas and spaces: "{1,
            // 2, 3}" gives 1, 2 and 3.
            Regex regex = new Regex(@"Array\[(\d)+\]:");
            MatchCollection matches = regex.Matches(value);   // see if it matches pattern
            for (int i = matches.Count - 1; i >= 0; i--)
                value = value.Remove(matches[i].Index, matches[i].Length);
            return value.Split(new char[] { '{', '}', '[', ']', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }//ParseArrayValues(..)
        /// <summary>Gets view from given value</summary>
        /// <param name="runtimeValue">Variable/property runtime value</param>
        private string GetValueInString(object runtimeValue)
        {
            string strValue = ValueUtils.FormatValue(runtimeValue);
            // Null or empty formatting is shown as the localized null marker in angle brackets,
            // which ParseView recognizes when that text is written back.
            if (string.IsNullOrEmpty(strValue))
                strValue = "<" + Charting.Localization2.Translate("builder.watchform.null") + ">";
            return strValue;
        }//GetValueInString(..)
        /// <summary>Converts string view into value</summary>
        private object ParseView(string view)
        {
            if (view == "<" + Charting.Localization2.Translate("builder.watchform.null") + ">")
                return null;
            return ValueUtils.UnquoteString(view);
        }//ParseView(..)
        /// <summary>Disposes resources</summary>
        public virtual void Dispose()
        {
            // After Dispose the snapshot is null, so GetRuntimeValue returns null and the setter
            // finds nothing writable.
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
