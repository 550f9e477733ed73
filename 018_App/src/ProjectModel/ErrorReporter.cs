/*
 * Loads a compiled script project, either from an XML document or from a C# script class, and runs
 * its functions on a stack-based bytecode interpreter. Loading fills the data area, code segments,
 * entry points, inputs, exported functions, constants and the DLL import list. Invoke then finds
 * an entry point, pushes the arguments and steps ExecuteInstruction until a return, a halt or a
 * stop ends the run. All instructions share one value stack, a stack of local tables and a set of
 * scratch register fields kept on the instance. Projects form a tree: children receive bar, tick
 * and run mode from their parent, breakpoints go to the root's handler, and exceptions without a
 * hook travel up the parent chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using App.Security;
using Bytecode;
using DateEncoding;
using Runtime.Script;
using Runtime.Shared;
using Runtime.Shared.Interfaces;
using Scripting2;
using ScriptHosting;
using ArrayVariable = cr.ArrayVariable;

namespace ProjectModel
{
    /// <summary>
    /// Исполняемый проект скрипта: данные, входные параметры, сегменты кода и интерпретатор байт-кода
    /// </summary>
    public partial class ErrorReporter : MarshalByRefObject, IScriptContext, IDisposable, IScriptPropertyAccess, ICloneable
    {
        #region Constants

        /// <summary>
        /// Entry point name for per-bar updates; the loaders and NextBar use the same literal
        /// "Update".
        /// </summary>
        public const string UpdateFunctionName = "Update";

        public const int ErrorCallFailed = 1457;
        public const int ErrorStackOverflow = 1458;
        public const int ErrorDivideByZero = 1459;
        public const int ErrorInvalidArgument = 1460;
        public const int ErrorTimeout = 1461;
        public const int ErrorUnknown = 4051;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Added to the negated bar index to form the offset passed to every element load and store
        /// opcode. It comes from the arraybase runtime option and is set back to 0 for C# scripts.
        /// </summary>
        private int arrayBase;
        /// <summary>
        /// Set when the fullrefresh runtime option is present at all, whatever its value, or from a
        /// FullRefreshAttribute on a C# script.
        /// </summary>
        protected bool FullRefresh;
        /// <summary>
        /// When true, the checked division opcodes push 0 for a zero divisor instead of infinity or
        /// a DivideByZeroException, and element accessors receive false as their last argument.
        /// </summary>
        private bool killExceptions;
        /// <summary>
        /// Both bounds start at int.MaxValue as a double until a runtime option or an indicator
        /// attribute replaces them.
        /// </summary>
        private double indicatorMin = 2147483647.0;
        private double indicatorMax = 2147483647.0;
        /// <summary>
        /// Current bar; element access uses arrayBase - BarIndex, so moving to bar 10 with
        /// arrayBase 0 passes an offset of -10.
        /// </summary>
        protected int BarIndex;
        protected int TickIndex;
        public bool IsEnabled = true;
        public int Priority = 1;
        /// <summary>
        /// These defaults are replaced from a Timeout attribute found on a parameterless Init or
        /// Complete method of a C# script.
        /// </summary>
        protected int InitTimeout = 2500;
        protected int CompleteTimeout = 5000;
        private object state;
        protected string FileName;
        private string comments;
        protected string ProjectName;
        public ProjectType ProjectType;
        private string author;
        private string company;
        private string copyrights;
        private string creationDate;
        /// <summary>
        /// Expiry in DateTime ticks from the expDate node; 0 means none was given, and IsExpired
        /// then returns true.
        /// </summary>
        private long expirationTicks;
        /// <summary>
        /// Holds the decrypted text of the password node; it stays empty when the node is empty or
        /// decryption throws.
        /// </summary>
        private string password = "";
        private string version = "1.0";
        public bool platformExecutionEnabled;
        private int errorCode;
        private string errorDescription;
        /// <summary>
        /// Input descriptors; their current values live in the data area under each item's Address,
        /// not in the items themselves.
        /// </summary>
        protected ArrayList inputParams = new ArrayList();
        /// <summary>
        /// Only the root project's delegate is called by the breakpoint methods, so handlers added
        /// on a child project are never invoked.
        /// </summary>
        private BreakpointHitHandler breakPointHandler;
        /// <summary>
        /// Delegate over CreateSnapshot handed to breakpoint handlers; it reads locals and
        /// framePointer at the moment the handler asks.
        /// </summary>
        private MethodLookupHandler snapshotProvider;
        /// <summary>
        /// Frame pointer saved by RaiseLegacyBreakPoint right before the handler runs, so the
        /// snapshot can list that frame's stack slots.
        /// </summary>
        private int framePointer;
        protected ExceptionBreakHandler ExceptionHook;
        public object Tag;
        public WatchKind CurrentMode;
        /// <summary>
        /// Step budget for one Invoke; starts at int.MaxValue.
        /// </summary>
        private int instructionLimit;
        /// <summary>
        /// Kept in 100 ns ticks and exposed in milliseconds through TimeLimitMs, so the default of
        /// 1000 ticks reads back as 0 ms.
        /// </summary>
        private long timeLimitTicks;
        /// <summary>
        /// Per-function call counters; Invoke fills the root project's map in Debug mode and
        /// Reinitialize empties it.
        /// </summary>
        private Dictionary<string, ProfileCounter> profileMap = new Dictionary<string, ProfileCounter>();
        public bool IsFlagged;

        // The id of the paused script process an evaluator process evaluates for.
        public int ThreadId { get; set; }
        public int GetThreadId() { return ThreadId; }

        // Both set: the script's expressions go to the double language's evaluator (Solution.Evaluate).
        public bool axaw;
        public bool axax;
        /// <summary>
        /// Global script variables; opcodes fall back to it whenever a name is not found in the
        /// local tables.
        /// </summary>
        private ScriptScope dataArea;
        /// <summary>
        /// Data segment items by address, kept after loading so ApplyDataSegments can restore their
        /// initial values.
        /// </summary>
        private Hashtable dataItems = new Hashtable();
        /// <summary>
        /// Instruction arrays by segment name; calls switch between these arrays, and
        /// FindSegmentName maps an array back to its name by reference.
        /// </summary>
        private Hashtable codeSegments = new Hashtable();

        // Рабочие регистры интерпретатора
        private int intA;
        private int intB;
        private double doubleA;
        private double doubleB;
        private bool boolA;
        private bool boolB;
        private object operandKey;
        private ArrayVariable arrayVariable;
        private object resultValue;
        private IStackAccessor accessor;
        private string textA;
        private string textB;
        private char charA;
        private char charB;
        private Color color;
        private object tempValue;
        /// <summary>
        /// Cleared at the start of each instruction and set when a return finds no caller frame on
        /// the stack, which ends the run.
        /// </summary>
        private bool haltRequested;

        /// <summary>
        /// Target for property reads, writes and calls whose names are not routed to the built-in
        /// library; a child inherits it from its parent if unset.
        /// </summary>
        internal IScriptPropertyAccess PlatformDataSource;
        private ErrorReporter parentProject;
        /// <summary>
        /// Top of the project tree: this for a root, the parent's root once ParentProject is set,
        /// and null after Dispose.
        /// </summary>
        internal ErrorReporter rootProject;
        private Hashtable exportedFunctions;
        private List<string> dllImports;
        private Hashtable constants;
        /// <summary>
        /// One loader shared by every instance; the static directory setters and all module calls
        /// go through it.
        /// </summary>
        private static ModuleLoader loader = new ModuleLoader();
        /// <summary>
        /// Child projects by name; bar, tick, run mode, NextBar, InitModules and Dispose are all
        /// forwarded to them.
        /// </summary>
        private Dictionary<string, ErrorReporter> childProjects;
        private Dictionary<string, DynamicDllProxy> moduleInfos;
        private Hashtable cache;
        public ScriptFunctionLibrary Platform;
        /// <summary>
        /// Maps function names or signatures to entry points, and doubles as the lock object that
        /// SetBusy tries to take.
        /// </summary>
        protected Hashtable entryPoints;
        /// <summary>
        /// Stack of local variable tables; 1542 pushes a table, returns may pop one, and Invoke
        /// resets it at the start of each call.
        /// </summary>
        private TableStack localTables;
        /// <summary>
        /// Operand stack shared by arguments, temporaries and saved call frames.
        /// </summary>
        private ValueStack valueStack;
        /// <summary>
        /// Arrays that NextBar extends by one element per bar; each must be a ScriptArray because
        /// NextBar casts to it.
        /// </summary>
        private List<IArrayReferenced> referencedArrays;
        protected bool isBusy;
        protected bool hasUpdate;
        protected bool hasUpdateOnBar;
        protected bool hasExecute;
        protected bool isDisposed;

        public static INameResolver SharedContext;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Makes the project its own root and builds empty tables and stacks; assigning
        /// UsePlatformExecution creates the function library because Platform is still null. Limits
        /// start at int.MaxValue steps and 1000 ticks, and the error state is cleared.
        /// </summary>
        public ErrorReporter()
        {
            constants = new Hashtable();
            childProjects = new Dictionary<string, ErrorReporter>();
            moduleInfos = new Dictionary<string, DynamicDllProxy>();
            RuntimeMode = WatchKind.Normal;
            localTables = new TableStack();
            valueStack = new ValueStack();
            referencedArrays = new List<IArrayReferenced>();
            cache = new Hashtable();
            entryPoints = new Hashtable();
            exportedFunctions = new Hashtable();
            rootProject = this;
            UsePlatformExecution = false;
            instructionLimit = int.MaxValue;
            timeLimitTicks = 1000L;
            errorCode = 0;
            errorDescription = "";
            // Bound once here; Dispose sets it to null.
            snapshotProvider = new MethodLookupHandler(CreateSnapshot);
        }

        #endregion Constructors

        #region Properties

        public bool FullRefreshEnabled => FullRefresh;

        public bool KillExceptions
        {
            get => killExceptions;
            set => killExceptions = value;
        }

        public double IndicatorMin => indicatorMin;

        public double IndicatorMax => indicatorMax;

        /// <summary>
        /// Setting the bar pushes the same value to each child, which pushes it on to its own
        /// children, so a whole subtree moves together. Reinitialize writes the field directly and
        /// does not propagate.
        /// </summary>
        public int CurrentBar
        {
            get => BarIndex;
            set
            {
                BarIndex = value;
                foreach (ErrorReporter child in childProjects.Values)
                {
                    child.CurrentBar = BarIndex;
                }
            }
        }

        /// <summary>
        /// Propagates through children in the same way as CurrentBar.
        /// </summary>
        public int CurrentTick
        {
            get => TickIndex;
            set
            {
                TickIndex = value;
                foreach (ErrorReporter child in childProjects.Values)
                {
                    child.CurrentTick = value;
                }
            }
        }

        internal object State
        {
            get => state;
            set => state = value;
        }

        /// <summary>
        /// Passes straight through to the function library, so both properties throw once Platform
        /// has been disposed and set to null.
        /// </summary>
        internal double PlatformMinimum
        {
            get => Platform.Epsilon;
            set => Platform.Epsilon = value;
        }

        internal double PlatformMaximum
        {
            get => Platform.UpperLimit;
            set => Platform.UpperLimit = value;
        }

        public string FilePath => FileName;

        /// <summary>
        /// Falls back to the project name when comments are empty or equal "comments" in any letter
        /// case, for example "Comments".
        /// </summary>
        public string DisplayComments
        {
            get
            {
                if (string.IsNullOrEmpty(comments) || comments.ToLower() == "comments")
                {
                    return ProjectName;
                }
                return comments;
            }
        }

        public string Title
        {
            get => ProjectName;
            set => ProjectName = value;
        }

        public ProjectType Type => ProjectType;
        public ProjectType GetProjectType() { return ProjectType; }

        /// <summary>
        /// The key the indicator settings store keeps this script's settings under: the file the
        /// script was loaded from. Null for a script loaded from no file.
        /// </summary>
        public string GetSettingsKey() { return string.IsNullOrEmpty(FileName) ? null : FileName; }

        public string Author => author;

        public string Company => company;

        public string Copyrights => copyrights;

        internal string CreationDateText => creationDate;

        internal long ExpirationTicks
        {
            get => expirationTicks;
            set => expirationTicks = value;
        }

        public string Password
        {
            get => password;
            set => password = value;
        }

        public string Version
        {
            get => version;
            set => version = value;
        }

        /// <summary>
        /// A new library is created when the value changes or when none exists; assigning the
        /// current value again keeps the existing library and its state. For example, the
        /// constructor's false creates one, and a loader's later true replaces it.
        /// </summary>
        protected internal virtual bool UsePlatformExecution
        {
            get => platformExecutionEnabled;
            set
            {
                if (platformExecutionEnabled != value || Platform == null)
                {
                    Platform = new ScriptFunctionLibrary(this);
                    platformExecutionEnabled = value;
                }
            }
        }

        public int ErrorCode
        {
            get => errorCode;
            set => errorCode = value;
        }

        public string ErrorDescription
        {
            get => errorDescription;
            set => errorDescription = value;
        }

        public int InputCount => inputParams.Count;

        /// <summary>
        /// Writes and propagates only when the mode really changes, recursing through all
        /// descendants; code that writes CurrentMode directly skips the propagation.
        /// </summary>
        public virtual WatchKind RuntimeMode
        {
            get => CurrentMode;
            set
            {
                if (CurrentMode != value)
                {
                    CurrentMode = value;
                    foreach (ErrorReporter child in childProjects.Values)
                    {
                        child.RuntimeMode = CurrentMode;
                    }
                }
            }
        }

        internal int InstructionLimit
        {
            get => instructionLimit;
            set => instructionLimit = value;
        }

        /// <summary>
        /// Example: setting 5 stores 50000 ticks; reading divides and truncates, so 15000 ticks
        /// read back as 1.
        /// </summary>
        internal long TimeLimitMs
        {
            get => timeLimitTicks / 10000L;
            set => timeLimitTicks = 10000L * value;
        }

        public Dictionary<string, ProfileCounter> ProfileMap => profileMap;

        /// <summary>
        /// Setting also points the scope's Processor back at this project; assigning null throws.
        /// </summary>
        internal ScriptScope DataArea
        {
            get => dataArea;
            set
            {
                dataArea = value;
                dataArea.Processor = this;
            }
        }

        public IScriptPropertyAccess PlatformDataArea
        {
            get => PlatformDataSource;
            set => PlatformDataSource = value;
        }

        /// <summary>
        /// A non-null parent makes this project share the parent's root and, if no data source is
        /// set yet, its platform data source. Setting null leaves rootProject as it was.
        /// </summary>
        public ErrorReporter ParentProject
        {
            get => parentProject;
            set
            {
                parentProject = value;
                if (value != null)
                {
                    rootProject = parentProject.GetRootProject();
                    if (PlatformDataSource == null)
                    {
                        PlatformDataSource = value.PlatformDataSource;
                    }
                }
            }
        }

        internal List<string> DllImports => dllImports;

        internal static ModuleLoader Loader => loader;

        internal Dictionary<string, ErrorReporter> ChildProjects => childProjects;

        internal Dictionary<string, DynamicDllProxy> ModuleInfos => moduleInfos;

        public ScriptFunctionLibrary PlatformExecutor => Platform;

        #endregion Properties

        #region Events

        /// <summary>
        /// Handlers are kept on this instance, but breakpoints are raised only through the root's
        /// delegate.
        /// </summary>
        public event BreakpointHitHandler BreakPointRaised
        {
            add
            {
                breakPointHandler += value;
            }
            remove
            {
                if (breakPointHandler != null)
                {
                    breakPointHandler -= value;
                }
            }
        }

        /// <summary>
        /// Each project checks its own hook first in OnException; without one, the exception moves
        /// up to the parent.
        /// </summary>
        public event ExceptionBreakHandler ExceptionRaised
        {
            add
            {
                ExceptionHook += value;
            }
            remove
            {
                if (ExceptionHook != null)
                {
                    ExceptionHook -= value;
                }
            }
        }

        #endregion Events

        #region Errors

        /// <summary>
        /// Each overload replaces both the code and the description; the forms without a
        /// description clear it to an empty string.
        /// </summary>
        public void SetError(int error)
        {
            errorCode = error;
            errorDescription = "";
        }

        public void SetError(ErrorCodes error)
        {
            errorCode = (int)error;
            errorDescription = "";
        }

        public void SetError(int error, string description)
        {
            errorCode = error;
            errorDescription = description;
        }

        public void SetError(ErrorCodes error, string description)
        {
            errorCode = (int)error;
            errorDescription = description;
        }

        #endregion Errors

        #region Inputs and data

        /// <summary>
        /// Refreshes the item's Value from the data area before returning it; an index outside the
        /// list throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual InputItem GetInputParameter(int index)
        {
            InputItem item = (InputItem)inputParams[index];
            item.Value = dataArea[item.Address];
            return item;
        }

        /// <summary>
        /// Linear scan that returns the first item with a matching address, after refreshing its
        /// Value, or null when none matches.
        /// </summary>
        public InputItem FindInputParameter(string address)
        {
            foreach (InputItem item in inputParams)
            {
                if (item.Address == address)
                {
                    item.Value = dataArea[item.Address];
                    return item;
                }
            }
            return null;
        }

        internal object GetDataValue(string name)
        {
            return dataArea[name];
        }

        /// <summary>
        /// Устанавливает значение входного параметра; возвращает true, если значение изменилось
        /// </summary>
        public virtual bool SetInputValue(string name, object value)
        {
            // A name with no input descriptor is stored unconverted and always reported as
            // changed.
            InputItem item = FindInputParameter(name);
            if (item == null)
            {
                dataArea[name] = value;
                return true;
            }

            // Known inputs are converted to their declared type, compared with the stored value,
            // then stored in converted form; DateTime is kept as long ticks and Color as an int.
            // Example: an Int input holding 5 set to the string "5" converts to 5, stores it and
            // returns false. The unboxing casts require the stored value to have that same boxed
            // type.
            bool changed = false;
            switch (item.DataType)
            {
                case ScriptDataTypes.String:
                    value = Convert.ToString(value);
                    changed = (string)dataArea[name] != (string)value;
                    break;
                case ScriptDataTypes.Int:
                    value = Convert.ToInt32(value);
                    changed = (int)dataArea[name] != (int)value;
                    break;
                case ScriptDataTypes.Double:
                    value = Convert.ToDouble(value);
                    changed = !((double)dataArea[name] == (double)value);
                    break;
                case ScriptDataTypes.DateTime:
                    value = Convert.ToInt64(value);
                    changed = (long)dataArea[name] != (long)value;
                    break;
                case ScriptDataTypes.Boolean:
                    value = Convert.ToBoolean(value);
                    changed = (bool)dataArea[name] != (bool)value;
                    break;
                case ScriptDataTypes.Char:
                    value = Convert.ToChar(value);
                    changed = (char)dataArea[name] != (char)value;
                    break;
                case ScriptDataTypes.Color:
                    value = Convert.ToInt32(value);
                    changed = (int)dataArea[name] != (int)value;
                    break;
            }
            // Declared types outside the switch are stored as given and report no change.
            dataArea[name] = value;
            return changed;
        }

        /// <summary>
        /// Ignores the method name and reads the current locals and the frame pointer saved by
        /// RaiseLegacyBreakPoint.
        /// </summary>
        private Hashtable CreateSnapshot(string methodName)
        {
            return BuildLocalVariables(localTables, valueStack, framePointer);
        }

        /// <summary>
        /// Static variables go in first and the top local table second, so a local named like a
        /// global replaces it: with "x" in both, the snapshot's "x" refers to the local table. Each
        /// entry wraps its table and name rather than copying the value.
        /// </summary>
        internal Hashtable BuildLocalVariables(TableStack localData)
        {
            Hashtable variables = new Hashtable();
            foreach (object key in dataArea.StaticData.Keys)
            {
                variables[key] = new MarshalledValue(key.ToString(), dataArea.StaticData);
            }

            if (localData != null && localData.Count > 0)
            {
                Hashtable top = localData[localData.topIndex];
                foreach (object key in top.Keys)
                {
                    variables[key] = new MarshalledValue(key.ToString(), top);
                }
            }
            return variables;
        }

        /// <summary>
        /// Adds one entry per frame slot below fpp, named by absolute stack index: with fpp 3 the
        /// entries are "FP 0", "FP 1" and "FP 2". They are skipped when the stack holds fewer than
        /// fpp values.
        /// </summary>
        private Hashtable BuildLocalVariables(TableStack localData, ValueStack stack, int fpp)
        {
            Hashtable variables = BuildLocalVariables(localData);
            if (stack.Count >= fpp)
            {
                for (int i = 0; i < fpp; i++)
                {
                    variables["FP " + i.ToString()] = new StackItemRef(stack, i);
                }
            }
            return variables;
        }

        /// <summary>
        /// Replaces the whole static table of the existing scope; before a data area exists the
        /// call does nothing.
        /// </summary>
        public void SetDataArea(Hashtable dataarea)
        {
            if (dataArea != null)
            {
                dataArea.StaticData = dataarea;
            }
        }

        /// <summary>
        /// Восстанавливает значения сегмента данных, кроме входных параметров
        /// </summary>
        public void ApplyDataSegments()
        {
            // Each value comes from its DataItem's ResolveValue; input addresses are skipped so
            // values set through SetInputValue survive. The input check is a linear scan for every
            // data item.
            foreach (DictionaryEntry entry in dataItems)
            {
                if (FindInputParameter((string)entry.Key) == null)
                {
                    dataArea[entry.Key] = ((DataItem)entry.Value).ResolveValue();
                }
            }
        }

        /// <summary>
        /// Keyed by the fullName attribute of each expConst node; unknown keys return null.
        /// </summary>
        internal object GetConstant(string key)
        {
            return constants[key];
        }

        #endregion Inputs and data

        #region Debugging

        /// <summary>
        /// Called by opcodes 1281 to 1536 in Debug mode with the instruction's text location, which
        /// CodeLocation.Parse turns into a location. fpp is saved first so the snapshot delegate
        /// passed to the root handler can list this frame's slots. An Abort answer stops the root,
        /// and through RuntimeMode every child; exceptions thrown by the handler are swallowed.
        /// </summary>
        [Obsolete("для птл кода")]
        private void RaiseLegacyBreakPoint(object breakPoint, ValueStack localData, ValueStack stack, int fpp)
        {
            if (breakPoint == null)
            {
                return;
            }

            RetryPolicy result = RetryPolicy.None;
            if (rootProject.breakPointHandler != null)
            {
                try
                {
                    framePointer = fpp;
                    rootProject.breakPointHandler.Invoke(this, CodeLocation.Parse((string)breakPoint), snapshotProvider, out result);
                    if (result == RetryPolicy.Abort && rootProject != null)
                    {
                        rootProject.RuntimeMode = WatchKind.Stopped;
                    }
                }
                catch (Exception)
                {
                    result = RetryPolicy.Failed;
                }
            }
        }

        /// <summary>
        /// Parses the text location and forwards to the CodeLocation overload.
        /// </summary>
        [Obsolete("для старых нет-скриптов")]
        public void RaiseBreakPoint(string breakPoint, MethodLookupHandler snapShot)
        {
            RaiseBreakPoint(CodeLocation.Parse(breakPoint), snapShot);
        }

        /// <summary>
        /// Does nothing without a root or a root handler; the caller supplies its own snapshot
        /// delegate here. An Abort answer stops the root and its descendants, and handler
        /// exceptions are swallowed.
        /// </summary>
        public void RaiseBreakPoint(CodeLocation breakPoint, MethodLookupHandler snapShot)
        {
            RetryPolicy result = RetryPolicy.None;
            if (rootProject != null && rootProject.breakPointHandler != null)
            {
                try
                {
                    rootProject.breakPointHandler.Invoke(this, breakPoint, snapShot, out result);
                    if (result == RetryPolicy.Abort && rootProject != null)
                    {
                        rootProject.RuntimeMode = WatchKind.Stopped;
                    }
                }
                catch (Exception)
                {
                    result = RetryPolicy.Failed;
                }
            }
        }

        /// <summary>
        /// Builds the text from messages only: an exception "Bad value" with inner "Overflow" gives
        /// "Bad value (Overflow)". Overrides may use the location.
        /// </summary>
        protected virtual string GetExceptionDetails(Exception ex, CodeLocation bp)
        {
            string details = ex.Message;
            if (ex.InnerException != null)
            {
                details = details + " (" + ex.InnerException.Message + ")";
            }
            return details;
        }

        /// <summary>
        /// Null and ThreadAbortException are ignored. A project with a hook asks it whether to
        /// stop; otherwise the exception goes to the parent, keeping the original sender. At a root
        /// with no hook, only Debug mode switches to Stopped, and other modes just return.
        /// </summary>
        protected virtual void OnException(ErrorReporter sender, CodeLocation breakPoint, Exception ex)
        {
            if (ex == null || ex is ThreadAbortException)
            {
                return;
            }

            if (ExceptionHook != null)
            {
                string details = GetExceptionDetails(ex, breakPoint);
                bool stop;
                ExceptionHook.Invoke(sender, breakPoint, details, out stop);
                if (stop)
                {
                    RuntimeMode = WatchKind.Stopped;
                }
                return;
            }

            if (parentProject != null)
            {
                parentProject.OnException(sender, breakPoint, ex);
                return;
            }

            if (CurrentMode == WatchKind.Debug)
            {
                RuntimeMode = WatchKind.Stopped;
            }
        }

        /// <summary>
        /// Creates the counter on first use of a name, then starts timing a call.
        /// </summary>
        public void BeginFunctionProfile(string funcName)
        {
            ProfileCounter counter;
            if (!profileMap.TryGetValue(funcName, out counter))
            {
                profileMap[funcName] = counter = new ProfileCounter(funcName);
            }
            counter.StartCall();
        }

        /// <summary>
        /// Names never begun are ignored.
        /// </summary>
        public void EndFunctionProfile(string funcName)
        {
            ProfileCounter counter;
            if (profileMap.TryGetValue(funcName, out counter))
            {
                counter.StopCall();
            }
        }

        #endregion Debugging

        #region Interpreter

        /// <summary>
        /// Compares arrays by reference and returns "" when no segment matches; used to name the
        /// segment in the instruction-limit error.
        /// </summary>
        private string FindSegmentName(CodeItem[] segment)
        {
            foreach (DictionaryEntry entry in codeSegments)
            {
                if (segment == (CodeItem[])entry.Value)
                {
                    return (string)entry.Key;
                }
            }
            return "";
        }

        /// <summary>
        /// Each helper unboxes the top value to its exact type, so an int on top makes PopDouble
        /// throw InvalidCastException.
        /// </summary>
        private double PopDouble() => (double)valueStack.Pop();

        private int PopInt() => (int)valueStack.Pop();

        private bool PopBool() => (bool)valueStack.Pop();

        /// <summary>
        /// Turns a boolean into 1 for true and 0 for false for the mixed boolean arithmetic
        /// opcodes.
        /// </summary>
        private int PopFlag() => (bool)valueStack.Pop() ? 1 : 0;

        private string PopString() => (string)valueStack.Pop();

        /// <summary>
        /// Each channel is written in lowercase hex without padding, so R=255, G=10, B=0 gives
        /// "#ffa0"; alpha is dropped.
        /// </summary>
        private static string ColorToText(Color value)
        {
            return "#" + value.R.ToString("x") + value.G.ToString("x") + value.B.ToString("x");
        }

        /// <summary>
        /// Результат сравнения: 0 ==, 1 !=, 2 &lt;, 3 &lt;=, 4 &gt;, 5 &gt;=
        /// </summary>
        private static bool MatchComparison(int comparison, int kind)
        {
            // Kind 5 and any value outside 0 to 4 take the default branch. Opcode groups map onto
            // kinds by subtraction, for example 801 - 799 = 2 for less-than and 821 - 821 = 0 for
            // equality.
            switch (kind)
            {
                case 0: return comparison == 0;
                case 1: return comparison != 0;
                case 2: return comparison < 0;
                case 3: return comparison <= 0;
                case 4: return comparison > 0;
                default: return comparison >= 0;
            }
        }

        /// <summary>
        /// Looks in the local tables first and then the data area; a name found in neither yields
        /// null, and a value that is not an accessor throws InvalidCastException.
        /// </summary>
        private IStackAccessor ResolveAccessor(object key)
        {
            IStackAccessor found = (IStackAccessor)localTables.GetVariable(key);
            if (found == null)
            {
                found = (IStackAccessor)dataArea[key];
            }
            return found;
        }

        /// <summary>
        /// Кладёт в стек ссылку на локальные, собственные или платформенные данные
        /// </summary>
        private bool PushScopedReference(string name, bool topLocalTable)
        {
            // Names starting with "local." use the top local table when topLocalTable is true and
            // the bottom table otherwise; names starting with the project name and a dot use the
            // static data. The reference wraps the table and the full name, so writes through it
            // land in that table.
            if (name.StartsWith("local.") || name.StartsWith(ProjectName + "."))
            {
                Hashtable table;
                if (name.StartsWith("local."))
                {
                    table = topLocalTable ? localTables[localTables.Count - 1] : localTables[0];
                }
                else
                {
                    table = dataArea.StaticData;
                }

                if (table == null)
                {
                    throw new ScriptException(ExceptionKind.DataAccess, "DataArea access failed! Unable to PushDataByRef");
                }
                valueStack.Push(new MarshalledValue(name, table));
                return true;
            }

            // "system." names go to the built-in library and "platform." names to the platform
            // data source; the reference is built with this project as sender.
            if (name.StartsWith("system.") || name.StartsWith("platform."))
            {
                IScriptPropertyAccess source = name.StartsWith("system.") ? (IScriptPropertyAccess)Platform : PlatformDataSource;
                if (source == null)
                {
                    throw new ScriptException(ExceptionKind.DataAccess, "PlatformDataArea access failed! Unable to PushDataByRef");
                }
                valueStack.Push(new MarshalledValue(name, source, this));
                return true;
            }

            // Returning false tells opcode 17 to try the name as a module reference instead.
            return false;
        }

        /// <summary>
        /// Кладёт в стек значение свойства другого модуля (module.member или module.member[])
        /// </summary>
        private void PushModuleReference(string name)
        {
            // Only names with exactly two dot-separated parts are handled; any other name returns
            // without pushing anything.
            string[] parts = name.Split('.');
            if (parts.Length != 2)
            {
                return;
            }

            string moduleName = parts[0];
            string member = parts[1];
            MarshalledValue reference;

            // Example: "mod.Close[]" calls "mod.get_Close.Int" with indexes 0, 1, 2 and so on
            // until a result converts to a number at or below zero; results 3.5, 2.0 and 0 give
            // the series [3.5, 2.0]. The module runs in Normal mode during the loop and its old
            // mode is restored afterwards.
            if (member.EndsWith("[]"))
            {
                ArrayList items = new ArrayList();
                ErrorReporter module = loader.LoadModule(this, moduleName);
                WatchKind savedMode = module.CurrentMode;
                module.RuntimeMode = WatchKind.Normal;
                object[] args = new object[1];
                int index = 0;
                member = moduleName + ".get_" + member.Replace("[]", ".Int");
                while (true)
                {
                    args[0] = index++;
                    object item = loader.InvokeModule(module, member, args);
                    if (Convert.ToDouble(item) <= 0d)
                    {
                        break;
                    }
                    items.Add(item);
                }
                module.RuntimeMode = savedMode;

                // The element type follows the first collected item, or double when the series is
                // empty.
                ScriptDataTypes itemType = ScriptUtilities.GetScriptDataType(items.Count > 0 ? items[0].GetType() : typeof(double));
                ScriptArray array = new ScriptArray(items, itemType, false);
                array.IsTimeSerie = true;
                reference = new MarshalledValue(name, (object)array);
            }
            else
            {
                // A plain member is read through the loader's call path with the getter name built
                // as "?.mod.get_member" and no arguments.
                object value = loader.Call(this, false, moduleName, "?." + moduleName + ".get_" + member, new object[0]);
                reference = new MarshalledValue(name, value);
            }

            valueStack.Push(reference);
        }

        /// <summary>
        /// Выполняет одну инструкцию байт-кода; возвращает true, когда выполнение нужно прекратить
        /// </summary>
        private bool ExecuteInstruction(ref CodeItem[] code, ref int ip, ref int fpp, ref object lastBreakInfo)
        {
            // code, ip and fpp are passed by reference because calls and returns swap them.
            // advance decides whether ip moves to the next instruction after the switch; jump,
            // call and return cases clear it and set ip themselves.
            haltRequested = false;
            CodeItem item = code[ip];
            int opCode = item.OpCode;
            bool advance = true;
            string name;

            switch (opCode)
            {
                #region Data

                // Opcode 1 pushes the instruction's literal operand.
                case 1:
                    valueStack.Push(item.Operand1);
                    break;
                // Module data is read through the shared loader, using the text before the first
                // dot as the module name; a name without a dot makes Substring throw.
                case 18:
                    name = item.Operand1.ToString();
                    valueStack.Push(loader.GetData(this, name.Substring(0, name.IndexOf('.')), name));
                    break;
                // A local holding null counts as absent here, so the data area's value for the
                // same name is pushed instead.
                case 2:
                    operandKey = item.Operand1;
                    tempValue = localTables.GetVariable(operandKey);
                    if (tempValue == null)
                    {
                        tempValue = dataArea[operandKey];
                    }
                    valueStack.Push(tempValue);
                    break;
                // Pushes a writable reference rather than a value, trying the scoped prefixes
                // before treating the name as a module member.
                case 17:
                    operandKey = item.Operand1;
                    name = operandKey.ToString();
                    if (!PushScopedReference(name, true))
                    {
                        PushModuleReference(name);
                    }
                    break;
                // Frame slots are addressed downwards from fpp: after Invoke pushes two arguments,
                // fpp is 2, so offset 1 reads the last argument at index 1 and offset 2 the first
                // at index 0.
                case 3:
                    valueStack.Push(valueStack[fpp - (int)item.Operand1]);
                    break;
                // An array variable holding a ScriptArray is pushed as the variable itself so
                // later element opcodes can reach the array; a variable holding anything else is
                // pushed by value.
                case 4:
                    {
                        object slot = valueStack[fpp - (int)item.Operand1];
                        arrayVariable = slot as ArrayVariable;
                        if (arrayVariable == null)
                        {
                            operandKey = item.Operand1;
                            PushScopedReference(operandKey.ToString(), false);
                        }
                        else
                        {
                            slot = arrayVariable.GetValue();
                            if (slot is ScriptArray)
                            {
                                valueStack.Push(arrayVariable);
                            }
                            else
                            {
                                valueStack.Push(slot);
                            }
                        }
                        break;
                    }
                // Element opcodes pass Operand2 as an int, the bar-relative offset and the bounds
                // flag to the named accessor, which works on the value stack directly.
                case 5:
                    operandKey = item.Operand1;
                    accessor = ResolveAccessor(operandKey);
                    accessor.LoadElement(valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                case 7:
                    operandKey = item.Operand1;
                    accessor = ResolveAccessor(operandKey);
                    accessor.LoadElementAddress(valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                // Same as 5 and 7, but the accessor comes from a frame slot instead of a name.
                case 6:
                    accessor = (IStackAccessor)valueStack[fpp - (int)item.Operand1];
                    accessor.LoadElement(valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                case 8:
                    accessor = (IStackAccessor)valueStack[fpp - (int)item.Operand1];
                    accessor.LoadElementAddress(valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                case 9:
                    valueStack.Pop();
                    break;
                // Stores into a local when one of that name is declared; any other name is written
                // to the data area, creating it if needed.
                case 10:
                    operandKey = item.Operand1;
                    if (localTables.HasVariable(operandKey))
                    {
                        localTables.SetVariable(operandKey, valueStack.Pop());
                    }
                    else
                    {
                        dataArea[operandKey] = valueStack.Pop();
                    }
                    break;
                // Overwrites a frame slot in place, for example an argument reassigned inside the
                // function.
                case 11:
                    valueStack[fpp - (int)item.Operand1] = valueStack.Pop();
                    break;
                // The slot must hold an ArrayVariable, otherwise the cast throws; the value is
                // written through the variable.
                case 12:
                    arrayVariable = (ArrayVariable)valueStack[fpp - (int)item.Operand1];
                    arrayVariable.SetValue(valueStack.Pop());
                    break;
                // The stored value is popped first, so it must be above whatever the accessor then
                // reads from the stack.
                case 13:
                    operandKey = item.Operand1;
                    accessor = ResolveAccessor(operandKey);
                    accessor.StoreElement(valueStack.Pop(), valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                case 15:
                    operandKey = item.Operand1;
                    accessor = ResolveAccessor(operandKey);
                    accessor.StoreElementReference(valueStack.Pop(), valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                case 14:
                    accessor = (IStackAccessor)valueStack[fpp - (int)item.Operand1];
                    accessor.StoreElement(valueStack.Pop(), valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;
                case 16:
                    accessor = (IStackAccessor)valueStack[fpp - (int)item.Operand1];
                    accessor.StoreElementReference(valueStack.Pop(), valueStack, (int)item.Operand2, arrayBase - BarIndex, !killExceptions);
                    break;

                #endregion Data

                #region Arithmetic

                // Unary opcodes replace the top value with its negation.
                case 129:
                    doubleA = -PopDouble();
                    valueStack.Push(doubleA);
                    break;
                case 130:
                    intA = -PopInt();
                    valueStack.Push(intA);
                    break;
                // A boolean negates as -1 for true and 0 for false.
                case 181:
                    boolA = PopBool();
                    intA = boolA ? -1 : 0;
                    valueStack.Push(intA);
                    break;
                // Binary opcodes pop the right operand first, so the left operand was pushed
                // earlier. In 132 the int is on top and the double below, giving double + int.
                case 131:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA + doubleB);
                    break;
                case 132:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA + intA);
                    break;
                case 133:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(doubleA + intA);
                    break;
                case 134:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA + intB);
                    break;
                case 135:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA - doubleB);
                    break;
                case 136:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA - intA);
                    break;
                // Here the double is on top and the int below, so a stack of 2 then 0.5 gives 2 -
                // 0.5 = 1.5.
                case 137:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(intA - doubleA);
                    break;
                case 138:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA - intB);
                    break;
                case 139:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA * doubleB);
                    break;
                case 140:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA * intA);
                    break;
                case 141:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(doubleA * intA);
                    break;
                case 142:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA * intB);
                    break;
                // With killExceptions off, double division by zero follows IEEE rules, so 1.0 /
                // 0.0 pushes positive infinity.
                case 143:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    if (doubleB == 0d && killExceptions)
                    {
                        valueStack.Push(0d);
                    }
                    else
                    {
                        valueStack.Push(doubleA / doubleB);
                    }
                    break;
                case 144:
                    intA = PopInt();
                    doubleA = PopDouble();
                    if (intA == 0 && killExceptions)
                    {
                        valueStack.Push(0d);
                    }
                    else
                    {
                        valueStack.Push(doubleA / intA);
                    }
                    break;
                case 145:
                    doubleA = PopDouble();
                    intA = PopInt();
                    if (doubleA == 0d && killExceptions)
                    {
                        valueStack.Push(0d);
                    }
                    else
                    {
                        valueStack.Push(intA / doubleA);
                    }
                    break;
                // Integer division truncates toward zero, so 7 / 2 = 3 and -7 / 2 = -3; a zero
                // divisor throws DivideByZeroException unless killExceptions is on, in which case
                // 0 is pushed.
                case 146:
                    intB = PopInt();
                    intA = PopInt();
                    if (intB == 0 && killExceptions)
                    {
                        valueStack.Push(0);
                    }
                    else
                    {
                        valueStack.Push(intA / intB);
                    }
                    break;

                #endregion Arithmetic

                #region Strings

                // String opcodes keep the left operand below the right one on the stack.
                case 147:
                    textB = PopString();
                    textA = PopString();
                    valueStack.Push(textA + textB);
                    break;
                // Numbers are formatted with the current culture, so 1.5 may appear as "1,5".
                case 148:
                    doubleA = PopDouble();
                    textA = PopString();
                    valueStack.Push(textA + doubleA.ToString());
                    break;
                case 149:
                    textA = PopString();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA.ToString() + textA);
                    break;
                case 150:
                    intA = PopInt();
                    textA = PopString();
                    valueStack.Push(textA + intA.ToString());
                    break;
                case 151:
                    textA = PopString();
                    intA = PopInt();
                    valueStack.Push(intA.ToString() + textA);
                    break;
                // Booleans format as "True" or "False".
                case 152:
                    boolA = PopBool();
                    textA = PopString();
                    valueStack.Push(textA + boolA.ToString());
                    break;
                case 153:
                    textA = PopString();
                    boolA = PopBool();
                    valueStack.Push(boolA.ToString() + textA);
                    break;
                // The int is read as an ARGB value and written as "#" plus lowercase hex channels.
                case 154:
                    color = Color.FromArgb(PopInt());
                    textA = ColorToText(color);
                    textB = PopString();
                    valueStack.Push(textB + textA);
                    break;
                case 155:
                    textB = PopString();
                    color = Color.FromArgb(PopInt());
                    textA = ColorToText(color);
                    valueStack.Push(textA + textB);
                    break;
                // The long is taken as DateTime ticks and formatted with the current culture's
                // default pattern.
                case 156:
                    textA = new DateTime((long)valueStack.Pop()).ToString();
                    textB = PopString();
                    valueStack.Push(textB + textA);
                    break;
                case 157:
                    textB = PopString();
                    textA = new DateTime((long)valueStack.Pop()).ToString();
                    valueStack.Push(textA + textB);
                    break;
                case 158:
                    charA = (char)valueStack.Pop();
                    textA = PopString();
                    valueStack.Push(textA + charA.ToString());
                    break;
                case 159:
                    textA = PopString();
                    charA = (char)valueStack.Pop();
                    valueStack.Push(charA.ToString() + textA);
                    break;
                // Joins two characters into a two-character string, left character first.
                case 192:
                    charB = (char)valueStack.Pop();
                    charA = (char)valueStack.Pop();
                    valueStack.Push(charA.ToString() + charB.ToString());
                    break;
                // Joins any two values through ToString; a null operand throws.
                case 160:
                    {
                        object right = valueStack.Pop();
                        object left = valueStack.Pop();
                        valueStack.Push(left.ToString() + right.ToString());
                        break;
                    }

                #endregion Strings

                #region Boolean arithmetic

                // Booleans count as 1 or 0 in this group, so 171 with true and false gives 0 and
                // 161 with true and true gives 2.
                case 161:
                    intB = PopFlag();
                    intA = PopFlag();
                    valueStack.Push(intA + intB);
                    break;
                case 162:
                    intB = PopInt();
                    intA = PopFlag();
                    valueStack.Push(intA + intB);
                    break;
                case 163:
                    doubleA = PopDouble();
                    intA = PopFlag();
                    valueStack.Push(intA + doubleA);
                    break;
                case 164:
                    intB = PopFlag();
                    intA = PopInt();
                    valueStack.Push(intA + intB);
                    break;
                case 165:
                    intA = PopFlag();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA + intA);
                    break;
                case 166:
                    intB = PopFlag();
                    intA = PopFlag();
                    valueStack.Push(intA - intB);
                    break;
                case 167:
                    intB = PopInt();
                    intA = PopFlag();
                    valueStack.Push(intA - intB);
                    break;
                case 168:
                    doubleA = PopDouble();
                    intA = PopFlag();
                    valueStack.Push(intA - doubleA);
                    break;
                case 169:
                    intB = PopFlag();
                    intA = PopInt();
                    valueStack.Push(intA - intB);
                    break;
                case 170:
                    intA = PopFlag();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA - intA);
                    break;
                case 171:
                    intB = PopFlag();
                    intA = PopFlag();
                    valueStack.Push(intA * intB);
                    break;
                case 172:
                    intB = PopInt();
                    intA = PopFlag();
                    valueStack.Push(intA * intB);
                    break;
                case 173:
                    doubleA = PopDouble();
                    intA = PopFlag();
                    valueStack.Push(intA * doubleA);
                    break;
                case 174:
                    intB = PopFlag();
                    intA = PopInt();
                    valueStack.Push(intA * intB);
                    break;
                case 175:
                    intA = PopFlag();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA * intA);
                    break;
                // The int forms use integer division, so a false divisor throws
                // DivideByZeroException, for example true / false in 176; the double forms follow
                // IEEE rules.
                case 176:
                    intB = PopFlag();
                    intA = PopFlag();
                    valueStack.Push(intA / intB);
                    break;
                case 177:
                    intB = PopInt();
                    intA = PopFlag();
                    valueStack.Push(intA / intB);
                    break;
                case 178:
                    doubleA = PopDouble();
                    intA = PopFlag();
                    valueStack.Push(intA / doubleA);
                    break;
                case 179:
                    intB = PopFlag();
                    intA = PopInt();
                    valueStack.Push(intA / intB);
                    break;
                case 180:
                    intA = PopFlag();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA / intA);
                    break;

                #endregion Boolean arithmetic

                #region Power and integer division

                // Power opcodes widen ints to double before calling Math.Pow.
                case 256:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(Math.Pow(doubleA, doubleB));
                    break;
                case 257:
                    doubleB = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(Math.Pow(doubleA, doubleB));
                    break;
                case 258:
                    doubleB = PopDouble();
                    doubleA = PopInt();
                    valueStack.Push(Math.Pow(doubleA, doubleB));
                    break;
                // The double result is cast back to int: 2 to the power 10 gives 1024, and 2 to
                // the power -1 gives 0.5, which truncates to 0.
                case 259:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push((int)Math.Pow(intA, intB));
                    break;
                // Both operands are truncated to int before dividing, so 7.9 divided by 2.0 gives
                // 7 / 2 = 3.
                case 260:
                    intB = (int)PopDouble();
                    intA = (int)PopDouble();
                    valueStack.Push(intA / intB);
                    break;
                case 261:
                    intB = PopInt();
                    intA = (int)PopDouble();
                    valueStack.Push(intA / intB);
                    break;
                case 262:
                    intB = (int)PopDouble();
                    intA = PopInt();
                    valueStack.Push(intA / intB);
                    break;
                case 263:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA / intB);
                    break;
                // The remainder takes the sign of the dividend: -7 % 3 = -1.
                case 264:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA % intB);
                    break;

                #endregion Power and integer division

                #region Logic

                // Both operands are already evaluated on the stack, so the logical opcodes never
                // short-circuit.
                case 513:
                    boolB = PopBool();
                    boolA = PopBool();
                    valueStack.Push(boolA && boolB);
                    break;
                // Int forms are bitwise, for example 6 & 3 = 2.
                case 514:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA & intB);
                    break;
                case 515:
                    boolB = PopBool();
                    boolA = PopBool();
                    valueStack.Push(boolA || boolB);
                    break;
                case 516:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA | intB);
                    break;
                case 517:
                    boolB = PopBool();
                    boolA = PopBool();
                    valueStack.Push(boolA ^ boolB);
                    break;
                case 518:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA ^ intB);
                    break;
                // Bitwise complement, so ~0 = -1.
                case 519:
                    intA = PopInt();
                    valueStack.Push(~intA);
                    break;
                case 520:
                    boolA = PopBool();
                    valueStack.Push(!boolA);
                    break;
                // Pushes true when the int is zero.
                case 521:
                    intA = PopInt();
                    valueStack.Push(intA == 0);
                    break;
                case 528:
                    doubleA = PopDouble();
                    valueStack.Push(doubleA == 0d);
                    break;
                // Discards the top value and pushes true in its place.
                case 529:
                    valueStack.Pop();
                    valueStack.Push(true);
                    break;
                // Mixed logical opcodes treat any non-zero number as true: 531 with true below and
                // 0.0 on top gives false.
                case 530:
                    boolB = PopInt() != 0;
                    boolA = PopBool();
                    valueStack.Push(boolA & boolB);
                    break;
                case 531:
                    boolB = PopDouble() != 0d;
                    boolA = PopBool();
                    valueStack.Push(boolA & boolB);
                    break;
                case 532:
                    boolB = PopBool();
                    boolA = PopInt() != 0;
                    valueStack.Push(boolA & boolB);
                    break;
                case 533:
                    boolB = PopDouble() != 0d;
                    boolA = PopInt() != 0;
                    valueStack.Push(boolA & boolB);
                    break;
                case 550:
                    boolB = PopInt() != 0;
                    boolA = PopInt() != 0;
                    valueStack.Push(boolA & boolB);
                    break;
                case 534:
                    boolB = PopInt() != 0;
                    boolA = PopDouble() != 0d;
                    valueStack.Push(boolA & boolB);
                    break;
                case 535:
                    boolB = PopBool();
                    boolA = PopDouble() != 0d;
                    valueStack.Push(boolA & boolB);
                    break;
                case 536:
                    boolB = PopDouble() != 0d;
                    boolA = PopDouble() != 0d;
                    valueStack.Push(boolA & boolB);
                    break;
                case 537:
                    boolB = PopInt() != 0;
                    boolA = PopBool();
                    valueStack.Push(boolA | boolB);
                    break;
                case 544:
                    boolB = PopDouble() != 0d;
                    boolA = PopBool();
                    valueStack.Push(boolA | boolB);
                    break;
                case 545:
                    boolB = PopBool();
                    boolA = PopInt() != 0;
                    valueStack.Push(boolA | boolB);
                    break;
                case 546:
                    boolB = PopDouble() != 0d;
                    boolA = PopInt() != 0;
                    valueStack.Push(boolA | boolB);
                    break;
                case 547:
                    boolB = PopInt() != 0;
                    boolA = PopDouble() != 0d;
                    valueStack.Push(boolA | boolB);
                    break;
                case 548:
                    boolB = PopBool();
                    boolA = PopDouble() != 0d;
                    valueStack.Push(boolA | boolB);
                    break;
                case 549:
                    boolB = PopDouble() != 0d;
                    boolA = PopDouble() != 0d;
                    valueStack.Push(boolA | boolB);
                    break;
                case 551:
                    boolB = PopInt() != 0;
                    boolA = PopInt() != 0;
                    valueStack.Push(boolA | boolB);
                    break;

                #endregion Logic

                #region Comparison

                // Comparison opcodes pop the right operand first and push a boolean.
                case 769:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA == intB);
                    break;
                case 770:
                    boolB = PopBool();
                    boolA = PopBool();
                    valueStack.Push(boolA == boolB);
                    break;
                case 771:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA <= intB);
                    break;
                case 772:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA >= intB);
                    break;
                case 773:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA < doubleB);
                    break;
                case 774:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA < intA);
                    break;
                case 775:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(intA < doubleA);
                    break;
                case 776:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA < intB);
                    break;
                case 777:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA > doubleB);
                    break;
                case 778:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA > intA);
                    break;
                case 779:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(intA > doubleA);
                    break;
                case 780:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA > intB);
                    break;
                case 781:
                    intB = PopInt();
                    intA = PopInt();
                    valueStack.Push(intA != intB);
                    break;
                case 782:
                    boolB = PopBool();
                    boolA = PopBool();
                    valueStack.Push(boolA != boolB);
                    break;
                // String == and != compare contents ordinally, and two nulls are equal.
                case 783:
                    textA = PopString();
                    textB = PopString();
                    valueStack.Push(textA == textB);
                    break;
                case 784:
                    textA = PopString();
                    textB = PopString();
                    valueStack.Push(textA != textB);
                    break;
                case 785:
                    charA = (char)valueStack.Pop();
                    charB = (char)valueStack.Pop();
                    valueStack.Push(charA == charB);
                    break;
                case 786:
                    charA = (char)valueStack.Pop();
                    charB = (char)valueStack.Pop();
                    valueStack.Push(charA != charB);
                    break;
                // The opcode picks the relation: 801 minus 799 gives kind 2, less-than, and since
                // false.CompareTo(true) is negative, false < true pushes true.
                case 801:
                case 802:
                case 803:
                case 804:
                    boolB = PopBool();
                    boolA = PopBool();
                    valueStack.Push(MatchComparison(boolA.CompareTo(boolB), opCode - 799));
                    break;
                case 805:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA == doubleB);
                    break;
                // Written as the negation of ==, so NaN compared with anything pushes true here.
                case 806:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(!(doubleA == doubleB));
                    break;
                // CompareTo ranks NaN below every number and equal to itself, so NaN <= 1 pushes
                // true, unlike the < and > opcodes, where NaN gives false.
                case 807:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA.CompareTo(doubleB) <= 0);
                    break;
                case 808:
                    doubleB = PopDouble();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA.CompareTo(doubleB) >= 0);
                    break;
                // string.CompareTo uses the current culture's ordering; 810 minus 807 gives kind
                // 3, less-or-equal.
                case 809:
                case 810:
                case 811:
                case 812:
                    textB = PopString();
                    textA = PopString();
                    valueStack.Push(MatchComparison(textA.CompareTo(textB), opCode - 807));
                    break;
                // Opcodes 813 to 820 mix int and double; the int is widened before comparing, and
                // the ordered forms use CompareTo with the same NaN rule as 807.
                case 813:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(doubleA == intA);
                    break;
                case 814:
                    intA = PopInt();
                    doubleA = PopDouble();
                    valueStack.Push(!(doubleA == intA));
                    break;
                case 815:
                    intA = PopInt();
                    doubleA = PopDouble();
                    doubleB = intA;
                    valueStack.Push(doubleA.CompareTo(doubleB) <= 0);
                    break;
                case 816:
                    intA = PopInt();
                    doubleA = PopDouble();
                    doubleB = intA;
                    valueStack.Push(doubleA.CompareTo(doubleB) >= 0);
                    break;
                case 817:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(intA == doubleA);
                    break;
                case 818:
                    doubleA = PopDouble();
                    intA = PopInt();
                    valueStack.Push(!(intA == doubleA));
                    break;
                case 819:
                    doubleB = PopDouble();
                    intA = PopInt();
                    doubleA = intA;
                    valueStack.Push(doubleA.CompareTo(doubleB) <= 0);
                    break;
                case 820:
                    doubleB = PopDouble();
                    intA = PopInt();
                    doubleA = intA;
                    valueStack.Push(doubleA.CompareTo(doubleB) >= 0);
                    break;
                // The boolean sits below the int; example 823 gives kind 2, so true (1) compared
                // with 2 pushes true because 1 < 2.
                case 821:
                case 822:
                case 823:
                case 824:
                case 825:
                case 826:
                    intB = PopInt();
                    intA = PopFlag();
                    valueStack.Push(MatchComparison(intA.CompareTo(intB), opCode - 821));
                    break;
                // Boolean below, double on top, with the boolean widened to 1.0 or 0.0.
                case 827:
                case 828:
                case 829:
                case 830:
                case 831:
                case 832:
                    doubleB = PopDouble();
                    doubleA = PopBool() ? 1d : 0d;
                    valueStack.Push(MatchComparison(doubleA.CompareTo(doubleB), opCode - 827));
                    break;
                // Reversed layout: int below, boolean on top.
                case 833:
                case 834:
                case 835:
                case 836:
                case 837:
                case 838:
                    intB = PopFlag();
                    intA = PopInt();
                    valueStack.Push(MatchComparison(intA.CompareTo(intB), opCode - 833));
                    break;
                case 839:
                case 840:
                case 841:
                case 842:
                case 843:
                case 844:
                    doubleB = PopBool() ? 1d : 0d;
                    doubleA = PopDouble();
                    valueStack.Push(MatchComparison(doubleA.CompareTo(doubleB), opCode - 839));
                    break;

                #endregion Comparison

                #region Jumps

                // Jump targets are absolute indexes into the current code array.
                case 1025:
                    ip = (int)item.Operand1;
                    advance = false;
                    break;
                // Jumps to the target when the popped boolean is false and falls through when it
                // is true; 1027 does the opposite.
                case 1026:
                    boolA = PopBool();
                    ip = boolA ? ip + 1 : (int)item.Operand1;
                    advance = false;
                    break;
                case 1027:
                    boolA = PopBool();
                    ip = boolA ? (int)item.Operand1 : ip + 1;
                    advance = false;
                    break;
                // The popped value is looked up as a key first. Example: table {3: 20, "limit":
                // 40}, default 50; value 3 jumps to 20, and value 7 jumps to 40 if the variable
                // named limit currently holds 7, otherwise to 50.
                case 1028:
                    {
                        advance = false;
                        resultValue = valueStack.Pop();
                        Hashtable jumpTable = (Hashtable)item.Operand1;
                        if (jumpTable.ContainsKey(resultValue))
                        {
                            ip = (int)jumpTable[resultValue];
                            break;
                        }

                        // String keys are treated as variable names whose current values are
                        // compared, with locals taking precedence over the data area.
                        ip = (int)item.Operand2;
                        foreach (object key in jumpTable.Keys)
                        {
                            string variableName = key as string;
                            if (variableName == null)
                            {
                                continue;
                            }

                            object value = localTables.GetVariable(variableName);
                            if (value == null)
                            {
                                value = dataArea[variableName];
                            }
                            if (value != null && value.Equals(resultValue))
                            {
                                ip = (int)jumpTable[key];
                                break;
                            }
                        }
                        break;
                    }

                #endregion Jumps

                #region Calls

                // Declares a local in the current local table with its data type and the extra
                // operands the table needs.
                case 1537:
                    localTables.DeclareVariable(item.Operand1, (ScriptDataTypes)item.Operand2, item.Operand3, (int[])item.Operand4);
                    break;
                // Opens a fresh local table for the function being entered.
                case 1542:
                    localTables.PushTable(new Hashtable());
                    break;
                // An internal call saves the old fpp, then sets fpp to the stack position reported
                // right after that push, so offsets counted down from fpp reach the arguments
                // pushed before the call. The return address and the caller's code array are
                // pushed above it, in the order returns pop them back.
                case 1538:
                    if ((int)item.Operand2 > -1)
                    {
                        valueStack.Push(fpp);
                        fpp = valueStack.topIndex;
                        valueStack.Push(ip + 1);
                        valueStack.Push(code);
                        code = (CodeItem[])codeSegments[item.Operand1];
                        ip = (int)item.Operand2;
                        advance = false;
                    }
                    else
                    {
                        // A negative offset marks a call handled by the loader, which takes its
                        // arguments from the stack; a null result pushes nothing, so the stack
                        // only grows for calls that return a value.
                        object callResult = loader.Call(this, item.Operand1.ToString(), valueStack);
                        if (callResult != null)
                        {
                            valueStack.Push(callResult);
                        }
                    }
                    break;
                // Return with a value: the result is popped, the local table optionally dropped,
                // and a caller frame restored when a code array is on top. Without a frame the run
                // halts; either way Release is applied with Operand2 and the result is pushed back
                // on top.
                case 1539:
                    advance = false;
                    resultValue = valueStack.Pop();
                    if ((bool)item.Operand1)
                    {
                        localTables.PopTable();
                    }
                    if (valueStack.Count > 0 && valueStack.Peek() is CodeItem[])
                    {
                        code = (CodeItem[])valueStack.Pop();
                        ip = (int)valueStack.Pop();
                        fpp = (int)valueStack.Pop();
                    }
                    else
                    {
                        haltRequested = true;
                    }
                    valueStack.Release((int)item.Operand2);
                    valueStack.Push(resultValue);
                    break;
                // Return without a value, following the same frame-restore and halt rules but
                // pushing no result.
                case 1540:
                    advance = false;
                    if ((bool)item.Operand1)
                    {
                        localTables.PopTable();
                    }
                    if (valueStack.Count > 2 && valueStack.Peek() is CodeItem[])
                    {
                        code = (CodeItem[])valueStack.Pop();
                        ip = (int)valueStack.Pop();
                        fpp = (int)valueStack.Pop();
                    }
                    else
                    {
                        haltRequested = true;
                    }
                    valueStack.Release((int)item.Operand2);
                    break;
                // Runs a platform order; safe mode copies the arguments and leaves them on the
                // stack, and a non-null result is pushed.
                case 1545:
                    resultValue = InvokeOrder((string)item.Operand1, (bool)item.Operand2, valueStack, (int)item.Operand3);
                    if (resultValue != null)
                    {
                        valueStack.Push(resultValue);
                    }
                    break;
                // When a caller frame is restored, item becomes the caller's instruction, so the
                // final stop test no longer sees 1541 and the caller continues; without a frame
                // item stays 1541 and the run ends.
                case 1541:
                    {
                        advance = false;
                        resultValue = valueStack.Pop();
                        if ((bool)item.Operand1)
                        {
                            localTables.PopTable();
                        }
                        int releaseCount = (int)item.Operand2;
                        if (valueStack.Count >= 3 && valueStack.Peek() is CodeItem[])
                        {
                            code = (CodeItem[])valueStack.Pop();
                            ip = (int)valueStack.Pop();
                            fpp = (int)valueStack.Pop();
                            item = code[ip];
                        }
                        valueStack.Release(releaseCount);
                        valueStack.Push(resultValue);
                        break;
                    }
                // Drops the local table if asked and releases stack slots; the stop test at the
                // end always ends the run after this opcode.
                case 1543:
                    advance = false;
                    if ((bool)item.Operand1)
                    {
                        localTables.PopTable();
                    }
                    valueStack.Release((int)item.Operand2);
                    break;

                #endregion Calls

                #region Conversions

                // Conversion opcodes replace the top value with its converted form.
                case 2305:
                    intA = PopInt();
                    doubleA = intA;
                    valueStack.Push(doubleA);
                    break;
                // Strings pass through unchanged; anything else becomes its ToString text.
                case 2306:
                case 2307:
                case 2311:
                    tempValue = valueStack.Pop();
                    if (tempValue is string)
                    {
                        valueStack.Push(tempValue);
                    }
                    else
                    {
                        valueStack.Push(tempValue.ToString());
                    }
                    break;
                // A boolean becomes the text "1" or "0".
                case 2308:
                    boolA = PopBool();
                    intA = boolA ? 1 : 0;
                    valueStack.Push(intA.ToString());
                    break;
                // An int becomes "#" plus lowercase hex channels, and strings pass through.
                case 2309:
                    tempValue = valueStack.Pop();
                    if (tempValue is string)
                    {
                        valueStack.Push(tempValue);
                    }
                    else
                    {
                        color = Color.FromArgb((int)tempValue);
                        valueStack.Push(ColorToText(color));
                    }
                    break;
                // A long is read as DateTime ticks and formatted with the current culture; strings
                // pass through.
                case 2310:
                    tempValue = valueStack.Pop();
                    if (tempValue is string)
                    {
                        valueStack.Push(tempValue);
                    }
                    else
                    {
                        valueStack.Push(new DateTime((long)tempValue).ToString());
                    }
                    break;
                case 2312:
                    doubleA = PopDouble();
                    valueStack.Push(doubleA != 0d);
                    break;
                // Any non-zero double, including NaN, becomes true.
                case 2313:
                    textA = PopString();
                    valueStack.Push(double.Parse(textA));
                    break;
                // bool.Parse accepts "true" or "false" in any letter case and throws
                // FormatException on anything else.
                case 2314:
                    textA = PopString();
                    valueStack.Push(bool.Parse(textA));
                    break;
                case 2315:
                    boolA = PopBool();
                    valueStack.Push(boolA ? 1d : 0d);
                    break;
                case 2316:
                    boolA = PopBool();
                    valueStack.Push(boolA ? 1 : 0);
                    break;
                // int.Parse and double.Parse use the current culture and throw FormatException on
                // bad text.
                case 2317:
                    textA = PopString();
                    valueStack.Push(int.Parse(textA));
                    break;
                case 2318:
                    intA = PopInt();
                    valueStack.Push(intA != 0);
                    break;
                // The cast truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
                case 2319:
                    doubleA = PopDouble();
                    valueStack.Push((int)doubleA);
                    break;

                #endregion Conversions

                // Opcodes 1281 to 1536 are breakpoints that act only in Debug mode. Other unknown
                // opcodes inside the jump or call ranges leave ip where it is, while any remaining
                // unknown opcode just advances.
                default:
                    if (opCode >= 1281 && opCode <= 1536)
                    {
                        if (CurrentMode == WatchKind.Debug)
                        {
                            lastBreakInfo = item.Operand2;
                            RaiseLegacyBreakPoint(lastBreakInfo, localTables, valueStack, fpp);
                        }
                    }
                    else if ((opCode >= 1025 && opCode <= 1280) || (opCode >= 1537 && opCode <= 1792))
                    {
                        advance = false;
                    }
                    break;
            }

            if (advance)
            {
                ip++;
            }

            // The run ends on a top-level value return or on 1543, when a return finds no caller
            // frame, or when the mode has switched to Stopped.
            return item.OpCode == 1541 || item.OpCode == 1543 || haltRequested || CurrentMode == WatchKind.Stopped;
        }

        /// <summary>
        /// Arguments are collected in push order either way. With argsCount 3 and x, y, z pushed, i
        /// = 2 reads z from the top and i = 0 reads x three slots down.
        /// </summary>
        private object InvokeOrder(string orderName, bool safeArgs, ValueStack stack, int argsCount)
        {
            object[] args = new object[argsCount];
            if (safeArgs)
            {
                int count = stack.Count;
                for (int i = argsCount - 1; i >= 0; i--)
                {
                    args[i] = stack[count - 1 - (argsCount - 1 - i)];
                }
            }
            else
            {
                for (int i = argsCount - 1; i >= 0; i--)
                {
                    args[i] = stack.Pop();
                }
            }
            // The name is routed by the property-access Invoke to the platform data source or to
            // the built-in library.
            return Invoke(this, orderName, args);
        }

        #endregion Interpreter

        #region Modules

        /// <summary>
        /// Returns null after Dispose.
        /// </summary>
        public ErrorReporter GetRootProject()
        {
            return rootProject;
        }

        /// <summary>
        /// Both directory setters change the static loader shared by every project; directories
        /// that do not exist are ignored.
        /// </summary>
        public static void SetScriptDirectory(string newDirectory)
        {
            if (Directory.Exists(newDirectory))
            {
                loader.AddSystemFolder(newDirectory);
            }
        }

        public static void SetLibraryDirectory(string newDirectory)
        {
            if (Directory.Exists(newDirectory))
            {
                loader.AddModuleFolder(newDirectory);
            }
        }

        /// <summary>
        /// Each child's Init runs in turn, and an exception from one child is swallowed so the
        /// remaining children still initialize.
        /// </summary>
        public virtual void InitModules()
        {
            foreach (ErrorReporter child in childProjects.Values)
            {
                if (child.IsInvokatible("Init"))
                {
                    try
                    {
                        child.Invoke("Init", Array.Empty<object>());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public object CallExternal(string module, string name, object[] args)
        {
            return null;
        }

        /// <summary>
        /// Forwards to the shared loader with this project as caller.
        /// </summary>
        public object CallFunction(string module, bool isDllFunction, string functionName, params object[] arguments)
        {
            return Loader.Call(this, isDllFunction, module, functionName, arguments);
        }

        #endregion Modules

        #region Loading

        /// <summary>
        /// Загружает проект из скомпилированного XML-документа
        /// </summary>
        private static ConnectionMode LoadFromXml(string fileName, XmlDocument xmlDoc, ErrorReporter proc)
        {
            // Any exception ends loading with ConnectionMode.Error, leaving proc partly filled
            // with whatever sections had already been read.
            try
            {
                proc.FileName = fileName;
                XmlNodeList nodes = xmlDoc.GetElementsByTagName("generalInfo");
                if (nodes != null && nodes.Count > 0)
                {
                    // generalInfo is read first because the exported functions bind to the project
                    // title taken from it.
                    foreach (XmlNode node in nodes[0].ChildNodes)
                    {
                        switch (node.Name)
                        {
                            case "projectName":
                                proc.ProjectName = node.InnerText;
                                break;
                            case "projectType":
                                // Parsed case-insensitively; an unknown type name throws and fails
                                // the whole load.
                                proc.ProjectType = (ProjectType)Enum.Parse(typeof(ProjectType), node.InnerText, true);
                                break;
                            case "comments":
                                proc.comments = node.InnerText;
                                break;
                            case "author":
                                proc.author = node.InnerText;
                                break;
                            case "company":
                                proc.company = node.InnerText;
                                break;
                            case "copyrights":
                                proc.copyrights = node.InnerText;
                                break;
                            case "dateOfCreation":
                                // The ticks are kept only as a short date string in the current
                                // culture.
                                proc.creationDate = new DateTime(long.Parse(node.InnerText)).ToShortDateString();
                                break;
                            case "expDate":
                                proc.expirationTicks = long.Parse(node.InnerText);
                                break;
                            case "password":
                                string encrypted = node.InnerText.ToString();
                                // A failed decryption is swallowed and leaves the password
                                // unchanged.
                                try
                                {
                                    if (encrypted != "")
                                    {
                                        proc.password = CryptoHelper.DecryptFromHex(encrypted);
                                    }
                                }
                                catch
                                {
                                }
                                break;
                            case "version":
                                proc.version = node.InnerText.ToString();
                                break;
                        }
                    }
                }

                // Switching to true here creates a new function library, since the constructor
                // started with false.
                proc.UsePlatformExecution = true;
                Hashtable staticData = new Hashtable();
                proc.dataItems = new Hashtable();
                nodes = xmlDoc.GetElementsByTagName("dataSegment");
                // The data segment is read only when exactly one such node exists; a duplicate
                // address makes Add throw and fails the load.
                if (nodes != null && nodes.Count == 1)
                {
                    foreach (XmlNode node in nodes[0].ChildNodes)
                    {
                        DataItem dataItem = DataItem.FromXml(proc, node);
                        staticData.Add(dataItem.Address, dataItem.ResolveValue());
                        proc.dataItems.Add(dataItem.Address, dataItem);
                    }
                }
                // The DataArea setter links the new scope back to this project.
                proc.DataArea = new ScriptScope(staticData, 500);

                nodes = xmlDoc.GetElementsByTagName("codeSegment");
                if (nodes != null && nodes.Count > 0)
                {
                    Hashtable segments = new Hashtable();
                    foreach (XmlNode segmentNode in nodes)
                    {
                        string segmentName = segmentNode.Attributes["codeSegmentName"].Value;
                        // Each instruction lands at its own Offset, so offsets must cover 0 to
                        // count - 1: a segment with three items expects offsets 0, 1 and 2, and an
                        // offset of 3 throws.
                        CodeItem[] segment = new CodeItem[segmentNode.ChildNodes.Count];
                        foreach (XmlNode codeNode in segmentNode.ChildNodes)
                        {
                            CodeItem codeItem = CodeItem.FromXml(proc, codeNode);
                            segment[codeItem.Offset] = codeItem;
                        }
                        segments.Add(segmentName, segment);
                    }
                    proc.codeSegments = segments;
                }

                nodes = xmlDoc.GetElementsByTagName("entryPoints");
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (object node in nodes[0].ChildNodes)
                    {
                        // Entries are added with Add, so two entry points with the same function
                        // name throw and fail the load.
                        EntryPoint entry = EntryPoint.FromXml((XmlNode)node);
                        if (entry != null)
                        {
                            proc.entryPoints.Add(entry.FunctionName, entry);
                        }
                    }
                }

                // Both update flags depend on an Update entry point; NextBar reads hasUpdateOnBar.
                proc.hasUpdate = proc.IsInvokatible("Update");
                proc.hasUpdateOnBar = proc.IsInvokatible("Update");
                proc.hasExecute = proc.IsInvokatible("Execute");

                proc.inputParams.Clear();
                nodes = xmlDoc.GetElementsByTagName("inputParams");
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (XmlNode node in nodes[0].ChildNodes)
                    {
                        proc.inputParams.Add(InputItem.FromXml(proc, node, false));
                    }
                    // ArrayList.Sort orders the inputs through the items' own comparison.
                    proc.inputParams.Sort();
                }

                nodes = xmlDoc.GetElementsByTagName("expFunc");
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (object node in nodes[0].ChildNodes)
                    {
                        // Exported functions also answer Invoke and IsInvokatible, looked up after
                        // the project's own entry points.
                        LocalEntryPoint exported = LocalEntryPoint.FromGlobalXml((XmlNode)node);
                        if (exported != null)
                        {
                            exported.BindProjectName(proc.Title);
                            proc.exportedFunctions.Add(exported.FunctionName, exported);
                        }
                    }
                }

                nodes = xmlDoc.GetElementsByTagName("expConst");
                if (nodes != null && nodes.Count > 0)
                {
                    // Each constant node needs dataType, fullName and value attributes; a missing
                    // one throws and fails the load.
                    foreach (XmlNode node in nodes[0].ChildNodes)
                    {
                        ScriptDataTypes dataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), node.Attributes["dataType"].Value);
                        string fullName = node.Attributes["fullName"].Value;
                        object value = DataItem.ParseValue(node.Attributes["value"].Value, dataType);
                        proc.constants[fullName] = value;
                    }
                }

                nodes = xmlDoc.GetElementsByTagName("impFunct");
                proc.dllImports = new List<string>();
                if (nodes != null && nodes.Count > 0)
                {
                    foreach (XmlNode node in nodes[0].ChildNodes)
                    {
                        string importName = node.Attributes["name"].Value;
                        XmlAttribute sizesAttribute = node.Attributes["sizes"];
                        string sizes = sizesAttribute != null ? sizesAttribute.Value : "";
                        // Only names with the "dll." prefix are kept, stored without the prefix
                        // and with the sizes appended: "dll.lib.Fn" with sizes "4" becomes
                        // "lib.Fn|4". Duplicates are skipped.
                        if (importName.StartsWith("dll."))
                        {
                            importName = importName.Remove(0, 4) + "|" + sizes;
                            if (!proc.dllImports.Contains(importName))
                            {
                                proc.dllImports.Add(importName);
                            }
                        }
                    }
                }

                nodes = xmlDoc.GetElementsByTagName("runtimeOptions");
                if (nodes != null && nodes.Count > 0)
                {
                    // fullrefresh and killexceptions switch on by presence alone, whatever their
                    // values; the indicator bounds are parsed with ScriptUtilities.ParseDouble.
                    XmlAttributeCollection options = nodes[0].Attributes;
                    XmlAttribute option = (XmlAttribute)options.GetNamedItem("arraybase");
                    if (option != null)
                    {
                        proc.arrayBase = int.Parse(option.Value);
                    }
                    option = (XmlAttribute)options.GetNamedItem("fullrefresh");
                    if (option != null)
                    {
                        proc.FullRefresh = true;
                    }
                    option = (XmlAttribute)options.GetNamedItem("killexceptions");
                    if (option != null)
                    {
                        proc.killExceptions = true;
                    }
                    option = (XmlAttribute)options.GetNamedItem("indicator_minimum");
                    if (option != null)
                    {
                        proc.indicatorMin = ScriptUtilities.ParseDouble(option.Value);
                    }
                    option = (XmlAttribute)options.GetNamedItem("indicator_maximum");
                    if (option != null)
                    {
                        proc.indicatorMax = ScriptUtilities.ParseDouble(option.Value);
                    }
                }
            }
            catch (Exception)
            {
                return ConnectionMode.Error;
            }
            return ConnectionMode.Success;
        }

        /// <summary>
        /// Загружает проект из C#-скрипта
        /// </summary>
        private static ConnectionMode LoadFromScript(string fileName, ICSharpScript script, ScriptHost host)
        {
            // Exceptions anywhere in loading return ConnectionMode.Error.
            try
            {
                ErrorReporter target = host;
                target.FileName = fileName;
                // Project metadata comes from an XML document generated from the script and goes
                // through the same XML loader, which also builds the data area.
                XmlDocument genInfo = ScriptHost.ParseGenInfo(script);
                ConnectionMode status = LoadFromXml(fileName, genInfo, target);
                if (status != ConnectionMode.Success)
                {
                    return status;
                }

                // Runtime options are reset before the class attributes are read, so a script
                // without attributes gets array base 0 and both flags off.
                target.UsePlatformExecution = true;
                target.arrayBase = 0;
                target.FullRefresh = false;
                target.killExceptions = false;
                script.SetInstance(host);

                System.Type scriptType = script.GetType();
                object[] attributes = scriptType.GetCustomAttributes(false);
                // Full-refresh and kill-exceptions attributes override the reset values. An
                // indicator bound attribute sets its bound; when one attribute object supplies
                // both bounds, they are applied only if the maximum exceeds the minimum.
                for (int i = 0; i < attributes.Length; i++)
                {
                    FullRefreshAttribute fullRefresh = attributes[i] as FullRefreshAttribute;
                    if (fullRefresh != null)
                    {
                        target.FullRefresh = fullRefresh.Value;
                    }

                    KillExceptionsAttribute kill = attributes[i] as KillExceptionsAttribute;
                    if (kill != null)
                    {
                        target.killExceptions = kill.Value;
                    }

                    IndicatorMinimumAttribute minimum = attributes[i] as IndicatorMinimumAttribute;
                    IndicatorMaximumAttribute maximum = attributes[i] as IndicatorMaximumAttribute;
                    if (minimum != null || maximum != null)
                    {
                        if (minimum != null && maximum != null && maximum.Value > minimum.Value)
                        {
                            target.indicatorMin = minimum.Value;
                            target.indicatorMax = maximum.Value;
                        }
                        else if (minimum == null || maximum == null)
                        {
                            if (minimum != null)
                            {
                                target.indicatorMin = minimum.Value;
                            }
                            if (maximum != null)
                            {
                                target.indicatorMax = maximum.Value;
                            }
                        }
                    }
                }

                // Each public method declared on the script class is registered under a signature
                // of class name, method name and parameter types: Calc(double, int) on class Foo
                // becomes "Foo.Calc.Double.Int", and any parameter type whose name starts with
                // IArray adds "IArray".
                foreach (MethodInfo method in scriptType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    StringBuilder signature = new StringBuilder();
                    signature.Append(scriptType.Name);
                    signature.Append(".");
                    signature.Append(method.Name);
                    foreach (ParameterInfo parameter in parameters)
                    {
                        ScriptDataTypes dataType = ScriptUtilities.GetScriptDataType(parameter.ParameterType);
                        signature.Append(".");
                        if (parameter.ParameterType.Name.StartsWith("IArray"))
                        {
                            signature.Append("IArray");
                        }
                        else
                        {
                            signature.Append(dataType.ToString());
                        }
                    }
                    // These entries are MethodInfo objects, which the base Invoke's EntryPoint
                    // cast does not pick up; a repeated signature overwrites the earlier one
                    // instead of throwing.
                    target.entryPoints[signature.ToString()] = method;

                    // Parameterless methods are also registered under their bare name, and Init or
                    // Complete take their timeout from a Timeout attribute.
                    if (parameters.Length == 0)
                    {
                        object[] timeouts = method.GetCustomAttributes(typeof(TimeoutAttribute), false);
                        if (timeouts.Length != 0)
                        {
                            TimeoutAttribute timeout = (TimeoutAttribute)timeouts[0];
                            if (method.Name == "Init")
                            {
                                target.InitTimeout = timeout.Timeout;
                            }
                            else if (method.Name == "Complete")
                            {
                                target.CompleteTimeout = timeout.Timeout;
                            }
                        }
                        target.entryPoints[method.Name] = method;
                    }
                }

                // Non-public methods marked with DLLMethodAttribute add their key to the import
                // list created by the XML loader.
                foreach (MethodInfo method in scriptType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.NonPublic))
                {
                    object[] dllAttributes = method.GetCustomAttributes(typeof(DLLMethodAttribute), false);
                    if (dllAttributes.Length == 0)
                    {
                        continue;
                    }
                    DLLMethodAttribute dllMethod = (DLLMethodAttribute)dllAttributes[0];
                    target.DllImports.Add(dllMethod.Key);
                }

                // When no declared Update was registered, a public Update from a base class is
                // used, unless it is declared on a type named NETIndicator.
                if (!host.IsInvokatible("Update"))
                {
                    MethodInfo update = scriptType.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public);
                    if (update != null && update.DeclaringType.Name != "NETIndicator")
                    {
                        target.entryPoints[update.Name] = update;
                    }
                }

                target.hasUpdate = host.IsInvokatible("Update");
                target.hasUpdateOnBar = host.IsInvokatible("Update");
                target.hasExecute = host.IsInvokatible("Execute");

                // Fields that are neither constants nor inputs are placed in the static data as
                // FieldInfo objects, keyed by field name.
                List<FieldInfo> inputFields = host.CollectInputParameters();
                host.SortInputs();
                foreach (FieldInfo field in scriptType.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
                {
                    if (target.dataArea != null && !field.IsLiteral && !inputFields.Contains(field))
                    {
                        target.dataArea.StaticData[field.Name] = field;
                    }
                }
            }
            catch (Exception)
            {
                return ConnectionMode.Error;
            }
            return ConnectionMode.Success;
        }

        /// <summary>
        /// Загружает проект из XML-документа, C#-скрипта или конструктора скрипта
        /// </summary>
        public static ConnectionMode LoadProject(string fileName, object from, ref ErrorReporter proc)
        {
            // An XML document loads into proc, creating a plain project when proc is null.
            XmlDocument xmlDoc = from as XmlDocument;
            if (xmlDoc != null)
            {
                if (proc == null)
                {
                    proc = new ErrorReporter();
                }
                return LoadFromXml(fileName, xmlDoc, proc);
            }

            ICSharpScript script = from as ICSharpScript;
            ConstructorInfo constructor;
            if (script == null)
            {
                constructor = from as ConstructorInfo;
            }
            else
            {
                // A script instance is replaced by a fresh one from its type's parameterless
                // constructor when that constructor exists.
                constructor = script.GetType().GetConstructor(System.Type.EmptyTypes);
            }

            if (constructor != null)
            {
                script = ScriptHost.CreateScript(constructor);
            }

            // Sources that are neither XML, a script nor a constructor are rejected as
            // InvalidSource.
            if (script == null)
            {
                return ConnectionMode.InvalidSource;
            }

            ScriptHost host;
            if (proc == null)
            {
                host = new ScriptHost(script);
                proc = host;
            }
            else
            {
                // A supplied proc must be a ScriptHost; any other project makes the as-cast yield
                // null and the next line throw.
                host = proc as ScriptHost;
                host.IScript = script;
            }
            return LoadFromScript(fileName, script, host);
        }

        /// <summary>
        /// Same as the script path of LoadProject, but uses the given instance as is and records no
        /// file name; proc must again be null or a ScriptHost.
        /// </summary>
        public static ConnectionMode LoadScript(ICSharpScript script, ref ErrorReporter proc)
        {
            if (script == null)
            {
                return ConnectionMode.InvalidSource;
            }

            ScriptHost host;
            if (proc == null)
            {
                host = new ScriptHost(script);
                proc = host;
            }
            else
            {
                host = proc as ScriptHost;
                host.IScript = script;
            }
            return LoadFromScript(string.Empty, script, host);
        }

        /// <summary>
        /// Returns true when no expiry is stored (0) or when the stored ticks are not earlier than
        /// now, so a future expiry date gives true.
        /// </summary>
        public static bool IsExpired(ErrorReporter script, DateTime now)
        {
            return script.ExpirationTicks == 0L || !(script.ExpirationTicks < now.Ticks);
        }

        /// <summary>
        /// Marks the project as an indicator, ensures a platform library exists, and resets array
        /// base and both runtime flags.
        /// </summary>
        public static void SetIndicatorDefaults(ErrorReporter proc)
        {
            proc.ProjectType = Runtime.Shared.ProjectType.Indicator;
            proc.UsePlatformExecution = true;
            proc.arrayBase = 0;
            proc.FullRefresh = false;
            proc.killExceptions = false;
        }

        #endregion Loading

        #region Execution

        /// <summary>
        /// Adds each array once; NextBar later casts every entry to ScriptArray.
        /// </summary>
        protected internal virtual void AddArray(IArrayReferenced array)
        {
            if (!referencedArrays.Contains(array))
            {
                referencedArrays.Add(array);
            }
        }

        /// <summary>
        /// Children advance first, then each referenced array grows by one element, and Update runs
        /// last with History or RealTime status when callBound is set and the project has Update.
        /// </summary>
        public virtual void NextBar(bool callBound, bool isHistory)
        {
            if (childProjects.Count > 0)
            {
                foreach (ErrorReporter child in childProjects.Values)
                {
                    child.NextBar(callBound, isHistory);
                }
            }

            if (referencedArrays.Count > 0)
            {
                foreach (IArrayReferenced array in referencedArrays)
                {
                    ((ScriptArray)array).Add(1);
                }
            }

            if (hasUpdateOnBar & callBound)
            {
                Invoke("Update", new object[] { isHistory ? TickStatus.History : TickStatus.RealTime });
            }
        }

        /// <summary>
        /// Выполняет функцию проекта по имени
        /// </summary>
        public virtual object Invoke(string funcName, params object[] args)
        {
            // Looks up the project's own entry points before exported functions; a name found in
            // neither returns null without running anything.
            SetBusy(true);
            object result = null;

            EntryPoint entry = entryPoints[funcName] as EntryPoint;
            if (entry == null)
            {
                entry = exportedFunctions[funcName] as EntryPoint;
            }

            ProfileCounter counter = null;
            // Profiling happens only in Debug mode, using counters kept on the root project.
            if (CurrentMode == WatchKind.Debug && !rootProject.ProfileMap.TryGetValue(funcName, out counter))
            {
                rootProject.ProfileMap[funcName] = counter = new ProfileCounter(funcName);
            }

            if (entry != null)
            {
                CodeItem[] code = (CodeItem[])codeSegments[entry.Segment];
                int ip = entry.Offset;
                // Each call starts from empty stacks: the arguments are pushed in order and fpp
                // equals their count, so offset 1 from fpp is the last argument.
                valueStack.Reset();
                int fpp = 0;
                object lastBreakInfo = null;
                if (args != null)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        valueStack.Push(args[i]);
                    }
                    fpp = args.Length;
                }
                localTables.Reset();
                int steps = 0;

                // In Normal mode exceeding the step limit reports a CodeItemException naming the
                // segment and instruction, then returns null; any other exception ends the run
                // silently.
                if (CurrentMode == WatchKind.Normal)
                {
                    try
                    {
                        while (!ExecuteInstruction(ref code, ref ip, ref fpp, ref lastBreakInfo))
                        {
                            if (++steps > instructionLimit)
                            {
                                string message = string.Format("Too much instruction (more than limit {0})", instructionLimit);
                                OnException(this, null, new CodeItemException(FindSegmentName(code), ip, code[ip], message));
                                SetBusy(false);
                                return null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // In other modes the loop stops quietly when the step count reaches the limit,
                    // and exceptions go to OnException unless the project has already stopped.
                    if (counter != null)
                    {
                        counter.StartCall();
                    }
                    try
                    {
                        while (!ExecuteInstruction(ref code, ref ip, ref fpp, ref lastBreakInfo) && ++steps < instructionLimit)
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        if (CurrentMode != WatchKind.Stopped)
                        {
                            OnException(this, null, ex);
                        }
                    }
                    finally
                    {
                        if (counter != null)
                        {
                            counter.StopCall();
                        }
                    }
                }

                // A function declared void returns null; otherwise the top of the stack is the
                // result, or null when the stack is empty.
                if (entry.RetValDataType == ScriptDataTypes.Void)
                {
                    result = null;
                }
                else
                {
                    result = valueStack.Count > 0 ? valueStack.Pop() : null;
                }
            }

            SetBusy(false);
            return result;
        }

        /// <summary>
        /// Uses TryEnter, so when another thread holds the lock on entryPoints the busy flag is
        /// left unchanged rather than waiting.
        /// </summary>
        private void SetBusy(bool busy)
        {
            if (Monitor.TryEnter(entryPoints))
            {
                isBusy = busy;
                Monitor.Exit(entryPoints);
            }
        }

        /// <summary>
        /// True when the name is an own entry point or an exported function.
        /// </summary>
        public virtual bool IsInvokatible(string funcName)
        {
            return entryPoints.ContainsKey(funcName) || exportedFunctions.ContainsKey(funcName);
        }

        #endregion Execution

        #region Lifetime

        /// <summary>
        /// Disposes children recursively, detaches from parent, root, data source and data area,
        /// and disposes the function library. The mode is written directly as Stopped, so no
        /// propagation runs over the cleared children.
        /// </summary>
        public virtual void Dispose()
        {
            if (childProjects != null && childProjects.Count > 0)
            {
                foreach (ErrorReporter child in childProjects.Values)
                {
                    if (child != null)
                    {
                        child.Dispose();
                    }
                }
                childProjects.Clear();
            }

            Tag = null;
            referencedArrays.Clear();
            cache.Clear();
            parentProject = null;
            rootProject = null;

            if (moduleInfos != null)
            {
                moduleInfos.Clear();
                moduleInfos = null;
            }

            if (Platform != null)
            {
                Platform.Dispose();
                Platform = null;
            }

            PlatformDataSource = null;
            if (dataArea != null)
            {
                dataArea.Processor = null;
            }

            CurrentMode = WatchKind.Stopped;
            snapshotProvider = null;
            isDisposed = true;
        }

        /// <summary>
        /// Resets bar, tick, state and profiling on this project only; children keep their
        /// positions.
        /// </summary>
        public virtual void Reinitialize()
        {
            BarIndex = 0;
            TickIndex = 0;
            state = null;
            profileMap.Clear();
        }

        /// <summary>
        /// For a MarshalByRefObject, a null lease makes the remoted object live until its
        /// application domain unloads.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion Lifetime

        #region Property access

        /// <summary>
        /// Keys starting with 's' go to the built-in library and all others to the platform data
        /// source; an empty key throws.
        /// </summary>
        public object GetProperty(ErrorReporter sender, string key)
        {
            if (key[0] != 's')
            {
                return PlatformDataSource.GetProperty(sender, key);
            }
            return Platform.GetProperty(sender, key);
        }

        /// <summary>
        /// Same routing as GetProperty.
        /// </summary>
        public void SetProperty(ErrorReporter sender, string key, object value)
        {
            if (key[0] == 's')
            {
                Platform.SetProperty(sender, key, value);
                return;
            }
            PlatformDataSource.SetProperty(sender, key, value);
        }

        /// <summary>
        /// The fifth character of the name chooses the target: 'f' or 'p' goes to the platform data
        /// source when one is set, and everything else, including those names when no source is
        /// set, goes to the built-in library. Names shorter than five characters throw
        /// IndexOutOfRangeException.
        /// </summary>
        public object Invoke(ErrorReporter sender, string orderName, object[] args)
        {
            char kind = orderName[4];
            if ((kind == 'f' || kind == 'p') && PlatformDataSource != null)
            {
                return PlatformDataSource.Invoke(sender, orderName, args);
            }
            return Platform.Invoke(sender, orderName, args);
        }

        #endregion Property access

        /// <summary>
        /// Produces text like "Name / Indicator / date" from the title, project type and creation
        /// date.
        /// </summary>
        public override string ToString()
        {
            return ProjectName + " / " + ProjectType.ToString() + " / " + creationDate;
        }

        /// <summary>
        /// The lookup tables are shallow Hashtable and ArrayList clones, so code arrays, data
        /// items, entry points and inputs are shared with the original, while the static data table
        /// gets a new scope. Runtime state such as stacks, children, parent and profiling comes
        /// fresh from the constructor, and fields not copied here keep constructor defaults.
        /// </summary>
        public virtual object Clone()
        {
            ErrorReporter copy = new ErrorReporter
            {
                FileName = FileName,
                ProjectName = ProjectName,
                ProjectType = ProjectType,
                comments = comments,
                author = author,
                company = company,
                copyrights = copyrights,
                creationDate = creationDate,
                expirationTicks = expirationTicks,
                password = password,
                UsePlatformExecution = platformExecutionEnabled,
                dataItems = (Hashtable)dataItems.Clone(),
                DataArea = new ScriptScope((Hashtable)DataArea.StaticData.Clone(), 500),
                codeSegments = (Hashtable)codeSegments.Clone(),
                entryPoints = (Hashtable)entryPoints.Clone(),
                hasUpdate = hasUpdate,
                hasUpdateOnBar = hasUpdateOnBar,
                hasExecute = hasExecute,
                inputParams = (ArrayList)inputParams.Clone(),
                exportedFunctions = (Hashtable)exportedFunctions.Clone(),
                constants = (Hashtable)constants.Clone(),
                dllImports = new List<string>(dllImports.Count)
            };
            copy.dllImports.AddRange(dllImports);
            copy.arrayBase = arrayBase;
            copy.FullRefresh = FullRefresh;
            copy.killExceptions = killExceptions;
            return copy;
        }
    }
}
